/*
 * Wraps one ADO.NET connection and one reusable command behind a provider-neutral API, with
 * subclasses supplying the concrete connection, command, adapter and parameter objects through
 * four abstract factories. The string constructor opens the connection at once, and each operation
 * then calls OpenConnection, copies SelectText or UpDateText into the shared command and runs it.
 * The command, its parameter collection and any open transaction are therefore state shared by
 * every call on one instance. Callers set the command text first and add parameters after it,
 * because assigning either text empties the parameter collection. Most database errors are logged
 * through utilLogs and turned into null, false or -1 rather than thrown.
 */
using System;
using System.Data.Common;
using JalmeRel.UtilityLayer;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Data.OleDb;


namespace JalmeRel {
    /// <summary>
    /// 資料庫 抽象
    /// </summary>
    public abstract class IDataBase : IDataBaseinterface, IDisposable {
        #region Constructor

        /// <summary>
        /// Starts not disposed and with no text; the connection, command and parameter collection
        /// stay null until a subclass or the string constructor creates them.
        /// </summary>
        public IDataBase() {
            IsDisposable = false;
            SelectText = null;
            UpDateText = null;
        }
        /// <summary>
        /// 連線
        /// </summary>
        /// <param name="ConnectionString"></param>
        public IDataBase(string ConnectionString) : this() {
            // ConnectionString is stored before the factories run because the overrides build the
            // connection from it, and the command needs that connection. Opening here means a bad
            // connection string throws from the constructor, uncaught.
            this.ConnectionString = ConnectionString;
            dbConnection = CreateConnection();
            dbCommand = CreateCommand();
            dbParameters = dbCommand.Parameters;
            dbConnection.Open();
        }

        #endregion
        #region Protected Variable

        /// <summary>
        /// 連線
        /// </summary>
        protected DbConnection dbConnection;

        /// <summary>
        /// 指令
        /// </summary>
        protected DbCommand dbCommand;

        /// <summary>
        /// Set by ExecuteQuery and ExecuteQueryNonData to a fresh adapter over dbCommand, disposed
        /// when each of those returns; Dispose also disposes it.
        /// </summary>
        protected DbDataAdapter dbDataAdapter;

        /// <summary>
        /// The same object as dbCommand.Parameters, so everything added here travels with the
        /// command, with the adapters built over it and into ReplaceParamValue.
        /// </summary>
        protected DbParameterCollection dbParameters;

        /// <summary>
        /// Non-null only between a successful BeginTransaction and Commit or Rollback; while it is
        /// set, the reader, scalar, non-query and HasRows methods attach it to dbCommand.
        /// </summary>
        protected DbTransaction dbTransaction;

        #endregion
        #region Abstract Tunnel
        /// <summary>
        /// 開連線
        /// </summary>
        /// <returns></returns>
        protected abstract DbConnection CreateConnection();
        /// <summary>
        /// 開指令
        /// </summary>
        /// <returns></returns>
        protected abstract DbCommand CreateCommand();
        /// <summary>
        /// 產生資料集
        /// </summary>
        /// <returns></returns>
        protected abstract DbDataAdapter CreateDataAdapter();
        /// <summary>
        /// 指令
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="dbType"></param>
        /// <returns>DbParameter</returns>
        protected abstract DbParameter CreateParameter(string ParameterName, DbType dbType);
        #endregion

        /// <summary>
        /// 判斷物件是否已經釋放
        /// </summary>
        public bool IsDisposable { get; private set; }

        /// <summary>
        /// ConnectionString
        /// </summary>
        public string ConnectionString { get; protected set; }

        /// <summary>
        /// TSQL 指令
        /// </summary>
        public string SelectText {
            // When ReplaceCommandParamText is on, the stored text comes back with parameter names
            // replaced by literal values, and that inlined text is what the query methods execute.
            get {
                if (ReplaceCommandParamText)
                    return ReplaceParamValue(_SelectText);
                else
                    return _SelectText;
            }
            // Setting the text empties the shared parameter collection, so parameters must be
            // added after the text, never before; this also removes parameters added for
            // UpDateText.
            set {
                if (dbParameters != null)
                    dbParameters.Clear();
                _SelectText = value;
            }
        }

