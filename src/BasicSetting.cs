using System;

namespace UiCore.Code
{
    public class BasicSetting : ISetting
    {
        public BasicSetting( string name )
        {
            this.m_Name = name;
            this.m_TextValue = "";
        }
        public BasicSetting( string name, int value )
        {
            this.m_Name = name;
            this.m_TextValue = value.ToString();
        }
        public BasicSetting( string name, string value )
        {
            this.m_Name = name;
            this.m_TextValue = value;
        }

        public void SetValue( int num )
        {
            this.m_TextValue = num.ToString();
        }

        public void SetValue( string text )
        {
            this.m_TextValue = text;
        }

        public int ValueAsInteger()
        {
            return int.Parse( this.m_TextValue );
        }

        public String Name()
        {
            return this.m_Name;
        }

        public String TextValue()
        {
            return this.m_TextValue;
        }

        private String m_Name;
        private String m_TextValue;
    }
}
