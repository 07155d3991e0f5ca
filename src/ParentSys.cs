/*
 * Null-tolerant converters from loosely typed values, such as reader fields, parameter values or
 * config strings, to common types. Each converter returns its default for null, for DBNull and for
 * any value whose text fails to parse, so no conversion throws. The one-argument overloads pass a
 * sentinel default: the type's MinValue, null or false.
 */
using System;


namespace JalmeRel {
    /// <summary>
    /// 繼承中心
    /// </summary>
    public class ParentSys {
        public ParentSys() { }

        /// <summary>
        /// int.MinValue marks a missing or unparsable value, so callers must test for it rather
        /// than for 0.
        /// </summary>
        public static int ToInt32(object Value) { return ToInt32(Value, int.MinValue); }

        public static Int64 ToInt64(object Value) { return ToInt64(Value, Int64.MinValue); }

        public static double ToDouble(object Value) { return ToDouble(Value, double.MinValue); }

        public static DateTime ToDateTime(object Value) { return ToDateTime(Value, DateTime.MinValue); }

        public static string ToString(object Value) { return ToString(Value, null); }

        public static bool ToBoolean(object Value) { return ToBoolean(Value, false); }

        public static int ToInt32(object Value, int Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                // Parses the value's text with the current culture: "12" gives 12, while "12.5",
                // "abc" or a number beyond the int range give Default.
                return int.Parse(Value.ToString());
            } catch { return Default; }
        }

        public static Int64 ToInt64(object Value, Int64 Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                return Int64.Parse(Value.ToString());
            } catch { return Default; }
        }

        public static double ToDouble(object Value, double Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                return double.Parse(Value.ToString());
            } catch { return Default; }
        }

        public static DateTime ToDateTime(object Value, DateTime Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                // Parses the text form, so a DateTime value passes through its default string and
                // any fraction of a second not shown there is lost.
                return DateTime.Parse(Value.ToString());
            } catch { return Default; }
        }

        public static DateTimeOffset ToDateTimeOffset(object Value, DateTimeOffset Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;

                DateTimeOffset Parsed = Default;
                // TryParse avoids an exception, and text that is not a valid date and time returns
                // Default.
                if (DateTimeOffset.TryParse(Value.ToString(), out Parsed))
                    return Parsed;
                else
                    return Default;
            } catch { return Default; }
        }

        /// <summary>
        /// Nullable variant, so ToDateTimeOffset(x, null) yields null for missing or bad input.
        /// </summary>
        public static DateTimeOffset? ToDateTimeOffset(object Value, DateTimeOffset? Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;

                DateTimeOffset Parsed = DateTimeOffset.MinValue;

                if (DateTimeOffset.TryParse(Value.ToString(), out Parsed)) {
                    return Parsed;
                }
                return Default;
            } catch { return Default; }
        }



        public static string ToString(object Value, string Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                return Value.ToString();
            } catch { return Default; }
        }

        public static bool ToBoolean(object Value, bool Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                // bool.Parse accepts only True or False in any letter case, with surrounding
                // spaces allowed; "1" or "yes" give Default.
                return bool.Parse(Value.ToString());
            } catch { return Default; }
        }

        public static byte[] ToBytes(object Value) { return ToBytes(Value, null); }

        public static byte[] ToBytes(object Value, byte[] Default) {
            try {
                if (Value == null || Convert.IsDBNull(Value))
                    return Default;
                // A cast, not a conversion: only an actual byte[] passes, and anything else fails
                // the cast and returns Default.
                return (byte[])Value;
            } catch { return Default; }
        }

    }
}
