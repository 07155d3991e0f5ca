/*
 * SQLite implementation of the database base class, in which ConnectionString holds a database
 * file path rather than a full connection string. Creating the connection makes the folder and an
 * empty database file when they are missing and records this in IsCreate. The delegate constructor
 * then runs the caller's setup callback once on such a fresh file.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace JalmeRel {
    /// <summary>
    /// SQLite32bitDB
    /// </summary>
    public class TSQLite32 : IDataBase {
        public delegate bool onCreateDelegate(TSQLite32 DbBase);
        private onCreateDelegate Createdelegate { get; set; }

        /// <summary>
        /// Its initializer runs before the base constructor, so the true set by CreateConnection
        /// during base construction is what the constructor body sees.
        /// </summary>
        public bool IsCreate { get; private set; } = false;

        /// <summary>
        /// 開 instace For onCreateDelegate.
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Createdelegate"></param>
        public TSQLite32(string FilePath, onCreateDelegate Createdelegate) : base(FilePath) {
            this.Createdelegate = Createdelegate;
            // Only a newly created file triggers the callback, so an existing database is left as
            // is; the callback's bool result is ignored.
            if (IsCreate && this.Createdelegate != null) this.Createdelegate(this);
        }

        /// <summary>
        /// 開 instace
        /// </summary>
        /// <param name="FilePath"></param>
        public TSQLite32(string FilePath) : base(FilePath) {
        }

        protected override DbConnection CreateConnection() {
            // The file is made here, before the connection opens, so IsCreate is true only when
            // this instance created the file.
            if (!File.Exists(ConnectionString)) {
                FileInfo fi = new FileInfo(ConnectionString);
                if (!Directory.Exists(fi.DirectoryName)) Directory.CreateDirectory(fi.DirectoryName);
                SQLiteConnection.CreateFile(ConnectionString);
                IsCreate = true;
            }
            // The path is wrapped into a Data Source setting here because ConnectionString itself
            // is only the file path.
            return new SQLiteConnection("Data Source = " + ConnectionString);
        }

        protected override DbCommand CreateCommand() {
            return dbConnection.CreateCommand();
        }

        protected override DbDataAdapter CreateDataAdapter() {
            return new SQLiteDataAdapter((SQLiteCommand)dbCommand);
        }

        protected override DbParameter CreateParameter(string ParameterName, DbType dbType) {
            return new SQLiteParameter(ParameterName, dbType);
        }
    }
}