        /// <summary>
        /// 參數指令
        /// </summary>
        public string ParamCharacter { get; set; } = "@";

        /// <summary>
        /// Replace SelectText 文字列表 like item :@Food -> '鐵板麵'
        /// </summary>
        public bool ReplaceCommandParamText { get; set; } = false;

        /// <summary>
        /// TSQL 指令
        /// </summary>
        public string UpDateText {
            get {
                if (ReplaceCommandParamText)
                    return ReplaceParamValue(_UpDateText);
                else
                    return _UpDateText;
            }
            // Like the SelectText setter, this clears every parameter, including ones meant for
            // SelectText, since both texts share one collection.
            set {
                if (dbParameters != null)
                    dbParameters.Clear();
                _UpDateText = value;
            }
        }

        string _SelectText = null;
        string _UpDateText = null;

        /// <summary>
        /// Guard for the two locking GetDataReader overloads: while it is set, a further such call
        /// on the same instance skips its read.
        /// </summary>
        protected bool isLock { get; set; } = false;

        /// <summary>
        /// 為了連線必須
        /// </summary>
        private void OpenConnection() {
            // Each public operation calls this first, so a connection closed after construction is
            // reopened with the stored ConnectionString; any state other than Open leads to the
            // reopen.
            if (!(dbConnection.State == ConnectionState.Open)) {
                dbConnection.ConnectionString = ConnectionString;
                dbConnection.Open();
            }
        }

        /// <summary>
        /// Returns the provider's "Tables" metadata collection, one row per table, or null after
        /// logging when the provider raises a DbException.
        /// </summary>
        public DataTable GetSchema() {
            DataTable Default = null;

            try {
                OpenConnection();
                Default = dbConnection.GetSchema("Tables");
            } catch (DbException e) {
                Default = null;
                utilLogs.WriterMessage("IDataBase", "GetSchema" + e.Message.ToString());
            }

            return Default;

        }

        public bool IsTableExist(string TableName) {
            // Filters the schema rows on Table_Name with a DataTable.Select expression; single
            // quotes are doubled, so O'Neil becomes the literal 'O''Neil', and a null name is
            // treated as an empty one.
            return GetSchema().Select("Table_Name = '" + (TableName ?? "").Replace("'", "''") + "'").Length != 0;
        }

        /// <summary>
        /// 自訂委派
        /// </summary>
        /// <param name="Reader"></param>
        /// <returns></returns>
        public delegate ICollection ExtractFromReader(IDataReader Reader);

        /// <summary>
        /// 自訂委派
        /// </summary>
        /// <param name="Reader"></param>
        /// <param name="Context"></param>
        public delegate void FillObjectFromReader(IDataReader Reader, object Context);

        /// <summary>
        /// 自訂委派
        /// </summary>
        /// <param name="Reader"></param>
        /// <param name="Context"></param>
        public delegate void ProcessLogicFromReader(IDataReader Reader, object Context);

