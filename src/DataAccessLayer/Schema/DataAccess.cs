/*
 * Abstract base for per-table data access that turns a restriction list into SQL and runs it
 * through IDataBase. Each public operation first copies the parameter character from the database
 * object. It then builds SQL with a builder created from TableName and lets the subclass add
 * conditions or fields through abstract hooks. It stores the text on DBBase, binds the parameters,
 * and only then executes. The protected helpers turn each restriction entry into a condition
 * string and a bound parameter, naming both with GetFieldName and GetParamName.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using JalmeRel.Data.SqlBuilder;
using JalmeRel.DataAccessLayer;

namespace JalmeRel.DataAccessLayer.Schema
{
    public abstract class DataAccess<TStint, TField, TObject> : InteSqlBuilder, IDbDataAccess<TStint, TObject>
        where TStint : IStint<TField>
        where TObject : new()
    {
        /// <summary>
        /// Every operation passes this to the builder factory, so a subclass has to set it before
        /// any call.
        /// </summary>
        protected string TableName { get; set; }
        protected string GetStintTypeString(TStintValue<TField> StintVal)
        {
            string Format = " = ";
            // A DBNull value means a comparison with SQL NULL. That branch emits "is null" or "is
            // not null" and leaves {1} out, so no parameter appears in the condition.
            if (StintVal.SValue != DBNull.Value)
            {
                switch (StintVal.SType)
                {
                    case StintType.Equal:
                        if (StintVal.ignorecase == IgnoreCase.none)
                             Format = "{0} = {1}";
                        else
                            Format = "lower({0}) = lower({1})";
                        break;
                    case StintType.Not:
                        Format = "{0} != {1}";
                        break;
                    case StintType.More:
                        Format = "{0} > {1}";
                        break;
                    case StintType.Less:
                        Format = "{0} < {1}";
                        break;
                    case StintType.MoreEqual:
                        Format = "{0} >= {1}";
                        break;
                    case StintType.LessEqual:
                        Format = "{0} <= {1}";
                        break;
                    case StintType.Contain:
                        // Tests shared bits. With a column value of 6, a value of 2 gives 6 & 2 =
                        // 2 > 0, which matches; a value of 1 gives 0, which does not.
                        Format = "({0} & {1}) > 0";
                        break;
                    case StintType.notContain:
                        Format = "({0} & {1}) = 0";
                        break;
                    // The parameter is wrapped in % on both sides with + concatenation, so the
                    // value matches anywhere in the column. The Ignore case lowercases both sides.
                    case StintType.Like:
                        if (StintVal.ignorecase == IgnoreCase.none)
                            Format = "{0} like '%'+{1}+'%'";
                        else
                            Format = "lower({0}) like '%' + lower({1}) + '%'";
                        break;
                }
            }
            else
            {
                switch (StintVal.SType)
                {
                    case StintType.Equal:
                        Format = "{0} is null";
                        break;
                    case StintType.Not:
                        Format = "{0} is not null";
                        break;
                }
            }
            return Format;
        }
        protected void AddCond(BaseSqlBuilder SqlBuilder, TStint stint)
        {
            foreach (TStintValue<TField> item in stint)
            {
                if (item.isLike == false)
                {
                    string FieldName = GetFieldName(item.Field);
                    string ParamName = GetParamName(item);
                    string CondFormat = GetStintTypeString(item);
                    SqlBuilder.AddCond(string.Format(CondFormat, FieldName, ParamName));
                }
                else
                {
                    // A like entry with a null or empty LikeFields adds no condition at all.
                    if (item.LikeFields != null && item.LikeFields.Length > 0)
                    {
                        string[] LikeConds = new string[item.LikeFields.Length];
                        // One parameter name is shared by every field of the like entry, so a
                        // single bound value serves the whole or-chain.
                        string ParamName = GetParamName(item);
                        for (int i = 0; i < item.LikeFields.Length; i++)
                        {
                            string FieldName = GetFieldName(item.LikeFields[i]);
                            LikeConds[i] = string.Format("{0} like '%'+{1}+'%'", FieldName, ParamName);
                        }
                        SqlBuilder.AddCond(String.Join(" or ", LikeConds));
                    }
                }
            }
        }
        /// <summary>
        /// Same as the overload above, but only for non-like entries on the given field. Like
        /// entries are never added here.
        /// </summary>
        protected void AddCond(BaseSqlBuilder SqlBuilder, TStint stint, TField Field)
        {
            foreach (TStintValue<TField> item in stint)
            {
                if (item.isLike == false)
                {
                    if (item.Field.Equals(Field))
                    {
                        string FieldName = GetFieldName(item.Field);
                        string ParamName = GetParamName(item);
                        string CondFormat = GetStintTypeString(item);
                        SqlBuilder.AddCond(string.Format(CondFormat, FieldName, ParamName));
                    }
                }
            }
        }

        /// <summary>
        /// Only entries still at DbType.Object are changed, so a type given explicitly in AddStint
        /// is kept.
        /// </summary>
        protected void SetStintDbType(TStint stint, TField Key, DbType DataType)
        {
            foreach (TStintValue<TField> item in stint)
            {
                if (item != null)
                {
                    if (item.Field.Equals(Key))
                    {
                        if (item.DataType == DbType.Object)
                            item.DataType = DataType;
                    }
                }
            }
        }

        /// <summary>
        /// Binds every entry, like entries included, under the same names AddCond used. Each
        /// condition then finds its parameter.
        /// </summary>
        protected void SetAllParameter(IDataBase DBBase, TStint stint)
        {
            foreach (TStintValue<TField> item in stint)
            {
                DBBase.SetParameter(GetParamName(item), item.DataType, item.SValue);
            }
        }
        /// <summary>
        /// Binds only entries that carry LikeFields, matching the or-chains that AddCond builds.
        /// </summary>
        protected void SetLikeParameter(IDataBase DBBase, TStint stint)
        {
            foreach (TStintValue<TField> item in stint)
            {
                if (item.LikeFields != null && item.LikeFields.Length > 0)
                {
                    DBBase.SetParameter(GetParamName(item), item.DataType, item.SValue);
                }
            }
        }
        /// <summary>
        /// The DataType passed in replaces each matching entry's own DataType for binding.
        /// </summary>
        protected void SetParameter(IDataBase DBBase, TStint stint, TField Key, DbType DataType)
        {
            foreach (TStintValue<TField> item in stint)
            {
                if (item != null)
                {
                    if (item.Field.Equals(Key))
                    {
                        DBBase.SetParameter(GetParamName(item), DataType, item.SValue);
                    }
                }
            }
        }
        /// <summary>
        /// The parameter name comes from the field alone, not from a restriction entry.
        /// </summary>
        protected void SetParameter(IDataBase DBBase, TField Key, DbType DataType, object DbValue, StintType stintting = StintType.Equal)
        {
            DBBase.SetParameter(GetParamName(Key), DataType, DbValue);
        }
        
        

        /// <summary>
        /// The order column is added only when the restriction list holds an Equal restriction on
        /// that field.
        /// </summary>
        protected void AddOrder(SelectSqlBuilder SqlBuilder, TStint stint, TField Key)
        {
            if (stint.HasStint(Key, StintType.Equal))
                SqlBuilder.AddOrder(GetFieldName(Key));
        }

        /// <summary>
        /// Subclasses add the conditions here. The parameter names they use must match the ones
        /// SetParameter(DBBase, stint) binds.
        /// </summary>
        protected abstract void AddConds(BaseSqlBuilder SqlBuilder, TStint stint);
        #region 操作实现
        /// <summary>
        /// Returns whether the select built from the restrictions finds at least one row.
        /// </summary>
        public bool CheckObject(TStint stint, IDataBase DBBase)
        {
            // Copied from the database object before the builder and the parameter names are made
            // in the next steps.
            ParamCharacter = DBBase.ParamCharacter;
            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);

            AddConds(SqlBuilder, stint);

            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");

            // The select text is set on DBBase first and the parameters are bound after it, before
            // the query runs.
            SetParameter(DBBase, stint);
            return DBBase.IsHaveData();

        }

        /// <summary>
        /// Builds an insert of the data fields, binds the object's values, executes it, and then
        /// lets the subclass read values back.
        /// </summary>
        public bool InserObject(TObject obj, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);
            AddDataField(SqlBuilder);
            GetInsertSqlText(SqlBuilder, DBBase);

            SetParameter(DBBase, obj);
            int RowCount = DBBase.ExecuteNonQuery();

            // Runs after execution, so a subclass override can copy values such as output
            // parameters back into obj. The base version does nothing.
            SetOutProperties(DBBase,obj);

            // True only when exactly one row was affected.
            return RowCount == 1;
        }
        /// <summary>
        /// Subclasses can override this to store a different insert text on DBBase.
        /// </summary>
        protected virtual void GetInsertSqlText(UpdateSqlBuilder SqlBuilder, IDataBase DBBase)
        {
            DBBase.UpDateText = SqlBuilder.GetInsertSqlText();
        }

        protected virtual void SetOutProperties(IDataBase DBBase, TObject obj)
        {
            
        }
        
        protected abstract void AddUpdateKeyField(UpdateSqlBuilder SqlBuilder);
        protected abstract void SetParameter(IDataBase DBBase, TStint stint);
        protected abstract void SetParameter(IDataBase DBBase, TObject obj);
        protected abstract void SetUpdateKeyParameter(IDataBase DBBase, TObject obj);
        protected abstract void AddDataField(UpdateSqlBuilder SqlBuilder);
        public bool UpdateObject(TObject obj, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);

            // Key fields are added before data fields. The key parameters are then bound before
            // the data parameters.
            AddUpdateKeyField(SqlBuilder);
            AddDataField(SqlBuilder);
            DBBase.UpDateText = SqlBuilder.GetUpdateSqlText();

            SetUpdateKeyParameter(DBBase, obj);
            SetParameter(DBBase, obj);

            int RowCount = DBBase.ExecuteNonQuery();

            return RowCount == 1;
        }

        public bool DeleteObject(TStint stint, IDataBase DBBase)
        {

            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);

            AddConds(SqlBuilder, stint);

            DBBase.UpDateText = SqlBuilder.GetDeleteSqlText();

            SetParameter(DBBase, stint);

            int RowCount = DBBase.ExecuteNonQuery();

            // Any non-negative count counts as success, so deleting zero rows still returns true.
            return RowCount >= 0;
        }

        public TObject GetObject(TStint stint, IDataBase DBBase)
        {

            ParamCharacter = DBBase.ParamCharacter;
            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);

            AddConds(SqlBuilder, stint);

            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");

            SetParameter(DBBase, stint);

            // Wraps the subclass's reader parser so that DBBase can call it with the open reader.
            IDataBase.ExtractFromReader ExtractFromReader = new IDataBase.ExtractFromReader(ExtractObjectFromReader);

            Collection<TObject> ObjectList = (Collection<TObject>)DBBase.GetDataReader(ExtractFromReader);

            // Returns the first row's object, or default(TObject) when the collection is null or
            // empty. No order field is added here, so "first" is whatever order the database
            // returns.
            return (ObjectList != null && ObjectList.Count > 0) ? ObjectList[0] : default(TObject);
        }

        /// <summary>
        /// Ordering hook that only GetObjects calls, after the conditions and before the SQL text
        /// is taken.
        /// </summary>
        protected virtual void AddOrderField(SelectSqlBuilder SqlBuilder) { }
        public Collection<TObject> GetObjects(TStint stint, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);

            AddConds(SqlBuilder, stint);

            AddOrderField(SqlBuilder);

            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");

            SetParameter(DBBase, stint);

            IDataBase.ExtractFromReader ExtractFromReader = new IDataBase.ExtractFromReader(ExtractObjectFromReader);

            return (Collection<TObject>)DBBase.GetDataReader(ExtractFromReader);
        }

        public abstract Collection<TObject> ExtractObjectFromReader(IDataReader Reader);

        #endregion 操作实现

        #region IDisposable 成员

        /// <summary>
        /// Nothing is held by this class, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion IDisposable 成员

    }

}
