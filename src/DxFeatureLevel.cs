using System;

namespace UiCore.Code
{
    public sealed class DxFeatureLevel : ISetting
    {
        #region public

        public DxFeatureLevel()
        {
            MajorVersion = 0;
            MinorVersion = 0;
        }

        public DxFeatureLevel( int majorVersion, int minorVersion )
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }

        public override String ToString()
        {
            return TextValue();
        }
        #endregion

        #region Implementation of ISetting

        public String Name()
        {
            return "DxFeatureLevel";
        }

        public String TextValue()
        {
            return MajorVersion + "_" + MinorVersion;
        }

        #endregion
    }
}
