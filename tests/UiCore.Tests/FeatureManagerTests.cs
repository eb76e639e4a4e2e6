/*
 * Checks FeatureManager's offline key check and key storage. The empty key and keys of several
 * shapes, including a well-formed-looking 3D11-PRO key, must leave Edition and Watermark empty,
 * and an unknown feature gives null. Across separate instances, the key saved last is the one
 * loaded.
 */
using UiCore.Code;
using Xunit;

namespace UiCore.Tests
{
    public class FeatureManagerTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("3D11-PRO-44444-44444")]
        [InlineData("3D10-PRO-44444-44444-44444-44444-44444")]
        [InlineData("3D11-PRO-44444-44444-44444-44444-44444")]
        [InlineData("3D11-ADV-4444-4444-4444-4444-4444")]
        [InlineData("3D11-DEV-44444-44444-44444-44444-44444-44444")]
        public void KeyThatFailsTheCheckUnlocksNoEdition(string key)
        {
            var features = new FeatureManager();
            features.ValidateKeyOffline(key);

            Assert.Equal("", features.GetFeatureValue("Edition"));
            Assert.Equal("", features.GetFeatureValue("Watermark"));
            Assert.Null(features.GetFeatureValue("Unknown"));
        }

        [Fact]
        public void SavedKeyIsLoadedBack()
        {
            new FeatureManager().SaveKey("3D11-PRO-44444-44444-44444-44444-44444");
            new FeatureManager().SaveKey("3D11-ADV-4444-4444-4444-4444-4444");

            Assert.Equal("3D11-ADV-4444-4444-4444-4444-4444", new FeatureManager().LoadKey());
        }
    }
}
