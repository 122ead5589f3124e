/*
 * Maps attributed classes to tables and rows by reflection. DBMap builds the column list and key
 * for each type once and caches it. Save, ForceInsert, Delete and the Load methods turn that map
 * into parameterized SQL, using the provider's quoting and parameter names derived from column
 * names. DBColumn converts each value in both directions and keeps the rule that MinValue
 * sentinels stand for NULL. Every statement goes through Database on the provider current for the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace EllaTix
{
    /// <summary>
    /// A record of the table named by the class's [DBClass]; its columns are the [DBProp] properties.
    /// A key of Int64.MinValue marks an object not yet stored: Save inserts it and takes the new key, else it updates.
    /// MinValue numbers and dates are stored as NULL and NULL loads back as MinValue.
    /// </summary>
    public abstract class BaseDBObject
    {
        /// <summary>
        /// Marks an object that carries changes still to be sent on; a class that keeps it in its table maps it with [DBProp].
        /// </summary>
        public virtual bool IsDirty { get; set; }

        #region Save / Delete

        /// <summary>
        /// A new object is inserted without its key column and then receives the generated key. Any
        /// other object has its non-key columns updated by key.
        /// </summary>
        public virtual void Save()
        {
            DBMap map = DBMap.Get(GetType());
            if (map.IsNew(this))
                Insert(map, false);
            else
                Update(map);
        }

        /// <summary>
        /// Inserts this object with the key it already has.
        /// </summary>
        public virtual void ForceInsert()
        {
            // The key column is written as it stands and no identity is read back. A key of
            // MinValue would therefore be sent as NULL.
            Insert(DBMap.Get(GetType()), true);
        }

        public virtual void Delete()
        {
            DBMap map = DBMap.Get(GetType());
            // An object that was never stored has no row, so nothing is sent to the database.
            if (map.IsNew(this))
                return;
            DBProvider provider = Database.DefaultProvider;
            string sql = string.Format("DELETE FROM {0} WHERE {1} = @{2};", provider.QuoteName(map.Table), provider.QuoteName(map.Key.Column), ParamName(map.Key.Column));
            Database.ExecuteNonQuery(sql, CommandType.Text, Database.GetParameter(ParamName(map.Key.Column), map.Key.GetDBValue(this)));
        }

        void Insert(DBMap map, bool withKey)
        {
            DBProvider provider = Database.DefaultProvider;
            // When withKey is false, the key column is left out so that the database generates its
            // value.
            List<DBColumn> columns = map.Columns.Where(c => withKey || c != map.Key).ToList();
            List<DbParameter> parameters = columns.Select(c => Database.GetParameter(ParamName(c.Column), c.GetDBValue(this))).ToList();

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("INSERT INTO {0} ({1}) VALUES ({2});", provider.QuoteName(map.Table),
                string.Join(", ", columns.Select(c => provider.QuoteName(c.Column))),
                string.Join(", ", columns.Select(c => "@" + ParamName(c.Column))));

            if (withKey)
            {
                Database.ExecuteNonQuery(sql.ToString(), CommandType.Text, parameters.ToArray());
                return;
            }

            // The identity query runs in the same batch and connection as the INSERT. The INSERT
            // returns no result set, so ExecuteScalar returns the new key: SCOPE_IDENTITY on SQL
            // Server, last_insert_rowid on SQLite.
            sql.Append(" ").Append(provider.IdentitySelect);
            object id = Database.ExecuteScalar(sql.ToString(), parameters.ToArray());
            // SetFromDB converts the returned key to the key property's type, for example Int64 to
            // int. A key property without a setter stays unchanged.
            map.Key.SetFromDB(this, id);
        }

        void Update(DBMap map)
        {
            DBProvider provider = Database.DefaultProvider;
            List<DBColumn> columns = map.Columns.Where(c => c != map.Key).ToList();
            // The parameters include the key column, because the WHERE clause binds it. The SET
            // list takes only the non-key columns.
            List<DbParameter> parameters = map.Columns.Select(c => Database.GetParameter(ParamName(c.Column), c.GetDBValue(this))).ToList();

            string sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @{3};", provider.QuoteName(map.Table),
                string.Join(", ", columns.Select(c => provider.QuoteName(c.Column) + " = @" + ParamName(c.Column))),
                provider.QuoteName(map.Key.Column), ParamName(map.Key.Column));
            Database.ExecuteNonQuery(sql, CommandType.Text, parameters.ToArray());
        }

        static string ParamName(string column)
        {
            // Replaces every character that is not a letter or digit with an underscore, so "Order
            // Date" becomes @Order_Date. Columns must therefore still differ after this mapping.
            return new string(column.Select(ch => char.IsLetterOrDigit(ch) ? ch : '_').ToArray());
        }

        #endregion

        #region Load

        public static T Load<T>(long id)
        {
            DBMap map = DBMap.Get(typeof(T));
            DBProvider provider = Database.DefaultProvider;
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = @{2};", provider.QuoteName(map.Table), provider.QuoteName(map.Key.Column), ParamName(map.Key.Column));
            // Returns the first matching row, or default(T), which is null for a class, when no
            // row matches.
            return Load<T>(Database.ExecuteTable(sql, CommandType.Text, Database.GetParameter(ParamName(map.Key.Column), id))).FirstOrDefault();
        }

        public static List<T> LoadAll<T>()
        {
            DBMap map = DBMap.Get(typeof(T));
            return Load<T>(Database.ExecuteTable(string.Format("SELECT * FROM {0};", Database.DefaultProvider.QuoteName(map.Table)), CommandType.Text));
        }

        public static List<T> LoadByForeignKey<T>(string column, object value)
        {
            DBMap map = DBMap.Get(typeof(T));
            // The column is matched case-insensitively, but the mapped spelling is the one written
            // into the SQL.
            DBColumn col = map.Columns.FirstOrDefault(c => string.Equals(c.Column, column, StringComparison.OrdinalIgnoreCase));
            if (col == null)
                throw new ArgumentException(string.Format("{0} has no column {1}", map.Table, column));

            DBProvider provider = Database.DefaultProvider;
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = @{2};", provider.QuoteName(map.Table), provider.QuoteName(col.Column), ParamName(col.Column));
            // The value passes through ToDBValue, so enums are compared as numbers. A sentinel or
            // null value becomes NULL, and under SQL rules "= NULL" matches no row.
            return Load<T>(Database.ExecuteTable(sql, CommandType.Text, Database.GetParameter(ParamName(col.Column), DBColumn.ToDBValue(value))));
        }

        /// <summary>
        /// Makes one object per row. Objects are made by their parameterless constructor where they have one
        /// (so field initializers run), else without a constructor; each [DBProp] property is then set from its column.
        /// </summary>
        public static List<T> Load<T>(DataTable table)
        {
            List<T> list = new List<T>();
            if (table == null)
                return list;

            DBMap map = DBMap.Get(typeof(T));
            // Non-public parameterless constructors count too.
            ConstructorInfo ctor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            foreach (DataRow row in table.Rows)
            {
                // GetUninitializedObject leaves every field zero or null and skips field
                // initializers.
                object o = ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(typeof(T));
                foreach (DBColumn c in map.Columns)
                {
                    // A mapped column missing from the result keeps whatever value the
                    // construction left in the property.
                    if (table.Columns.Contains(c.Column))
                        c.SetFromDB(o, row[c.Column]);
                }
                list.Add((T)o);
            }
            return list;
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Holds the mapping of one type: table name, columns in the order reflection returned the
        /// properties, and the key column. Each map is built once per type and shared by all
        /// callers.
        /// </summary>
        internal class DBMap
        {
            static readonly Dictionary<Type, DBMap> _Maps = new Dictionary<Type, DBMap>();

            public string Table;
            public List<DBColumn> Columns = new List<DBColumn>();
            public DBColumn Key;

            public static DBMap Get(Type type)
            {
                // The lock covers both lookup and build, because Dictionary is not safe for
                // concurrent writes. Concurrent first calls therefore build a single map.
                lock (_Maps)
                {
                    DBMap map;
                    if (!_Maps.TryGetValue(type, out map))
                    {
                        map = new DBMap();
                        DBClassAttribute dbClass = type.GetAttribute<DBClassAttribute>();
                        if (dbClass == null)
                            throw new InvalidOperationException(type.FullName + " has no DBClass attribute");
                        map.Table = dbClass.TableName;

                        foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            DBPropAttribute prop = (DBPropAttribute)Attribute.GetCustomAttribute(pi, typeof(DBPropAttribute), true);
                            // When two properties name the same column, the first one reflection
                            // returns is kept. If several are marked as primary key, the last one
                            // found becomes Key.
                            if (prop == null || map.Columns.Any(c => c.Column == prop.ColumnName))
                                continue;
                            DBColumn col = new DBColumn { Column = prop.ColumnName, Property = pi };
                            map.Columns.Add(col);
                            if (prop.IsPrimaryKey)
                                map.Key = col;
                        }
                        if (map.Key == null)
                            throw new InvalidOperationException(type.FullName + " has no primary key DBProp");
                        _Maps[type] = map;
                    }
                    return map;
                }
            }

            /// <summary>
            /// An object is new when its key is null or its type's MinValue. A long key of 0 is not
            /// new, so Save would update it.
            /// </summary>
            public bool IsNew(object o)
            {
                object key = Key.Property.GetValue(o, null);
                return key == null || IsNullValue(key);
            }
        }

        internal class DBColumn
        {
            public string Column;
            public PropertyInfo Property;

            public object GetDBValue(object o)
            {
                return ToDBValue(Property.GetValue(o, null));
            }

            public void SetFromDB(object o, object value)
            {
                // Read-only properties, such as computed getters, are skipped silently.
                if (Property.CanWrite)
                    Property.SetValue(o, FromDBValue(value, Property.PropertyType), null);
            }

            /// <summary>
            /// MinValue numbers and dates are NULL in the database; enums are stored as numbers.
            /// </summary>
            public static object ToDBValue(object value)
            {
                // For example, int.MinValue and DateTime.MinValue become DBNull, and an enum
                // holding 3 becomes 3L.
                if (value == null || IsNullValue(value))
                    return DBNull.Value;
                if (value is Enum)
                    return Convert.ToInt64(value);
                return value;
            }

            public static object FromDBValue(object value, Type type)
            {
                // NULL becomes null for reference and Nullable types. Value types get their
                // sentinel instead: an int property receives int.MinValue and a bool receives
                // false.
                Type underlying = Nullable.GetUnderlyingType(type);
                if (value == null || value is DBNull)
                {
                    if (underlying != null || !type.IsValueType)
                        return null;
                    return NullValue(type);
                }
                if (underlying != null)
                    type = underlying;

                // A value that already has the target type is returned unchanged. The cases below
                // handle values that arrive as text or as another numeric type.
                if (type.IsInstanceOfType(value))
                    return value;
                // An enum stored as text is parsed by name. Any other value is first converted to
                // the enum's underlying type, so a long 2 becomes an int-backed enum member 2.
                if (type.IsEnum)
                    return Enum.ToObject(type, value is string ? Enum.Parse(type, (string)value) : Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
                if (type == typeof(DateTime))
                    return value is string ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                // Text "1" is true. Other text goes to bool.Parse, which accepts "True" or "false"
                // in any case.
                if (type == typeof(bool))
                    return value is string ? ((string)value == "1" || bool.Parse((string)value)) : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                // A byte array is passed to the Guid constructor, which needs 16 bytes. Any other
                // value is parsed from its text form.
                if (type == typeof(Guid))
                    return value is byte[] ? new Guid((byte[])value) : Guid.Parse(value.ToString());
                if (type == typeof(TimeSpan))
                    return TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
                if (type == typeof(string))
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                if (type == typeof(byte[]) && value is string)
                    return Encoding.UTF8.GetBytes((string)value);
                // Everything else uses Convert.ChangeType, for example long 5 to int 5. A value
                // outside the target's range throws OverflowException.
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Only these seven types have a sentinel. Every other value, including an enum or bool, is
        /// never treated as NULL.
        /// </summary>
        internal static bool IsNullValue(object value)
        {
            if (value is long) return (long)value == long.MinValue;
            if (value is int) return (int)value == int.MinValue;
            if (value is short) return (short)value == short.MinValue;
            if (value is double) return (double)value == double.MinValue;
            if (value is float) return (float)value == float.MinValue;
            if (value is decimal) return (decimal)value == decimal.MinValue;
            if (value is DateTime) return (DateTime)value == DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Mirrors IsNullValue when loading NULL. Other value types get their default through
        /// Activator, such as false or Guid.Empty.
        /// </summary>
        static object NullValue(Type type)
        {
            if (type == typeof(long)) return long.MinValue;
            if (type == typeof(int)) return int.MinValue;
            if (type == typeof(short)) return short.MinValue;
            if (type == typeof(double)) return double.MinValue;
            if (type == typeof(float)) return float.MinValue;
            if (type == typeof(decimal)) return decimal.MinValue;
            if (type == typeof(DateTime)) return DateTime.MinValue;
            return Activator.CreateInstance(type);
        }

        #endregion
    }
}
