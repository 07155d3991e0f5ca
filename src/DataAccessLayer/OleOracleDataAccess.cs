using System;

namespace JalmeRel.DataAccessLayer
{
    public class OleOracleDataAccess : JalmeRel.Data.SqlBuilder.InteSqlBuilder, IDisposable
    {
        public void Dispose() { }

        public OleOracleDataAccess(string ConnectionString) : this(new TOleOralcDataBase(ConnectionString)) { }
        public OleOracleDataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;
            // This takes the parameter marker from the connection, so SQL built here matches the
            // provider.
            this.ParamCharacter = this.DBBase.ParamCharacter;
        }
    }
}
