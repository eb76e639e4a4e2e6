using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UiCore.Code;
using Xunit;

namespace UiCore.Tests
{
    // All on loopback: the result service stand-in listens on 127.0.0.1 port 80.
    public class PostingTests
    {
        [Fact]
        public void PostLocalHostSendsThePackage()
        {
            ResultManager manager = TestData.BuiltResultManager();
            string saved = Path.Combine(TestData.TempFolder(), "default.3dmark-11-result");
            manager.Save(saved);

            Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(PostToStandIn(manager.PostLocalHost)));
        }

        [Fact]
        public void PostLocalHostSendsASavedPackageFile()
        {
            string saved = Path.Combine(TestData.TempFolder(), "default.3dmark-11-result");
            TestData.BuiltResultManager().Save(saved);
            // A fresh manager with other versions posts the saved file unchanged, so the bytes
            // match although no result was built in it.
            var manager = new ResultManager("1.0.1", "4.0");

            Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(PostToStandIn(() => manager.PostLocalHost(saved))));
        }

        [Fact]
        public void PostLocalHostWithNothingListeningThrowsTheReason()
        {
            ResultManager manager = TestData.BuiltResultManager();

            Exception error = Assert.Throws<Exception>(() => manager.PostLocalHost());
            Assert.StartsWith("Posting result to results.example failed: ", error.Message);
            Assert.True(error.Message.Length > "Posting result to results.example failed: ".Length);
        }

        // Returns the file in which the stand-in stored the one package posted.
        private static string PostToStandIn(Action post)
        {
            string store = TestData.TempFolder();
            Process service = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(ResultService.Program).Assembly.Location + "\" \"" + store + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            try
            {
                // Waiting for the first output line ensures the listener has started before
                // anything is posted.
                Assert.StartsWith("Listening", service.StandardOutput.ReadLine());
                // Posted: Mono cannot shell-open the URL that the service answered with.
                Assert.Throws<Win32Exception>(post);
                return Directory.GetFiles(store).Single();
            }
            finally
            {
                // Kill ends the service's endless loop, and WaitForExit waits until the process is
                // gone before the next test starts another.
                service.Kill();
                service.WaitForExit();
            }
        }
    }
}
