/*
 * Formats numbers as file sizes when this object is used as a provider with a format starting
 * "fs", as in String.Format(provider, "{0:fs1}", n). GetFormat hands out this object as the custom
 * formatter. Format scales the value to the largest of gigabytes, megabytes or kilobytes it
 * reaches, in powers of 1024, and can append the unit. Other formats, strings and values that
 * cannot convert to decimal fall back to the argument's own formatting.
 */
using System;

namespace C2Common
{
    public class CFileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string fileSizeFormat = "fs";

        public const decimal OneKiloByte = 1024m;
        public const decimal OneMegaByte = OneKiloByte * OneKiloByte;
        public const decimal OneGigaByte = OneKiloByte * OneMegaByte;

        private Boolean m_bAddUnitTextSuffix;

        public CFileSizeFormatProvider(Boolean bAddUnitTextSuffix)
        {
            m_bAddUnitTextSuffix = bAddUnitTextSuffix;
        }

        #region IFormatProvider Members

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;

            return null;
        }
        #endregion

        #region ICustomFormatter Members

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format == null || !format.StartsWith(fileSizeFormat))
            {
                return defaultFormat(format, arg, formatProvider);
            }

            if (arg is string)
            {
                return defaultFormat(format, arg, formatProvider);
            }

            decimal size;

            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return defaultFormat(format, arg, formatProvider);
            }

            // Example: 1572864 is at least 1048576, so it becomes 1.5 with "MB". A value under
            // 1024 stays unscaled with " B", whose leading space makes it two characters like the
            // other units.
            string suffix;
            if (size >= OneGigaByte)
            {
                size /= OneGigaByte;
                suffix = "GB";
            }
            else if (size >= OneMegaByte)
            {
                size /= OneMegaByte;
                suffix = "MB";
            }
            else if (size >= OneKiloByte)
            {
                size /= OneKiloByte;
                suffix = "kB";
            }
            else
            {
                suffix = " B";
            }

            // The digits after "fs" become the decimal places of an N format, with two as the
            // default. So "fs" on 1572864 gives "1.50MB" and "fs1" gives "1.5MB" in an English
            // culture.
            string precision = format.Substring(fileSizeFormat.Length);
            if (String.IsNullOrEmpty(precision)) precision = "2";
            if (!m_bAddUnitTextSuffix)
                suffix = "";

            return String.Format("{0:N" + precision + "}{1}", size, suffix);

        }

        private static string defaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                return formattableArg.ToString(format, formatProvider);
            }
            return arg != null ? arg.ToString() : String.Empty;
        }
        #endregion
    }
}
