/*
 * Exercises TSQLite32: creating a file, statements held in UpDateText and SelectText, readers that
 * skip rows, the schema reader, inlining parameter values into SQL text, and the defaults returned
 * when SQL fails. Each test opens its own file in a new temp folder through NewSession or
 * FoodSession and disposes the session through using. Values set with SetParameter stay on the
 * session and bind to whichever text runs next, so each statement sets its own values before it
 * runs. Errors are written to a daily log file, which the last test reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JalmeRel.DbSchemaReader;
using JalmeRel.ObjectLayer;
using JalmeRel.UtilityLayer;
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
            // The callback runs only when the file does not exist yet; the count of one after two
            // opens shows it is skipped on reopening.
            using (TSQLite32 db = new TSQLite32(FilePath, d =>
            {
                Created++;
                d.UpDateText = "create table Food(Id integer primary key, Name ntext)";
                return d.ExecuteNonQuery() >= 0;
            }))
            {
                Assert.True(db.IsCreate);
                // A Chinese name and one with an apostrophe check that parameters carry Unicode
                // and quotes with no manual escaping.
                foreach (var (Id, Name) in new[] { (1, "鐵板麵"), (2, "O'Neil") })
                {
                    // The same text and parameter names serve each row; a second SetParameter
                    // replaces the earlier value instead of adding another.
                    db.UpDateText = "insert into Food(Id, Name) values(@Id, @Name)";
                    db.SetParameter("@Id", DbType.Int32, Id);
                    db.SetParameter("@Name", DbType.String, Name);
                    Assert.Equal(1, db.ExecuteNonQuery());
                }
                db.SelectText = "select Name from Food order by Id";
                DataTable dt = db.ExecuteQuery();
                Assert.Equal(new object[] { "鐵板麵", "O'Neil" }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
            }
            // Reopening the same file reports IsCreate false.
            using (TSQLite32 db = new TSQLite32(FilePath, d => { Created++; return true; }))
                Assert.False(db.IsCreate);
            Assert.Equal(1, Created);
        }

        /// <summary>
        /// A new session on a file with Food rows 1 to 5, named "F1" to "F5".
        /// </summary>
        static TSQLite32 FoodSession()
        {
            return NewSession("create table Food(Id integer primary key, Name ntext)",
                "insert into Food(Id, Name) values(1,'F1'),(2,'F2'),(3,'F3'),(4,'F4'),(5,'F5')");
        }

        /// <summary>
        /// A session on a new file in a new folder, after the given statements.
        /// </summary>
        internal static TSQLite32 NewSession(params string[] Statements)
        {
            // The GUID folder does not exist yet, so TSQLite32 creates the directory along with
            // the file.
            TSQLite32 db = new TSQLite32(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "test.sqlite"));
            foreach (string Sql in Statements)
            {
                db.UpDateText = Sql;
                // Results are not checked here; a failing statement returns -1 and is logged
                // instead of throwing.
                db.ExecuteNonQuery();
            }
            return db;
        }

        [Fact]
        public void UpdatesScalarsAndSchemaOnlyQueries()
        {
            using (TSQLite32 db = FoodSession())
            {
                db.UpDateText = "update Food set Name = @Name where Id > @Id";
                db.SetParameter("@Name", DbType.String, "Big");
                db.SetParameter("@Id", DbType.Int32, 3);
                // Id > 3 matches rows 4 and 5, so two rows change to "Big".
                Assert.Equal(2, db.ExecuteNonQuery());
                // Parameters keep their values after execution; a name never set reads as
                // DBNull.Value.
                Assert.Equal(3, db.GetParameter("@Id"));
                Assert.Equal(DBNull.Value, db.GetParameter("@None"));

                db.SelectText = "select count(*) from Food where Name = @Name";
                db.SetParameter("@Name", DbType.String, "Big");
                // SQLite returns count(*) as a long, hence 2L and not 2.
                Assert.Equal(2L, db.ExecuteScalar());
                // IsHaveData runs SelectText with the current parameters and is true when at least
                // one row comes back.
                Assert.True(db.IsHaveData());
                db.SelectText = "select * from Food where Name = @Name";
                db.SetParameter("@Name", DbType.String, "Small");
                Assert.False(db.IsHaveData());

                // ExecuteQueryNonData returns the result's columns with no rows, even when the
                // filter matches nothing.
                DataTable Shape = db.ExecuteQueryNonData();
                Assert.Equal(new[] { "Id", "Name" }, Shape.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Empty(Shape.Rows);
            }
        }

        [Fact]
        public void ReadersSkipToTheirStartRow()
        {
            using (TSQLite32 db = FoodSession())
            {
                db.SelectText = "select Id as Value, Name as Text from Food order by Id";
                // The last argument is how many rows are skipped before the callback reads: 3
                // skips Ids 1 to 3 and leaves 4 and 5, while 9 skips past the end and gives an
                // empty list, not null.
                DropDownList List = (DropDownList)db.GetDataReader(DropDownList.DropDownListFromReader, 3);
                Assert.Equal(new[] { "4", "5" }, List.Select(i => i.Value));
                Assert.Equal("F4", List[0].Text);
                Assert.Empty((DropDownList)db.GetDataReader(DropDownList.DropDownListFromReader, 9));

                List<string> Names = new List<string>();
                // FillObjectFromReader receives the container passed in; skipping 4 rows leaves
                // only F5.
                db.GetDataReader(new IDataBase.FillObjectFromReader((r, c) => { while (r.Read()) ((List<string>)c).Add(r.GetString(1)); }), Names, 4);
                Assert.Equal(new[] { "F5" }, Names);

                int Count = 0;
                // With no start row given, all five rows reach the callback.
                db.GetDataReader(new IDataBase.ProcessLogicFromReader((r, c) => { while (r.Read()) Count++; }), null);
                Assert.Equal(5, Count);
            }
        }

        [Fact]
        public void SchemaReaderSeesTablesOnly()
        {
            using (TSQLite32 db = FoodSession())
            using (TSQLiteSchemaReader Reader = new TSQLiteSchemaReader(db))
            {
                // The index is created after the reader was made; IsHaveTable still finds Food but
                // not the index name.
                db.UpDateText = "create index Drink on Food(Name)";
                db.ExecuteNonQuery();
                Assert.True(Reader.IsHaveTable("Food"));
                Assert.False(Reader.IsHaveTable("Drink"));
                Assert.True(db.IsTableExist("Food"));
                // A name containing an apostrophe must not break the lookup.
                Assert.False(db.IsTableExist("O'Hara"));
                // GetTypeName maps a declared SQLite type to a .NET type name regardless of case;
                // INTEGER gives Object while bigint gives Int64.
                Assert.Equal("String", TSQLiteSchemaReader.GetTypeName("nvarchar"));
                Assert.Equal("Object", TSQLiteSchemaReader.GetTypeName("INTEGER"));
                Assert.Equal("Int64", TSQLiteSchemaReader.GetTypeName("bigint"));
            }
        }

        [Fact]
        public void ReplaceParamValueInlinesQuotedValues()
        {
            using (TSQLite32 db = FoodSession())
            {
                // @Name appears twice and @IdX starts with @Id, so every occurrence of each whole
                // name must be replaced but not a longer name; @IdX has no value and stays as
                // written.
                db.SelectText = "select * from Food where Name = @Name and Id in (@Id, @Other, @IdX) or Name = @Name";
                db.SetParameter("@Name", DbType.String, "O'Neil");
                db.SetParameter("@Id", DbType.Int32, 2);
                db.SetParameter("@Other", DbType.Int32, null);
                // Every value is single-quoted with inner quotes doubled, numbers included ('2'),
                // while null becomes the bare word null.
                Assert.Equal("select * from Food where Name = 'O''Neil' and Id in ('2', null, @IdX) or Name = 'O''Neil'", db.ReplaceParamValue(db.SelectText));
                // DBNull.Value gives the same bare null as a C# null.
                db.SetParameter("@Other", DbType.Int32, DBNull.Value);
                Assert.Contains("('2', null, @IdX)", db.ReplaceParamValue(db.SelectText));
                // With ReplaceCommandParamText on, reading SelectText returns the text with values
                // already inlined.
                db.ReplaceCommandParamText = true;
                Assert.StartsWith("select * from Food where Name = 'O''Neil' and", db.SelectText);
            }
        }

        [Fact]
        public void SqlErrorsAreLoggedAndGiveDefaults()
        {
            using (TSQLite32 db = FoodSession())
            {
                db.UpDateText = "update Nowhere set A = 1";
                // A failed statement is logged and returns a default: -1 for non-queries, null for
                // tables and scalars, false for IsHaveData.
                Assert.Equal(-1, db.ExecuteNonQuery());
                db.SelectText = "select * from Nowhere";
                Assert.Null(db.ExecuteQuery());
                Assert.Null(db.ExecuteQueryNonData());
                Assert.Null(db.ExecuteScalar());
                Assert.False(db.IsHaveData());
                // The function overload returns null on a bad query, but the
                // ProcessLogicFromReader overload lets the SQLiteException through to the caller.
                Assert.Null(db.GetDataReader(r => new ArrayList()));
                Assert.Throws<System.Data.SQLite.SQLiteException>(() => db.GetDataReader((IDataBase.ProcessLogicFromReader)((r, c) => { }), null));
                db.SelectText = "select * from Food";
                Assert.NotNull(db.GetDataReader(r => new ArrayList()));
                db.SelectText = "select * from Nowhere";
                // The FillObjectFromReader overload does not throw on a bad query; the next call
                // shows its callback does run on a good one.
                db.GetDataReader((IDataBase.FillObjectFromReader)((r, c) => { }), null);
                db.SelectText = "select * from Food";
                bool Filled = false;
                db.GetDataReader((IDataBase.FillObjectFromReader)((r, c) => Filled = true), null);
                Assert.True(Filled);
                // Commit with no transaction begun throws NullReferenceException.
                Assert.Throws<NullReferenceException>(() => db.Commit());
            }
            // Errors go to Logs/IDataBase_yyyyMMdd.log under the application base directory, one
            // line holding the method name, the SQL and "->".
            string Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "IDataBase_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.Contains("ExecuteNonQuery _# SQL : update Nowhere set A = 1->", File.ReadAllText(Log));
        }
    }
}