        #region 查詢

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        public void GetDataReader(ProcessLogicFromReader Extractor, object context) {
            GetDataReader(Extractor, context, 0);
        }

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        /// <param name="StartRowIndex"></param>
        public void GetDataReader(ProcessLogicFromReader Extractor, object context, int StartRowIndex) {
            // Unlike the other reader overloads, this one neither attaches dbTransaction, nor uses
            // isLock, nor catches DbException, so errors reach the caller.
            OpenConnection();
            dbCommand.CommandText = SelectText;
            using (DbDataReader reader = dbCommand.ExecuteReader()) {
                int j = 0;
                // Skips rows by calling Read StartRowIndex times before the extractor sees the
                // reader: with 2, the extractor's first Read lands on the third row.
                while (j < StartRowIndex) {
                    reader.Read();
                    j++;
                }

                Extractor(reader, context);
            }
        }

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        /// <returns></returns>
        public ICollection GetDataReader(ExtractFromReader Extractor) {
            return GetDataReader(Extractor, 0);
        }

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        /// <param name="StartRowIndex"></param>
        /// <returns></returns>
        public ICollection GetDataReader(ExtractFromReader Extractor, int StartRowIndex) {
            try {
                OpenConnection();
                // A command on a connection with a pending transaction must carry that transaction
                // under providers such as SqlClient, so it is attached whenever one is open.
                if (dbTransaction != null)
                    dbCommand.Transaction = dbTransaction;

                dbCommand.CommandText = SelectText;
                ICollection dt = null;
                // Runs at most once: the body sets isLock, so the condition fails on the next
                // check. If isLock is already set on entry, as in a call made from inside an
                // extractor, the body is skipped and null is returned.
                while (!isLock) {
                    isLock = true;
                    using (DbDataReader reader = dbCommand.ExecuteReader()) {
                        int j = 0;
                        while (j < StartRowIndex) {
                            reader.Read();
                            j++;
                        }

                        // The extractor drives iteration and builds the returned collection; the
                        // reader is closed as soon as it returns, so the collection must not keep
                        // the reader.
                        dt = Extractor(reader);
                    }
                }
                return dt;
            } catch (DbException e) {
                // Logs the SQL text with the message and returns null instead of throwing;
                // exceptions other than DbException still propagate.
                utilLogs.WriterMessage("IDataBase", "GetDataReader _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
                return null;
            } finally {
                // Released however the call ends, so a failed read does not block the later ones.
                isLock = false;
            }
        }

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        public void GetDataReader(FillObjectFromReader Extractor, object context) {
            GetDataReader(Extractor, context, 0);
        }

        /// <summary>
        /// 查詢 多筆
        /// </summary>
        /// <param name="Extractor"></param>
        /// <param name="StartRowIndex"></param>
        public void GetDataReader(FillObjectFromReader Extractor, object context, int StartRowIndex) {
            try {
                OpenConnection();
                if (dbTransaction != null)
                    dbCommand.Transaction = dbTransaction;

                dbCommand.CommandText = SelectText;

                // Same single-pass guard as the collection overload: when isLock is already set,
                // the extractor is never called and the context is left untouched.
                while (!isLock) {
                    isLock = true;
                    using (DbDataReader reader = dbCommand.ExecuteReader()) {
                        int j = 0;
                        while (j < StartRowIndex) {
                            reader.Read();
                            j++;
                        }

                        // The extractor fills the caller's context object instead of returning a
                        // value.
                        Extractor(reader, context);
                    }
                }

            } catch (DbException e) {
                // The failure is only logged; the caller can tell it happened only from what the
                // context does or does not contain.
                utilLogs.WriterMessage("IDataBase", "GetDataReader _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            } finally {
                isLock = false;
            }
        }

        /// <summary>
        /// 回傳非資料
        /// </summary>
        /// <returns></returns>
        public DataTable ExecuteQueryNonData() {
            // Returns a DataTable carrying the result's columns, keys and constraints from
            // FillSchema with SchemaType.Source and no rows, or null after a logged DbException.
            DataTable dt = null;
            try {
                OpenConnection();
                dbCommand.CommandText = SelectText;
                // The adapter is built over dbCommand, so it runs with the command text and
                // parameters just set.
                using (dbDataAdapter = CreateDataAdapter()) {
                    dt = new DataTable();
                    dbDataAdapter.FillSchema(dt, SchemaType.Source);
                }
            } catch (DbException e) {
                dt = null;
                utilLogs.WriterMessage("IDataBase", "ExecuteQueryNonData _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            }
            return dt;
        }

        /// <summary>
        /// 回傳 DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable ExecuteQuery() {
            DataTable dt = null;
            try {
                OpenConnection();
                dbCommand.CommandText = SelectText;
                using (dbDataAdapter = CreateDataAdapter()) {
                    dt = new DataTable();
                    // FillSchema before Fill gives the table its column types and primary key
                    // before rows arrive, so rows with a matching key are merged rather than added
                    // twice.
                    dbDataAdapter.FillSchema(dt, SchemaType.Source);
                    dbDataAdapter.Fill(dt);
                }
            } catch (DbException e) {
                dt = null;
                utilLogs.WriterMessage("IDataBase", "ExecuteQuery _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            }
            return dt;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows; any
        /// exception, not only a DbException, is logged and also yields null, so null alone does
        /// not tell success from failure.
        /// </summary>
        public object ExecuteScalar() {
            object result = null;
            try {
                OpenConnection();

                if (dbTransaction != null)
                    dbCommand.Transaction = dbTransaction;

                dbCommand.CommandText = SelectText;
                result = dbCommand.ExecuteScalar();
            } catch (Exception e) {
                result = null;
                utilLogs.WriterMessage("IDataBase", "ExecuteScalar _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            }
            return result;
        }

        #endregion

        #region 更新

        /// <summary>
        /// Runs UpDateText, not SelectText, and returns the provider's affected-row count. -1 marks
        /// a logged DbException, though providers may also return -1 for statements such as SELECT.
        /// The int.MinValue start is always overwritten before the method returns.
        /// </summary>
        public int ExecuteNonQuery() {
            int count = int.MinValue;
            try {
                OpenConnection();

                if (dbTransaction != null)
                    dbCommand.Transaction = dbTransaction;

                dbCommand.CommandText = UpDateText;
                count = dbCommand.ExecuteNonQuery();
            } catch (DbException e) {
                count = -1;

                utilLogs.WriterMessage("IDataBase", "ExecuteNonQuery _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            }
            return count;
        }

        /// <summary>
        /// 查詢 底下有無資料
        /// </summary>
        /// <returns>bool[HaveData]</returns>
        public bool IsHaveData() {
            // True when the query yields at least one row, judged by HasRows without reading any;
            // false both for an empty result and after a logged DbException.
            bool isHaveData = false;
            try {
                OpenConnection();
                if (dbTransaction != null)
                    dbCommand.Transaction = dbTransaction;
                dbCommand.CommandText = SelectText;
                using (DbDataReader reader = dbCommand.ExecuteReader()) {
                    isHaveData = reader.HasRows;
                }
            } catch (DbException e) {
                isHaveData = false;
                utilLogs.WriterMessage("IDataBase", "ExecuteScalar _# SQL : " + dbCommand.CommandText + "->" + e.Message.ToString());
            }
            return isHaveData;
        }

        #endregion

        #region 交易
        /// <summary>
        /// 指令
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="DataType"></param>
        /// <param name="Direction"></param>
        /// <returns>DbParameter</returns>
        protected DbParameter Parameter(string ParameterName, DbType DataType, ParameterDirection Direction) {
            // Looks the name up in the shared collection, so repeated calls with one name reuse
            // one parameter; DataType matters only when the parameter is first created.
            DbParameter param = null;
            int Index = dbParameters.IndexOf(ParameterName);
            if (Index < 0) {
                param = CreateParameter(ParameterName, DataType);
                Index = dbParameters.Add(param);
            } else
                param = dbParameters[Index];

            // Directions are OR-ed, never replaced: marking a name Input (1) and then Output (2)
            // leaves it InputOutput (3).
            param.Direction |= Direction;

            return param;
        }

        /// <summary>
        /// 指令
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="dbType"></param>
        /// <param name="Value"></param>
        /// <returns>DbParameter</returns>
        public DbParameter SetParameter(string ParameterName, DbType dbType, object Value) {
            // Calling it again with the same name overwrites the earlier value on the same
            // parameter.
            DbParameter par = Parameter(ParameterName, dbType, ParameterDirection.Input);
            // DateTime values are rebuilt from their parts, dropping fractions of a second and
            // leaving Kind Unspecified: 10:15:30.750 becomes 10:15:30. A null value, unlike
            // DBNull, goes through ToDateTime and arrives as DateTime.MinValue.
            if (dbType == DbType.DateTime && (Value != DBNull.Value)) {
                DateTime date = ParentSys.ToDateTime(Value);
                Value = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            }
            par.Value = Value;
            return par;
        }

        /// <summary>
        /// 指令
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="dbType"></param>
        /// <returns>DbParameter</returns>
        public DbParameter SetOutParameter(string ParameterName, DbType dbType) {
            // Its value is read back through GetParameter once the command has run.
            return Parameter(ParameterName, dbType, ParameterDirection.Output);
        }

        /// <summary>
        /// 指令
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <returns>value</returns>
        public object GetParameter(string ParameterName) {
            // An unknown name yields DBNull.Value rather than an exception, the same value a
            // database null gives.
            int Index = dbParameters.IndexOf(ParameterName);
            if (Index < 0) return DBNull.Value;
            return dbParameters[Index].Value;
        }


        /// <summary>
        /// 取代指令參數後，回傳文字
        /// </summary>
        /// <param name="CommandText"></param>
        /// <returns></returns>
        public string ReplaceParamValue(string CommandText) {
            // Purely textual. A name is replaced only when followed by ")", "," or a space, or
            // when it ends the text. null and DBNull become null; every other value, numbers
            // included, becomes a quoted literal with quotes doubled: O'Neil becomes 'O''Neil'.
            string text = CommandText;
            foreach (IDataParameter param in dbParameters) {
                string literal = "null";
                if (param.Value != null && param.Value != DBNull.Value)
                    literal = "'" + ParentSys.ToString(param.Value).Replace("'", "''") + "'";
                // Each pattern is applied across the whole text, so every occurrence of a name is
                // replaced, not only the first.
                text = text.Replace(param.ParameterName + ")", literal + ")");
                text = text.Replace(param.ParameterName + ",", literal + ",");
                text = text.Replace(param.ParameterName + " ", literal + " ");
                // The end-of-text case needs its own check because no trailing character follows
                // the name there: "WHERE id = @id" with 7 becomes "WHERE id = '7'".
                if (text.EndsWith(param.ParameterName))
                    text = text.Substring(0, text.Length - param.ParameterName.Length) + literal;
            }
            return text;
        }

        public bool TransactionIsOpen {
            // True from a successful BeginTransaction until Commit or Rollback resets the field.
            get { return dbTransaction != null; }
        }

        public bool BeginTransaction() {
            try {
                OpenConnection();
                // A transaction whose Connection has become null has already completed, so a new
                // one replaces it; a live one makes the call return false rather than nest.
                if (dbTransaction == null || dbTransaction.Connection == null) {
                    // Under ReadCommitted, statements see only data that other sessions have
                    // committed.
                    dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    return true;
                }
                return false;
            } catch {
                // Any failure, including failing to open the connection, is swallowed and reported
                // as false.
                return false;
            }
        }

        public void Commit() {
            // Must only follow a successful BeginTransaction: with none open, dbTransaction is
            // null and this throws NullReferenceException. Nulling the field afterwards lets the
            // next BeginTransaction start a new one and stops later commands from attaching a
            // finished transaction.
            dbTransaction.Commit();
            dbTransaction.Dispose();
            dbTransaction = null;
        }

        public void Rollback() {
            // Same precondition and cleanup as Commit, discarding the changes instead of keeping
            // them.
            dbTransaction.Rollback();
            dbTransaction.Dispose();
            dbTransaction = null;
        }

        #endregion

        public void Dispose() {
            // Marks the instance first, then clears the parameters, disposes the adapter and the
            // command, and closes the connection before disposing it.
            IsDisposable = true;

            if (dbParameters != null)
                dbParameters.Clear();

            if (dbDataAdapter != null)
                dbDataAdapter.Dispose();

            if (dbCommand != null)
                dbCommand.Dispose();

            if (dbConnection != null) {
                dbConnection.Close();
                dbConnection.Dispose();
            }

        }
    }
}
