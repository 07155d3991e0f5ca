/*
 * Checks that SQLiteDataAccess calls the overridable CheckDbVersion from its constructor and keeps
 * the schema and default-data versions in the DBInfo table. A second session on the same file
 * reads both versions back from that table.
 */
using System;
using System.IO;
using JalmeRel.DataAccessLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class SQLiteDataAccessTests
    {
        /// <summary>
        /// Counts calls and brings a new file, which reports version "0", up to schema version 2
        /// and default-data version 1.
        /// </summary>
        class ShopData : SQLiteDataAccess
        {
            public int Checks;
            public ShopData(TSQLite32 DBBase) : base(DBBase) { }
            public string Version { get { return DataBaseVersion; } }
            public string DefaultVersion { get { return DataDefaultVersion; } }

            protected override void CheckDbVersion(TSQLite32 DBBase)
            {
                Checks++;
                // Both upgrade steps run in one call; only the last saved value, "2", is visible
                // afterward.
                if (DataBaseVersion == "0")
                {
                    DBBase.UpDateText = "create table Shop(Id integer primary key)";
                    DBBase.ExecuteNonQuery();
                    UpgradeDataBaseVersion("1");
                    UpgradeDataBaseVersion("2");
                }
                if (DataDefaultVersion == "0")
                    UpgradeDefaultDataVersion("1");
            }
        }

        [Fact]
        public void CheckDbVersionCreatesTablesAndSavesBothVersions()
        {
            string FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "shop.sqlite");
            using (TSQLite32 db = new TSQLite32(FilePath))
            {
                ShopData Data = new ShopData(db);
                Assert.Equal(1, Data.Checks);
                // The constructor ran CheckDbVersion exactly once.
                Assert.Equal(("2", "1"), (Data.Version, Data.DefaultVersion));
                Assert.True(db.IsTableExist("Shop"));
                db.SelectText = "select group_concat(InfoName || '=' || InfoValue) from DBInfo";
                // DBInfo holds one InfoName/InfoValue row per version kind, named Version and
                // DEFAULTDATA.
                Assert.Equal("Version=2,DEFAULTDATA=1", db.ExecuteScalar());
            }
            using (TSQLite32 db = new TSQLite32(FilePath))
            {
                ShopData Data = new ShopData(db);
                // A new session reads the saved versions, so nothing has to be recreated.
                Assert.Equal(("2", "1"), (Data.Version, Data.DefaultVersion));
            }
        }
    }
}
