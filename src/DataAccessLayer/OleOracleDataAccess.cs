using System;

namespace JalmeRel.DataAccessLayer
{
    public class OleOracleDataAccess : JalmeRel.Data.SqlBuilder.InteSqlBuilder, IDisposable
    {
        // Only a connection opened here from a connection string is closed here.
        private bool OwnsDBBase = false;
        public void Dispose() { if (OwnsDBBase) DBBase.Dispose(); }

        public OleOracleDataAccess(string ConnectionString) : this(new TOleOralcDataBase(ConnectionString)) { OwnsDBBase = true; }
        public OleOracleDataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;
            // This takes the parameter marker from the connection, so SQL built here matches the
            // provider.
            this.ParamCharacter = this.DBBase.ParamCharacter;
        }
    }
}
