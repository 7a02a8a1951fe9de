using com.belterel.models;
using System;
using System.Drawing;

namespace com.belterel.dal.BelteRelDAL.Daos.FFDb {
    public static class DataMapper {

        /// <summary>
        /// maps to null
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object MapToNull(this string value) {
            if(value == null) {
                return null;
            }

            if(string.IsNullOrWhiteSpace(value)) {
                return null;
            }

            return value;
        }

        /// <summary>
        /// maps to single
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static float MapToSingle(this object field) {
            if(field == DBNull.Value) {
                return 0F;
            }

            return Convert.ToSingle(field);
        }

        /// <summary>
        /// maps to guid
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static Guid MapToGuid(this object field) {

            if(field == null) {
                return Guid.Empty;
            }

            if(field == DBNull.Value) {
                return Guid.Empty;
            }

            if(string.IsNullOrEmpty(field.ToString())) {
                return Guid.Empty;
            }

            return Guid.Parse(field.ToString());
        }

        /// <summary>
        /// maps to string
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string MapToString(this object field) {
            
            if(field == null) {
                return string.Empty;
            }

            if(field == DBNull.Value) {
                return string.Empty;
            }

            return field.ToString();
        }

        /// <summary>
        /// maps to datetime
        /// </summary>
        /// <param name="field"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static DateTime MapToDateTime(this object field, DateTime defaultValue = new DateTime()) {
            try {
                if(field == DBNull.Value) {
                    return defaultValue;
                }

                return (DateTime)field;
            } catch {
                return defaultValue;
            }
        }

        /// <summary>
        /// convert field to date time
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static DateTime MapToDateTime(this object field) {
            return field.MapToDateTime(DateTime.Now);
        }

        /// <summary>
        /// mapt to bool
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static bool MapToBool(this object field) {
            if(field == DBNull.Value) {
                return false;
            }

            bool boolValue;

            if(bool.TryParse(field.ToString(), out boolValue)) {
                return boolValue;
            }

            if(field.ToString() == "1") {
                return true;
            }

            return false;
        }

        /// <summary>
        /// maps to Int
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static int MapToInt(this object field) {
            if(field == DBNull.Value) {
                return 0;
            }

            return Convert.ToInt32(field);
        }

        /// <summary>
        /// maps to long
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static long MapToLong(this object field) {
            if(field == DBNull.Value) {
                return 0;
            }

            return Convert.ToInt64(field);
        }

        /// <summary>
        /// maps to double
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static double MapToDouble(this object field) {

            if(field == null) {
                return 0;
            }

            if(field == DBNull.Value) {
                return 0;
            }

            if (string.IsNullOrWhiteSpace(field.ToString())) {
                return 0;
            }

            return Convert.ToDouble(field);
        }

        /// <summary>
        /// maps to bye array
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static byte[] MapToByteArray(this object field) {
            if(field == DBNull.Value) {
                return null;
            }

            return (byte[])field;
        }

        /// <summary>
        /// maps to color
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static Color MapToColor(this object field) {
            //Ensure correct padding (of 6 digits with leading zeroes if necessary)
            string hexCode = field.MapToInt().ToString("X").PadLeft(6, '0');

            //Get a Color object for the correct colour order
            Color color = System.Drawing.ColorTranslator.FromHtml("#" +
            hexCode.Substring(4, 2) +
            hexCode.Substring(2, 2) +
            hexCode.Substring(0, 2)
            );
            return color;
        }

        /// <summary>
        /// maps value to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(object value) {

            switch(value) {

                case Color _: return Map((Color)value);
                case Guid _: return Map((Guid)value);
                case IPrimaryKey _: return Map((IPrimaryKey)value);
                case string _: return Map((string)value);
                case DateTime _: return Map((DateTime)value);
                case double _: return Map((double)value);
                case bool _: return Map((bool)value);
                case int _: return Map((int)value);
                case long _: return Map((long)value);
                case byte[] _: return Map((byte[])value);
                default: return value ?? DBNull.Value;
            }
        }

        /// <summary>
        /// maps color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static object Map(Color color) {

            string hexCode = 
                color.R.ToString("X2") + 
                color.G.ToString("X2") +
                color.B.ToString("X2");

            hexCode =
                hexCode.Substring(4, 2) +
                hexCode.Substring(2, 2) +
                hexCode.Substring(0, 2);

            return Convert.ToInt32(hexCode, 16);
        }

        /// <summary>
        /// map guid to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(Guid value) {
            if(value == Guid.Empty) {
                return DBNull.Value;
            }

            return value;
        }

        /// <summary>
        /// maps i primary key to dsn instead of object
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(IPrimaryKey value) {
            if(value == null) {
                return DBNull.Value;
            }
            
            if(value.DSN == Guid.Empty) {
                return DBNull.Value;
            }

            return value.DSN;
        }

        /// <summary>
        /// map string to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(string value) {
            if(string.IsNullOrEmpty(value)) {
                return DBNull.Value;
            }

            return value;
        }

        /// <summary>
        /// map string to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fieldSize"></param>
        /// <returns></returns>
        public static object Map(string value, int fieldSize) {
            if(string.IsNullOrEmpty(value)) {
                return DBNull.Value;
            }

            if(value.Length > fieldSize) {
                return value.Substring(0, fieldSize);
            }

            return value;
        }

        /// <summary>
        /// maps datetime to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(this DateTime value) {

            if(value == DateTime.MinValue) {
                return DBNull.Value;
            }

            if(value == DateTime.MaxValue) {
                return DBNull.Value;
            }

            return value;
        }

        /// <summary>
        /// maps double to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(double value) {
            return value;
        }

        /// <summary>
        /// maps bool to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(bool value) {
            return value ? 1 : 0;
        }

        /// <summary>
        /// maps int to "Database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(int value) {
            return value;
        }

        /// <summary>
        /// maps long to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(long value) {
            return value;
        }

        /// <summary>
        /// map byte array to "database value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object Map(byte[] value) {
            if(value == null) {
                return DBNull.Value;
            }

            if(value.Length == 0) {
                return DBNull.Value;
            }

            return value;
        }
    }
}
