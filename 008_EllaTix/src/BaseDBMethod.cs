/*
 * Runs a derived query class against the current provider. GetSql picks a SQL body from the
 * class's attributes or falls back to a stored procedure name, and GetParameters reads the
 * attributed members by reflection. Execute, ToDataTable and ToScalarValue pass both to Database,
 * so every call reads the members' current values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace EllaTix
{
    /// <summary>
    /// A stored query: the derived class carries [DBMethod(name)], a [DBMethodBody] per database system and a
    /// [DBMethodParam] on each member bound as @Name. Without a body for the provider in use, SQL Server calls the
    /// stored procedure of the DBMethod's name.
    /// </summary>
    public abstract class BaseDBMethod
    {
        protected int Execute()
        {
            CommandType type;
            string sql = GetSql(out type);
            return Database.ExecuteNonQuery(sql, type, GetParameters());
        }

        protected DataTable ToDataTable()
        {
            CommandType type;
            string sql = GetSql(out type);
            return Database.ExecuteTable(sql, type, GetParameters());
        }

        /// <summary>
        /// Takes the first cell of the first row. An empty result or a NULL cell gives default(T),
        /// such as 0 for int rather than the MinValue that Load uses. Anything else goes through
        /// FromDBValue: for example, a long 5 from SQLite becomes the int 5 through
        /// Convert.ChangeType.
        /// </summary>
        protected T ToScalarValue<T>()
        {
            DataTable dt = ToDataTable();
            if (dt.Rows.Count == 0 || dt.Columns.Count == 0)
                return default(T);
            object value = dt.Rows[0][0];
            if (value == null || value is DBNull)
                return default(T);
            return (T)BaseDBObject.DBColumn.FromDBValue(value, typeof(T));
        }

        string GetSql(out CommandType type)
        {
            Type me = GetType();
            DBProvider provider = Database.DefaultProvider;
            List<DBMethodBodyAttribute> bodies = me.GetCustomAttributes(typeof(DBMethodBodyAttribute), false).Cast<DBMethodBodyAttribute>().ToList();

            DBMethodBodyAttribute body;
            // SQLite accepts only a SQLite body. Every other provider prefers a SQLServer2008 body
            // and then an MSSQL one.
            if (provider.DBMS == DBMS.SQLite)
                body = bodies.FirstOrDefault(b => b.DBMS == DBMS.SQLite);
            else
                body = bodies.FirstOrDefault(b => b.DBMS == DBMS.SQLServer2008) ?? bodies.FirstOrDefault(b => b.DBMS == DBMS.MSSQL);

            type = CommandType.Text;
            if (body != null)
                return body.Body;

            DBMethodAttribute method = (DBMethodAttribute)Attribute.GetCustomAttribute(me, typeof(DBMethodAttribute), false);
            // Without a DBMethod attribute, the class name itself is used as the procedure name.
            string name = method != null ? method.Name : me.Name;
            // SQLite has no stored procedures, so a SQLite connection with no body cannot fall
            // back and throws.
            if (provider.DBMS == DBMS.SQLite)
                throw new InvalidOperationException(string.Format("DBMethod {0} has no SQLite body", name));
            type = CommandType.StoredProcedure;
            return name;
        }

        DbParameter[] GetParameters()
        {
            List<DbParameter> list = new List<DbParameter>();
            Type me = GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            // Each DBMethodParam on a member, inherited ones included, adds one parameter named by
            // the attribute rather than by the member. ToDBValue turns MinValue sentinels into
            // NULL and enums into Int64.
            foreach (MemberInfo member in me.GetProperties(flags).Cast<MemberInfo>().Concat(me.GetFields(flags)))
            {
                foreach (DBMethodParamAttribute param in member.GetCustomAttributes(typeof(DBMethodParamAttribute), true))
                    list.Add(Database.GetParameter(param.Name, BaseDBObject.DBColumn.ToDBValue(GetValue(member))));
            }

            foreach (DBMethodParamAttribute param in me.GetCustomAttributes(typeof(DBMethodParamAttribute), false))
            {
                // A class-level parameter looks for a property of that name before a field. When
                // neither exists, NULL is bound.
                MemberInfo member = (MemberInfo)me.GetProperty(param.Name, flags) ?? me.GetField(param.Name, flags);
                list.Add(Database.GetParameter(param.Name, member == null ? DBNull.Value : BaseDBObject.DBColumn.ToDBValue(GetValue(member))));
            }
            return list.ToArray();
        }

        object GetValue(MemberInfo member)
        {
            PropertyInfo pi = member as PropertyInfo;
            // Members come only from GetProperties and GetFields, so anything that is not a
            // property is a field.
            return pi != null ? pi.GetValue(this, null) : ((FieldInfo)member).GetValue(this);
        }
    }
}
