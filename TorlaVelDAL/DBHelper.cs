using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Data.Odbc;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;

using System.Text;

namespace TorlaVelDAL
{
    /// <summary>
    /// This class will be used to interact with the database. 
    /// It dynamically generates single CRUD statement using reflection against T Type. 
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Connection string used by the CRUD methods and by both public testConnection overloads;
        /// constructors and InitializeConnection set it, and each executor opens a new connection
        /// from it per call.
        /// </summary>
        public string connectionString { get; set; }
        /// <summary>
        /// Read only by customQuery and by getMultipleRecord when isExternalConnection is true; it
        /// pairs with engineThirdParty, and the engine-first constructor sets only this pair.
        /// </summary>
        public string connectionStringThirdParty { get; set; }
        /// <summary>
        /// Engine for connectionString: it picks the provider branch in every executor, the SQL
        /// dialect in the value formatters, and the static parameter list that setDBValue fills
        /// while a statement is built.
        /// </summary>
        public SQLEngine engine { get; set; }
        /// <summary>
        /// Engine paired with connectionStringThirdParty; customQuery also passes it to
        /// getStatement, so its where-clause parameters land in that engine's list.
        /// </summary>
        public SQLEngine engineThirdParty { get; set; }
        public string server { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public int port { get; set; }
        public string trustedConnection { get; set; }
        public string connectionTimeout { get; set; }
        public string persistSecurityInfo { get; set; }

        /// <summary>
        /// Returns 0 when both inputs are accepted and -1 otherwise. The connection part scores 1
        /// or -1, the engine part scores 2 or -2, and only the sum 3 counts as success.
        /// </summary>
        public int InitializeConnection(string connectionString, SQLEngine engine)
        {
            int returnValue = default(int);
            int connectionValue = default(int);
            int engineValue = default(int);
            //validate connectionString
            if ((string.IsNullOrEmpty(this.connectionString) && !string.IsNullOrEmpty(connectionString)) ||
                (!string.IsNullOrEmpty(this.connectionString) && string.IsNullOrEmpty(connectionString)))
            {
                // The argument is stored only when exactly one of the stored value and the
                // argument is null or empty. Example: stored null and argument "Server=a" stores
                // it (score 1). Stored "Server=a" and argument null stores null, clearing it, and
                // also scores 1. Both non-empty, or both empty, keep the stored value and score
                // -1.
                this.connectionString = connectionString;
                connectionValue = 1;
            }
            else
            {
                connectionValue = -1;
            }

            //validate engine
            if (Enum.IsDefined(typeof(SQLEngine), engine))
            {
                // Enum.IsDefined rejects integers cast to SQLEngine outside 0 to 4, so an
                // undefined engine is not stored and the previous engine stays.
                this.engine = engine;
                engineValue = 2;
            }
            else
            {
                engineValue = -2;
            }

            //if both value is ok then return 0 else -1;
            if ((engineValue + connectionValue) != 3)
                returnValue = -1;

            // returnValue starts at 0 and becomes -1 for any sum other than 3; for example 1 +
            // (-2) = -1 and -1 + 2 = 1 both fail.
            return returnValue;
        }


        /// <summary>
        /// Name, SQL Server type and value for one parameter; the static parameterList field holds
        /// instances of it, and clearParameterList empties that field.
        /// </summary>
        public class DalParameter
        {
            public string parameterName { get; set; }
            public SqlDbType parameterType { get; set; }
            public object parameterValue { get; set; }
        }

        /// <summary>
        /// Copies connectionString into the connection field that matches engine; an engine outside
        /// the five cases assigns nothing. The fields below start as null, so a connection object
        /// must already sit in the matching field before this runs.
        /// </summary>
        private void setDBConnector()
        {
            switch (this.engine)
            {
                case SQLEngine.MSSQLServer:
                    this.sQLServerConn.ConnectionString = this.connectionString;
                    break;
                case SQLEngine.MSAccess:
                    this.accessConn.ConnectionString = this.connectionString;
                    break;
                case SQLEngine.MySQL:
                    this.mySQLConn.ConnectionString = this.connectionString;
                    break;
                case SQLEngine.Oracle:
                    this.oracleConn.ConnectionString = this.connectionString;
                    break;
                case SQLEngine.Other:
                    this.otherConn.ConnectionString = this.connectionString;
                    break;                
            }
        }

        /// <summary>
        /// One connection field per engine, written only by setDBConnector; the executors below
        /// create and dispose their own local connections instead.
        /// </summary>
        private System.Data.OleDb.OleDbConnection accessConn = null;
        private System.Data.SqlClient.SqlConnection sQLServerConn = null;
        private System.Data.OracleClient.OracleConnection oracleConn = null;
        private MySqlConnection mySQLConn = null;
        private System.Data.Odbc.OdbcConnection otherConn = null;

        /// <summary>
        /// Sets only the primary pair. The third-party string stays null and its engine keeps the
        /// enum default, MSAccess.
        /// </summary>
        public DBHelper(string connectionString, SQLEngine engine)
        {
            this.connectionString = connectionString;
            this.engine = engine;
        }

        /// <summary>
        /// Taking the engine first is what separates this overload from the (string, SQLEngine)
        /// one. Only the third-party pair is set, so the CRUD methods would see a null
        /// connectionString and the MSAccess default engine.
        /// </summary>
        public DBHelper(SQLEngine engineThirdParty, string connectionStringThirdParty)
        {
            this.connectionStringThirdParty = connectionStringThirdParty;
            this.engineThirdParty = engineThirdParty;
        }

        /// <summary>
        /// Sets both pairs, for an instance that serves CRUD calls on the main database and
        /// customQuery or external getMultipleRecord calls on the other.
        /// </summary>
        public DBHelper(string connectionString, SQLEngine engine, string connectionStringThirdParty, SQLEngine engineThirdParty)
        {
            this.connectionString = connectionString;
            this.engine = engine;
            this.connectionStringThirdParty = connectionStringThirdParty;
            this.engineThirdParty = engineThirdParty;
        }

        /// <summary>
        /// Builds connectionString from its parts through getConnectionString and stores the same
        /// engine; the third-party pair is left unset.
        /// </summary>
        public DBHelper(string provider, string userName, string password, string serverPath, string trustedConnection, 
            string database, string connectionTimeout, string persistSecurityInfo, string dataSource, int? portNumber, SQLEngine engine)
        {                        
            this.connectionString = getConnectionString(provider, userName, password, serverPath, trustedConnection, database, 
                connectionTimeout, persistSecurityInfo, dataSource, portNumber, engine);            
            this.engine = engine;            
        }

        /// <summary>
        /// Chooses one template per engine. For the four named engines, a non-empty password
        /// selects the credential form and an empty one the integrated-login form, while Other
        /// assembles only the parts that are present. An engine outside the five returns the empty
        /// string. Example: MSSQLServer with serverPath "srv", database "db" and no password gives
        /// "Server=srv;Database=db;Trusted_Connection=True;", and userName is dropped.
        /// </summary>
        private string getConnectionString(string provider, string userName, string password, string serverPath, string trustedConnection,
            string database, string connectionTimeout, string persistSecurityInfo, string dataSource, int? portNumber, SQLEngine engine)
        {
            string returnValue = string.Empty;

            switch (engine)
            {
                case SQLEngine.MSSQLServer:
                    if (!string.IsNullOrEmpty(password))
                    {
                        // With a password, the SQL Server string carries User Id and Password and
                        // no trusted flag.
                        returnValue = string.Format("Server={0};Database={1};User Id={2};Password={3};", serverPath, database, userName, password);
                    }
                    else
                    {
                        returnValue = string.Format("Server={0};Database={1};Trusted_Connection=True;", serverPath, database);
                    }
                    break;
                case SQLEngine.MSAccess:
                    if (!string.IsNullOrEmpty(password))
                    {
                        // Access takes the file from dataSource, not serverPath. The password goes
                        // into the database-password key rather than a user login, so userName
                        // plays no part.
                        returnValue = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Jet OLEDB:Database Password={1};", dataSource, password);
                    }
                    else
                    {
                        returnValue = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=false;", dataSource);
                    }
                    break;
                case SQLEngine.MySQL:
                    if (!string.IsNullOrEmpty(password))
                    {
                        // A null portNumber formats as empty text, so the result then reads "Port
                        // = ;" with nothing after the key.
                        returnValue = string.Format("Server = {0}; Port = {1}; Database = {2}; Uid = {3};Pwd = {4};", serverPath, portNumber, database, userName, password);
                    }
                    else
                    {
                        returnValue = string.Format("Server = {0}; Port = {1}; Database = {2}; Uid = {3};", serverPath, portNumber, database, userName);
                    }
                    break;
                case SQLEngine.Oracle:
                    if (!string.IsNullOrEmpty(password))
                    {
                        // User and password go together with Integrated Security=no. Without a
                        // password only Data Source and Integrated Security=yes remain, so
                        // userName is dropped.
                        returnValue = string.Format("Data Source={0};User Id={1};Password={2};Integrated Security=no;", serverPath, userName, password);
                    }
                    else
                    {
                        returnValue = string.Format("Data Source={0};Integrated Security=yes;", serverPath);
                    }
                    break;
                case SQLEngine.Other:
                    // Each part is appended only when non-empty, so the key order is fixed but
                    // keys may be missing. Example: provider "X" and database "db" alone give
                    // "Driver ={X};database = db; Trusted_Connection = No; ".
                    StringBuilder connectionStringBuilder = new StringBuilder();
                    if (!string.IsNullOrEmpty(provider))
                    {
                        connectionStringBuilder.Append("Driver ={" + provider + "};");
                    }

                    if (!string.IsNullOrEmpty(serverPath))
                    {
                        connectionStringBuilder.Append(string.Format("Server = {0}; ", serverPath));
                    }

                    if (!string.IsNullOrEmpty(database))
                    {
                        connectionStringBuilder.Append(string.Format("database = {0}; ", database));
                    }

                    // ToString on a null int? returns an empty string, which is how a missing port
                    // is detected here; any number, 0 included, is written.
                    if (!string.IsNullOrEmpty(portNumber.ToString()))
                    {
                        connectionStringBuilder.Append(string.Format("Port = {0}; ", portNumber));
                    }

                    if (!string.IsNullOrEmpty(userName))
                    {
                        connectionStringBuilder.Append(string.Format("Uid = {0}; ", userName));
                    }

                    if (!string.IsNullOrEmpty(password))
                    {
                        connectionStringBuilder.Append(string.Format("Pwd  = {0}; ", password));
                    }

                    // Trusted_Connection = Yes only when both provider and password are empty;
                    // naming a driver switches it to No even without a password.
                    if (string.IsNullOrEmpty(provider) && string.IsNullOrEmpty(password))
                    {
                        connectionStringBuilder.Append("Trusted_Connection = Yes; ");
                    }else{
                        connectionStringBuilder.Append("Trusted_Connection = No; ");
                    }
                    returnValue = connectionStringBuilder.ToString();
                    break;           
            }

            return returnValue;
        }

        /// <summary>
        /// Inserts dbObject's row, reads the new identity on the same connection and writes it into
        /// the property named &lt;Type&gt;Id. Returns the empty string on success or the exception
        /// message; database errors raised inside the executor come back as text, not exceptions.
        /// </summary>
        public string insertRecord<T>(ref T dbObject)
        {
            string errorMessage = string.Empty;
            string statement = string.Empty;
            int id;

            statement = getStatement<T>(dbObject, DDLOperation.Insert, true, engine);
            // getStatementIdentity picks the identity query from the type name and engine; id
            // comes back 0 whenever the executor fails.
            errorMessage = ddlCommandAll<T>(statement, typeof(T).Name, engine, connectionString, getStatementIdentity(typeof(T).Name, engine), out id);
            // The id is written back only after a clean run, so a failed insert leaves the
            // object's Id as it was.
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = getScopeIdentity<T>(ref dbObject, id);

            return errorMessage;
        }

        /// <summary>
        /// Sets every column except &lt;Type&gt;Id and CreationDateTime from dbObject and matches
        /// the row by &lt;Type&gt;Id. The null identity statement skips the identity read, and the
        /// out value is discarded. Returns the empty string or the exception message.
        /// </summary>
        public string updateRecord<T>(T dbObject)
        {
            string errorMessage = string.Empty;
            string statement = string.Empty;

            statement = getStatement<T>(dbObject, DDLOperation.Update, true, engine);
            errorMessage = ddlCommandAll<T>(statement, typeof(T).Name, engine, connectionString, null, out _);
            return errorMessage;
        }

        /// <summary>
        /// Deletes rows matched by the key columns that getTablePKColumns lists for the type name.
        /// For tables keyed by a name column (Device by DeviceName, for instance), the Id property
        /// plays no part. Returns the empty string or the exception message.
        /// </summary>
        public string deleteRecord<T>(T dbObject)
        {
            string errorMessage = string.Empty;
            string statement = string.Empty;

            statement = getStatement<T>(dbObject, DDLOperation.Delete, true, engine);
            errorMessage = ddlCommandAll<T>(statement, typeof(T).Name, engine, connectionString, null, out _);
            return errorMessage;
        }

        /// <summary>
        /// Reads rows matching dbObject's key columns and returns the first mapped object, or
        /// default(T) (null for a class) when nothing matches. Database errors propagate as
        /// exceptions here, unlike in the insert, update and delete methods.
        /// </summary>
        public T getRecord<T>(T dbObject)
        {
            T returnValue;
            string statement = string.Empty;

            statement = getStatement<T>(dbObject, DDLOperation.Select, true, engine);
            returnValue = getCommandAll<T>(statement, typeof(T).Name, engine, connectionString);
            return returnValue;
        }

        /// <summary>
        /// A non-empty filter is placed verbatim after WHERE instead of the key-column comparison
        /// and binds no parameters; null or empty falls back to the key columns. Example: filter
        /// "HostId = 3" on Host gives "... FROM [Host] WHERE HostId = 3".
        /// </summary>
        public T getRecord<T>(T dbObject, string filter)
        {
            T returnValue;
            string statement = string.Empty;

            statement = getStatement<T>(dbObject, DDLOperation.Select, true, filter, engine);
            returnValue = getCommandAll<T>(statement, typeof(T).Name, engine, connectionString);
            return returnValue;
        }
        
        /// <summary>
        /// Selects every row of the type's table with no WHERE clause, so dbObject only supplies
        /// its type. Runs through the executor overload that attaches no parameters.
        /// </summary>
        public List<T> getMultipleRecord<T>(T dbObject)
        {
            List<T> returnValue;
            string statement = string.Empty;

            statement = getStatement<T>(dbObject, DDLOperation.Select, false, engine);
            returnValue = getCommandListAll<T>(statement, typeof(T).Name, engine, connectionString);
            return returnValue;
        }

        /// <summary>
        /// Runs a caller-supplied statement, or a procedure of that name when isStoreProcedure is
        /// true. All lists are cleared first, then the caller's parameters are rebuilt into the
        /// list for the chosen engine; afterwards only that engine's list is cleared.
        /// isExternalConnection selects the third-party pair instead of the main one.
        /// </summary>
        public List<T> getMultipleRecord<T>(T dbObject, bool isStoreProcedure, List<Parameter> parameterList, string statement, bool isExternalConnection)
        {
            List<T> returnValue;
            if (isExternalConnection)
            {
                addToParameterList(engineThirdParty, parameterList);
                returnValue = getCommandListAll<T>(statement, typeof(T).Name, engineThirdParty, connectionStringThirdParty, isStoreProcedure);
            }
            else
            {
                addToParameterList(engine, parameterList);
                returnValue = getCommandListAll<T>(statement, typeof(T).Name, engine, connectionString, isStoreProcedure);
            }            
            return returnValue;
        }

        /// <summary>
        /// The ifNull overloads return a value's text, or nullValue when the value is null. For
        /// bytes, an empty array also counts as null, and other arrays are decoded with
        /// Encoding.Default.
        /// </summary>
        private static string ifNull(byte[] bytesValue, string nullValue)
        {
            return (bytesValue != null && bytesValue.Length > 0) ? Encoding.Default.GetString(bytesValue) : nullValue;
        }

        private static string ifNull(int? intValue, string nullValue)
        {
            return (intValue != null) ? intValue.ToString() : nullValue;
        }

        /// <summary>
        /// setDBValue(long?) relies on this to inline a 64-bit value as its text; for example 42
        /// becomes "42".
        /// </summary>
        private static string ifNull(long? longValue, string nullValue)
        {
            return (longValue != null) ? longValue.ToString() : nullValue;
        }

        /// <summary>
        /// Uses the plain ToString, so the text follows the current culture's date format.
        /// </summary>
        private static string ifNull(DateTime? datetimeValue, string nullValue)
        {
            return (datetimeValue != null) ? datetimeValue.ToString() : nullValue;
        }

        private static string ifNull(string stringValue, string nullValue)
        {
            return (stringValue != null) ? stringValue : nullValue;
        }

        /// <summary>
        /// Wraps the text in single quotes as given. Null or empty returns null, which callers pass
        /// on to ifNull to become NULL.
        /// </summary>
        private static string addQuotes(string value)
        {
            string returnValue = null;

            if (!string.IsNullOrEmpty(value))
                returnValue = string.Format("'{0}'", value);

            return returnValue;
        }

        /// <summary>
        /// A null bool? has an empty ToString, so it returns null and ends up as NULL. Access and
        /// MySQL get 1 or 0; the other engines get the quoted text 'True' or 'False'.
        /// </summary>
        private static string addQuotes(bool? value, SQLEngine engine)
        {
            string returnValue = null;

            if (!string.IsNullOrEmpty(value.ToString()))
            {                
                if (engine != SQLEngine.MSAccess && engine != SQLEngine.MySQL)
                    returnValue = string.Format("'{0}'", value.ToString());
                else if (value == true)
                    returnValue = "1";
                else
                    returnValue = "0";
            }

            return returnValue;
        }

        /// <summary>
        /// Decodes the bytes as UTF-8, doubles single quotes and quotes the text, then lets
        /// convertToBinaryDB wrap it per engine; SQL Server, for instance, gets
        /// CONVERT(VARBINARY(MAX),'...'). A null array, or one that decodes to an empty string,
        /// gives null.
        /// </summary>
        private static string addQuotes(byte[] value, SQLEngine engine)
        {
            string returnValue = null;

            if (value != null)
                if (!string.IsNullOrEmpty(Encoding.UTF8.GetString(value)))
                    returnValue = convertToBinaryDB(string.Format("'{0}'", Encoding.UTF8.GetString(value).Replace("'", "''")), engine);

            return returnValue;
        }

        /// <summary>
        /// Null and DateTime.MinValue both give null, so the caller writes NULL for an unset date.
        /// Other values are formatted with the pattern yyyy-MM-dd HH:mm:ss (24-hour, whole seconds)
        /// and then wrapped by convertToDateTimeDB.
        /// </summary>
        private static string addQuotes(DateTime? value, SQLEngine engine)
        {
            string returnValue = null;

            if (value != null && value != DateTime.MinValue)
            {
                DateTime dt = (DateTime)value;
                if (!string.IsNullOrEmpty(value.ToString()))
                    returnValue = convertToDateTimeDB(string.Format("{0}", dt.ToString("yyyy-MM-dd HH:mm:ss")), engine);
            }
            return returnValue;
        }

        /// <summary>
        /// Wraps a quoted text literal so it converts to binary on each engine. Access and Other
        /// get the literal unchanged, and an engine outside the five gets an empty string.
        /// </summary>
        public static string convertToBinaryDB(string value, SQLEngine engine)
        {
            string returnValue = string.Empty;

            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    returnValue =
                        string.Format("{0}", value);
                    break;
                case (SQLEngine.MSSQLServer):
                    returnValue =
                        string.Format("CONVERT(VARBINARY(MAX),{0})", value);
                    break;
                case (SQLEngine.Oracle):
                    returnValue =
                        string.Format("utl_raw.cast_to_raw({0})", value);
                    break;
                case (SQLEngine.MySQL):
                    returnValue =
                        string.Format("CAST({0} AS BINARY)", value);
                    break;
                case (SQLEngine.Other):
                    returnValue =
                        string.Format("{0}", value);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Turns unquoted "yyyy-MM-dd HH:mm:ss" text into each engine's date expression, with each
        /// branch adding its own delimiters. Access gets #...#, SQL Server gets CONVERT with style
        /// 121, and Oracle gets TO_DATE with the matching mask. MySQL gets STR_TO_DATE formatted
        /// back to the same text, Other a plain quoted literal, and an engine outside the five an
        /// empty string.
        /// </summary>
        public static string convertToDateTimeDB(string value, SQLEngine engine)
        {
            string returnValue = string.Empty;

            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    returnValue =
                        string.Format("#{0}#", value);
                    break;
                case (SQLEngine.MSSQLServer):
                    returnValue =
                        string.Format("CONVERT(DATETIME,'{0}', 121)", value);
                    break;
                case (SQLEngine.Oracle):
                    returnValue =
                        string.Format("TO_DATE('{0}', 'yyyy-mm-dd HH24:mi:ss')", value);
                    break;
                case (SQLEngine.MySQL):
                    returnValue =
                        string.Format("DATE_FORMAT(STR_TO_DATE('{0}', '%Y-%m-%d %H:%i:%s'), '%Y-%m-%d %H:%i:%s')", value);
                    break;
                case (SQLEngine.Other):
                    returnValue =
                        string.Format("'{0}'", value);
                    break;
            }

            return returnValue;
        }

        private string setDBValue(object v, Type prop, SQLEngine engine, string fieldName)
        {
            // GetUnderlyingType returns null for non-nullable types, so prop stays as given; for
            // int? it becomes Int32.
            prop = Nullable.GetUnderlyingType(prop) ?? prop;
            // Type.Name is the CLR name, so this matches Int16 and Int32 once lowercased; enums
            // take the same branch and are stored as their int value.
            if (prop.Name.ToLower() == "int" || prop.Name.ToLower() == "int16" || prop.Name.ToLower() == "int32" || prop.IsEnum)
                return setDBValue(v == null ? null : (int?)Convert.ToInt32(v), engine, fieldName);
            else if (prop.Name.ToLower() == "int64")
                return setDBValue((long?)v, engine, fieldName);
            else if (prop.Name.ToLower() == "string")
                return setDBValue((string)v, engine, fieldName);
            else if (prop.Name.ToLower() == "byte[]")
                return setDBValue((byte[])v, engine, fieldName);
            else if (prop.Name.ToLower() == "datetime" || prop.FullName.ToLower().Contains("datetime"))
                return setDBValue((DateTime?)v, engine, fieldName);
            else if (prop.Name.ToLower().Contains("boolean"))
                return setDBValue((bool?)v, engine, fieldName);
            else
                return setDBValue(v, engine, fieldName);
        }

        /// <summary>
        /// Fallback for types with no typed overload, where the provider infers the database type
        /// from the value. A null value writes NULL and binds nothing.
        /// </summary>
        private static string setDBValue(object value, SQLEngine engine, string fieldName)
        {
            if (value != null)
            {
                // Parameter names derive from the field name, so a statement that uses the same
                // field twice registers two parameters with the same name.
                string parameterName = "@" + fieldName;
                addToParameterList(value, engine, parameterName);
                return ifNull(parameterName, "NULL");
            }
            else
                return "NULL";
        }

        /// <summary>
        /// A non-null string, the empty string included, is bound with a size equal to its length;
        /// only null becomes the NULL keyword.
        /// </summary>
        private static string setDBValue(string value, SQLEngine engine, string fieldName)
        {
            if (value != null)
            {
                string parameterName = "@" + fieldName;
                addToParameterList(value, engine, parameterName);
                return ifNull(parameterName, "NULL");
            }
            else
                return "NULL";
        }

        /// <summary>
        /// Non-null arrays, empty ones included, are bound as binary parameters sized to their
        /// length.
        /// </summary>
        private static string setDBValue(byte[] value, SQLEngine engine, string fieldName)
        {

            if (value != null)
            {
                string parameterName = "@" + fieldName;
                addToParameterList(value, engine, parameterName);
                return ifNull(parameterName, "NULL");
            }
            else
                return "NULL";
        }

        /// <summary>
        /// Non-null values are bound as 4-byte integer parameters.
        /// </summary>
        private static string setDBValue(int? value, SQLEngine engine, string fieldName)
        {
            if (value!=null)
            {
                string parameterName = "@" + fieldName;
                addToParameterList((int)value, engine, parameterName);
                return ifNull(parameterName, "NULL");
            }
            else
                return "NULL"; 
        }

        /// <summary>
        /// Unlike the int overload, a long goes into the SQL as its decimal text without a
        /// parameter; for example 42 gives "42", and null gives "NULL".
        /// </summary>
        private static string setDBValue(long? value, SQLEngine engine, string fieldName)
        {
            return ifNull(value, "NULL");
        }

        /// <summary>
        /// Dates are inlined as engine-specific literals rather than bound; null and
        /// DateTime.MinValue give "NULL".
        /// </summary>
        private static string setDBValue(DateTime? value, SQLEngine engine, string fieldName)
        {
            return ifNull(addQuotes(value, engine), "NULL");
        }

        /// <summary>
        /// Booleans are inlined as 1 or 0 on Access and MySQL and as 'True' or 'False' elsewhere;
        /// null gives NULL.
        /// </summary>
        private static string setDBValue(bool? value, SQLEngine engine, string fieldName)
        {
            return ifNull(addQuotes(value, engine), "NULL");
        }               
        
        /// <summary>
        /// Routes to the builder for each operation; isOneRecord matters only for Select, and Test
        /// has no case, so it yields an empty statement. The builders register parameters as a side
        /// effect, so the matching executor must run next.
        /// </summary>
        private string getStatement<T>(T dbObject, DDLOperation operationType, bool isOneRecord, SQLEngine engine)
        {
            string statement = string.Empty;
            switch (operationType)
            {
                case DDLOperation.Insert:
                    statement = getStatementInsert<T>(dbObject);
                    break;
                case DDLOperation.Update:
                    statement = getStatementUpdate<T>(dbObject);
                    break;
                case DDLOperation.Delete:
                    statement = getStatementDelete<T>(dbObject, engine);
                    break;
                case DDLOperation.Select:
                    statement = getStatementSelect<T>(dbObject, isOneRecord);
                    break;
            }
            return statement;
        }

        private string getStatement(string tableName, List<string> fields, List<WhereObject> whereList, DDLOperation operationType, SQLEngine engine)
        {
            string statement = string.Empty;
            string selectTranslation = "SELECT ";
            string fromTranslation = " FROM ";
            string whereTranslation = " WHERE ";
            string columns = string.Empty;
            fields.ForEach(t =>
            {
                columns += (" ," + t);
            });
            // Drops the leading " ," before the first column. An empty fields list leaves an empty
            // string, on which Remove(0, 2) throws, so at least one field is required.
            columns = columns.Remove(0, 2);
            selectTranslation += columns;
            fromTranslation += tableName;
            string whereTranslationRef = string.Empty;
            foreach (WhereObject whereObject in whereList)
            {
                whereTranslationRef = string.Empty;
                // setDBValue registers the value under "@" plus fieldName in the list for the
                // engine passed in, which customQuery sets to engineThirdParty.
                whereTranslationRef = string.Format("{0} {1} {2} ", whereObject.fieldName, whereObject.whereOperator, setDBValue(whereObject.fieldValue, whereObject.fieldType, engine, whereObject.fieldName)); 
                whereTranslation += (whereTranslationRef + whereObject.whereConjunction + " ");                
            }
            // With no where items, the " WHERE " prefix is dropped entirely.
            whereTranslation = (whereList.Count() == 0) ? "" : whereTranslation;
            statement = selectTranslation + fromTranslation + whereTranslation;
            return statement;
        }

        /// <summary>
        /// Builds the fixed probe used by the parameterless testConnection; it reads a ZKUSER
        /// table, so success needs that table on the target database.
        /// </summary>
        private string getStatement()
        {
            string statement = string.Empty;
            statement = getStatementTest();
            return statement;
        }

        /// <summary>
        /// Builds an engine-neutral probe, "SELECT 1", adding " FROM DUAL" for Oracle, whose SELECT
        /// requires a FROM clause.
        /// </summary>
        private string getStatement(SQLEngine engine)
        {
            string statement = string.Empty;
            statement = getStatementTest(engine);
            return statement;
        }

        /// <summary>
        /// Same routing as the four-argument overload, but passes filter to the Select builder;
        /// Insert, Update and Delete ignore it.
        /// </summary>
        private string getStatement<T>(T dbObject, DDLOperation operationType, bool isOneRecord, string filter, SQLEngine engine)
        {
            string statement = string.Empty;
            switch (operationType)
            {
                case DDLOperation.Insert:
                    statement = getStatementInsert<T>(dbObject);
                    break;
                case DDLOperation.Update:
                    statement = getStatementUpdate<T>(dbObject);
                    break;
                case DDLOperation.Delete:
                    statement = getStatementDelete<T>(dbObject, engine);
                    break;
                case DDLOperation.Select:
                    statement = getStatementSelect<T>(dbObject, isOneRecord, filter);
                    break;
            }
            return statement;
        }

        private string getStatementInsert<T>(T dbObject)
        {
            StringBuilder Insert = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();

            Type MyType = typeof(T);
            string tableName = MyType.Name;

            foreach (PropertyInfo Prop in MyType.GetProperties())
            {
                // skip the table's Id field because it is an auto identity, and the creation timestamp
                if (Prop.Name != (tableName + "Id") && Prop.Name != "CreationDateTime")
                    columns.Append("[" + Prop.Name + "],");

                if (Prop.Name != (tableName + "Id") && Prop.Name != "CreationDateTime")
                    values.Append(setDBValue(Prop.GetValue(dbObject, null), Prop.PropertyType, engine, Prop.Name) + ",");

            }

            // Removes the trailing comma from each list; the two lists stay aligned because both
            // use the same skip test.
            columns.Length--;
            values.Length--;

            // Insert header
            Insert.Append("INSERT INTO [" + tableName + "]");
            Insert.Append(" (" + columns.ToString() + ") ");
            Insert.Append("VALUES (" + values.ToString() + ")");

            return Insert.ToString();
        }

        private string getStatementUpdate<T>(T dbObject)
        {
            StringBuilder Update = new StringBuilder();
            StringBuilder columns = new StringBuilder();

            Type MyType = typeof(T);
            string tableName = MyType.Name;

            foreach (PropertyInfo Prop in MyType.GetProperties())
            {
                // skip the table's Id field because it is an auto identity, and the creation timestamp
                if (Prop.Name != (tableName + "Id") && Prop.Name != "CreationDateTime")
                {
                    columns.Append("[" + Prop.Name + "] = ");
                    columns.Append(setDBValue(Prop.GetValue(dbObject, null), Prop.PropertyType, engine, Prop.Name) + ",");
                }

            }

            columns.Length--;
            // Update header
            Update.Append("UPDATE [" + tableName + "] SET ");
            Update.Append(columns.ToString());
            // The key here is the property named exactly <Type>Id, not the getTablePKColumns list,
            // so update and delete can match rows by different columns for the same type.
            Update.Append(" WHERE " + getStatementWhereId<T>(dbObject, tableName));

            return Update.ToString();
        }

        /// <summary>
        /// Access and MySQL get "DELETE FROM [T]", the other engines "DELETE  [T]" without FROM.
        /// The WHERE comes from getTablePKColumns; a type not listed there, or one lacking those
        /// properties, leaves it empty, and the trim in getStatementWhere throws.
        /// </summary>
        private string getStatementDelete<T>(T dbObject, SQLEngine engine)
        {
            StringBuilder Delete = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();

            Type MyType = typeof(T);
            string tableName = MyType.Name;

            string fromClause = engine == SQLEngine.MSAccess || engine == SQLEngine.MySQL ? "FROM " : string.Empty;
            Delete.Append("DELETE " + fromClause + " [" + tableName + "]");

            Delete.Append(" WHERE " + getStatementWhere<T>(dbObject, tableName));

            return Delete.ToString();
        }

        /// <summary>
        /// Selects every public property as a bracketed column, so the table needs a column for
        /// each property, which DataReaderMapToList also requires. When isOneRecord is false, no
        /// WHERE is added and no parameters are registered.
        /// </summary>
        private string getStatementSelect<T>(T dbObject, bool isOneRecord)
        {
            StringBuilder Select = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            Type MyType = typeof(T);
            string tableName = MyType.Name;
            foreach (PropertyInfo Prop in MyType.GetProperties())
            {

                columns.Append("[" + Prop.Name + "],");

            }
            columns.Length--;

            // Select header
            Select.Append("SELECT ");
            Select.Append(columns.ToString());
            Select.Append(" FROM [" + tableName + "]");
            if (isOneRecord)
                Select.Append(" WHERE " + getStatementWhere<T>(dbObject, tableName));

            return Select.ToString();
        }

        /// <summary>
        /// Fixed probe text; testConnection converts the first value it returns to int.
        /// </summary>
        private string getStatementTest()
        {
            string statement = string.Empty;

            statement =
                    "SELECT 1 FROM [ZKUSER]";               

            return statement;
        }

        /// <summary>
        /// Only Oracle gets the FROM DUAL suffix; every other engine, ODBC included, gets the bare
        /// "SELECT 1".
        /// </summary>
        private string getStatementTest(SQLEngine engine)
        {
            string statement = string.Empty;
            statement =
                    "SELECT 1";
            if (engine == SQLEngine.Oracle)
                statement = statement + " FROM DUAL";

            return statement;
        }

        private static string getStatementIdentity(string tableName, SQLEngine engine)
        {
            // the id the insert made, read on the insert's own connection; for Oracle and other engines, the highest id
            if (engine == SQLEngine.MySQL)
                return "SELECT LAST_INSERT_ID()";
            if (engine == SQLEngine.MSSQLServer || engine == SQLEngine.MSAccess)
                return "SELECT @@IDENTITY";
            return "SELECT MAX(" + tableName + "id) FROM [" + tableName + "]";
        }

        /// <summary>
        /// Same column list as the two-argument overload; with isOneRecord the WHERE comes from
        /// filter when one is given, otherwise from the key columns.
        /// </summary>
        private string getStatementSelect<T>(T dbObject, bool isOneRecord, string filter)
        {
            StringBuilder Select = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            Type MyType = typeof(T);
            string tableName = MyType.Name;
            foreach (PropertyInfo Prop in MyType.GetProperties())
            {

                columns.Append("[" + Prop.Name + "],");

            }
            columns.Length--;

            // Select header
            Select.Append("SELECT ");
            Select.Append(columns.ToString());
            Select.Append(" FROM [" + tableName + "]");
            if (isOneRecord)
                Select.Append(" WHERE " + getStatementWhere<T>(dbObject, tableName, filter));

            return Select.ToString();
        }

        private string getStatementWhere<T>(T dbObject, string tableName)
        {
            List<string> pkColumnList = getTablePKColumns(tableName);
            StringBuilder Where = new StringBuilder();
            Type MyType = typeof(T);

            PropertyInfo[] propertyInfoAll = MyType.GetProperties();

            PropertyInfo[] propertyInfoPK = propertyInfoAll.Where(property => pkColumnList.Contains(property.Name)).ToArray();

            foreach (PropertyInfo Prop in propertyInfoPK)
            {
                Where.Append(Prop.Name + " = ");
                Where.Append(setDBValue(Prop.GetValue(dbObject, null), Prop.PropertyType, engine, Prop.Name) + " AND ");

            }
            // An empty key list leaves the builder empty, and setting Length to -5 throws, so the
            // table must be listed in getTablePKColumns.
            Where.Length = Where.Length - 5;

            return Where.ToString();
        }

        /// <summary>
        /// A non-empty filter is returned unchanged and no key values are bound; otherwise this
        /// matches the two-argument overload.
        /// </summary>
        private string getStatementWhere<T>(T dbObject, string tableName, string filter)
        {
            List<string> pkColumnList = getTablePKColumns(tableName);
            StringBuilder Where = new StringBuilder();
            Type MyType = typeof(T);

            PropertyInfo[] propertyInfoAll = MyType.GetProperties();
            if (string.IsNullOrEmpty(filter))
            {
                PropertyInfo[] propertyInfoPK = propertyInfoAll.Where(property => pkColumnList.Contains(property.Name)).ToArray();

                foreach (PropertyInfo Prop in propertyInfoPK)
                {
                    Where.Append(Prop.Name + " = ");
                    Where.Append(setDBValue(Prop.GetValue(dbObject, null), Prop.PropertyType, engine, Prop.Name) + " AND ");

                }
                Where.Length = Where.Length - 5;
            }
            else
            {
                Where.Append(filter);
            }

            return Where.ToString();
        }

        /// <summary>
        /// Returns a single "&lt;Type&gt;Id = value" term; the " AND " appended and then cut leaves
        /// only that term. If the type has no such property, FirstOrDefault yields null and reading
        /// its Name throws.
        /// </summary>
        private string getStatementWhereId<T>(T dbObject, string tableName)
        {
            string idTable = tableName + "Id";
            StringBuilder Where = new StringBuilder();
            Type MyType = typeof(T);

            PropertyInfo[] propertyInfoAll = MyType.GetProperties();

            PropertyInfo propertyInfo = propertyInfoAll.Where(property => idTable == property.Name).FirstOrDefault();

            Where.Append(propertyInfo.Name + " = ");
            Where.Append(setDBValue(propertyInfo.GetValue(dbObject, null), propertyInfo.PropertyType, engine, propertyInfo.Name) + " AND ");
            Where.Length = Where.Length - 5;

            return Where.ToString();
        }

        /// <summary>
        /// Maps a type name to its key column names by exact, case-sensitive comparison; an
        /// unlisted name returns an empty list. Several tables are keyed by natural columns, such
        /// as Entrance by EntranceName and VisitReason by Reason, and delete and single-record
        /// select match on those.
        /// </summary>
        private List<string> getTablePKColumns(string tableName)
        {
            List<string> pkColumnList = new List<string>();

            if (tableName == "ART")
            {
                pkColumnList.Add("ArtName");
            }

            if (tableName == "Attendance")
            {
                pkColumnList.Add("VisitorId");
                pkColumnList.Add("HostId");
                pkColumnList.Add("VisitReasonId");
                pkColumnList.Add("CheckInDateKey");
            }

            if (tableName == "AttendanceData")
            {
                pkColumnList.Add("AttendanceDataId");
            }

            if (tableName == "Device")
            {
                pkColumnList.Add("DeviceName");
            }

            if (tableName == "DocType")
            {
                pkColumnList.Add("DocName");
            }

            if (tableName == "Document")
            {
                pkColumnList.Add("DocumentId");
            }

            if (tableName == "Entrance")
            {
                pkColumnList.Add("EntranceName");
            }

            if (tableName == "EntranceMachineDoor")
            {
                pkColumnList.Add("EntranceId");
            }

            if (tableName == "InsuranceCoverage")
            {
                pkColumnList.Add("CertificateNumber");
                pkColumnList.Add("ArtId");
            }            

            if (tableName == "SystemParameter")
            {
                pkColumnList.Add("SystemParameterId");
            }

            if (tableName == "Template")
            {
                pkColumnList.Add("TemplateId");
            }
            if (tableName == "Host")
            {
                pkColumnList.Add("HostId");
            }

            if (tableName == "Visitor")
            {
                pkColumnList.Add("DocTypeId");
                pkColumnList.Add("DocNumber");
            }            

            if (tableName == "VisitReason")
            {
                pkColumnList.Add("Reason");
            }

            if (tableName == "Role")
            {
                pkColumnList.Add("RoleId");
            }

            if (tableName == "ZKUser")
            {
                pkColumnList.Add("ZKUserId");                
            }

            if (tableName == "ZKUserPerRole")
            {
                pkColumnList.Add("ZKUserId");
                pkColumnList.Add("RoleId");
            }

            if (tableName == "PreRegistration")
            {
                pkColumnList.Add("PreRegistrationId");
            }
            return pkColumnList;
        }

        /// <summary>
        /// Static lists shared by every DBHelper instance, one per provider. Statement building
        /// fills the list for the active engine, and the next executor attaches and clears it. A
        /// statement built but not executed leaves its parameters behind for the next command on
        /// that engine.
        /// </summary>
        public static List<DalParameter> parameterList = new List<DalParameter>();
        public static List<OleDbParameter> oleDBParameterList = new List<OleDbParameter>();
        public static List<SqlParameter> sqlParameterList = new List<SqlParameter>();
        public static List<MySqlParameter> mySqlParameterList = new List<MySqlParameter>();
        public static List<OracleParameter> oracleParameterList = new List<OracleParameter>();
        public static List<OdbcParameter> odbcParameterList = new List<OdbcParameter>();

        /// <summary>
        /// Empties every list, parameterList included; customQuery, getCommandAll&lt;T&gt; and the
        /// list-based addToParameterList call it, while the ddl executors and the stored-procedure
        /// list executor clear only their own engine's list.
        /// </summary>
        public static void clearParameterList()
        {
            parameterList.Clear();
            oleDBParameterList.Clear();
            sqlParameterList.Clear();
            mySqlParameterList.Clear();
            oracleParameterList.Clear();
            odbcParameterList.Clear();
        }

        /// <summary>
        /// Clears all lists, then binds each caller parameter by its exact declared type; types
        /// other than byte[], int, Boolean, DateTime and string are skipped. The loop reads the
        /// argument, which hides the static field of the same name. Values are unboxed by cast, so
        /// an int parameter must hold a boxed int, and a null value for int, Boolean or DateTime
        /// throws, as does a null string on its Length.
        /// </summary>
        public static void addToParameterList(SQLEngine engine ,List<Parameter> parameterList)
        {
            clearParameterList();

            foreach (Parameter param in parameterList)
            {
                if (param.parameterType == typeof(byte[]))
                    addToParameterList((byte[])param.parameterValue, engine, param.parameterName);
                if (param.parameterType == typeof(int))
                    addToParameterList((int)param.parameterValue, engine, param.parameterName);
                if (param.parameterType == typeof(Boolean))
                    addToParameterList((Boolean)param.parameterValue, engine, param.parameterName);
                if (param.parameterType == typeof(DateTime))
                    addToParameterList((DateTime)param.parameterValue, engine, param.parameterName);
                if (param.parameterType == typeof(string))
                    addToParameterList((string)param.parameterValue, engine, param.parameterName);
            }
        }

        /// <summary>
        /// Sized by the array length, or 0 for null; Oracle binds as Blob and the others use their
        /// variable binary type.
        /// </summary>
        public static void addToParameterList(byte[] value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbParameter oleDBParam = new OleDbParameter(parameterName, OleDbType.LongVarBinary, value == null ? 0 : value.Length);
                    oleDBParam.Value = value;
                    oleDBParameterList.Add(oleDBParam);
                    break;
                case (SQLEngine.MSSQLServer):
                    SqlParameter sqlParam = new SqlParameter(parameterName, SqlDbType.VarBinary, value == null ? 0 : value.Count());
                    sqlParam.Value = value;
                    sqlParameterList.Add(sqlParam);
                    break;
                case (SQLEngine.MySQL):
                    MySqlParameter mySqlParam = new MySqlParameter(parameterName, MySqlDbType.VarBinary, value == null ? 0 : value.Count());
                    mySqlParam.Value = value;
                    mySqlParameterList.Add(mySqlParam);
                    break;
                case (SQLEngine.Oracle):
                    OracleParameter oracleParam = new OracleParameter(parameterName, OracleType.Blob, value == null ? 0 : value.Count());
                    oracleParam.Value = value;
                    oracleParameterList.Add(oracleParam);
                    break;
                case (SQLEngine.Other):
                    OdbcParameter odbcParam = new OdbcParameter(parameterName, OdbcType.VarBinary, value == null ? 0 : value.Count());
                    odbcParam.Value = value;
                    odbcParameterList.Add(odbcParam);
                    break;
            }
        }

