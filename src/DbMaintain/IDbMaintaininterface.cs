using System;
using System.Data;


namespace JalmeRel.DbMaintain
{
    /// <summary>
    /// 对数据库结构维护的接口
    /// </summary>
    public interface IDbMaintaininterface : IDisposable
    {
        /// <summary>
        /// The session used for all schema changes. It must be set before any other member is
        /// called.
        /// </summary>
        IDataBase DBBase { get; set; }
        /// <summary>
        /// 指定表的Schema结构
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        DataTable GetTableSchema(string TableName);       
        /// <summary>
        /// 创建表结构
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        bool CreateTable(DataTable table);
        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        bool DropTable(string TableName);
        /// <summary>
        /// 查询表列数据类型
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        string GetColumnType(string TableName, string ColumnName);
        /// <summary>
        /// 更新表列
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <param name="NewColumnType"></param>
        /// <param name="IsNotNull"></param>
        /// <returns></returns>
        bool AlterColumn(string TableName, string ColumnName, string NewColumnType, bool IsNotNull);
        /// <summary>
        /// 添加表列
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <param name="ColumnType"></param>
        /// <param name="IsNotNull"></param>
        /// <returns></returns>
        bool AddColumn(string TableName, string ColumnName, string ColumnType, bool IsNotNull);
        /// <summary>
        /// 删除表列
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        bool DropColumn(string TableName, string ColumnName);
    }
}
