using System;

namespace JalmeRel.DbMaintain
{
    public class TSQLiteDbMaintain : DbMaintain
    {
        public TSQLiteDbMaintain(TSQLite32 DBBase) : base(DBBase) { }
        /// <summary>
        /// These are SQLite affinity names. Decimal, Boolean and DateTime all get NUMERIC affinity,
        /// and unlisted types get "NONE".
        /// </summary>
        protected override string GetDbTypeString(Type type)
        {
            string r;
            switch (type.Name)
            {
                case "Byte":
                case "Int16":
                case "Int32":
                case "Int64":
                    r = "INTEGER";
                    break;
                case "Guid":
                case "String":
                    r = "NTEXT";
                    break;
                case "Double":
                    r = "REAL";
                    break;
                case "Decimal":
                case "Boolean":
                case "bool":
                case "DateTime":
                    r = "NUMERIC";
                    break;
                default:
                    r = "NONE";
                    break;
            }
            return r;
        }
    }
}
