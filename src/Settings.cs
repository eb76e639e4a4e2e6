/*
 * Holds every option for one benchmark run as public fields, with constructor defaults and three
 * fixed quality presets. forcePreset stores the preset and, for Entry, Performance or Extreme,
 * overwrites resolution, window mode, color saturation and all rendering quality fields with that
 * preset's values. Custom keeps whatever the fields already hold. Edition, frame output, FixedFps,
 * UseRefrast, demo audio, Loop and the advanced fields are never touched by a preset, so they
 * carry over from the defaults or earlier edits.
 */
namespace UiCore.Code
{
    public class Settings
    {
        public string Edition;
        public Preset Preset;
        public Resolution Resolution;

        public int MsaaSampleCount;
        public bool EnableVerticalSync;
        public bool EnableTripleBuffering;
        public bool EnableWireframe;

        public string TextureFilteringMode;
        public int MaxAFAnisotropy;
        public int TextureSize;

        public float GlobalTessellationFactor;
        public float MaxTessellationFactor;

        public int MaxShadowMapSize;
        public int ShadowCascadeCount;
        public int SurfaceShadowSampleCount;
        public float VolumetricSampleCount;

        public int AmbientOcclusionDirectionCount;
        public int AmbientOcclusionStepCount;

        public int DofQuality;

        public bool EnableFrameOutput;
        public string FrameOutputFileName;
        public int FrameOutputSequenceBegin;
        public int FrameOutputSequenceEnd;

        public double FixedFps;

        public bool UseRefrast;
        public bool EnableDemoAudio;
        public bool Loop;
        public float ColorSaturation;

        public bool EnableWindowMode;

        //Advanced
        public bool DebugD3D;
        public bool UseOnlyImmediateContext;
        public bool EnableDebugLog;
        public bool DisableCPUPhysics;
        public int GpuCount;

        /// <summary>
        /// The defaults match the Performance preset's quality values, except that the run is
        /// windowed and MaxAFAnisotropy is 16 rather than 1; the preset itself is Custom.
        /// </summary>
        public Settings()
        {
            Preset = new Preset(Preset.Enum.Custom);
            Edition = "basic";
            Resolution = new Resolution(1280, 720);
            MsaaSampleCount = 1;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 16;
            TextureSize = 2;
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 10.0f;
            MaxShadowMapSize = 2048;
            ShadowCascadeCount = 1;
            SurfaceShadowSampleCount = 16;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 5;
            AmbientOcclusionStepCount = 4;
            DofQuality = 1;
            EnableDemoAudio = true;
            Loop = false;
            ColorSaturation = 1.0f;
            EnableFrameOutput = false;
            FrameOutputSequenceBegin = 0;
            FrameOutputSequenceEnd = 0;
            FixedFps = 30;
            UseRefrast = false;
            EnableWindowMode = true;
            ColorSaturation = 1.0f;
            DebugD3D = false;
            UseOnlyImmediateContext = false;
            EnableDebugLog = false;
            DisableCPUPhysics = false;
            GpuCount = 1;
        }

        /// <summary>
        /// Sets the preset first, then applies its values. Calling this again with another preset
        /// overwrites every field the presets share, so manual edits to those fields must come
        /// after this call.
        /// </summary>
        public void forcePreset(Preset p)
        {
            Preset = p;
            if(p.Enumeration() == Preset.Enum.Entry) forceEntry();
            else if(p.Enumeration() == Preset.Enum.Performance) forcePerformance();
            else if(p.Enumeration() == Preset.Enum.Extreme) forceExtreme();
        }

        /// <summary>
        /// Entry is the lowest preset: 1024x600 full screen, no shadow cascades, 1024 shadow maps,
        /// a tessellation cap of 6 and depth of field quality 0.
        /// </summary>
        private void forceEntry()
        {
            var caps = GraphicsDeviceCaps.Instance;
            Resolution = new Resolution(1024, 600);
            EnableWindowMode = false;
            ColorSaturation = 1;
            MsaaSampleCount = 1;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 16;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 6.0f;
            MaxShadowMapSize = 1024;
            ShadowCascadeCount = 0;
            SurfaceShadowSampleCount = 8;
            VolumetricSampleCount = 0.75f;
            AmbientOcclusionDirectionCount = 4;
            AmbientOcclusionStepCount = 3;
            DofQuality = 0;
        }

        /// <summary>
        /// Performance is 1280x720 full screen, with the constructor's quality values apart from
        /// anisotropy 1.
        /// </summary>
        private void forcePerformance()
        {
            var caps = GraphicsDeviceCaps.Instance;
            Resolution = new Resolution(1280, 720);
            EnableWindowMode = false;
            ColorSaturation = 1;
            MsaaSampleCount = 1;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 1;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 10.0f;
            MaxShadowMapSize = 2048;
            ShadowCascadeCount = 1;
            SurfaceShadowSampleCount = 16;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 5;
            AmbientOcclusionStepCount = 4;
            DofQuality = 1;
        }

        /// <summary>
        /// Extreme is 1920x1080 full screen with 4x MSAA, anisotropic filtering, 4096 shadow maps
        /// and two cascades. Its tessellation, ambient occlusion and depth of field values are the
        /// highest of the three presets.
        /// </summary>
        private void forceExtreme()
        {
            var caps = GraphicsDeviceCaps.Instance;
            Resolution = new Resolution(1920, 1080);
            EnableWindowMode = false;
            ColorSaturation = 1;
            MsaaSampleCount = 4;
            TextureFilteringMode = "anisotropic";
            MaxAFAnisotropy = 16;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 15.0f;
            MaxShadowMapSize = 4096;
            ShadowCascadeCount = 2;
            SurfaceShadowSampleCount = 16;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 6;
            AmbientOcclusionStepCount = 5;
            DofQuality = 2;
        }
    }

}
