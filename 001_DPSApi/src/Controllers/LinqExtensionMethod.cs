/*
 * Turns HL7 date/time values into nullable DateTime, plus reflection helpers that get or set a
 * property by name. It handles the NHapi v2.3.1, v2.7 and v2.8 datatypes, and plain strings. Each
 * datatype overload returns null for a null value or a year before 1900 and otherwise builds a
 * DateTime from the parsed components. If that build throws, it falls back to GetDatetime on the
 * raw string, which keeps only the date part at midnight.
 */
using Models;
using NHapi.Base.Model;
using NHapi.Base.Model.Primitive;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace DPSApi.Controllers
{
    public static class LinqExtensionMethod
    {
        public static DateTime? Parse2Date(this NHapi.Model.V28.Datatype.DTM dtm)
        {
            try
            {
                // An out-of-range component, such as day 31 in April or hour 25, makes the
                // constructor throw and sends control to the string fallback.
                return dtm == null || dtm.Year < 1900
                    ? (DateTime?)null
                    : new DateTime(dtm.Year, dtm.Month, dtm.Day, dtm.Hour, dtm.Minute, dtm.Second);
            }
            catch (Exception ex)
            {
                // The fallback ignores the time, so a value with a valid date but a bad hour comes
                // back as that date at 00:00:00.
                return GetDatetime(dtm.Value);
            }
        }

        public static DateTime? Parse2Date(this NHapi.Model.V28.Datatype.DT dtm)
        {
            try
            {
                return dtm == null || dtm.Year < 1900
                    ? (DateTime?)null
                   : new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0);
            }
            catch (Exception ex)
            {
                return GetDatetime(dtm.Value);
            }
        }
        public static DateTime? Parse2Date(this NHapi.Model.V27.Datatype.DTM dtm)
        {
            try
            {
                if (dtm == null || dtm.Year < 1900)
                {
                    return null;
                }

                // Unlike the v2.8 version, an out-of-range month or day is replaced by 1 (month 0
                // becomes January). A date like February 30 still throws, and the fallback then
                // also yields null.
                var month = IsMonth(dtm.Month) ? dtm.Month : 1;
                var day = IsDay(dtm.Day) ? dtm.Day : 1;

                return new DateTime(dtm.Year, month, day, dtm.Hour, dtm.Minute, dtm.Second);
            }
            catch (Exception ex)
            {
                return GetDatetime(dtm.Value);
            }

            // Local functions may be declared after the return statements; they are only used for
            // the month and day checks above.
            bool IsDay(int dayInt) => dayInt > 0 && dayInt < 32;
            bool IsMonth(int monthInt) => monthInt > 0 && monthInt < 13;
        }

        /// <summary>
        /// An exact match with the invariant culture and DateTimeStyles.None, so surrounding
        /// whitespace or any other layout fails.
        /// </summary>
        public static bool TryParseDateTimeByFormat(string date, string format, out DateTime output)
        {
            return DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out output);
        }

        public static DateTime? Parse2Date(this NHapi.Model.V27.Datatype.DT dtm)
        {
            try
            {
                return dtm == null || dtm.Year < 1900
                    ? (DateTime?)null
                   : new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0);
            }
            catch (Exception ex)
            {
                return GetDatetime(dtm.Value);
            }
        }

        public static DateTime? Parse2Date(this NHapi.Model.V231.Datatype.TS dtm)
        {
            try
            {
                // TS wraps its value in TimeOfAnEvent; the same null, year and fallback rules
                // apply to that component.
                return dtm == null || dtm.TimeOfAnEvent.Year < 1900
                    ? (DateTime?)null
                    : new DateTime(dtm.TimeOfAnEvent.Year, dtm.TimeOfAnEvent.Month, dtm.TimeOfAnEvent.Day, dtm.TimeOfAnEvent.Hour, dtm.TimeOfAnEvent.Minute, dtm.TimeOfAnEvent.Second);
            }
            catch (Exception ex)
            {
                return GetDatetime(dtm.TimeOfAnEvent.Value);
            }
        }


        public static DateTime? Parse2Date(this NHapi.Model.V231.Datatype.DT dtm)
        {
            try
            {
                return dtm == null || dtm.Year < 1900
                    ? (DateTime?)null
                    : new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0);
            }
            catch (Exception ex)
            {
                return GetDatetime(dtm.Value);
            }
        }

        public static DateTime? Parse2Date(this string dtm)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(dtm))
                {
                    return null;
                }
                DateTime date = DateTime.MinValue;
                // Replacing every "T" turns "2024-03-05T14:30:00" into "2024-03-05 14:30:00".
                // Fractional seconds or an offset break the exact format and give null.
                if (!TryParseDateTimeByFormat(dtm.Replace("T"," "), "yyyy-MM-dd HH:mm:ss", out date))
                {
                    return null;
                }

                return date;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the first eight characters as yyyyMMdd and ignores the rest; hour, minute and
        /// second stay 0.
        /// </summary>
        public static DateTime? GetDatetime(string studyDate)
        {
            DateTime? date;
            if (string.IsNullOrWhiteSpace(studyDate) || studyDate.Length < 8)
            {
                return null;
            }
            else
            {
                // From here on, any string that fails to parse yields null as well.
                date = null;
                try
                {
                    var year = studyDate.Substring(0, 4);
                    var month = studyDate.Substring(4, 2);
                    // The day takes the two digits after position 6, so "20240305" and
                    // "20240305143000" both give day 5.
                    var day = studyDate.Substring(6, 2);

                    var yearInt = 0;
                    var monthInt = 0;
                    var dayInt = 0;

                    var hourInt = 0;
                    var minuteInt = 0;
                    var secondInt = 0;

                    // A non-numeric piece returns null before any DateTime is built.
                    if (!int.TryParse(year, out yearInt) ||
                        !int.TryParse(month, out monthInt) ||
                        !int.TryParse(day, out dayInt))
                    {
                        return date;
                    }
                    try
                    {
                        // An impossible date such as "20240230" makes the constructor throw, and
                        // the inner catch returns null.
                        date = new DateTime(yearInt, monthInt, dayInt, hourInt, minuteInt, secondInt);
                    }
                    catch
                    {
                        return date;
                    }
                }
                catch (Exception ex)
                {
                }

                return date;
            }
        }

        /// <summary>
        /// Uses the runtime type's public property with that exact name. It returns null both when
        /// the property is missing and when its value is null; a null obj throws at GetType.
        /// </summary>
        public static object GetPropertyValue(this object obj, string name)
        {
            PropertyInfo prop = obj.GetType().GetProperty(name);
            if (prop != null)
            {
                return prop.GetValue(obj, null);
            }
            return null;
        }
        /// <summary>
        /// A name with no matching public property is silently ignored; a value of the wrong type
        /// makes SetValue throw.
        /// </summary>
        public static void SetPropertyValue(this object obj, string name, object value)
        {
            PropertyInfo prop = obj.GetType().GetProperty(name);
            if (prop != null)
            {
                prop.SetValue(obj, value, null);
            }
        }
    }
}