        /// <summary>
        /// Fixed 4-byte size on every provider, matching a 32-bit value.
        /// </summary>
        public static void addToParameterList(int value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbParameter oleDBParam = new OleDbParameter(parameterName, OleDbType.Integer, 4);
                    oleDBParam.Value = value;
                    oleDBParameterList.Add(oleDBParam);
                    break;
                case (SQLEngine.MSSQLServer):
                    SqlParameter sqlParam = new SqlParameter(parameterName, SqlDbType.Int, 4);
                    sqlParam.Value = value;
                    sqlParameterList.Add(sqlParam);
                    break;
                case (SQLEngine.MySQL):
                    MySqlParameter mySqlParam = new MySqlParameter(parameterName, MySqlDbType.Int32, 4);
                    mySqlParam.Value = value;
                    mySqlParameterList.Add(mySqlParam);
                    break;
                case (SQLEngine.Oracle):
                    OracleParameter oracleParam = new OracleParameter(parameterName, OracleType.Int32, 4);
                    oracleParam.Value = value;
                    oracleParameterList.Add(oracleParam);
                    break;
                case (SQLEngine.Other):
                    OdbcParameter odbcParam = new OdbcParameter(parameterName, OdbcType.Int, 4);
                    odbcParam.Value = value;
                    odbcParameterList.Add(odbcParam);
                    break;
            }
        }

        /// <summary>
        /// The Oracle branch binds the bool as Int16; the other providers use their bit or boolean
        /// type with size 1.
        /// </summary>
        public static void addToParameterList(bool value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbParameter oleDBParam = new OleDbParameter(parameterName, OleDbType.Boolean, 1);
                    oleDBParam.Value = value;
                    oleDBParameterList.Add(oleDBParam);
                    break;
                case (SQLEngine.MSSQLServer):
                    SqlParameter sqlParam = new SqlParameter(parameterName, SqlDbType.Bit, 1);
                    sqlParam.Value = value;
                    sqlParameterList.Add(sqlParam);
                    break;
                case (SQLEngine.MySQL):
                    MySqlParameter mySqlParam = new MySqlParameter(parameterName, MySqlDbType.Bit, 1);
                    mySqlParam.Value = value;
                    mySqlParameterList.Add(mySqlParam);
                    break;
                case (SQLEngine.Oracle):
                    OracleParameter oracleParam = new OracleParameter(parameterName, OracleType.Int16, 1);
                    oracleParam.Value = value;
                    oracleParameterList.Add(oracleParam);
                    break;
                case (SQLEngine.Other):
                    OdbcParameter odbcParam = new OdbcParameter(parameterName, OdbcType.Bit, 1);
                    odbcParam.Value = value;
                    odbcParameterList.Add(odbcParam);
                    break;
            }
        }

        /// <summary>
        /// Wraps a T in a struct so Marshal.SizeOf can measure types it rejects when passed on
        /// their own.
        /// </summary>
        public struct TypeSizeProxy<T>
        {
        #pragma warning disable 0649
            public T PublicField;
        #pragma warning restore 0649
        }

        /// <summary>
        /// Tries Marshal.SizeOf on T; when that throws ArgumentException, it measures a
        /// TypeSizeProxy&lt;T&gt; holding one T instead. The DateTime parameter sizes come from
        /// here.
        /// </summary>
        public static int SizeOf<T>()
        {
            try
            {
                return Marshal.SizeOf(typeof(T));
            }
            catch (ArgumentException)
            {
                return Marshal.SizeOf(new TypeSizeProxy<T>());
            }
        }

        /// <summary>
        /// Binds a DateTime with each provider's date-time type, taking the size from
        /// SizeOf&lt;DateTime&gt;().
        /// </summary>
        public static void addToParameterList(DateTime value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbParameter oleDBParam = new OleDbParameter(parameterName, OleDbType.DBTimeStamp, SizeOf<DateTime>());
                    oleDBParam.Value = value;
                    oleDBParameterList.Add(oleDBParam);
                    break;
                case (SQLEngine.MSSQLServer):
                    SqlParameter sqlParam = new SqlParameter(parameterName, SqlDbType.DateTime, SizeOf<DateTime>());
                    sqlParam.Value = value;
                    sqlParameterList.Add(sqlParam);
                    break;
                case (SQLEngine.MySQL):
                    MySqlParameter mySqlParam = new MySqlParameter(parameterName, MySqlDbType.DateTime, SizeOf<DateTime>());
                    mySqlParam.Value = value;
                    mySqlParameterList.Add(mySqlParam);
                    break;
                case (SQLEngine.Oracle):
                    OracleParameter oracleParam = new OracleParameter(parameterName, OracleType.DateTime, SizeOf<DateTime>());
                    oracleParam.Value = value;
                    oracleParameterList.Add(oracleParam);
                    break;
                case (SQLEngine.Other):
                    OdbcParameter odbcParam = new OdbcParameter(parameterName, OdbcType.DateTime, SizeOf<DateTime>());
                    odbcParam.Value = value;
                    odbcParameterList.Add(odbcParam);
                    break;
            }
        }       

        /// <summary>
        /// The size is the string length, so value must not be null; setDBValue checks that before
        /// calling, but through the list-based overload a null string throws here. Access binds
        /// long Unicode text, SQL Server VarChar, and the rest their variable string types.
        /// </summary>
        public static void addToParameterList(string value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbParameter oleDBParam = new OleDbParameter(parameterName, OleDbType.LongVarWChar, value.Length);
                    oleDBParam.Value = value;
                    oleDBParameterList.Add(oleDBParam);
                    break;
                case (SQLEngine.MSSQLServer):
                    SqlParameter sqlParam = new SqlParameter(parameterName, SqlDbType.VarChar, value.Length);
                    sqlParam.Value = value;
                    sqlParameterList.Add(sqlParam);
                    break;
                case (SQLEngine.MySQL):
                    MySqlParameter mySqlParam = new MySqlParameter(parameterName, MySqlDbType.VarString, value.Length);
                    mySqlParam.Value = value;
                    mySqlParameterList.Add(mySqlParam);
                    break;
                case (SQLEngine.Oracle):
                    OracleParameter oracleParam = new OracleParameter(parameterName, OracleType.VarChar, value.Length);
                    oracleParam.Value = value;
                    oracleParameterList.Add(oracleParam);
                    break;
                case (SQLEngine.Other):
                    OdbcParameter odbcParam = new OdbcParameter(parameterName, OdbcType.VarChar, value.Length);
                    odbcParam.Value = value;
                    odbcParameterList.Add(odbcParam);
                    break;
            }
        }

        /// <summary>
        /// No type or size is given, so each provider infers both from the runtime value.
        /// </summary>
        public static void addToParameterList(object value, SQLEngine engine, string parameterName)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    oleDBParameterList.Add(new OleDbParameter(parameterName, value));
                    break;
                case (SQLEngine.MSSQLServer):
                    sqlParameterList.Add(new SqlParameter(parameterName, value));
                    break;
                case (SQLEngine.MySQL):
                    mySqlParameterList.Add(new MySqlParameter(parameterName, value));
                    break;
                case (SQLEngine.Oracle):
                    oracleParameterList.Add(new OracleParameter(parameterName, value));
                    break;
                case (SQLEngine.Other):
                    odbcParameterList.Add(new OdbcParameter(parameterName, value));
                    break;
            }
        }

        /// <summary>
        /// Clears only the list for the given engine; the ddl executors and the five-argument
        /// getCommandListAll call this in their finally blocks.
        /// </summary>
        public static void cleanParameterList(SQLEngine engine)
        {
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    oleDBParameterList.Clear();
                    break;
                case (SQLEngine.MSSQLServer):
                    sqlParameterList.Clear();
                    break;
                case (SQLEngine.MySQL):
                    mySqlParameterList.Clear();
                    break;
                case (SQLEngine.Oracle):
                    oracleParameterList.Clear();
                    break;
                case (SQLEngine.Other):
                    odbcParameterList.Clear();
                    break;
            }
        }

        /// <summary>
        /// Reads all rows, creating a T through its parameterless constructor for each and filling
        /// every public property from the column of the same name; a property without such a column
        /// makes the indexer throw. DBNull leaves the property as the constructor set it. Access
        /// values go through Convert.ChangeType to the property type, or its underlying type for
        /// nullables. Other engines assign the raw value, so the column's runtime type must already
        /// fit the property.
        /// </summary>
        public static List<T> DataReaderMapToList<T>(IDataReader dr, SQLEngine engine)
        {
            List<T> list = new List<T>();
            T obj = default(T);
            while (dr.Read())
            {
                obj = Activator.CreateInstance<T>();
                foreach (PropertyInfo prop in obj.GetType().GetProperties())
                {
                    if (!object.Equals(dr[prop.Name], DBNull.Value))
                    {
                        if (engine == DBHelper.SQLEngine.MSAccess)
                        {
                            // The text of a Nullable<X> type starts with "System.Nullable", which
                            // is how nullable properties are recognised; ChangeType cannot target
                            // Nullable<X> itself, hence the unwrap.
                            if (prop.PropertyType.ToString().ToLower().Contains("system.nullable"))
                                prop.SetValue(obj, Convert.ChangeType(dr[prop.Name], Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
                            else
                                prop.SetValue(obj, Convert.ChangeType(dr[prop.Name], prop.PropertyType), null);
                        }
                        else
                            prop.SetValue(obj, dr[prop.Name], null);
                    }
                }
                // Each row adds a new object, so an empty result gives an empty list.
                list.Add(obj);
            }
            return list;
        }

        /// <summary>
        /// Writes id into the property named &lt;Type&gt;Id, and because id is an int, that
        /// property must accept an int. Its return value is always the empty string; a failing
        /// SetValue throws instead.
        /// </summary>
        private string getScopeIdentity<T>(ref T dbObject, int id)
        {
            Type MyType = typeof(T);
            string tableName = MyType.Name;
            string errorMessage = string.Empty;

            foreach (PropertyInfo Prop in MyType.GetProperties())
            {
                if (Prop.Name == (tableName + "Id"))
                    Prop.SetValue(dbObject, id, null);
            }

            return errorMessage;                
        }

        /// <summary>
        /// Probes the main connection with the fixed ZKUSER query; returns the empty string on
        /// success or the exception message.
        /// </summary>
        public string testConnection()
        {
            string statement = string.Empty;
            string errorMessage = string.Empty;
            statement = getStatement();
            errorMessage = testConnection(statement, engine, connectionString);
            return errorMessage;
        }

        /// <summary>
        /// Uses the given engine instead of the stored one, together with the stored
        /// connectionString and the engine-neutral probe.
        /// </summary>
        public string testConnection(SQLEngine engine)
        {
            string statement = string.Empty;
            string errorMessage = string.Empty;
            statement = getStatement(engine);
            errorMessage = testConnection(statement, engine, connectionString);
            return errorMessage;
        }

        /// <summary>
        /// Opens a connection of the provider for engine, runs the probe with ExecuteScalar and
        /// converts the first value to int. Any exception, from opening or executing, becomes the
        /// returned message, and the finally block closes and disposes the connection on both
        /// paths. An engine outside the five returns the empty string without connecting.
        /// </summary>
        private static string testConnection(string statement, SQLEngine engine, string connectionString)
        {
            IDbConnection conn;
            IDbCommand cmd;
            string returnValue = string.Empty;
            int i = 0;
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    conn = new OleDbConnection(connectionString);
                    cmd = new OleDbCommand(statement);
                    cmd.Connection = conn;
                    try
                    {
                        conn.Open();
                        // The converted value is kept only in i; the result depends solely on
                        // whether an exception occurred.
                        i = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    catch (Exception e)
                    {
                        returnValue = e.Message;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    break;
                case (SQLEngine.MSSQLServer):
                    conn = new SqlConnection(connectionString);
                    cmd = new SqlCommand(statement);
                    cmd.Connection = conn;
                    try
                    {
                        conn.Open();
                        i = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    catch (Exception e)
                    {
                        returnValue = e.Message;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    break;
                case (SQLEngine.Oracle):
                    conn = new OracleConnection(connectionString);
                    cmd = new OracleCommand(statement);
                    cmd.Connection = conn;
                    try
                    {
                        conn.Open();
                        i = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    catch (Exception e)
                    {
                        returnValue = e.Message;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    break;
                case (SQLEngine.MySQL):
                    conn = new MySqlConnection(connectionString);
                    cmd = new MySqlCommand(statement);
                    cmd.Connection = conn;
                    try
                    {
                        conn.Open();
                        i = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    catch (Exception e)
                    {
                        returnValue = e.Message;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    break;
                case (SQLEngine.Other):
                    conn = new OdbcConnection(connectionString);
                    cmd = new OdbcCommand(statement);
                    cmd.Connection = conn;
                    try
                    {
                        conn.Open();
                        i = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    catch (Exception e)
                    {
                        returnValue = e.Message;
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds a SELECT from the table, fields and where items against the third-party pair and
        /// returns all rows in a DataTable. Exceptions propagate, but the finally block clears
        /// every parameter list, which the DataTable executor does not do on its normal branches.
        /// </summary>
        public DataTable customQuery(string tableName, List<string> fields, List<WhereObject> whereList)
        {
            string statement = string.Empty;
            string errorMessage = string.Empty;
            try
            {
                statement = getStatement(tableName, fields, whereList, DDLOperation.Select, engineThirdParty);
                DataTable returnValue = getCommandAll(statement, engineThirdParty, connectionStringThirdParty);            
                return returnValue;
            }
            finally
            {
                clearParameterList();
            }
        }

        /// <summary>
        /// Attaches the engine's static list when it has entries and reads all rows through
        /// DataReaderMapToList. No exceptions are caught, but the finally block clears every list
        /// either way, so a failed read leaves no parameters behind.
        /// </summary>
        private static T getCommandAll<T>(string statement, string tableName, SQLEngine engine, string connectionString)
        {
            List<T> dataList = new List<T>();
            IDataReader reader;

            try
            {
                switch (engine)
                {
                    case (SQLEngine.MSAccess):
                        OleDbConnection oledbconn = new OleDbConnection(connectionString);
                        OleDbCommand oledbCmd = new OleDbCommand(statement);
                        oledbCmd.Connection = oledbconn;
                        if (oleDBParameterList.Count > 0)
                            oledbCmd.Parameters.AddRange(oleDBParameterList.ToArray());

                        oledbconn.Open();
                        reader = oledbCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);                    
                        oledbconn.Close();
                        oledbconn.Dispose();
                        break;
                    case (SQLEngine.MSSQLServer):
                        SqlConnection sqlconn = new SqlConnection(connectionString);
                        SqlCommand sqlCmd = new SqlCommand(statement);
                        sqlCmd.Connection = sqlconn;
                        if (sqlParameterList.Count > 0)
                            sqlCmd.Parameters.AddRange(sqlParameterList.ToArray());

                        sqlconn.Open();
                        reader = sqlCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);                    
                        sqlconn.Close();
                        sqlconn.Dispose();
                        break;
                    case (SQLEngine.Oracle):
                        OracleConnection oracleconn = new OracleConnection(connectionString);
                        OracleCommand oracleCmd = new OracleCommand(statement);
                        oracleCmd.Connection = oracleconn;
                        if (oracleParameterList.Count > 0)
                            oracleCmd.Parameters.AddRange(oracleParameterList.ToArray());

                        oracleconn.Open();
                        reader = oracleCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);                    
                        oracleconn.Close();
                        oracleconn.Dispose();
                        break;
                    case (SQLEngine.MySQL):
                        MySqlConnection mysqlconn = new MySqlConnection(connectionString);
                        MySqlCommand mysqlCmd = new MySqlCommand(statement);
                        mysqlCmd.Connection = mysqlconn;
                        if (mySqlParameterList.Count > 0)
                            mysqlCmd.Parameters.AddRange(mySqlParameterList.ToArray());

                        mysqlconn.Open();
                        reader = mysqlCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);
                        mysqlconn.Close();
                        mysqlconn.Dispose();
                        break;
                    case (SQLEngine.Other):
                        OdbcConnection odbcconn = new OdbcConnection(connectionString);
                        OdbcCommand odbcCmd = new OdbcCommand(statement);
                        odbcCmd.Connection = odbcconn;
                        if (odbcParameterList.Count > 0)
                            odbcCmd.Parameters.AddRange(odbcParameterList.ToArray());

                        odbcconn.Open();
                        reader = odbcCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);                    
                        odbcconn.Close();
                        odbcconn.Dispose();
                        break;
                }
            }
            finally
            {
                clearParameterList();
            }

            // Returns only the first mapped row in reader order, or default(T) when there are
            // none, so a key matching several rows yields one object.
            return dataList.FirstOrDefault();
        }

        /// <summary>
        /// Same flow as getCommandAll&lt;T&gt;, but loads the rows into a new DataTable. Only the
        /// default branch clears the lists, returning null for an engine outside the five; on the
        /// other branches the caller clears them.
        /// </summary>
        private static DataTable getCommandAll(string statement, SQLEngine engine, string connectionString)
        {            
            IDataReader reader;

            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    OleDbConnection oledbconn = new OleDbConnection(connectionString);
                    OleDbCommand oledbCmd = new OleDbCommand(statement);
                    oledbCmd.Connection = oledbconn;
                    if (oleDBParameterList.Count > 0)
                        oledbCmd.Parameters.AddRange(oleDBParameterList.ToArray());

                    oledbconn.Open();
                    reader = oledbCmd.ExecuteReader();
                    DataTable oleDBTable = new DataTable();
                    oleDBTable.Load(reader);
                    oledbconn.Close();
                    oledbconn.Dispose();
                    return oleDBTable;
                case (SQLEngine.MSSQLServer):
                    SqlConnection sqlconn = new SqlConnection(connectionString);
                    SqlCommand sqlCmd = new SqlCommand(statement);
                    sqlCmd.Connection = sqlconn;
                    if (sqlParameterList.Count > 0)
                        sqlCmd.Parameters.AddRange(sqlParameterList.ToArray());

                    sqlconn.Open();
                    reader = sqlCmd.ExecuteReader();
                    DataTable sQLServerTable = new DataTable();
                    sQLServerTable.Load(reader);
                    sqlconn.Close();
                    sqlconn.Dispose();
                    return sQLServerTable;
                case (SQLEngine.Oracle):
                    OracleConnection oracleconn = new OracleConnection(connectionString);
                    OracleCommand oracleCmd = new OracleCommand(statement);
                    oracleCmd.Connection = oracleconn;
                    if (oracleParameterList.Count > 0)
                        oracleCmd.Parameters.AddRange(oracleParameterList.ToArray());

                    oracleconn.Open();
                    reader = oracleCmd.ExecuteReader();
                    DataTable oracleTable = new DataTable();
                    oracleTable.Load(reader);
                    oracleconn.Close();
                    oracleconn.Dispose();
                    return oracleTable;
                case (SQLEngine.MySQL):
                    MySqlConnection mysqlconn = new MySqlConnection(connectionString);
                    MySqlCommand mysqlCmd = new MySqlCommand(statement);
                    mysqlCmd.Connection = mysqlconn;
                    if (mySqlParameterList.Count > 0)
                        mysqlCmd.Parameters.AddRange(mySqlParameterList.ToArray());

                    mysqlconn.Open();
                    reader = mysqlCmd.ExecuteReader();
                    DataTable mySQLTable = new DataTable();
                    mySQLTable.Load(reader);
                    mysqlconn.Close();
                    mysqlconn.Dispose();
                    return mySQLTable;
                case (SQLEngine.Other):
                    OdbcConnection odbcconn = new OdbcConnection(connectionString);
                    OdbcCommand odbcCmd = new OdbcCommand(statement);
                    odbcCmd.Connection = odbcconn;
                    if (odbcParameterList.Count > 0)
                        odbcCmd.Parameters.AddRange(odbcParameterList.ToArray());

                    odbcconn.Open();
                    reader = odbcCmd.ExecuteReader();
                    DataTable otherTable = new DataTable();
                    otherTable.Load(reader);
                    odbcconn.Close();
                    odbcconn.Dispose();
                    return otherTable;
                default:
                    clearParameterList();
                    return null;
            }
        }
        
        /// <summary>
        /// Parameters come from the engine's static list filled by addToParameterList, and the
        /// method returns all mapped rows. Exceptions propagate after the finally block clears that
        /// engine's list.
        /// </summary>
        private static List<T> getCommandListAll<T>(string statement, string tableName, SQLEngine engine, string connectionString, bool isSP)
        {
            List<T> dataList = new List<T>();
            IDataReader reader;

            try
            {
                switch (engine)
                {
                    case (SQLEngine.MSAccess):
                        OleDbConnection oledbconn = new OleDbConnection(connectionString);
                        OleDbCommand oledbCmd = new OleDbCommand(statement);
                        oledbCmd.Connection = oledbconn;
                        // isSP switches CommandType so that the text is taken as a procedure name;
                        // otherwise it runs as a plain statement.
                        if (isSP)
                            oledbCmd.CommandType = CommandType.StoredProcedure;
                        if (oleDBParameterList.Count > 0)
                            oledbCmd.Parameters.AddRange(oleDBParameterList.ToArray());

                        oledbconn.Open();
                        reader = oledbCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);
                        oledbconn.Close();
                        oledbconn.Dispose();
                        break;
                    case (SQLEngine.MSSQLServer):
                        SqlConnection sqlconn = new SqlConnection(connectionString);
                        SqlCommand sqlCmd = new SqlCommand(statement);
                        sqlCmd.Connection = sqlconn;
                        if (isSP)
                            sqlCmd.CommandType = CommandType.StoredProcedure;
                        if (sqlParameterList.Count > 0)
                            sqlCmd.Parameters.AddRange(sqlParameterList.ToArray());

                        sqlconn.Open();
                        reader = sqlCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);
                        sqlconn.Close();
                        sqlconn.Dispose();
                        break;
                    case (SQLEngine.Oracle):
                        OracleConnection oracleconn = new OracleConnection(connectionString);
                        OracleCommand oracleCmd = new OracleCommand(statement);
                        oracleCmd.Connection = oracleconn;
                        if (isSP)
                            oracleCmd.CommandType = CommandType.StoredProcedure;
                        if (oracleParameterList.Count > 0)
                            oracleCmd.Parameters.AddRange(oracleParameterList.ToArray());

                        oracleconn.Open();
                        reader = oracleCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine); 
                        oracleconn.Close();
                        oracleconn.Dispose();
                        break;
                    case (SQLEngine.MySQL):
                        MySqlConnection mysqlconn = new MySqlConnection(connectionString);
                        MySqlCommand mysqlCmd = new MySqlCommand(statement);
                        mysqlCmd.Connection = mysqlconn;
                        if (isSP)
                            mysqlCmd.CommandType = CommandType.StoredProcedure;
                        if (mySqlParameterList.Count > 0)
                            mysqlCmd.Parameters.AddRange(mySqlParameterList.ToArray());

                        mysqlconn.Open();
                        reader = mysqlCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);
                        mysqlconn.Close();
                        mysqlconn.Dispose();
                        break;
                    case (SQLEngine.Other):
                        OdbcConnection odbcconn = new OdbcConnection(connectionString);
                        OdbcCommand odbcCmd = new OdbcCommand(statement);
                        odbcCmd.Connection = odbcconn;
                        if (isSP)
                            odbcCmd.CommandType = CommandType.StoredProcedure;
                        if (odbcParameterList.Count > 0)
                            odbcCmd.Parameters.AddRange(odbcParameterList.ToArray());

                        odbcconn.Open();
                        reader = odbcCmd.ExecuteReader();
                        dataList = DataReaderMapToList<T>(reader, engine);
                        odbcconn.Close();
                        odbcconn.Dispose();
                        break;
                }
            }
            finally
            {
                // Only this engine's list is cleared; lists for other engines keep whatever they
                // hold.
                cleanParameterList(engine);
            }

            return dataList;
        }

        /// <summary>
        /// Attaches no parameters and clears none, which fits the unfiltered select that registers
        /// none. Returns all mapped rows, or an empty list, without connecting, for an engine
        /// outside the five.
        /// </summary>
        private static List<T> getCommandListAll<T>(string statement, string tableName, SQLEngine engine, string connectionString)
        {
            List<T> dataList = new List<T>();
            
            IDataReader reader;
            IDbConnection conn;
            IDbCommand cmd;
            switch (engine)
            {
                case (SQLEngine.MSAccess):
                    conn = new OleDbConnection(connectionString);
                    cmd = new OleDbCommand(statement);
                    cmd.Connection = conn;
                    conn.Open();
                    reader = cmd.ExecuteReader();
                    dataList = DataReaderMapToList<T>(reader, engine); 
                    conn.Close();
                    conn.Dispose();
                    break;
                case (SQLEngine.MSSQLServer):
                    conn = new SqlConnection(connectionString);
                    cmd = new SqlCommand(statement);
                    cmd.Connection = conn;
                    conn.Open();
                    reader = cmd.ExecuteReader();
                    dataList = DataReaderMapToList<T>(reader, engine);                    
                    conn.Close();
                    conn.Dispose();
                    break;
                case (SQLEngine.Oracle):
                    conn = new OracleConnection(connectionString);
                    cmd = new OracleCommand(statement);
                    cmd.Connection = conn;
                    conn.Open();
                    reader = cmd.ExecuteReader();
                    dataList = DataReaderMapToList<T>(reader, engine);
                    conn.Close();
                    conn.Dispose();
                    break;
                case (SQLEngine.MySQL):
                    conn = new MySqlConnection(connectionString);
                    cmd = new MySqlCommand(statement);
                    cmd.Connection = conn;
                    conn.Open();
                    reader = cmd.ExecuteReader();
                    dataList = DataReaderMapToList<T>(reader, engine);
                    conn.Close();
                    conn.Dispose();
                    break;
                case (SQLEngine.Other):
                    conn = new OdbcConnection(connectionString);
                    cmd = new OdbcCommand(statement);
                    cmd.Connection = conn;
                    conn.Open();
                    reader = cmd.ExecuteReader();
                    dataList = DataReaderMapToList<T>(reader, engine);
                    conn.Close();
                    conn.Dispose();
                    break;
            }

            return dataList;
        }

        /// <summary>
        /// Runs the statement with ExecuteNonQuery and, when identityStatement is given, runs that
        /// too on the still-open connection and converts its scalar to int. Exceptions become the
        /// returned message and leave identity at 0, and the finally block clears the engine's list
        /// in every case. The connection closes only after the using block, so the identity read
        /// comes before Close.
        /// </summary>
        private static string ddlCommandAll<T>(string statement, string tableName, SQLEngine engine, string connectionString, string identityStatement, out int identity)
        {
            string errorMessage = string.Empty;  
            // An out parameter must be assigned on every path, and the catch path returns without
            // reaching any other assignment.
            identity = 0;
            try
            {
                switch (engine)
                {
                    case (SQLEngine.MSAccess):
                        OleDbConnection oledbconn = new OleDbConnection(connectionString);
                        using (OleDbCommand oledbCmd = new OleDbCommand(statement))
                        {
                            oledbCmd.Connection = oledbconn;
                            if (oleDBParameterList.Count > 0)
                                 oledbCmd.Parameters.AddRange(oleDBParameterList.ToArray());

                            oledbconn.Open();
                            oledbCmd.ExecuteNonQuery();
                            // The identity query is a separate command on the same open connection
                            // and binds no parameters.
                            if (identityStatement != null)
                                identity = Convert.ToInt32(new OleDbCommand(identityStatement, oledbconn).ExecuteScalar());
                        }
                        oledbconn.Close();
                        oledbconn.Dispose();
                        break;
                    case (SQLEngine.MSSQLServer):
                        SqlConnection sqlconn = new SqlConnection(connectionString);
                        using (SqlCommand sqlCmd = new SqlCommand(statement))
                        {
                            sqlCmd.Connection = sqlconn;
                            if (sqlParameterList.Count > 0)
                                sqlCmd.Parameters.AddRange(sqlParameterList.ToArray());

                            sqlconn.Open();
                            sqlCmd.ExecuteNonQuery();
                            if (identityStatement != null)
                                identity = Convert.ToInt32(new SqlCommand(identityStatement, sqlconn).ExecuteScalar());
                        }
                        sqlconn.Close();
                        sqlconn.Dispose();
                        break;
                    case (SQLEngine.Oracle):
                        OracleConnection oracleconn = new OracleConnection(connectionString);
                        using(OracleCommand oracleCmd = new OracleCommand(statement))
                        {
                            oracleCmd.Connection = oracleconn;
                            if (oracleParameterList.Count > 0)
                                oracleCmd.Parameters.AddRange(oracleParameterList.ToArray());

                            oracleconn.Open();
                            oracleCmd.ExecuteNonQuery();
                            if (identityStatement != null)
                                identity = Convert.ToInt32(new OracleCommand(identityStatement, oracleconn).ExecuteScalar());
                        }
                        oracleconn.Close();
                        oracleconn.Dispose();
                        break;
                    case (SQLEngine.MySQL):
                        MySqlConnection mysqlconn = new MySqlConnection(connectionString);
                        using(MySqlCommand mysqlCmd = new MySqlCommand(statement))
                        {
                            mysqlCmd.Connection = mysqlconn;
                            if (mySqlParameterList.Count > 0)
                                mysqlCmd.Parameters.AddRange(mySqlParameterList.ToArray());

                            mysqlconn.Open();
                            mysqlCmd.ExecuteNonQuery();
                            if (identityStatement != null)
                                identity = Convert.ToInt32(new MySqlCommand(identityStatement, mysqlconn).ExecuteScalar());
                        }                        
                        mysqlconn.Close();
                        mysqlconn.Dispose();
                        break;
                    case (SQLEngine.Other):
                        OdbcConnection odbcconn = new OdbcConnection(connectionString);
                        using(OdbcCommand odbcCmd = new OdbcCommand(statement))
                        {
                            odbcCmd.Connection = odbcconn;
                            if (odbcParameterList.Count > 0)
                                odbcCmd.Parameters.AddRange(odbcParameterList.ToArray());

                            odbcconn.Open();
                            odbcCmd.ExecuteNonQuery();
                            if (identityStatement != null)
                                identity = Convert.ToInt32(new OdbcCommand(identityStatement, odbcconn).ExecuteScalar());
                        }
                        odbcconn.Close();
                        odbcconn.Dispose();
                        break;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            finally
            {
                cleanParameterList(engine);
            }
            return errorMessage;
        }

        /// <summary>
        /// Same as ddlCommandAll&lt;T&gt; without the identity read: runs one statement with the
        /// engine's parameter list, returns the empty string or the exception message, and clears
        /// that list in finally.
        /// </summary>
        private static string ddlCommandAll(string statement, SQLEngine engine, string connectionString)
        {
            string errorMessage = string.Empty;
            try
            {
                switch (engine)
                {
                    case (SQLEngine.MSAccess):
                        OleDbConnection oledbconn = new OleDbConnection(connectionString);
                        using (OleDbCommand oledbCmd = new OleDbCommand(statement))
                        {
                            oledbCmd.Connection = oledbconn;
                            if (oleDBParameterList.Count > 0)
                                oledbCmd.Parameters.AddRange(oleDBParameterList.ToArray());

                            oledbconn.Open();
                            oledbCmd.ExecuteNonQuery();
                        }
                        oledbconn.Close();
                        oledbconn.Dispose();
                        break;
                    case (SQLEngine.MSSQLServer):
                        SqlConnection sqlconn = new SqlConnection(connectionString);
                        using (SqlCommand sqlCmd = new SqlCommand(statement))
                        {
                            sqlCmd.Connection = sqlconn;
                            if (sqlParameterList.Count > 0)
                                sqlCmd.Parameters.AddRange(sqlParameterList.ToArray());

                            sqlconn.Open();
                            sqlCmd.ExecuteNonQuery();
                        }
                        sqlconn.Close();
                        sqlconn.Dispose();
                        break;
                    case (SQLEngine.Oracle):
                        OracleConnection oracleconn = new OracleConnection(connectionString);
                        using (OracleCommand oracleCmd = new OracleCommand(statement))
                        {
                            oracleCmd.Connection = oracleconn;
                            if (oracleParameterList.Count > 0)
                                oracleCmd.Parameters.AddRange(oracleParameterList.ToArray());

                            oracleconn.Open();
                            oracleCmd.ExecuteNonQuery();
                        }
                        oracleconn.Close();
                        oracleconn.Dispose();
                        break;                    
                    case (SQLEngine.MySQL):
                        MySqlConnection mysqlconn = new MySqlConnection(connectionString);
                        using (MySqlCommand mysqlCmd = new MySqlCommand(statement))
                        {
                            mysqlCmd.Connection = mysqlconn;
                            if (mySqlParameterList.Count > 0)
                                mysqlCmd.Parameters.AddRange(mySqlParameterList.ToArray());

                            mysqlconn.Open();
                            mysqlCmd.ExecuteNonQuery();
                        }                       
                        mysqlconn.Close();
                        mysqlconn.Dispose();
                        break;
                    case (SQLEngine.Other):
                        OdbcConnection odbcconn = new OdbcConnection(connectionString);
                        using (OdbcCommand odbcCmd = new OdbcCommand(statement))
                        {
                            odbcCmd.Connection = odbcconn;
                            if (odbcParameterList.Count > 0)
                                odbcCmd.Parameters.AddRange(odbcParameterList.ToArray());

                            odbcconn.Open();
                            odbcCmd.ExecuteNonQuery();
                        }
                        odbcconn.Close();
                        odbcconn.Dispose();
                        break;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            finally
            {
                cleanParameterList(engine);
            }
            return errorMessage;
        }
        
        /// <summary>
        /// Selects the provider branch in every switch in this class. Numbering starts at 0, so an
        /// unset field holds MSAccess. A value outside the five falls through the switches:
        /// builders return empty strings and executors run nothing.
        /// </summary>
        public enum SQLEngine
        {
            MSAccess,
            MSSQLServer,
            MySQL,
            Oracle,
            Other
        }

        /// <summary>
        /// Chooses the builder in getStatement; Test has no case there and yields an empty
        /// statement, while the probe queries come from the getStatement overloads that do not take
        /// this enum.
        /// </summary>
        public enum DDLOperation
        {
            Insert,
            Update,
            Delete,
            Select,
            Test
        }
    }
}
