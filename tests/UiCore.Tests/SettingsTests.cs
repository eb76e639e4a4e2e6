/*
 * Unit tests check that forcing a preset overwrites the graphics settings while Custom keeps them,
 * that resolutions print with aspect-ratio labels and compare by width and height, and that
 * GraphicsDeviceCaps builds its feature level and mode list from two environment variables. The
 * caps tests set those variables only for the length of the constructor call, through CapsOf.
 */
using System;
using System.Linq;
using UiCore.Code;
using Xunit;

namespace UiCore.Tests
{
    public class SettingsTests
    {
        [Theory]
        [InlineData(Preset.Enum.Entry, "1024 x 600 1 trilinear 16 6 1024 0 0")]
        [InlineData(Preset.Enum.Performance, "1280 x 720 (16:9) (720p) 1 trilinear 1 10 2048 1 1")]
        [InlineData(Preset.Enum.Extreme, "1920 x 1080 (16:9) (1080p) 4 anisotropic 16 15 4096 2 2")]
        public void PresetForcesItsSettings(Preset.Enum preset, string expected)
        {
            // Window mode, 8x MSAA and DOF quality 5 match none of the preset rows, so matching
            // the expected string shows that forcePreset overwrote them.
            var settings = new Settings { EnableWindowMode = true, MsaaSampleCount = 8, DofQuality = 5 };
            settings.forcePreset(new Preset(preset));

            Assert.Equal(preset, settings.Preset.Enumeration());
            Assert.False(settings.EnableWindowMode);
            // Fields are joined with spaces in this order: resolution, MSAA, filter mode,
            // anisotropy, tessellation, shadow map size, cascades, DOF. For Entry that gives 1024
            // x 600, 1, trilinear, 16, 6, 1024, 0, 0.
            Assert.Equal(expected, string.Join(" ", settings.Resolution, settings.MsaaSampleCount, settings.TextureFilteringMode,
                settings.MaxAFAnisotropy, settings.MaxTessellationFactor, settings.MaxShadowMapSize, settings.ShadowCascadeCount, settings.DofQuality));
        }

        [Fact]
        public void CustomPresetLeavesTheSettings()
        {
            var settings = new Settings { Resolution = new Resolution(800, 600), MsaaSampleCount = 8, TextureFilteringMode = "bilinear" };
            settings.forcePreset(new Preset(Preset.Enum.Custom));

            Assert.Equal("custom", settings.Preset.TextValue());
            // EnableWindowMode is not set by the initializer yet is expected to be True, and the
            // 8x MSAA and bilinear values come back unchanged.
            Assert.Equal("800 x 600 (4:3) 8 bilinear True", string.Join(" ", settings.Resolution, settings.MsaaSampleCount,
                settings.TextureFilteringMode, settings.EnableWindowMode));
        }

        [Theory]
        [InlineData(1920, 1200, "1920 x 1200 (16:10)")]
        [InlineData(1920, 1080, "1920 x 1080 (16:9) (1080p)")]
        [InlineData(1280, 720, "1280 x 720 (16:9) (720p)")]
        [InlineData(1024, 768, "1024 x 768 (4:3)")]
        [InlineData(1280, 1024, "1280 x 1024 (5:4)")]
        [InlineData(1024, 600, "1024 x 600")]
        public void ResolutionIsLabelledWithItsAspectRatio(int width, int height, string label)
        {
            // The cases cover 16:10, 16:9, 4:3 and 5:4. The 16:9 sizes 1920 x 1080 and 1280 x 720
            // also carry a 1080p or 720p tag, and 1024 x 600 gets no ratio label.
            Assert.Equal(label, new Resolution(width, height).ToString());
        }

        [Fact]
        public void ResolutionsOfTheSameSizeAreEqual()
        {
            var comparer = new ResolutionEqualityComparer();

            Assert.True(comparer.Equals(new Resolution(1280, 720), new Resolution(1280, 720)));
            Assert.Equal(comparer.GetHashCode(new Resolution(1280, 720)), comparer.GetHashCode(new Resolution(1280, 720)));
            Assert.False(comparer.Equals(new Resolution(1280, 720), new Resolution(1280, 800)));
            // Swapped width and height compare unequal, so the comparer matches each dimension by
            // its position and not by area.
            Assert.False(comparer.Equals(new Resolution(1280, 720), new Resolution(720, 1280)));
        }
    }

    // The DirectX stand-in reports the adapter that its environment variables describe.
    public class GraphicsDeviceCapsTests
    {
        [Fact]
        public void ReadsTheAdaptersFeatureLevelAndModes()
        {
            // The mode list repeats 1600x900, yet the result holds it once beside the three
            // default sizes, so reported modes are merged with the defaults without duplicates.
            GraphicsDeviceCaps caps = CapsOf("10_1", "1600x900,1280x720,1600x900");

            Assert.Equal("10_1", caps.DxFeatureLevel.ToString());
            Assert.Equal(new[] { "1024x600", "1280x720", "1600x900", "1920x1080" }, Sizes(caps));

            caps = CapsOf("9_3", null);
            Assert.Equal("9_3", caps.DxFeatureLevel.ToString());
            Assert.Equal(new[] { "1024x600", "1280x720", "1920x1080" }, Sizes(caps));
        }

        [Fact]
        public void WithoutAnAdapterGivesNoFeatureLevelAndTheDefaultResolutions()
        {
            // With no feature level the mode variable has no effect: 1600x900 does not appear and
            // the level prints as 0_0.
            GraphicsDeviceCaps caps = CapsOf(null, "1600x900");

            Assert.Equal("0_0", caps.DxFeatureLevel.ToString());
            Assert.Equal(new[] { "1024x600", "1280x720", "1920x1080" }, Sizes(caps));
        }

        /// <summary>
        /// GraphicsDeviceCaps reads both variables when it is constructed. They are set just before
        /// the constructor and cleared in finally, even if it throws, so later tests do not see
        /// them; passing null removes a variable.
        /// </summary>
        private static GraphicsDeviceCaps CapsOf(string featureLevel, string modes)
        {
            Environment.SetEnvironmentVariable("DIRECTX_STANDIN_FEATURE_LEVEL", featureLevel);
            Environment.SetEnvironmentVariable("DIRECTX_STANDIN_DISPLAY_MODES", modes);
            try
            {
                return new GraphicsDeviceCaps();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DIRECTX_STANDIN_FEATURE_LEVEL", null);
                Environment.SetEnvironmentVariable("DIRECTX_STANDIN_DISPLAY_MODES", null);
            }
        }

        private static string[] Sizes(GraphicsDeviceCaps caps)
        {
            // Sorting the size strings ordinally makes the check independent of the order in which
            // the caps object lists its modes.
            return caps.Resolutions.Select(r => r.Width.TextValue() + "x" + r.Height.TextValue()).OrderBy(size => size).ToArray();
        }
    }
}
