using System;

namespace EllaTix
{
    /// <summary>
    /// The database systems a DBMethod can carry a body for.
    /// </summary>
    public enum DBMS
    {
        MSSQL,
        SQLServer2008,
        SQLite
    }

    /// <summary>
    /// Maps a BaseDBObject class to its table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class DBClassAttribute : Attribute
    {
        public string TableName { get; private set; }

        public DBClassAttribute(string tableName)
        {
            TableName = tableName;
        }
    }

    /// <summary>
    /// Maps a property of a BaseDBObject to a column of its table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DBPropAttribute : Attribute
    {
        public string ColumnName { get; private set; }
        public bool IsPrimaryKey { get; set; }
        public int MaxLength { get; set; }
        public bool AllowNull { get; set; }

        public DBPropAttribute(string columnName)
        {
            ColumnName = columnName;
        }
    }

    /// <summary>
    /// Names the table and column a property refers to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DBForeignKeyAttribute : Attribute
    {
        public string TableName { get; private set; }
        public string ColumnName { get; private set; }

        public DBForeignKeyAttribute(string tableName, string columnName)
        {
            TableName = tableName;
            ColumnName = columnName;
        }
    }

    /// <summary>
    /// Names a stored query (BaseDBMethod). Without a body for the database in use it is called as a stored procedure of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class DBMethodAttribute : Attribute
    {
        public string Name { get; private set; }

        public DBMethodAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// The SQL of a stored query for one database system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class DBMethodBodyAttribute : Attribute
    {
        public DBMS DBMS { get; private set; }
        public string Body { get; private set; }

        public DBMethodBodyAttribute(DBMS dbms, string body)
        {
            DBMS = dbms;
            Body = body;
        }
    }

    /// <summary>
    /// A parameter of a stored query, bound as @Name from the member of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class DBMethodParamAttribute : Attribute
    {
        public string Name { get; private set; }
        public Type Type { get; private set; }

        public DBMethodParamAttribute(string name, Type type)
        {
            Name = name;
            Type = type;
        }
    }
}
