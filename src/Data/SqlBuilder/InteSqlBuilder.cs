/*
 * Builds SQL text for select, count, insert, update and delete statements from field names, key
 * fields and literal condition strings, with each parameter placeholder prefixed by a configurable
 * parameter character. Derived data-access classes put their database object in DBBase and get
 * builders from the Create methods, which copy this object's ParamCharacter onto each builder so
 * the placeholders match the parameters set on the database. A builder collects fields, keys and
 * conditions in arrays that grow by one element per call, and assembles the WHERE clause (keys
 * first, then conditions) only when a text method is called. Parameter values are not handled
 * here; callers set them on the database under the same names.
 */
using System;
using System.Linq;

namespace JalmeRel.Data.SqlBuilder
{
    public class InteSqlBuilder : JalmeRel.ParentSys
    {
        #region Field
        /// <summary>
        /// The database object that derived classes assign in their constructors; every SQL text
        /// built here is run through it.
        /// </summary>
        protected IDataBase DBBase { get; set; }
        /// <summary>
        /// Placed in front of every parameter name; CreateSelectBuilder and CreateUpdateSqlBuilder
        /// copy it onto the builders they create.
        /// </summary>
        public string ParamCharacter { get; set; } = "@";
        /// <summary>
        /// Turns an enum value into its member name, e.g. a value named CustName gives "CustName";
        /// a value with no named member gives null from Enum.GetName.
        /// </summary>
        protected string GetFieldName<TField>(TField Field)
        {
            return System.Enum.GetName(typeof(TField), Field);
        }
        protected string GetKeyParamName<TField>(TField Field)
        {
            // The "old_" prefix lets a row be matched by its former key value while the same field
            // is being updated: with "@", field CustName gives "@old_CustName", the name
            // AddKeyField(string) pairs with that key.
            return this.ParamCharacter + "old_" + GetFieldName(Field);
        }
        protected string GetParamName<TField>(TField Field)
        {
            return this.ParamCharacter + GetFieldName(Field);
        }
        /// <summary>
        /// A condition's parameter is named after its StintID rather than its field, so two
        /// conditions on one field can carry distinct parameter names.
        /// </summary>
        protected string GetParamName<TField>(DataAccessLayer.TStintValue<TField> StintVal)
        {
            return this.ParamCharacter + StintVal.StintID;
        }
        #endregion

        #region SqlBuilder

        /// <summary>
        /// A builder made here shares this object's ParamCharacter; a builder created with new
        /// directly keeps its own default "@".
        /// </summary>
        protected SelectSqlBuilder CreateSelectBuilder(string TableName)
        {
            SelectSqlBuilder Result = new SelectSqlBuilder(TableName);
            Result.ParamCharacter = ParamCharacter;
            return Result;
        }
        protected UpdateSqlBuilder CreateUpdateSqlBuilder(string TableName)
        {
            UpdateSqlBuilder Result = new UpdateSqlBuilder(TableName);
            Result.ParamCharacter = ParamCharacter;
            return Result;
        }
        /// <summary>
        /// Shared state for the select and update builders: the table name, data fields, literal
        /// conditions, and key fields paired index by index with their parameter names in Keys and
        /// Params.
        /// </summary>
        protected class BaseSqlBuilder
        {
            public string ParamCharacter { get; set; } = "@";
            protected string TableName = null;
            protected string[] Fields = new string[] { };
            protected string[] Conds = new string[] { };
            protected string[] Keys = new string[] { };
            protected string[] Params = new string[] { };
            public BaseSqlBuilder(string TableName)
            {
                this.TableName = TableName;
            }

            /// <summary>
            /// Appends the field and returns its index; duplicates are kept, so a field added twice
            /// appears twice in the SQL.
            /// </summary>
            public int AddDataField(string Field)
            {
                Array.Resize(ref Fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = Field;
                return Fields.Length - 1;
            }

            /// <summary>
            /// Adds the condition unless an identical string is already present, returning its
            /// index, or -1 for a duplicate; the comparison is exact, so "a = 1" and "a=1" are both
            /// kept.
            /// </summary>
            public int AddCond(string Cond)
            {
                bool isfind = false;
                foreach (string f in Conds)
                    if (isfind = f.Equals(Cond))
                        break;
                if (!isfind)
                {
                    Array.Resize(ref Conds, Conds.Length + 1);
                    Conds[Conds.Length - 1] = Cond;
                    return Conds.Length - 1;
                }
                else
                    return -1;
            }
            public void AddKeyField(string FieldName)
            {
                // The parameter is "old_" plus the field name, the same name GetKeyParamName
                // builds without the parameter character.
                AddKeyField(FieldName, "old_" + FieldName);
            }
            public void AddKeyField(string FieldName, string ParameterName)
            {
                // Keys and Params grow together so that index i of each describes one key;
                // GetWHEREString relies on that pairing.
                Array.Resize(ref Keys, Keys.Length + 1);
                Keys[Keys.Length - 1] = FieldName;
                Array.Resize(ref Params, Params.Length + 1);
                Params[Params.Length - 1] = ParameterName;
            }


            protected string GetWHEREString()
            {
                // Example: key InfoName with parameter InfoName and condition "x > 1" give "where
                // (InfoName = @InfoName) and (x > 1)". With no keys and no conditions the result
                // is an empty string and the statement has no filter.
                string WHERE = "";
                if (Keys.Length != 0)
                {
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        if (WHERE != "") WHERE += " and ";
                        WHERE += string.Format("({1} = {0}{2})", ParamCharacter, Keys[i], Params[i]);
                    }
                }
                if (Conds.Length != 0)
                {
                    if (WHERE != "") WHERE += " and ";
                    WHERE += "(" + string.Join(") and (", Conds) + ")";
                }

                if (WHERE != "")
                    WHERE = "where " + WHERE;
                return WHERE;
            }
            /// <summary>
            /// 取得傳入的參數名稱
            /// </summary>
            /// <param name="ParamterName"></param>
            /// <returns></returns>
            public string GetParamter(string ParamterName)
            {
                // Looks for the exact parameter name first, then for its "old_" form, so asking
                // for "CustName" returns "@CustName" if a key used that name and otherwise
                // "@old_CustName"; an empty string means neither is registered.
                string Result = "";
                foreach (string sParamName in Params)
                {
                    if (sParamName == ParamterName)
                    {
                        Result = ParamCharacter + sParamName;
                        break;
                    }
                }
                if (Result == "")
                {
                    foreach (string sParamName in Params)
                    {
                        if (sParamName == "old_" + ParamterName)
                        {
                            Result = ParamCharacter + sParamName;
                            break;
                        }
                    }
                }
                return Result;
            }
        }
        /// <summary>
        /// Adds grouping, ordering and a text prefix after the select keyword to the shared fields,
        /// keys and conditions.
        /// </summary>
        protected class SelectSqlBuilder : BaseSqlBuilder
        {
            /// <summary>
            /// 建立Select SQL
            /// </summary>
            /// <param name="TableName">數據表名稱</param>
            internal SelectSqlBuilder(string TableName) : base(TableName) { }

