/*
 * Value, display text and selection flag of one list-control data-source entry.
 */
namespace JalmeRel.ObjectLayer
{
    /// <summary>
    /// 用于DropDownList list框等的Item的数据源
    /// </summary>
    public interface DBListItme
    {
        string Value { get; set; }
        string Text { get; set; }
        string Selected { get; set; }
    }
}
