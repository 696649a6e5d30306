/*
 * Static data access over a password-protected SQLite file. Every call opens and closes its own
 * connection from GetConnectionString, which is built from the settings path and two configuration
 * values, so no connection is shared between calls. CheckDatabase creates the file, its folder and
 * the Person and Finger tables that the record methods rely on. The record methods build SQL text
 * from table and column names and pass values as positional parameters @0, @1 and so on, typed by
 * GetDbType, with null sent as DBNull; reads return one column-to-value dictionary per row. The
 * type-mapping region converts between SQL Server style type names, DbType values and .NET types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FingerprintReader.Helpers;

namespace FingerprintReader.DataAccess
{
    public static class SqlHelper
    {
        /// <summary>
        /// Key column used by the id-based lookup, update and delete, and the column dropped from
        /// inserts when the key is an identity.
        /// </summary>
        private const string PrimaryKeyField = "_id";
        /// <summary>
        /// {0} is the database file path and {1} the password from GetDatabasePassword.
        /// </summary>
        private const string ConnectionStringFormat = "Data Source={0}; Version=3; Password={1}";

        /// <summary>
        /// Repeatable: an existing file is reused, and CREATE TABLE IF NOT EXISTS leaves existing
        /// tables and their data untouched.
        /// </summary>
        public static void CheckDatabase()
        {
            if (!File.Exists(SettingsHelper.ApplicationDatabasePath))
            {
                FileInfo databaseFile = new FileInfo(SettingsHelper.ApplicationDatabasePath);

                // The folder is created first so the file can be created inside it.
                if (!databaseFile.Directory.Exists)
                {
                    databaseFile.Directory.Create();
                }

                SQLiteConnection.CreateFile(SettingsHelper.ApplicationDatabasePath);
            }

            // Opened with the same connection string, and so the same password, as every later
            // call.
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString()))
            {
                connection.Open();

                // Person rows are keyed by a text _id; DateBirth and DateDeceased are required,
                // and DateSent and the address fields may be null.
                using (var cmd =
                    new SQLiteCommand(
                        "CREATE TABLE IF NOT EXISTS Person (_id TEXT PRIMARY KEY NOT NULL, DateRegistered DATETIME NOT NULL, Name TEXT NOT NULL, Address TEXT NULL, ZipCode TEXT NULL, City TEXT NULL, IsMale BOOL NOT NULL, DateBirth DATETIME NOT NULL, DateDeceased DATETIME NOT NULL, DateSent DATETIME NULL)", connection))
                {
                    cmd.ExecuteNonQuery();
                }

                // Each Finger row belongs to a Person through PersonId; the foreign key declares
                // cascading deletes and key updates.
                using (var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Finger (_id TEXT PRIMARY KEY NOT NULL, PersonId TEXT NOT NULL, Name TEXT NOT NULL, FOREIGN KEY (PersonId) REFERENCES Person(_id) ON DELETE CASCADE ON UPDATE CASCADE)", connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Looks up one row by its _id; FirstOrDefault returns null when no row matches.
        /// </summary>
        public static IDictionary<string, object> GetTableRecord(string tableName, string id)
        {
            return
                GetTableRecords(
                             string.Format("SELECT * FROM [{0}] WHERE [{1}] = @0", tableName, PrimaryKeyField),
                             new List<object> { id })
                    .FirstOrDefault();
        }

        /// <summary>
        /// Same as the id lookup but on any column; when several rows match, only the first one
        /// read is returned. Table and column names go into the SQL text in brackets, and only the
        /// value is a parameter.
        /// </summary>
        public static IDictionary<string, object> GetTableRecord(string tableName, string fieldName, string fieldValue)
        {
            return GetTableRecords(string.Format("SELECT * FROM [{0}] WHERE [{1}] = @0", tableName, fieldName), new List<object> { fieldValue }).FirstOrDefault();
        }

        public static IEnumerable<IDictionary<string, object>> GetTableRecords(string sql, List<object> parameterValues = null)
        {
            var result = new List<IDictionary<string, object>>();

            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString()))
            {
                connection.Open();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameterValues != null)
                    {
                        for (int i = 0; i < parameterValues.Count; i++)
                        {
                            var value = parameterValues[i];
                            // Example: the third value becomes parameter @2.
                            var p = new SQLiteParameter(string.Format("@{0}", i), value);

                            if (value != null)
                            {
                                // Non-null values get their DbType from their .NET type; a type
                                // GetDbType does not list throws ArgumentException before the
                                // query runs.
                                p.DbType = GetDbType(value);
                            }
                            else
                            {
                                // Null is bound as DBNull so the database receives SQL NULL.
                                p.Value = DBNull.Value;
                            }

                            command.Parameters.Add(p);
                        }
                    }

                    using (var reader = command.ExecuteReader())
                    {
                        // Column names are read once from the reader and reused as the keys for
                        // every row.
                        var columnNames =
                            Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();

                        foreach (IDataRecord record in reader)
                        {
                            // SQL NULL comes back as DBNull, not null. ToDictionary throws if the
                            // result has two columns with the same name, such as a join that
                            // selects _id twice without aliases.
                            result.Add(
                                columnNames.ToDictionary(
                                    n => n,
                                    n => record[n]));
                        }

                        reader.Close();
                    }
                }

                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Inserts one row from a column-to-value map. With primaryKeyIsIdentity, the _id entry is
        /// skipped, last_insert_rowid() is appended and the new row id is returned as an int.
        /// Otherwise every entry is inserted and the affected-row count is returned. Null comes
        /// back only for an identity insert whose scalar is null or DBNull.
        /// </summary>
        public static int? InsertRecord(string tableName, bool primaryKeyIsIdentity,
                                        IDictionary<string, object> columnValues)
        {
            // Deferred sequence, enumerated separately for the column list, the placeholders and
            // the values; all three walk the same dictionary in the same order, so column i lines
            // up with @i.
            var queryValues = (!primaryKeyIsIdentity
                                   ? columnValues
                                   : columnValues.Where(c => c.Key != PrimaryKeyField));

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT INTO [{0}]", tableName);

            // Example: {_id: "a", Name: "B"} without identity gives INSERT INTO [Person] ([_id],
            // [Name]) VALUES(@0, @1).
            sb.AppendFormat(
                " ({0})",
                string.Join(
                    ", ",
                    queryValues.Select(
                        c =>
                        "[" + c.Key + "]")));

            // Incremented inside the lambda while string.Join enumerates, numbering the
            // placeholders from @0.
            int valueIndex = 0;
            sb.AppendFormat(
                " VALUES({0})",
                string.Join(
                    ", ",
                    queryValues.Select(p => string.Format("@{0}", valueIndex++))));


            if (primaryKeyIsIdentity)
            {
                // Runs in the same command, so ExecuteScalar below yields the row id generated by
                // this insert.
                sb.Append("; SELECT last_insert_rowid()");
            }

            var result = ExecuteSQL(sb.ToString(), primaryKeyIsIdentity, queryValues.Select(c => c.Value));

            if (primaryKeyIsIdentity && result != null && result != DBNull.Value)
            {
                // last_insert_rowid gives a 64-bit value; Convert.ToInt32 throws OverflowException
                // above Int32.MaxValue.
                return Convert.ToInt32(result);
            }

            if (!primaryKeyIsIdentity)
            {
                // Here result is the boxed row count from ExecuteNonQuery, 1 for a single inserted
                // row.
                return Convert.ToInt32(result);
            }

            return null;
        }

        /// <summary>
        /// Sets every given column except _id on the row whose _id equals id, and returns the
        /// number of rows changed, 0 when none match. An _id entry in columnValues is ignored, so
        /// this cannot change a key.
        /// </summary>
        public static int UpdateRecord(string tableName, string id, IDictionary<string, object> columnValues)
        {
            var queryValues = columnValues.Where(c => c.Key != PrimaryKeyField);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("UPDATE [{0}]", tableName);
            sb.Append(" SET ");

            // string.Join enumerates the Select once, leaving colIndex equal to the number of SET
            // columns; that value is the next free placeholder, used for the id.
            int colIndex = 0;
            sb.Append(
                string.Join(
                    ", ",
                    queryValues.Select(
                        c =>
                        string.Format("[{0}]=@{1}", c.Key, colIndex++))));

            // Example: {Name, City} gives UPDATE [T] SET [Name]=@0, [City]=@1 WHERE [_id] = @2,
            // with values Name, City and id in that order.
            sb.AppendFormat(" WHERE [{0}] = @{1}", PrimaryKeyField, colIndex);

            return Convert.ToInt32(ExecuteSQL(sb.ToString(), false, queryValues.Select(c => c.Value).Concat(new object[] { id })));
        }

        /// <summary>
        /// Returns the number of rows removed, 0 when no row has that _id.
        /// </summary>
        public static int DeleteRecord(string tableName, string id)
        {
            return Convert.ToInt32(ExecuteSQL(string.Format("DELETE FROM [{0}] WHERE [{1}] = @0", tableName, PrimaryKeyField), false, new object[] { id }));
        }

        /// <summary>
        /// Deletes every row whose fieldName column equals fieldValue and returns how many were
        /// removed.
        /// </summary>
        public static int DeleteRecord(string tableName, string fieldName, string fieldValue)
        {
            return Convert.ToInt32(ExecuteSQL(string.Format("DELETE FROM [{0}] WHERE [{1}] = @0", tableName, fieldName), false, new object[] { fieldValue }));
        }

        /// <summary>
        /// Runs sql without parameters on a fresh connection and returns the value from
        /// ExecuteNonQuery.
        /// </summary>
        public static int ExecuteSQL(string sql)
        {
            int numRowsEffected;

            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString()))
            {
                connection.Open();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    numRowsEffected = command.ExecuteNonQuery();
                }

                connection.Close();
            }

            return numRowsEffected;
        }

        public static object ExecuteSQL(string sql, bool returnResult, IEnumerable<object> parameterValues)
        {
            var parameters = new List<SQLiteParameter>();

            // Count() and ElementAt(i) enumerate parameterValues again on each pass, so a deferred
            // sequence is re-evaluated and must yield the same items every time. Example: ("x",
            // null) becomes @0 as a String and @1 as DBNull.
            for (int i = 0; i < parameterValues.Count(); i++)
            {
                var v = parameterValues.ElementAt(i);

                var p = new SQLiteParameter(string.Format("@{0}", i), v);

                if (v != null)
                {
                    p.DbType = GetDbType(v);
                }
                else
                {
                    p.Value = DBNull.Value;
                }

                parameters.Add(p);
            }

            return ExecuteSQL(sql, returnResult, parameters);
        }

        /// <summary>
        /// With returnResult, returns the first column of the first row the command produces, or
        /// null if none; otherwise returns the boxed int from ExecuteNonQuery. Callers convert the
        /// object themselves.
        /// </summary>
        public static object ExecuteSQL(string sql, bool returnResult, IEnumerable<SQLiteParameter> parameters)
        {
            object result = null;

            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString()))
            {
                connection.Open();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    // The parameters are copied to an array and attached before either execute
                    // call.
                    command.Parameters.AddRange(parameters.ToArray());

                    if (returnResult)
                    {
                        result = command.ExecuteScalar();
                    }
                    else
                    {
                        result = command.ExecuteNonQuery();
                    }
                }

                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Built on every call, so a change to the path or to the configuration takes effect on the
        /// next connection.
        /// </summary>
        private static string GetConnectionString()
        {
            return string.Format(ConnectionStringFormat, SettingsHelper.ApplicationDatabasePath, GetDatabasePassword());
        }

        /// <summary>
        /// The password is the Email value followed by the Token value, so a file written under one
        /// pair can be opened again only with the same pair.
        /// </summary>
        private static string GetDatabasePassword()
        {
            return ConfigHelper.GetValue(ConfigurationKey.Email) + ConfigHelper.GetValue(ConfigurationKey.Token);
        }

        #region Static Methods

        /// <summary>
        /// Maps a SQL Server style column type name to a DbType. Matching is exact and
        /// case-sensitive, so "INT" or "nvarchar(50)" throw; the only sized name listed is
        /// "varbinary(max)". Null, whitespace and unknown names throw ArgumentException.
        /// </summary>
        public static DbType GetDbTypeFromColumn(string columnDataType)
        {
            if (!string.IsNullOrWhiteSpace(columnDataType))
            {
                switch (columnDataType)
                {
                    case "bigint":
                        return DbType.Int64;
                    case "binary":
                        return DbType.Binary;
                    case "bit":
                        return DbType.Boolean;
                    case "char":
                        return DbType.String;
                    case "date":
                        return DbType.Date;
                    case "datetime":
                        return DbType.DateTime;
                    case "datetime2":
                        return DbType.DateTime2;
                    case "datetimeoffset":
                        return DbType.DateTimeOffset;
                    case "decimal":
                        return DbType.Decimal;
                    case "varbinary(max)":
                        return DbType.Binary;
                    case "float":
                        return DbType.Double;
                    case "image":
                        return DbType.Binary;
                    case "int":
                        return DbType.Int32;
                    case "money":
                        return DbType.Decimal;
                    // Only nchar maps to StringFixedLength; char maps to String.
                    case "nchar":
                        return DbType.StringFixedLength;
                    case "ntext":
                        return DbType.String;
                    case "numeric":
                        return DbType.Decimal;
                    case "nvarchar":
                        return DbType.String;
                    case "real":
                        return DbType.Single;
                    case "rowversion":
                        return DbType.Binary;
                    case "smalldatetime":
                        return DbType.DateTime;
                    case "smallint":
                        return DbType.Int16;
                    case "smallmoney":
                        return DbType.Decimal;
                    case "sql_variant":
                        return DbType.Object;
                    case "text":
                        return DbType.String;
                    case "time":
                        return DbType.Time;
                    case "timestamp":
                        return DbType.Binary;
                    case "tinyint":
                        return DbType.Byte;
                    case "uniqueidentifier":
                        return DbType.Guid;
                    case "varbinary":
                        return DbType.Binary;
                    case "varchar":
                        return DbType.String;
                    case "xml":
                        return DbType.Xml;
                }
            }

            throw new ArgumentException(string.Format("Column data type '{0}' cannot be converted to a DbType enum", columnDataType), "columnDataType");
        }

        /// <summary>
        /// Matches on the type's full name, so only the listed types map. A Nullable&lt;T&gt; type
        /// has a different full name and throws, but a boxed nullable value arrives as its
        /// underlying type, so GetDbType(object) handles it. Enums, unsigned integers and char
        /// throw.
        /// </summary>
        public static DbType GetDbType(Type type)
        {
            if (type != null)
            {
                switch (type.FullName)
                {
                    case "System.Int64":
                        return DbType.Int64;
                    case "System.Byte[]":
                        return DbType.Binary;
                    case "System.Boolean":
                        return DbType.Boolean;
                    case "System.String":
                        return DbType.String;
                    case "System.DateTime":
                        return DbType.DateTime;
                    case "System.DateTimeOffset":
                        return DbType.DateTimeOffset;
                    case "System.Decimal":
                        return DbType.Decimal;
                    case "System.Double":
                        return DbType.Double;
                    case "System.Int32":
                        return DbType.Int32;
                    case "System.Single":
                        return DbType.Single;
                    case "System.Int16":
                        return DbType.Int16;
                    case "System.Object":
                        return DbType.Object;
                    case "System.TimeSpan":
                        return DbType.Time;
                    case "System.Byte":
                        return DbType.Byte;
                    case "System.Guid":
                        return DbType.Guid;
                    case "System.Xml.Document":
                        return DbType.Xml;
                }
            }

            throw new ArgumentException(string.Format(".Net type '{0}' cannot be converted to a DbType enum", type), "type");
        }

        /// <summary>
        /// Null is rejected because it has no type; the SQL methods above bind DBNull for null
        /// instead of calling this.
        /// </summary>
        public static DbType GetDbType(object value)
        {
            if (value == null)
            {
                throw new ArgumentException(string.Format(".Net type of value '{0}' cannot be converted to a DbType enum", value), "value");
            }

            return GetDbType(value.GetType());
        }

        /// <summary>
        /// Maps a column type name to a .NET type. isNullable only affects value types; string,
        /// byte[] and object are returned unchanged. Example: ("int", true) gives int?, while
        /// ("nvarchar", true) gives string. Unknown, null or whitespace names throw
        /// ArgumentException.
        /// </summary>
        public static Type GetFrameworkType(string columnDataType, bool isNullable)
        {
            if (!string.IsNullOrWhiteSpace(columnDataType))
            {
                switch (columnDataType)
                {
                    case "bigint":
                        return (isNullable ? typeof(long?) : typeof(long));
                    case "binary":
                        return typeof(byte[]);
                    case "bit":
                        return (isNullable ? typeof(bool?) : typeof(bool));
                    case "char":
                        return typeof(string);
                    case "date":
                        return (isNullable ? typeof(DateTime?) : typeof(DateTime));
                    case "datetime":
                        return (isNullable ? typeof(DateTime?) : typeof(DateTime));
                    case "datetime2":
                        return (isNullable ? typeof(DateTime?) : typeof(DateTime));
                    case "datetimeoffset":
                        return (isNullable ? typeof(DateTimeOffset?) : typeof(DateTimeOffset));
                    case "decimal":
                        return (isNullable ? typeof(decimal?) : typeof(decimal));
                    case "varbinary(max)":
                        return typeof(byte[]);
                    case "float":
                        return (isNullable ? typeof(double?) : typeof(double));
                    case "image":
                        return typeof(byte[]);
                    case "int":
                        return (isNullable ? typeof(int?) : typeof(int));
                    case "money":
                        return (isNullable ? typeof(decimal?) : typeof(decimal));
                    case "nchar":
                        return typeof(string);
                    case "ntext":
                        return typeof(string);
                    case "numeric":
                        return (isNullable ? typeof(decimal?) : typeof(decimal));
                    case "nvarchar":
                        return typeof(string);
                    case "real":
                        return (isNullable ? typeof(float?) : typeof(float));
                    case "rowversion":
                        return typeof(byte[]);
                    case "smalldatetime":
                        return (isNullable ? typeof(DateTime?) : typeof(DateTime));
                    case "smallint":
                        return (isNullable ? typeof(short?) : typeof(short));
                    case "smallmoney":
                        return (isNullable ? typeof(decimal?) : typeof(decimal));
                    case "sql_variant":
                        return typeof(object);
                    case "text":
                        return typeof(string);
                    case "time":
                        return (isNullable ? typeof(TimeSpan?) : typeof(TimeSpan));
                    case "timestamp":
                        return typeof(byte[]);
                    case "tinyint":
                        return (isNullable ? typeof(byte?) : typeof(byte));
                    case "uniqueidentifier":
                        return (isNullable ? typeof(Guid?) : typeof(Guid));
                    case "varbinary":
                        return typeof(byte[]);
                    case "varchar":
                        return typeof(string);
                    case "xml":
                        return typeof(string);
                }
            }

            throw new ArgumentException(string.Format("Column data type '{0}' cannot be converted to a .Net Type", columnDataType), "columnDataType");
        }

        /// <summary>
        /// Same mapping as GetFrameworkType but as type-name text, with a trailing "?" for nullable
        /// value types; for example, ("bigint", true) gives "System.Int64?". Type.GetType does not
        /// accept the "?" form.
        /// </summary>
        public static string GetFrameworkTypeString(string columnDataType, bool isNullable)
        {
            if (!string.IsNullOrWhiteSpace(columnDataType))
            {
                switch (columnDataType)
                {
                    case "bigint":
                        return (isNullable ? "System.Int64?" : "System.Int64");
                    case "binary":
                        return "System.Byte[]";
                    case "bit":
                        return (isNullable ? "System.Boolean?" : "System.Boolean");
                    case "char":
                        return "System.String";
                    case "date":
                        return (isNullable ? "System.DateTime?" : "System.DateTime");
                    case "datetime":
                        return (isNullable ? "System.DateTime?" : "System.DateTime");
                    case "datetime2":
                        return (isNullable ? "System.DateTime?" : "System.DateTime");
                    case "datetimeoffset":
                        return (isNullable ? "System.DateTimeOffset?" : "System.DateTimeOffset");
                    case "decimal":
                        return (isNullable ? "System.Decimal?" : "System.Decimal");
                    case "varbinary(max)":
                        return "System.Byte[]";
                    case "float":
                        return (isNullable ? "System.Double?" : "System.Double");
                    case "image":
                        return "System.Byte[]";
                    case "int":
                        return (isNullable ? "System.Int32?" : "System.Int32");
                    case "money":
                        return (isNullable ? "System.Decimal?" : "System.Decimal");
                    case "nchar":
                        return "System.String";
                    case "ntext":
                        return "System.String";
                    case "numeric":
                        return (isNullable ? "System.Decimal?" : "System.Decimal");
                    case "nvarchar":
                        return "System.String";
                    case "real":
                        return (isNullable ? "System.Single?" : "System.Single");
                    case "rowversion":
                        return "System.Byte[]";
                    case "smalldatetime":
                        return (isNullable ? "System.DateTime?" : "System.DateTime");
                    case "smallint":
                        return (isNullable ? "System.Int16?" : "System.Int16");
                    case "smallmoney":
                        return (isNullable ? "System.Decimal?" : "System.Decimal");
                    case "sql_variant":
                        return "System.Object";
                    case "text":
                        return "System.String";
                    case "time":
                        return (isNullable ? "System.TimeSpan?" : "System.TimeSpan");
                    case "timestamp":
                        return "System.Byte[]";
                    case "tinyint":
                        return (isNullable ? "System.Byte?" : "System.Byte");
                    case "uniqueidentifier":
                        return (isNullable ? "System.Guid?" : "System.Guid");
                    case "varbinary":
                        return "System.Byte[]";
                    case "varchar":
                        return "System.String";
                    case "xml":
                        return "System.Xml.Document";
                }
            }

            throw new ArgumentException(string.Format("Column data type '{0}' cannot be converted to a .Net Type", columnDataType), "columnDataType");
        }

        /// <summary>
        /// Maps the listed DbType values back to .NET types, always the non-nullable form. Values
        /// not listed, such as AnsiString, Currency or the unsigned integers, throw
        /// ArgumentException.
        /// </summary>
        public static Type GetFrameworkType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Int64:
                    return typeof(Int64);
                case DbType.Binary:
                    return typeof(byte[]);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.String:
                    return typeof(string);
                case DbType.Date:
                    return typeof(DateTime);
                case DbType.DateTime:
                    return typeof(DateTime);
                case DbType.DateTime2:
                    return typeof(DateTime);
                case DbType.DateTimeOffset:
                    return typeof(DateTimeOffset);
                case DbType.Decimal:
                    return typeof(decimal);
                case DbType.Double:
                    return typeof(double);
                case DbType.Int32:
                    return typeof(Int32);
                case DbType.StringFixedLength:
                    return typeof(string);
                case DbType.Single:
                    return typeof(float);
                case DbType.Int16:
                    return typeof(Int16);
                case DbType.Object:
                    return typeof(object);
                case DbType.Time:
                    return typeof(TimeSpan);
                case DbType.Byte:
                    return typeof(byte);
                case DbType.Guid:
                    return typeof(Guid);
                case DbType.Xml:
                    return typeof(XmlDocument);
            }

            throw new ArgumentException(string.Format("DbType '{0}' cannot be converted to a .Net Type", dbType), "dbType");
        }

        #endregion
    }
}
