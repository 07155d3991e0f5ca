/*
 * SQL Server implementation of the database base class: the factories return SqlClient connection,
 * command, adapter and parameter objects, and a second constructor builds the connection string
 * from its parts.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace JalmeRel {
    /// <summary>
    /// 繼承 IDataBase (實作抽象)<para/>
    /// 存取 MSSQL (ADO.Net)
    /// </summary>
    public class TMSDataBase : IDataBase {
        #region Constructor

        public TMSDataBase(string MSConnectionString) : base(MSConnectionString) { }

        /// <summary>
        /// Runs the base parameterless constructor, then builds a SQL-authentication connection
        /// string from server, catalog, user and password, and opens the connection here in the
        /// same order the base string constructor uses.
        /// </summary>
        public TMSDataBase(string ServerName, string Catalog, string UserID, string Password) {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = ServerName;
            sb.InitialCatalog = Catalog;
            sb.UserID = UserID;
            sb.Password = Password;
            ConnectionString = sb.ConnectionString;

            dbConnection = CreateConnection();
            dbCommand = dbConnection.CreateCommand();
            dbParameters = dbCommand.Parameters;
            dbConnection.Open();
        }

        #endregion

        #region Implement


        protected override DbConnection CreateConnection() {
            return new SqlConnection(ConnectionString);
        }

        protected override DbCommand CreateCommand() {
            return dbConnection.CreateCommand();
        }

        protected override DbDataAdapter CreateDataAdapter() {
            // The cast holds because dbCommand in this class is created from a SqlConnection in
            // both constructors.
            return new SqlDataAdapter((SqlCommand)dbCommand);
        }

        protected override DbParameter CreateParameter(string ParameterName, DbType dbType) {
            return new SqlParameter(ParameterName, dbType);
        }

        #endregion
    }
}
