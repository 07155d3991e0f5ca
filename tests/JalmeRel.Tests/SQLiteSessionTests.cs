using System;
using System.Data;
using System.IO;
using Xunit;

// utilLogs appends to one file a day, so tests that log run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalmeRel.Tests
{
    public class SQLiteSessionTests
    {
        [Fact]
        public void NewFileRunsOnCreateAndReadsRowsBack()
        {
            string FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "db.sqlite");
            int Created = 0;
            using (TSQLite32 db = new TSQLite32(FilePath, d =>
            {
                Created++;
                d.UpDateText = "create table Food(Id integer primary key, Name ntext)";
                return d.ExecuteNonQuery() >= 0;
            }))
            {
                Assert.True(db.IsCreate);
                foreach (var (Id, Name) in new[] { (1, "鐵板麵"), (2, "O'Neil") })
                {
                    db.UpDateText = "insert into Food(Id, Name) values(@Id, @Name)";
                    db.SetParameter("@Id", DbType.Int32, Id);
                    db.SetParameter("@Name", DbType.String, Name);
                    Assert.Equal(1, db.ExecuteNonQuery());
                }
                db.SelectText = "select Name from Food order by Id";
                DataTable dt = db.ExecuteQuery();
                Assert.Equal(new object[] { "鐵板麵", "O'Neil" }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
            }
            using (TSQLite32 db = new TSQLite32(FilePath, d => { Created++; return true; }))
                Assert.False(db.IsCreate);
            Assert.Equal(1, Created);
        }
    }
}
