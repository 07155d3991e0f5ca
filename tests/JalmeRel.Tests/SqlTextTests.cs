/*
 * Checks the SQL text produced by the InteSqlBuilder builders, the conditions TStint adds to a
 * FoodAccess query, SQL Server and SQL Server schema type names, OLE DB connection strings, and
 * how a session's parameter character and transaction reach the data-access classes built on it.
 * Builder runs the same build with either "@" or ":" so one list of expected texts checks the
 * shape and a second check confirms the prefix.
 */
using System;
using System.Data;
using System.IO;
using JalmeRel.Data.SqlBuilder;
using JalmeRel.DataAccessLayer;
using JalmeRel.DbSchemaReader;
using Xunit;

namespace JalmeRel.Tests
{
    public class SqlTextTests
    {
        /// <summary>
        /// ParamCharacter is set before any builder is created, so every parameter name made
        /// afterwards carries that prefix.
        /// </summary>
        class Builder : InteSqlBuilder
        {
            public string[] Texts(string Character)
            {
                ParamCharacter = Character;
                SelectSqlBuilder Select = CreateSelectBuilder("Food");
                Select.AddDataField("Id");
                Select.AddDataField("Name");
                // A key field turns into the condition "Id = <char>old_Id", placed ahead of
                // conditions added with AddCond.
                Select.AddKeyField("Id");
                Select.AddCond("Price > " + GetParamName(FoodField.Price));
                // Adding identical condition text again returns -1 and the SQL keeps one copy.
                Assert.Equal(-1, Select.AddCond("Price > " + GetParamName(FoodField.Price)));
                Select.AddGroup("Name");
                Select.AddOrder("Id");

                UpdateSqlBuilder Update = CreateUpdateSqlBuilder("Food");
                Update.AddKeyField("Id");
                Update.AddDataField("Name");
                Update.AddDataField("Price");
                // A key field's parameter is named with "old_"; a plain data field gets an empty
                // string from GetParamter.
                Assert.Equal(Character + "old_Id", Update.GetParamter("Id"));
                Assert.Equal("", Update.GetParamter("Name"));
                // The last delete comes from a builder with no key field, so it has no where
                // clause.
                return new[] { Select.GetSelectSqlText("distinct"), Select.GetQueryCountSqlText(), Update.GetInsertSqlText(),
                    Update.GetUpdateSqlText(), Update.GetDeleteSqlText(), CreateUpdateSqlBuilder("Food").GetDeleteSqlText() };
            }
        }

        [Fact]
        public void BuilderTextsWithKeysConditionsAndParameters()
        {
            // The select puts "distinct" right after select; the count text wraps the select
            // without order by in a subquery named QueryCount; insert uses the data fields only,
            // while update and delete filter on the key.
            Assert.Equal(new[] {
                "select distinct Id,Name from Food where (Id = @old_Id) and (Price > @Price) group by Name order by Id",
                "select count(*) from (select Id,Name from Food where (Id = @old_Id) and (Price > @Price) group by Name) QueryCount",
                "insert into Food(Name,Price)values(@Name,@Price)",
                "update Food set Name = @Name,Price = @Price where (Id = @old_Id)",
                "Delete from Food where (Id = @old_Id)",
                "Delete from Food " }, new Builder().Texts("@"));
            // With ":" every parameter takes the colon, including the old_ key parameter.
            Assert.Equal("update Food set Name = :Name,Price = :Price where (Id = :old_Id)", new Builder().Texts(":")[3]);
        }

