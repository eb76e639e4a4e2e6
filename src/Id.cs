using System;
namespace UiCore.Code
{
    // "composition vs inheritance"
    // "Use a class or string instead of an enum."
    public sealed class Id
    {
        // Main.
        public static String Benchmark = "3DMark11";
        public static String Bin = "bin";
        public static String Edition = "edition";
        public static String Preset = "preset";

        // Game settings.
        public static String ScreenWidth = "screen_width";
        public static String ScreenHeight = "screen_height";
        public static String MsaaSampleCount = "msaa_sample_count";
        public static String TextureFilteringMode = "texture_filtering_mode";
        public static String MaxAFAnisotropy = "max_af_anisotropy";
        public static String GlobalTessellationFactor = "global_tessellation_factor";
        public static String MaxTessellationFactor = "max_tessellation_factor";
        public static String MaxShadowMapSize = "max_shadow_map_size";
        public static String ShadowCascadeCount = "shadow_cascade_count";
        public static String SurfaceShadowSampleCount = "surface_shadow_sample_count";
        public static String VolumetricSampleCount = "volumetric_sample_count";
        public static String AmbientOcclusionDirectionCount = "ambient_occlusion_direction_count";
        public static String AmbientOcclusionStepCount = "ambient_occlusion_step_count";
        public static String DepthOfFieldQuality = "depth_of_field_quality";

        // Utility settings.
        public static String EnableFrameOutput = "enable_frame_output";
        public static String FrameOutputFileName = "frame_output_file_name";
        public static String FrameOutputSequenceBegin = "frame_output_sequence_begin";
        public static String FrameOutputSequenceEnd = "frame_output_sequence_end";
        public static String FrameOutputFixedFps = "frame_output_fixed_fps";
        public static String UseRefrast = "use_refrast";
        public static String EnableWindowMode = "enable_window_mode";
        public static String DebugD3D = "debug_d3d";
        public static String UseOnlyImmediateContext = "use_only_immediate_context";
        public static String EnableDebugLog = "enable_debug_log";
        public static String GpuCount = "gpu_count";
        public static String DisableCPUPhysics = "disable_cpu_physics";
        public static String IpcTimeout = "ipctimeout";
        public static String EnableOnlineMessaging = "enableonlinemessaging";
        public static String Console = "console";
        public static String EnableVerticalSync = "enable_vertical_sync";
        public static String EnableTripleBuffering = "enable_triple_buffering";
        public static String EnableWireframe = "enable_wireframe";
        public static String ColorSaturation = "color_saturation";
        
        // Test names.
        public static String GameTest1 = "GraphicsTest1";
        public static String GameTest2 = "GraphicsTest2";
        public static String GameTest3 = "GraphicsTest3";
        public static String GameTest4 = "GraphicsTest4";
        public static String GameTest5 = "PhysicsTest";
        public static String GameTest6 = "CombinedTest";

        // Demo settings.
        public static String Demo = "demo";
        public static String ConfigPath = "config_path";
        public static String EnableAudio = "enable_audio";
        public static String Loop = "loop";
    }
}
