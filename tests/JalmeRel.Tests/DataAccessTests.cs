/*
 * Drives the library's typed table access on a Food table made by SQLiteSessionTests.NewSession.
 * FoodAccess is the per-table subclass DataAccess needs: it names the key and data columns, binds
 * a Food or a condition set as parameters, and turns reader rows into Food objects. One TStint is
 * cleared and refilled along the way, so each assertion depends on the entries that earlier steps
 * left in it.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using JalmeRel.DataAccessLayer;
using JalmeRel.DataAccessLayer.Schema;
using Xunit;

namespace JalmeRel.Tests
{
    public enum FoodField { Id, Name, Price }

    public class Food
    {
        public int Id;
        public string Name;
        public double Price;
    }

    /// <summary>
    /// A table's access class as a user of the library writes one.
    /// </summary>
    public class FoodAccess : DataAccess<TStint<FoodField>, FoodField, Food>
    {
        public FoodAccess() { TableName = "Food"; }

        protected override void AddConds(BaseSqlBuilder SqlBuilder, TStint<FoodField> stint) { AddCond(SqlBuilder, stint); }

        /// <summary>
        /// Id is declared the key that picks the row an update changes.
        /// </summary>
        protected override void AddUpdateKeyField(UpdateSqlBuilder SqlBuilder) { SqlBuilder.AddKeyField("Id"); }

        protected override void AddDataField(UpdateSqlBuilder SqlBuilder)
        {
            // Every enum value is listed, so Id is also written as a data field besides serving as
            // the key.
            foreach (FoodField Field in Enum.GetValues(typeof(FoodField)))
                SqlBuilder.AddDataField(GetFieldName(Field));
        }

        protected override void SetParameter(IDataBase DBBase, TStint<FoodField> stint)
        {
            // Each condition entry gets its type before SetAllParameter binds the entries.
            SetStintDbType(stint, FoodField.Id, DbType.Int32);
            SetStintDbType(stint, FoodField.Name, DbType.String);
            SetStintDbType(stint, FoodField.Price, DbType.Double);
            SetAllParameter(DBBase, stint);
        }

        protected override void SetParameter(IDataBase DBBase, Food obj)
        {
            SetParameter(DBBase, FoodField.Id, DbType.Int32, obj.Id);
            SetParameter(DBBase, FoodField.Name, DbType.String, obj.Name);
            SetParameter(DBBase, FoodField.Price, DbType.Double, obj.Price);
        }

        protected override void SetUpdateKeyParameter(IDataBase DBBase, Food obj)
        {
            DBBase.SetParameter(GetKeyParamName(FoodField.Id), DbType.Int32, obj.Id);
        }

        public override Collection<Food> ExtractObjectFromReader(IDataReader Reader)
        {
            Collection<Food> Foods = new Collection<Food>();
            while (Reader.Read())
                Foods.Add(new Food { Id = ParentSys.ToInt32(Reader["Id"]), Name = ParentSys.ToString(Reader["Name"]), Price = ParentSys.ToDouble(Reader["Price"]) });
            return Foods;
        }
    }

    public class DataAccessTests
    {
        [Fact]
        public void TypedCrudWithConditions()
        {
            using (TSQLite32 db = SQLiteSessionTests.NewSession("create table Food(Id integer primary key, Name ntext, Price real)"))
            using (FoodAccess Access = new FoodAccess())
            {
                Assert.True(Access.InserObject(new Food { Id = 1, Name = "Tea", Price = 40 }, db));
                Assert.True(Access.InserObject(new Food { Id = 2, Name = "Noodles", Price = 120 }, db));
                Assert.True(Access.InserObject(new Food { Id = 3, Name = "Rice", Price = 100 }, db));
                // Reusing Id 3 breaks the primary key, and InserObject reports that as false
                // rather than throwing.
                Assert.False(Access.InserObject(new Food { Id = 3, Name = "Again", Price = 1 }, db));

                TStint<FoodField> Stint = new TStint<FoodField>();
                Stint.AddStint(FoodField.Price, 100, StintType.MoreEqual);
                // Noodles at 120 and Rice at 100 pass the bound of 100 and Tea at 40 doesn't, so
                // Ids 2 and 3 come back.
                Assert.Equal(new[] { 2, 3 }, new[] { Access.GetObjects(Stint, db)[0].Id, Access.GetObjects(Stint, db)[1].Id });
                // Whether this bound of 110 joins or replaces the one of 100, only Id 2 at 120
                // passes it.
                Stint.AddStint(FoodField.Price, 110, StintType.MoreEqual);
                Assert.Single(Access.GetObjects(Stint, db));

                Stint.EmptyStint();
                Stint[FoodField.Name, StintType.Equal] = new TStintValue<FoodField>("Name", FoodField.Name, StintType.Equal, "Rice", DbType.String, IgnoreCase.none);
                // Setting the same field and condition type again replaces the entry, so a single
                // condition is left: Name equal to Tea.
                Stint[FoodField.Name, StintType.Equal] = new TStintValue<FoodField>("Name", FoodField.Name, StintType.Equal, "Tea", DbType.String, IgnoreCase.none);
                Assert.Single(Stint);
                Assert.Equal(1, Access.GetObject(Stint, db).Id);

                Assert.True(Access.UpdateObject(new Food { Id = 1, Name = "Tea", Price = 45 }, db));
                Assert.Equal(45, Access.GetObject(Stint, db).Price);
                // No row has Id 9, so the update changes nothing and reports false.
                Assert.False(Access.UpdateObject(new Food { Id = 9, Name = "None" }, db));

                Assert.True(Access.CheckObject(Stint, db));
                Assert.True(Access.DeleteObject(Stint, db));
                Assert.False(Access.CheckObject(Stint, db));
                // With the Tea row deleted, GetObject finds no row and gives null.
                Assert.Null(Access.GetObject(Stint, db));
                Stint.AddStintLike("e", FoodField.Name);
                Stint.AddStint(FoodField.Id, 1, StintType.Like);
                // Name equal, Name like and Id like are three separate entries, so a Like entry
                // doesn't replace the Equal one on the same field.
                Assert.Equal(3, Stint.Count);
            }
        }
    }
}
