/*
 * Holds one query condition: either a comparison on one field, with its comparison type, value,
 * database type and case option, or a Like condition over several fields whose value is matched as
 * a string. StintID becomes the condition's parameter name when SQL is built.
 */
using System;
using System.Data;

namespace JalmeRel.DataAccessLayer
{
    public class TStintValue<E>
    {
        public E Field { get; set; }
        public StintType SType { get; set; }
        public object SValue { get; set; }
        public string StintID { get; set; }
        public IgnoreCase ignorecase { get; set; }

        public bool isLike { get; set; } = false;
        public E[] LikeFields { get; set; } = new E[] { };

        public System.Data.DbType DataType { get; set; } = DbType.Object;
        public TStintValue(string StintID, E SField, StintType SType, object SValue, System.Data.DbType DataType,IgnoreCase ignorecase)
        {
            this.StintID = StintID;
            this.Field = SField;
            this.SType = SType;
            this.SValue = SValue;
            this.DataType = DataType;
            this.ignorecase = ignorecase;
        }
        public TStintValue(string StintID, object SValue, E[] LikeFields)
        {
            // The Like form leaves Field at its type's default value and sets DbType.String and
            // StintType.Like whatever value is passed.
            this.StintID = StintID;
            this.SValue = SValue;
            this.DataType = DbType.String;
            this.LikeFields = LikeFields;
            this.SType = StintType.Like;
            isLike = true;
        }
    }
}
