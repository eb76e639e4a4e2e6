/*
 * Plain stand-in for the online result service. It listens on 127.0.0.1 port 80 at the path
 * that ResultManager posts to on LOCALHOST, stores each posted package as a file in the folder
 * given as its argument (the current folder without one), answers with the URL on 127.0.0.1 at
 * which it serves that package back, and runs until it is stopped.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ResultService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";
            Directory.CreateDirectory(folder);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:80/receiver/3dm11/");
            listener.Prefixes.Add("http://127.0.0.1:80/result/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1/receiver/3dm11, storing in " + Path.GetFullPath(folder));

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                string path = request.Url.AbsolutePath;
                string stored = Path.Combine(folder, Path.GetFileName(path));
                byte[] answer = new byte[0];

                if (request.HttpMethod == "POST" && path.TrimEnd('/') == "/receiver/3dm11")
                {
                    string name = Guid.NewGuid().ToString("N") + ".3dmark-11-result";
                    using (var file = File.Create(Path.Combine(folder, name)))
                        request.InputStream.CopyTo(file);
                    answer = Encoding.UTF8.GetBytes("http://127.0.0.1/result/" + name);
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("/result/") && File.Exists(stored))
                    answer = File.ReadAllBytes(stored);
                else
                    context.Response.StatusCode = 404;

                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
