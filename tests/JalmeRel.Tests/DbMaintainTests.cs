/*
 * Takes one SQLite table through its life with TSQLiteDbMaintain, checking each schema change. The
 * table is created from a DataTable and given a row. A column is then added, retyped and dropped,
 * and finally the table is dropped.
 */
using System;
using System.Data;
using System.IO;
using JalmeRel.DbMaintain;
using Xunit;

namespace JalmeRel.Tests
{
    public class DbMaintainTests
    {
        [Fact]
        public void SQLiteTableLifeCycle()
        {
            using (TSQLite32 db = SQLiteSessionTests.NewSession())
            using (TSQLiteDbMaintain Maintain = new TSQLiteDbMaintain(db))
            {
                DataTable Table = new DataTable("Goods");
                DataColumn Id = Table.Columns.Add("Id", typeof(int));
                Id.AllowDBNull = false;
                // The default holds an apostrophe, so it must survive being put into the table
                // definition; row 7, inserted without a Name, reads it back below.
                Table.Columns.Add("Name", typeof(string)).DefaultValue = "it's";
                Table.PrimaryKey = new[] { Id };
                Assert.True(Maintain.CreateTable(Table));
                db.UpDateText = "insert into Goods(Id) values(7)";
                db.ExecuteNonQuery();

                Assert.True(Maintain.AddColumn("Goods", "Price", "REAL", false));
                Assert.Equal("REAL", Maintain.GetColumnType("Goods", "Price"));
                // Row 7 has no Price, and making Price not null is refused; with false, the retype
                // alone succeeds.
                Assert.False(Maintain.AlterColumn("Goods", "Price", "INTEGER", true));
                Assert.True(Maintain.AlterColumn("Goods", "Price", "INTEGER", false));
                Assert.Equal("INTEGER", Maintain.GetColumnType("Goods", "Price"));
                // Name holds the default in row 7, and here the same not-null change succeeds.
                Assert.True(Maintain.AlterColumn("Goods", "Name", "NTEXT", true));
                Assert.False(Maintain.GetTableSchema("Goods").Columns["Name"].AllowDBNull);
                db.SelectText = "select Name from Goods where Id = 7";
                Assert.Equal("it's", db.ExecuteScalar());

                Assert.True(Maintain.DropColumn("Goods", "Price"));
                Assert.Null(Maintain.GetColumnType("Goods", "Price"));
                Assert.True(Maintain.DropTable("Goods"));
                Assert.False(db.IsTableExist("Goods"));
            }
        }
    }
}
