using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace JalmeRel
{
    /// <summary>
    /// 数据库操作接口
    /// </summary>
    public interface IDataBaseinterface :IDisposable
    {
        /// <summary>
        /// 开始事务
        /// </summary> 
        bool BeginTransaction();
        /// <summary>
        /// 事务提交
        /// </summary>
        void Commit();
        /// <summary>
        /// 事务回滚
        /// </summary>
        void Rollback();
        /// <summary>
        /// The prefix placed before parameter names. Generated SQL must use the same prefix as the
        /// session.
        /// </summary>
        string ParamCharacter { get; set; }
        /// <summary>
        /// select语句文本
        /// </summary>
        string SelectText { get; set; }
        /// <summary>
        /// 修改语句文本
        /// </summary>
        string UpDateText { get; set; }

        /// <summary>
        /// 获取数据表结构
        /// </summary>
        /// <returns></returns>
        DataTable GetSchema();

        /// <summary>
        /// 检查表是否在数据库中存在
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        bool IsTableExist(string TableName);


        /// <summary>
        /// 从返回DataReader中获取对象，可指定对象在数据库中的开始行
        /// </summary>
        /// <param name="Extractor">用来解析DataReader的回调接口</param>
        /// <param name="StartRowIndex">请求数据的启始行</param>
        void GetDataReader(IDataBase.ProcessLogicFromReader Extractor, object context);
        /// <summary>
        /// StartRowIndex skips the rows before the given index, so callers can fetch data page by
        /// page.
        /// </summary>
        void GetDataReader(IDataBase.ProcessLogicFromReader Extractor, object context, int StartRowIndex);
        void GetDataReader(IDataBase.FillObjectFromReader Extractor, object context);
        void GetDataReader(IDataBase.FillObjectFromReader Extractor, object context, int StartRowIndex);
        /// <summary>
        /// The extractor turns the whole reader into a collection, and the caller casts the result
        /// to the collection type it expects.
        /// </summary>
        ICollection GetDataReader(IDataBase.ExtractFromReader Extractor);
        ICollection GetDataReader(IDataBase.ExtractFromReader Extractor, int StartRowIndex);
        /// <summary>
        /// 执行SELECT语句，该语句中不含数据 返回一张只含表结构的数据表
        /// </summary>
        /// <returns></returns>
        DataTable ExecuteQueryNonData();
        /// <summary>
        /// 执行条件查询语句 返回查询数据表
        /// </summary>
        /// <returns></returns>
        DataTable ExecuteQuery();
        /// <summary>
        /// 用SELECT语句读取一个只读变量
        /// </summary>
        /// <returns></returns>
        object ExecuteScalar();
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <returns></returns>
        int ExecuteNonQuery();
        
        /// <summary>
        /// 查询是否有数据
        /// </summary>
        /// <returns></returns>
        bool IsHaveData();

        /// <summary>
        /// 根据特定的数据参数类型设置参数值
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="DataType"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        System.Data.Common.DbParameter SetParameter(string ParameterName, DbType DataType, object Value);

    }
}
