/*
 * Plain stand-in for the DirectX wrapper: this machine has no Direct3D device. It reports one
 * adapter that two environment variables describe, DIRECTX_STANDIN_FEATURE_LEVEL (the highest
 * feature level it supports, such as 10_1) and DIRECTX_STANDIN_DISPLAY_MODES (its display modes,
 * such as 1920x1080,1280x720). With no feature level set there is no adapter.
 * Nothing is held, so Dispose releases nothing.
 */
using System;
using System.Collections.Generic;
using EvaDotNet.DirectX.D3D11;

namespace EvaDotNet.DirectX
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace EvaDotNet.DirectX.DXGI
{
    public enum Format
    {
        Format_R8G8B8A8_UNorm_SRGB = 29
    }

    [Flags]
    public enum EnumModesFlags
    {
        Interlaced = 1,
        Scaling = 2
    }

    public class ModeDescription
    {
        public int Width;
        public int Height;
    }

    public class Factory1 : IDisposable
    {
        public void Dispose() { }

        public Adapter1 EnumAdapters(int index)
        {
            string level = Environment.GetEnvironmentVariable("DIRECTX_STANDIN_FEATURE_LEVEL");
            if (index != 0 || string.IsNullOrEmpty(level))
                throw new Exception("No adapter at index " + index);

            FeatureLevel featureLevel;
            if (!Enum.TryParse("Level_" + level, out featureLevel))
                throw new Exception("Unknown feature level " + level);
            return new Adapter1(featureLevel, Environment.GetEnvironmentVariable("DIRECTX_STANDIN_DISPLAY_MODES"));
        }
    }

    public class Adapter1 : IDisposable
    {
        public void Dispose() { }

        private readonly List<ModeDescription> m_modes = new List<ModeDescription>();

        internal Adapter1(FeatureLevel highestFeatureLevel, string modes)
        {
            HighestFeatureLevel = highestFeatureLevel;
            foreach (string mode in (modes ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] size = mode.Split('x');
                m_modes.Add(new ModeDescription { Width = int.Parse(size[0]), Height = int.Parse(size[1]) });
            }
        }

        internal FeatureLevel HighestFeatureLevel { get; private set; }

        public Output EnumOutpus(int index)
        {
            if (index != 0 || m_modes.Count == 0)
                throw new Exception("No output at index " + index);
            return new Output(m_modes);
        }
    }

    public class Output : IDisposable
    {
        public void Dispose() { }

        private readonly List<ModeDescription> m_modes;

        internal Output(List<ModeDescription> modes)
        {
            m_modes = modes;
        }

        /// <summary>
        /// This stub ignores both arguments and returns the modes in the order
        /// DIRECTX_STANDIN_DISPLAY_MODES lists them. DXGI's GetDisplayModeList returns only modes
        /// of the requested format, and it includes interlaced or scaled modes only when the flags
        /// ask for them.
        /// </summary>
        public ModeDescription[] GetDisplayModeList(Format format, EnumModesFlags flags)
        {
            return m_modes.ToArray();
        }
    }
}

namespace EvaDotNet.DirectX.D3D11
{
    public enum FeatureLevel
    {
        Level_9_1 = 0x9100,
        Level_9_2 = 0x9200,
        Level_9_3 = 0x9300,
        Level_10_0 = 0xa000,
        Level_10_1 = 0xa100,
        Level_11_0 = 0xb000
    }

    public enum DriverType
    {
        Unknown = 0
    }

    [Flags]
    public enum DeviceCreationFlags
    {
        None = 0
    }

    public class Device : IDisposable
    {
        public void Dispose() { }

        public Device(DXGI.Adapter1 adapter, DriverType driverType, DeviceCreationFlags flags, FeatureLevel[] featureLevels)
        {
            foreach (FeatureLevel level in featureLevels)
            {
                if (level <= adapter.HighestFeatureLevel)
                {
                    FeatureLevel = level;
                    return;
                }
            }
            throw new Exception("The adapter supports none of the requested feature levels");
        }

        public FeatureLevel FeatureLevel { get; private set; }
    }
}
