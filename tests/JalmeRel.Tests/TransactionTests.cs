/*
 * Checks that TSQLite32 transactions commit and roll back, and that the session keeps accepting
 * statements afterward outside a transaction.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace JalmeRel.Tests
{
    public class TransactionTests
    {
        [Fact]
        public void CommitAndRollbackLeaveTheSessionUsable()
        {
            using (TSQLite32 db = SQLiteSessionTests.NewSession("create table T(Id integer)"))
            {
                Func<int, int> Insert = Id =>
                {
                    db.UpDateText = "insert into T(Id) values(@Id)";
                    db.SetParameter("@Id", DbType.Int32, Id);
                    return db.ExecuteNonQuery();
                };

                Assert.True(db.BeginTransaction());
                // A second BeginTransaction while one is open returns false.
                Assert.False(db.BeginTransaction());
                Insert(1);
                db.Commit();
                Assert.False(db.TransactionIsOpen);
                // After Commit the insert runs without a transaction and still reports one row.
                Assert.Equal(1, Insert(2));

                Assert.True(db.BeginTransaction());
                Insert(3);
                db.Rollback();
                Assert.Equal(1, Insert(4));

                db.SelectText = "select group_concat(Id) from T";
                // Row 3 was rolled back, so only 1, 2 and 4 remain.
                Assert.Equal("1,2,4", db.ExecuteScalar());
            }
        }
    }
}
