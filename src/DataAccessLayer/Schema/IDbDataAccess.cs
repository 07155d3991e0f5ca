/*
 * Contract for per-table data access, where T is the restriction set used to pick rows and C is
 * the mapped object type, which must have a parameterless constructor. DataAccess implements it.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using JalmeRel.DataAccessLayer;

namespace JalmeRel.DataAccessLayer.Schema
{
    public interface IDbDataAccess<T,C> : IDisposable where C : new()
    {
        bool CheckObject(T stint, IDataBase DBBase);    //检查是否存在限定条件相加的对象
        bool InserObject(C obj, IDataBase DBBase);      //插入数据
        bool UpdateObject(C obj, IDataBase DBBase);     //更新数据
        bool DeleteObject(T stint, IDataBase DBBase);   //删除数据
        C GetObject(T where, IDataBase DBBase);                         //读取一个对象
        Collection<C> GetObjects(T stint, IDataBase DBBase);            //读取一个对象组
        Collection<C> ExtractObjectFromReader(IDataReader Reader);      //把记录解析为对象
    }
}
