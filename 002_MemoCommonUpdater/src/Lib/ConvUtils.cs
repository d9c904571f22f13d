/*
 * Converts loosely typed values into strings, bools, numbers and dates, falling back to a fixed
 * default rather than passing on a parse failure. Every converter except ToString2 and the
 * DateTime branch of ToDateTime works on the value's string form with the matching TryParse, so
 * conversion depends on what ToString produces. The defaults are empty string, false, 0 and
 * 1900-01-01.
 */
using System;

using System.Windows.Forms;
using System.Xml.Serialization;

namespace MemoCommonUpdater.Lib
{
    internal static class ConvUtils
    {

        /// <summary>
        /// Null becomes an empty string; anything else is returned as its own ToString text.
        /// </summary>
        public static string ToString2(object value )
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        public static bool ToBool(object value)
        {
            if (value == null)
            {
                return false;
            }
            try
            {
                string strVal = value.ToString();
                bool dbVal = false;
                // bool.TryParse accepts only "true" or "false" in any letter case, so text such as
                // "1" or "yes" gives false.
                if (!bool.TryParse(strVal, out dbVal))
                {
                    return false;
                }
                return dbVal;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Because the text is parsed, a double 3.7 (text "3.7") gives 0 rather than 3, and
        /// "3000000000" overflows int and also gives 0.
        /// </summary>
        public static int ToInt32(object value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                string strVal = value.ToString();
                int dbVal = 0;
                if (!int.TryParse(strVal, out dbVal))
                {
                    return 0;
                }
                return dbVal;
            }
            catch
            {
                return 0;
            }
        }

        public static float ToFloat(object value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                string strVal = value.ToString();
                float dbVal = 0;
                // float.TryParse without a culture argument reads the text in the current
                // culture's number format.
                if (!float.TryParse(strVal, out dbVal))
                {
                    return 0;
                }
                return dbVal;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Declared with this, so it can also be called as value.ToDecimal() on any object.
        /// </summary>
        public static decimal ToDecimal(this object value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                string strVal = value.ToString();
                decimal dbVal = 0;
                if (!decimal.TryParse(strVal, out dbVal))
                {
                    return 0;
                }
                return dbVal;
            }
            catch
            {
                return 0;
            }
        }


        public static DateTime ToDateTime(object value)
        {
            if (value == null)
            {
                return new DateTime(1900, 1, 1);
            }
            try
            {
                // A DateTime is returned unchanged without a round trip through text.
                if (value is DateTime)
                {
                    return (DateTime)value;
                }
                if (value is string)
                {
                    DateTime dbVal = new DateTime(1900, 1, 1);
                    if (DateTime.TryParse(value.ToString(), out dbVal))
                    {
                        return dbVal;
                    }
                }
                else
                {
                    // Any type other than DateTime or string gets the default date without
                    // attempting a parse.
                    return new DateTime(1900, 1, 1);
                }
            }
            catch
            {
                return new DateTime(1900, 1, 1);
            }

            // Reached when a string fails to parse as a date.
            return new DateTime(1900, 1, 1);
        }

    }
}
