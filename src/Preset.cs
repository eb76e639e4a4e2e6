using System;

namespace UiCore.Code
{
    public sealed class Preset : ISetting
    {
        public enum Enum
        {
            Custom = 0,
            Entry,
            Performance,
            Extreme
        }

        public Preset( Enum enumeration )
        {
            this.m_Enumeration = enumeration;
        }

        public Enum Enumeration()
        {
            return this.m_Enumeration;
        }

        #region Implements ISetting

        public String Name()
        {
            return "Preset";
        }

        public String NameId()
        {
            return Id.Preset;
        }

        public String TextValue()
        {
            switch (m_Enumeration)
            {
                case Enum.Custom:       return "custom";
                case Enum.Entry:        return "entry";
                case Enum.Performance:  return "performance";
                case Enum.Extreme:      return "extreme";
                default:                return "";
            }
        }
        #endregion

        private Enum m_Enumeration;
    }
}
