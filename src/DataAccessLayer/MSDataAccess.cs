/*
 * Connects the SQL builder base to a SQL Server database object, built from a connection string or
 * from server credentials, or taken as given, and passes transaction calls and disposal straight
 * through to it.
 */
using System;

namespace JalmeRel.DataAccessLayer
{
    public class MSDataAccess : JalmeRel.Data.SqlBuilder.InteSqlBuilder, IDisposable
    {
        #region IDisposable 成員

        public void Dispose()
        {
            // Disposes the database object whichever constructor supplied it, including one passed
            // in by the caller.
            DBBase.Dispose();
        }

        #endregion

        #region Constructor
        public MSDataAccess(string ConnectionString)
        {
            DBBase = new TMSDataBase(ConnectionString);
        }
        public MSDataAccess(string ServerName,string Catalog,string UserID,string Password)
        {
            DBBase = new TMSDataBase(ServerName,Catalog,UserID,Password);
        }
        /// <summary>
        /// All three constructors leave ParamCharacter at its default "@".
        /// </summary>
        public MSDataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;
        }
        #endregion

        #region Transaction
        public bool BeginTransaction()
        {
            // Returns whatever the database object reports for starting a transaction.
            return DBBase.BeginTransaction();
        }
        /// <summary>
        /// Transaction確認
        /// </summary>
        public void Commit()
        {
            DBBase.Commit();
        }
        /// <summary>
        /// Transaction取消
        /// </summary>
        public void Rollback()
        {
            DBBase.Rollback();
        }
        #endregion

    }

}
