/*
 * Builds drop-down option lists from a data reader. Each row read becomes one DropDownItem holding
 * a value, a display text and a selected flag, and the items keep the order in which the reader
 * returned them.
 */
using System.Data;
using System.Collections.ObjectModel;


namespace JalmeRel.ObjectLayer
{
    /// <summary>
    /// 用戶於網路上下拉式選單使用的資訊項目
    /// </summary>
    public class DropDownList : Collection<DropDownItem>
    {
        /// <summary>
        /// 將asp.net 的DropDownList t轉換為成本階層使用DropDownList，本DropDownList為Reclass的項目
        /// </summary>
        /// <param name="Reader">含 Value、Text 欄位的資料讀取器</param>
        public static DropDownList DropDownListFromReader(IDataReader Reader)
        {
            DropDownList list = new DropDownList();
            // Reads until the reader is exhausted; the reader must expose columns named Value and
            // Text, and it is not closed here.
            while (Reader.Read())
            {
                string Value = ParentSys.ToString(Reader["Value"], null);
                string Text = ParentSys.ToString(Reader["Text"], null);
                // Every item built from the reader starts with Selected set to false.
                list.Add(new DropDownItem(Value, Text));
            }

            return list;
        }
    }

    /// <summary>
    /// 用戶於網路上下拉式選單使用的資訊項目
    /// </summary>
    public class DropDownItem
    {
        /// <summary>
        /// 選單的值(真正後台資料庫代碼)
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 名稱(UI顯示欄位)
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 是否已經被選擇
        /// </summary>
        public bool Selected { get; set; }

        public DropDownItem() : this(null, null, false) { }
        public DropDownItem(string Value, string Text) : this(Value, Text, false) { }
        /// <summary>
        /// With only a value given, the displayed text is the value itself, and the item starts
        /// unselected.
        /// </summary>
        public DropDownItem(string Value) : this(Value, Value, false) { }
        public DropDownItem(string Value, bool Selected) : this(Value, Value, Selected) { }
        public DropDownItem(string Value, string Text, bool Selected)
        {
            this.Value = Value; this.Text = Text; this.Selected = Selected;
        }
    }
}
