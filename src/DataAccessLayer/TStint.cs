using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace JalmeRel.DataAccessLayer
{
    public class TStint<E> : System.Collections.CollectionBase, IStint<E>
    {
        public TStintValue<E> this[E Field, StintType stinttype]
        {
            get
            {
                TStintValue<E> result = null;
                foreach (TStintValue<E> v in List)
                {
                    // A Like entry has no single Field (it stays default(E)), so it is never matched
                    // here; it would otherwise stand for an enum's zero value.
                    if (!v.isLike && v.Field.Equals(Field) && v.SType == stinttype)
                    {
                        result = v;
                        break;
                    }
                }
                return result;
            }
            set
            {
                // Replaces the condition with this field and type, or adds it when there is none.
                TStintValue<E> Current = this[Field, stinttype];
                if (Current == null)
                    List.Add(value);
                else
                    List[List.IndexOf(Current)] = value;
            }
        }

        /// <summary>
        /// 清空條件
        /// </summary>
        public void EmptyStint()
        {
            List.Clear();
        }
        /// <summary>
        /// 模糊查詢
        /// </summary>
        /// <param name="value"></param>
        /// <param name="Fields"></param>
        public void AddStintLike(object value, params E[] Fields)
        {
            // IDs are "Stint" plus the current count. For example, with 3 entries the ID is
            // "Stint3".
            string KeyID = "Stint" + this.Count.ToString();
            List.Add(new TStintValue<E>(KeyID, value, Fields));
        }

        /// <summary>
        /// 增加條件
        /// </summary>
        /// <param name="Field"></param>
        /// <param name="value"></param>
        /// <param name="DataType"></param>
        public void AddStint(E Field, object value, System.Data.DbType DataType)
        {
            AddStint(Field, value, DataType, StintType.Equal, IgnoreCase.none);
        }
        public void AddStint(E Field, object value, StintType stinttype, IgnoreCase ignorecase = IgnoreCase.none)
        {
            AddStint(Field, value, System.Data.DbType.Object, stinttype, ignorecase);
        }
        /// <summary>
        /// 加入查詢條件
        /// </summary>
        /// <param name="Field">欄位名稱</param>
        /// <param name="value">比對值</param>
        /// <param name="DataType">數值型態</param>
        /// <param name="stinttype">比對方式</param>
        public void AddStint(E Field, object value, DbType DataType = DbType.Object, StintType stinttype = StintType.Equal, IgnoreCase ignorecase = IgnoreCase.none)
        {
            TStintValue<E> stint = this[Field, stinttype];
            if (stint == null)
            {
                // The enum name is the default ID. If it is already taken, the ID falls back to
                // "Stint"+Count.
                string KeyID = System.Enum.GetName(typeof(E), Field);
                foreach (TStintValue<E> v in List)
                { 
                    if(v.StintID == KeyID)
                        KeyID = "Stint" + this.Count.ToString();
                }
                    
                List.Add(new TStintValue<E>(KeyID, Field, stinttype, value, DataType,ignorecase));
            }
            else
            {
                // A condition with the same field and type is replaced in place; its DataType and
                // ignorecase are kept.
                stint.SValue = value;
            }
        }
        /// <summary>
        /// 是否有存在各式欄位
        /// </summary>
        /// <param name="Field"></param>
        /// <returns></returns>
        public bool HasStint(E Field, StintType SType = StintType.Equal)
        {
            return this[Field, SType] != null;
        }

        #region IDisposable 成員

        public void Dispose()
        {
            this.Clear();  
        }

        #endregion
    }
}
