/*
 * Extension helpers used across the program, in four groups. Attribute lookup by reflection reads
 * the DBClass and DBProp style metadata. The ToX conversions never throw and return a sentinel
 * value on failure. DateTime and string helpers edit dates and replace text. The rest loads a type
 * by name after loading every DLL from the application directory, serializes a DataSet to escaped
 * XML, and logs exceptions through ExceptionLog. The Log overloads turn any failure into
 * UnableToLogExeption.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Linq.Expressions;
using System.IO;

namespace EllaTix
{
    public static class Extensions
    {
        /// <summary>
        /// Gets a custom attribute on this object by using reflection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(this object o)
        {
            Type type;
            object[] attributes = null;

            if (o is Type)
                type = o as Type;
            else
                type = o.GetType();

            // Checks the runtime type first, then walks up through BaseType until a match is
            // found. The walk stops after typeof(object) is checked or when the type becomes null.
            // Returns the first attribute found, or default(T) (null for attribute classes) when
            // none exists.
            while (type != null && (attributes == null || (attributes.Length == 0 && type != typeof(object))))
            {
                attributes = type.GetCustomAttributes(typeof(T), true);
                type = type.BaseType;
            }

            if (attributes != null && attributes.Length > 0)
                return (T)attributes[0];
            else
                return default(T);
        }

        /// <summary>
        /// Gets attributes on this member of this object by using reflection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static List<T> GetAttributes<T>(this object o)
        {
            List<T> ret = new List<T>();

            object[] attributes;

            // A Type or any plain object uses inherit = true. A PropertyInfo uses inherit = false,
            // so only attributes declared directly on that property count. The result is never
            // null; it is empty when nothing matches.
            if (o is Type)
                attributes = (o as Type).GetCustomAttributes(typeof(T), true);
            else if (o is PropertyInfo)
                attributes = (o as PropertyInfo).GetCustomAttributes(typeof(T), false);
            else
                attributes = o.GetType().GetCustomAttributes(typeof(T), true);

            if (attributes != null && attributes.Length > 0)
                foreach (var attribute in attributes)
                    ret.Add((T)attribute);

            return ret;
        }

        public static string ToStringSafe(this object o)
        {
            try
            {
                // On a null receiver the NullReferenceException is caught and "" is returned.
                return o.ToString();
            }
            catch { }
            return "";
        }
        public static int ToInt(this object o)
        {
            try
            {
                // Convert.ToInt32(null) yields 0. A string such as "3.7" fails here and goes
                // through double, where Convert rounds to the nearest integer and halves go to the
                // even neighbour, so "3.7" gives 4 and "2.5" gives 2. int.MinValue signals
                // failure.
                return Convert.ToInt32(o);
            }
            catch { }
            try
            {
                return Convert.ToInt32(Convert.ToDouble(o));
            }
            catch { }
            return int.MinValue;
        }
        public static uint ToUInt(this object o)
        {
            try
            {
                // 0 is both the failure value and a valid result, so callers cannot tell them
                // apart.
                return Convert.ToUInt32(o);
            }
            catch { }
            try
            {
                return Convert.ToUInt32(Convert.ToDouble(o));
            }
            catch { }
            return 0;
        }
        public static ushort ToUInt16(this object o)
        {
            try
            {
                return Convert.ToUInt16(o);
            }
            catch { }
            try
            {
                return Convert.ToUInt16(Convert.ToDouble(o));
            }
            catch { }
            return 0;
        }
        public static long ToLong(this object o)
        {
            try
            {
                // Has no double fallback, so "3.7" returns long.MinValue rather than 4.
                return Convert.ToInt64(o);
            }
            catch { }
            return long.MinValue;
        }
        public static ulong ToUInt64(this object o)
        {
            try
            {
                return Convert.ToUInt64(o);
            }
            catch { }
            try
            {
                return Convert.ToUInt64(Convert.ToDouble(o));
            }
            catch { }
            return 0;
        }
        public static double ToDouble(this object o)
        {
            try
            {
                return Convert.ToDouble(o);
            }
            catch { }
            return double.MinValue;
        }
        public static decimal ToDecimal(this object o)
        {
            try
            {
                return Convert.ToDecimal(o);
            }
            catch { }
            return decimal.MinValue;
        }
        public static DateTime ToDateTime(this object o)
        {
            try
            {
                // Parses the string form under the current culture; null becomes "" and ends as
                // DateTime.MinValue.
                return DateTime.Parse(o.ToStringSafe());
            }
            catch { }
            return DateTime.MinValue;
        }
        public static bool ToBool(this object o)
        {
            try
            {
                // A numeric 1 becomes true, but the string "1" throws and returns false; only
                // "true" or "false" strings parse.
                return Convert.ToBoolean(o);
            }
            catch { }
            return false;
        }
        public static Guid ToGuid(this object o)
        {
            try
            {
                return Guid.Parse(o.ToStringSafe());
            }
            catch { }
            return Guid.Empty;
        }
        public static DateTime SetTime(this DateTime o, int hour, int minute, int second)
        {
            // Starts from midnight and adds each part, so out-of-range values roll over: hour 25
            // on 1 March gives 2 March 01:00. Milliseconds are dropped.
            DateTime ret = o.Date;
            ret = ret.AddHours(hour);
            ret = ret.AddMinutes(minute);
            ret = ret.AddSeconds(second);
            return ret;
        }
        public static DateTime SetDate(this DateTime o, int year, int month, int day)
        {
            // Keeps hour, minute and second but drops milliseconds and Kind. An invalid date such
            // as 30 February throws ArgumentOutOfRangeException.
            return new DateTime(year, month, day, o.Hour, o.Minute, o.Second);
        }
        public static string ReplaceCaseInsensitive(this string str, string oldValue, string newValue)
        {
            int index = 0;
            string retVal = str;
            int lastindex = retVal.IndexOf(oldValue, StringComparison.InvariantCultureIgnoreCase);
            while (lastindex > -1)
            {
                retVal = retVal.Remove(lastindex, oldValue.Length);
                retVal = retVal.Insert(lastindex, newValue);
                // The search resumes after the inserted text, so a newValue that contains oldValue
                // is not replaced again. For example, "aXbx" with "x" → "yy" gives "ayybyy".
                index = lastindex + newValue.Length;

                lastindex = retVal.IndexOf(oldValue, index, StringComparison.InvariantCultureIgnoreCase);
            }

            return retVal;
        }

        public static Type LoadType(this string _TypeName)
        {
            if (string.IsNullOrEmpty(_TypeName))
                return null;

            // DLLs in the application directory are loaded first, so types from assemblies not yet
            // referenced can be found.
            LoadAssembliesFromBin();

            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // First pass: exact namespace-qualified name in every loaded assembly. Second
                    // pass: simple Name match, where the first assembly in enumeration order wins.
                    // A GetTypes failure in any assembly aborts the whole search with a
                    // TypeLoadException.
                    Type type = asm.GetType(_TypeName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (Exception ex)
                {
                   throw new TypeLoadException("Error Loading Types from Assembly" + asm.FullName, ex);
                }
            }

            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    foreach (var type in asm.GetTypes())
                        if (type.Name == _TypeName)
                        {
                            return type;
                        }
                }
                catch (Exception ex)
                {
                    throw new TypeLoadException("Error Loading Types from Assembly" + asm.FullName, ex);
                }
            }
            return null;
        }

        private static void LoadAssembliesFromBin()
        {
            List<string> references = new List<string>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                references.Add(asm.FullName);
            }

            string[] files = null;

            // RelativeSearchPath is set when the domain probes a subfolder; otherwise the DLLs are
            // read from BaseDirectory.
            if (AppDomain.CurrentDomain.RelativeSearchPath == null)
            {
                files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
            }
            else
            {
                files = Directory.GetFiles(AppDomain.CurrentDomain.RelativeSearchPath, "*.dll");
            }



            foreach (var file in files)
            {
                Assembly asm;
                try
                {
                    asm = Assembly.LoadFile(file);
                }
                catch (BadImageFormatException)
                {
                    // Native or non-.NET DLLs throw BadImageFormatException and are skipped.
                    continue;
                }
                // Names captured before the loop decide which assemblies also get a by-name Load
                // into the current domain.
                if (!references.Contains(asm.FullName))
                    AppDomain.CurrentDomain.Load(asm.FullName);
            }
        }

        public static string GetSelectXML(this DataSet _value)
        {
            // Renames the caller's DataSet and its first table in place, producing
            // <root><Option>…; it needs at least one table. Line breaks are removed and quotes are
            // backslash-escaped in the returned text.
            _value.DataSetName = "root";
            _value.Tables[0].TableName = "Option";

            return _value.GetXml().Replace("\r", "").Replace("\n", "").Replace("'", "\\'").Replace("\"", "\\\"");
        }

        public static string GetSelectXML(this DataTable _value)
        {
            // A table with no DataSet is wrapped in a new one named "root". A table that already
            // belongs to a DataSet keeps that set's name, and every table in the set is
            // serialized.
            if (_value.DataSet == null)
            {
                DataSet ds = new DataSet("root");
                ds.Tables.Add(_value);
            }
            _value.TableName = "Option";
            return _value.DataSet.GetXml().Replace("\r", "").Replace("\n", "").Replace("'", "\\'").Replace("\"", "\\\"");
        }

        /// <summary>
        /// An UnableToLogExeption from Save is passed on as is, not wrapped a second time; any
        /// other failure is wrapped.
        /// </summary>
        public static void Log(this Exception ex)
        {
            try
            {
                ExceptionLog el = new ExceptionLog(ex);
                el.Save();
            }
            catch (UnableToLogExeption ule)
            {
                throw ule;
            }
            catch (Exception ex2)
            {
                throw new UnableToLogExeption(ex2);
            }
        }

        public static void Log(this Exception ex, string message)
        {
            try
            {
                ExceptionLog el = new ExceptionLog(ex);
                // Prefixes the caller's text on its own line: "Saving order" with "Timeout" gives
                // "Saving order\r\nTimeout".
                el.Message = string.Format("{0}\r\n{1}", message, el.Message);
                el.Save();
            }
            catch (UnableToLogExeption ule)
            {
                throw ule;
            }
            catch (Exception ex2)
            {
                throw new UnableToLogExeption(ex2);
            }
        }
    }
}
