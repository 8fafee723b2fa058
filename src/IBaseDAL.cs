/*
 * Declares the data access operations for one entity type T: existence and count checks, lookups
 * by key, by condition or by chosen columns, lists and pages, inserts, updates and deletes. As the
 * tests expect, Add, Update and Delete report failure as false or 0, and the reason is then read
 * from GetLastError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace NorthwindTest.IDAL
{
    /// <summary>
    /// 数据层接口
    /// </summary>
    public interface IBaseDAL<T> where T : class, new()
    {
        string GetLastError();
        bool Exist(Expression<Func<T, bool>> whereLambda);
        int Count(Expression<Func<T, bool>> whereLambda);
        T Find(params object[] keyValues);
        T Find(Expression<Func<T, bool>> whereLambda);
        T Find(string selector, Expression<Func<T, bool>> whereLambda);
        T Find(Expression<Func<T, object>> selector, Expression<Func<T, bool>> whereLambda);
        IList<T> FindList(Expression<Func<T, bool>> whereLambda, int total = 0);
        IList<T> FindAll();
        IList<T> GetPage(Expression<Func<T, bool>> whereLambda, string sortString, out int total, int pageIndex = 1, int pageSize = 10);
        IList<Hashtable> GetPage(string listSQL, string totalSQL, string sortConfig, int pageIndex, int pageSize, out int total, string unQueryAffixColumns = "");
        bool Add(T model);
        bool Add(IList<T> list);
        bool Update(T model);
        bool Update(T model, string[] editKeys);
        bool Delete(params object[] keyValues);
        /// <summary>
        /// Takes comma-separated key values and returns how many rows were deleted.
        /// </summary>
        int Delete(string ids);
        IList<T> GetList(string conditionLinq);
        IList<T> GetList(int top, string selector, string conditionLinq, string order);
    }
}
