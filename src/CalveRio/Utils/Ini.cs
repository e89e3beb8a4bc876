/*
 * Reads and writes INI-file values through the Win32 profile-string functions, using a file path
 * fixed at construction. String values are escaped on write so that backslashes, newlines,
 * carriage returns and tabs stay on one line, and the string overload of GetValue undoes that
 * escaping. The typed overloads parse the raw text and fall back to the supplied default when the
 * key is missing or cannot be parsed.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalveRio.Utils
{
    public class Ini
    {
        public string path;

        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public Ini(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// A null Value writes an empty string rather than deleting the key. Values that are not
        /// strings are written with ToString, so numbers follow the current culture's formatting.
        /// </summary>
        public void SetValue(string Section, string Key, object Value)
        {
            string s = string.Empty;
            if (Value != null)
            {
                // Henter datatypen til objektet
                Type type = Value.GetType();

                // Er objektet en tekststreng?
                if (type == typeof(string))
                    s = ((string)Value).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
                else
                    s = Value.ToString();
            }
            WritePrivateProfileString(Section, Key, s, path);
        }

        public void RemoveSection(string sectionName)
        {
            // A null key makes WritePrivateProfileString delete the whole section together with
            // its keys.
            WritePrivateProfileString(sectionName, null, null, path);
        }

        /// <summary>
        /// Returns the raw, still-escaped text, or an empty string when the key is missing. The
        /// buffer holds 65536 characters, so longer values are cut short.
        /// </summary>
        public string GetValue(string Section, string Key)
        {
            StringBuilder sb = new StringBuilder(65536);
            GetPrivateProfileString(Section, Key, "", sb, 65536, path);
            return sb.ToString();
        }

        /// <summary>
        /// The Win32 return value is the number of characters copied, so a key that is present with
        /// an empty value also reports false.
        /// </summary>
        public bool KeyExists(string Section, string Key)
        {
            StringBuilder sb = new StringBuilder(65536);
            return GetPrivateProfileString(Section, Key, "", sb, 65536, path) != 0;
        }

        public string GetValue(string Section, string Key, string defaultString)
        {
            string ret = GetValue(Section, Key);
            // An escaped backslash is parked as NUL first, so the on-disk text \\n becomes a
            // backslash followed by n rather than a newline; NUL is then turned back into a single
            // backslash.
            ret = ret.Replace("\\\\", "\0").Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\t", "\t").Replace("\0", "\\");
            // An empty stored value cannot be told apart from a missing one, and both yield
            // defaultString.
            if (String.IsNullOrEmpty(ret))
                return defaultString;
            else
                return ret;
        }

        /// <summary>
        /// The typed overloads parse the raw text without unescaping it. Boolean.TryParse accepts
        /// "true" or "false" in any letter case, so "1" returns defaultBool.
        /// </summary>
        public bool GetValue(string Section, string Key, bool defaultBool)
        {
            string ret = GetValue(Section, Key);

            bool returnValue;
            if (Boolean.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultBool;
        }

        public decimal GetValue(string Section, string Key, decimal defaultDecimal)
        {
            string ret = GetValue(Section, Key);

            decimal returnValue;
            // Decimal, double and float values are parsed with the current culture's separators,
            // so the same file can give different values on machines with different regional
            // settings.
            if (Decimal.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultDecimal;
        }

        public double GetValue(string Section, string Key, double defaultDouble)
        {
            string ret = GetValue(Section, Key);

            double returnValue;
            if (Double.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultDouble;
        }

        public float GetValue(string Section, string Key, float defaultFloat)
        {
            string ret = GetValue(Section, Key);
            float returnValue;
            if (float.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultFloat;
        }

        /// <summary>
        /// TryParse also rejects numbers outside the target type's range, returning the default;
        /// for example, "300" gives defaultByte in the byte overload.
        /// </summary>
        public int GetValue(string Section, string Key, int defaultInt)
        {
            string ret = GetValue(Section, Key);
            int returnValue;
            if (Int32.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultInt;
        }

        public short GetValue(string Section, string Key, short defaultshort)
        {
            string ret = GetValue(Section, Key);
            short returnValue;

            if (Int16.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultshort;
        }
        public byte GetValue(string Section, string Key, byte defaultByte)
        {
            string ret = GetValue(Section, Key);
            byte returnValue;

            if (Byte.TryParse(ret, out returnValue))
                return returnValue;
            else
                return defaultByte;
        }
    }
}