        [Fact]
        public void ConditionTextsOfEachStintType()
        {
            using (TSQLite32 db = SQLiteSessionTests.NewSession("create table Food(Id integer primary key, Name ntext, Price real)"))
            using (FoodAccess Access = new FoodAccess())
            {
                TStint<FoodField> Stint = new TStint<FoodField>();
                // IgnoreCase.Ignore wraps both sides in lower().
                Stint.AddStint(FoodField.Name, "tea", StintType.Equal, IgnoreCase.Ignore);
                // Not with DBNull becomes "is not null" with no parameter.
                Stint.AddStint(FoodField.Name, DBNull.Value, StintType.Not);
                // Contain becomes a bitwise test, (Id & @Id) > 0.
                Stint.AddStint(FoodField.Id, 6, StintType.Contain);
                Stint.AddStint(FoodField.Price, 1, StintType.LessEqual);
                // The like stint ORs one test per field over a single shared parameter, named
                // @Stint4 here after four earlier stints.
                Stint.AddStintLike("oo", FoodField.Name, FoodField.Price);
                // GetObjects leaves the select it built in db.SelectText, which the assert reads.
                Access.GetObjects(Stint, db);
                Assert.Equal("select * from Food where (lower(Name) = lower(@Name)) and (Name is not null) and ((Id & @Id) > 0)"
                    + " and (Price <= @Price) and (Name like '%'+@Stint4+'%' or Price like '%'+@Stint4+'%')", db.SelectText);
                // Indexing by field and stint type finds that stint; the text value on Name gives
                // DbType.String.
                Assert.Equal(DbType.String, Stint[FoodField.Name, StintType.Equal].DataType);
            }
        }

        /// <summary>
        /// Subclassed only to reach GetDbTypeString; passing null to the base constructor is enough
        /// for that method.
        /// </summary>
        class SqlServerTypes : JalmeRel.DbMaintain.TMSSQLDbMaintain
        {
            public SqlServerTypes() : base(null) { }
            public string[] Of(params Type[] Types) { return Array.ConvertAll(Types, GetDbTypeString); }
        }

        [Fact]
        public void SqlServerAndOleDbTexts()
        {
            // short maps to int and string to nvarchar(4000).
            Assert.Equal(new[] { "bigint", "int", "nvarchar(4000)", "bit" }, new SqlServerTypes().Of(typeof(long), typeof(short), typeof(string), typeof(bool)));
            Assert.Equal("Int32", TMSSQLDbSchemaReader.GetTypeName("smallint"));
            Assert.Equal("Int64", TMSSQLDbSchemaReader.GetTypeName("bigint"));
            Assert.Equal("Double", TMSSQLDbSchemaReader.GetTypeName("numeric"));
            Assert.Equal("DateTime", TMSSQLDbSchemaReader.GetTypeName("datetime2"));
            Assert.Equal("Object", TMSSQLDbSchemaReader.GetTypeName("xml"));
            // The second argument picks Excel 8.0 when true and 5.0 when false, the third sets
            // HDR=Yes when true; IMEX stays 2 either way.
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.xls;Extended Properties=\"Excel 8.0;HDR=No;IMEX=2\"",
                TOleDataBase.GetExeclConnectionString("a.xls", true, false));
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=b.xls;Extended Properties=\"Excel 5.0;HDR=Yes;IMEX=2\"",
                TOleDataBase.GetExeclConnectionString("b.xls", false, true));
            Assert.Equal("Provider=vfpoledb;Data Source=/data/shop.dbc;Collating Sequence=machine;", TOleDataBase.GetVFPConnectionString("/data/shop.dbc"));

            TSQLite32 db = SQLiteSessionTests.NewSession();
            db.ParamCharacter = ":";
            // OleOracleDataAccess takes its ParamCharacter from the session it is given.
            Assert.Equal(":", new OleOracleDataAccess(db).ParamCharacter);
            using (MSDataAccess Access = new MSDataAccess(db))
            {
                // BeginTransaction on the access object opens one on the session, and Rollback
                // leaves none open.
                Assert.True(Access.BeginTransaction());
                Access.Rollback();
                Assert.False(db.TransactionIsOpen);
            }
            // After the access object is disposed the session reports IsDisposable.
            Assert.True(db.IsDisposable);
        }
    }
}
