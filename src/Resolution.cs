using System;
using System.Collections.Generic;

namespace UiCore.Code
{
    /// <summary>
    /// Represents valid resolutions and contains the config names used for saving the values.
    /// </summary>
    public sealed class Resolution
    {
        public Resolution( int width, int height )
        {
            Width = new BasicSetting( Id.ScreenWidth, width );
            Height = new BasicSetting( Id.ScreenHeight, height );
        }

        public BasicSetting Width { get; set; }
        public BasicSetting Height { get; set; }

        // overrides the base object's ToString() for convenience, used in UI
        public override String ToString()
        {
            String text = Width.TextValue() + " x " + Height.TextValue();
            int w = Width.ValueAsInteger();
            int h = Height.ValueAsInteger();

            // Aspect ratios.
            if( 16*h == 10*w )
            {
                text += " (16:10)";
            }
            else if( 16*h == 9*w )
            {
                text += " (16:9)";                
            }
            else if( 4*h == 3*w )
            {
                text += " (4:3)";                
            }
            else if( 5*h == 4*w )
            {
                text += " (5:4)";                
            }

            // Resolutions.
            if( w == 1920 && h == 1080 )
            {
                text += " (1080p)";                
            }
            else if( w == 1280 && h == 720 )
            {
                text += " (720p)";                
            }

            return text;
        }
    }

    public class ResolutionEqualityComparer : IEqualityComparer<Resolution>
    {

        #region IEqualityComparer<Resolution> Members

        public bool Equals( Resolution x, Resolution y )
        {
            return x.Width.ValueAsInteger() == y.Width.ValueAsInteger()
                && x.Height.ValueAsInteger() == y.Height.ValueAsInteger();
        }

        public int GetHashCode( Resolution obj )
        {
            int w = obj.Width.ValueAsInteger();
            return w.GetHashCode() ^ obj.Height.ValueAsInteger().GetHashCode();
        }

        #endregion
    }
}
