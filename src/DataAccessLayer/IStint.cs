/*
 * A generic list of query restrictions on fields of type E. Each entry pairs a field with a value,
 * a comparison type, a database type and a case rule, and can be read back by field and comparison
 * type.
 */
using System;
using System.Collections;
using System.Data;

namespace JalmeRel.DataAccessLayer
{
    public interface IStint<E>:IList
    {
        TStintValue<E> this[E e, StintType stinttype = StintType.Equal] { get; set; }
        void AddStint(E Field, object value, DbType DataType = DbType.String);
        void AddStint(E Field, object value, StintType stinttype, IgnoreCase ignorecase = IgnoreCase.none);
        /// <summary>
        /// The DbType.Object default marks the entry's type as not yet chosen;
        /// DataAccess.SetStintDbType later fills in only entries still at Object.
        /// </summary>
        void AddStint(E Field, object value, DbType DataType = DbType.Object, StintType stinttype = StintType.Equal, IgnoreCase ignorecase = IgnoreCase.none);
        /// <summary>
        /// 是否包含限定条件
        /// </summary>
        /// <param name="e"></param>
        /// <param name="stinttype">限定类型</param>
        /// <returns></returns>
        bool HasStint(E e, StintType stinttype = StintType.Equal);
    }

    public enum StintType
    {
        Equal,
        Not,
        More,
        Less,
        MoreEqual,
        LessEqual,
        /// <summary>
        /// Contain and notContain become bitwise AND tests in DataAccess, so they suit flag
        /// columns.
        /// </summary>
        Contain, 
        notContain,
        Like
    }
    public enum IgnoreCase
    {
        none,//区分大小写
        Ignore//忽略大小写
    }
}