            private string[] Groups = new string[] { };
            private string[] Orders = new string[] { };

            public int AddGroup(string Field)
            {
                Array.Resize(ref Groups, Groups.Length + 1);
                Groups[Groups.Length - 1] = Field;
                return Groups.Length - 1;
            }
            public int AddOrder(string Field)
            {
                Array.Resize(ref Orders, Orders.Length + 1);
                Orders[Orders.Length - 1] = Field;
                return Orders.Length - 1;
            }
            public string GetSelectSqlText(string Prefix)
            {
                // Fields default to "*". Example: Prefix "top 10" on table T with field A gives
                // "select top 10 A from T " plus the WHERE clause, then group by and order by in
                // the order their fields were added.
                string Fields = "*";
                if (this.Fields.Length != 0)
                    Fields = string.Join(",", this.Fields);

                string Sql = "select {3}{1} from {0} {2}";
                Sql = string.Format(Sql, TableName, Fields, GetWHEREString(), Prefix != "" ? Prefix + " " : "");
                if (Groups.Length != 0)
                    Sql += " group by " + string.Join(",", Groups);
                if (Orders.Length != 0)
                    Sql += " order by " + string.Join(",", Orders);
                return Sql;
            }
            /// <summary>
            /// Wraps the filtered, grouped select in a derived table aliased QueryCount and counts
            /// its rows, so with groups the result is the number of groups; ordering is left out.
            /// </summary>
            public string GetQueryCountSqlText()
            {
                string Fields = "*";
                if (this.Fields.Length != 0)
                    Fields = string.Join(",", this.Fields);
                // Keys and conditions filter the count as they filter the select.
                string Sql = "select {1} from {0} {2}";
                Sql = string.Format(Sql, TableName, Fields, GetWHEREString());

                if (Groups.Length != 0)
                    Sql += " group by " + string.Join(",", Groups);
                return "select count(*) from (" + Sql + ") QueryCount";
            }
        }

        /// <summary>
        /// Turns the data fields into insert, update and delete statements; each field's parameter
        /// carries the field's own name.
        /// </summary>
        protected class UpdateSqlBuilder : BaseSqlBuilder
        {
            /// <summary>
            /// 建立Update對象
            /// </summary>
            /// <param name="TableName">數據表名稱</param>
            internal UpdateSqlBuilder(string TableName) : base(TableName) { }

            public string GetInsertSqlText()
            {
                // Fields F1 and F2 on T give "insert into T(F1,F2)values(@F1,@F2)". Keys and
                // conditions play no part here, which is why SaveDBInfo adds its key column as a
                // data field before inserting.
                string Sql = "insert into {0}({1})" +
                              "values({2})";
                Sql = string.Format(Sql, TableName
                    , string.Join(",", Fields)
                    , ParamCharacter + string.Join("," + ParamCharacter, Fields));
                return Sql;
            }
            public string GetUpdateSqlText()
            {
                // Each field becomes "F = @F", e.g. field InfoValue with key InfoName gives
                // "update DBInfo set InfoValue = @InfoValue where (InfoName = @InfoName)"; with no
                // keys or conditions the update applies to every row.
                string strFields = "";
                if (Fields.Length != 0)
                {
                    foreach (string s in Fields)
                    {
                        if (strFields != "")
                            strFields += ",";
                        strFields += string.Format("{1} = {0}{1}", ParamCharacter, s);
                    }
                }
                string Sql = "update {0} set {1} {2}";
                Sql = string.Format(Sql, TableName, strFields, GetWHEREString());
                return Sql;
            }

            public string GetDeleteSqlText()
            {
                // With no keys or conditions the WHERE clause is empty and every row is deleted.
                string Sql = "Delete from {0} {1}";
                Sql = string.Format(Sql, TableName, GetWHEREString());
                return Sql;
            }
            #endregion
        }
    }
}
