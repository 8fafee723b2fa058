/*
 * Provides generic create, read, update and delete operations for one entity type T over an Entity
 * Framework context type C. Every public method opens a new C in a using block, runs its query or
 * save, and disposes the context before returning, so returned entities are detached and no
 * tracking state carries from one call to the next. Write methods signal failure by returning
 * false or 0 and store a message in strLastErr, which GetLastError reads back. Queries come from
 * expression trees, LinqKit-expandable predicates or System.Linq.Dynamic.Core strings; one paging
 * overload instead runs raw SQL over a SqlConnection built from the static connectionString.
 */
using NorthwindTest.IDAL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Linq.Dynamic.Core;
using System.Reflection;
using LinqKit;
using LinqKit.Core;

namespace NorthwindTest.DAL
{
    /// <summary>
    /// DbContext方式实现数据层
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseDAL<T, C> : IBaseDAL<T>
        where T : class,new()
        where C : DbContext, new()
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public static readonly string connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

        /// <summary>
        /// 返回最后一次异常
        /// </summary>
        public string GetLastError()
        {
            return strLastErr;
        }
        /// <summary>
        /// Holds the latest failure message; nothing resets it on success, so an older message
        /// stays readable after a later successful call.
        /// </summary>
        protected string strLastErr = "";
        /// <summary>
        /// GetBaseException walks down to the innermost exception, so an error wrapped by Entity
        /// Framework is reported by its root message.
        /// </summary>
        protected void SetLastError(Exception ex, string methodName = "", string folder = "")
        {
            var er = ex.GetBaseException();
            strLastErr = er != null ? er.Message : ex.Message;
        }
        protected void SetLastError(System.Data.Entity.Validation.DbEntityValidationException dvEx, string methodName = "", string folder = "")
        {
            // Only the first error of the first failing entity is kept, joined to the exception
            // text as the property name and its message.
            var dver = dvEx.EntityValidationErrors.First().ValidationErrors.First();
            strLastErr = dvEx.Message + "属性" + dver.PropertyName + "错误：" + dver.ErrorMessage;
        }

        /// <summary>
        /// 检测是否存在
        /// </summary>
        public bool Exist(Expression<Func<T, bool>> whereLambda)
        {
            using (C db = new C())
            {
                // The predicate is translated and evaluated by the database, so it must use only
                // members Entity Framework can translate.
                return db.Set<T>().Any(whereLambda);
            }
        }

        /// <summary>
        /// 统计满足条件个数
        /// </summary>
        public int Count(Expression<Func<T, bool>> whereLambda)
        {
            using (C db = new C())
            {
                return db.Set<T>().Count(whereLambda);
            }
        }

        /// <summary>
        /// 通过主键查找对象
        /// </summary>
        public T Find(params object[] keyValues)
        {
            using (C db = new C())
            {
                // The context is new, so Find never hits a cached entity and always queries;
                // keyValues must follow the key order in T's mapping.
                return db.Set<T>().Find(keyValues);
            }
        }

        /// <summary>
        /// 按指定条件查找并选择对象
        /// </summary>
        public T Find(Expression<Func<T, bool>> whereLambda)
        {
            using (C db = new C())
            {
                // SingleOrDefault returns null when no row matches and throws when more than one
                // does, so the predicate should pick out at most one row.
                return db.Set<T>().SingleOrDefault(whereLambda);
            }
        }
        /// <summary>
        /// Projects the first matching row onto the comma-separated property names in selector,
        /// e.g. "ProductID, ProductName", and copies each projected value onto a new T by name.
        /// Unselected properties keep T's defaults, and when no row matches, a default-constructed
        /// T is returned instead of null.
        /// </summary>
        public T Find(string selector, Expression<Func<T, bool>> whereLambda)
        {
            using (C db = new C())
            {
                // Take(1) limits the query to one row, and wrapping selector in "new(...)" makes
                // Dynamic LINQ build a class with just those properties.
                IQueryable result = db.Set<T>().Where(whereLambda).Select("new(" + selector + ")").Take(1);

                T model = new T();
                PropertyInfo[] pis = new PropertyInfo[1];
                // count stays 0 until the first row is seen, which triggers the one-time
                // reflection over the projected type.
                int count = 0;
                foreach (var item in result)
                {
                    if (count == 0)
                    {
                        pis = item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                        count = pis.Length;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        PropertyInfo outerPI = model.GetType().GetProperty(pis[i].Name, BindingFlags.Instance | BindingFlags.Public);
                        // Projected properties with no public instance property of the same name
                        // on T are skipped.
                        if (outerPI != null) outerPI.SetValue(model, pis[i].GetValue(item, null), null);
                    }
                    break;
                }
                return model;
            }
        }
        /// <summary>
        /// A lambda that returns one property of the parameter, such as p =&gt; p.ProductName, is
        /// reduced to that name and handed to the string overload; any other shape, e.g. p =&gt;
        /// new { p.ProductID, p.ProductName }, is projected directly and copied back by property
        /// name.
        /// </summary>
        public T Find(Expression<Func<T, object>> selector, Expression<Func<T, bool>> whereLambda)
        {
            // For a value-type property, a Func<T, object> body arrives as Convert(p.UnitPrice),
            // so the UnaryExpression is unwrapped to reach the member access.
            var member = (selector.Body as UnaryExpression)?.Operand ?? selector.Body;
            // Comparing with the lambda parameter admits only direct properties such as p.Name,
            // not nested ones like p.Category.Name.
            if (member is MemberExpression m && m.Expression == selector.Parameters[0]) return Find(m.Member.Name, whereLambda);
            using (C db = new C())
            {
                IQueryable result = db.Set<T>().Where(whereLambda).Select(selector).Take(1);

                T model = new T();
                PropertyInfo[] pis = new PropertyInfo[1];
                int count = 0;
                foreach (var item in result)
                {
                    if (count == 0)
                    {
                        pis = item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                        count = pis.Length;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        PropertyInfo outerPI = model.GetType().GetProperty(pis[i].Name, BindingFlags.Instance | BindingFlags.Public);
                        if (outerPI != null) outerPI.SetValue(model, pis[i].GetValue(item, null), null);
                    }
                    break;
                }
                return model;
            }
        }

        /// <summary>
        /// 按指定条件查询集合
        /// </summary>
        public virtual IList<T> FindList( Expression<Func<T, bool>> whereLambda, int total = 0)
        {
            using (C db = new C())
            {
                // ToList runs the query inside the using block; a deferred query enumerated after
                // the context is disposed would fail.
                IQueryable<T> query = db.Set<T>().Where(whereLambda);
                return query.ToList<T>();
            }
        }

        /// <summary>
        /// 查询全部对象集合
        /// </summary>
        public virtual IList<T> FindAll()
        {
            using (C db = new C())
            {
                return db.Set<T>().AsQueryable().ToList();
            }
        }

        #region 使用扩展Linq分页方式--分页一次性将对象实例化
        /// <summary>
        /// 分页及条件查询
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <typeparam name="C">上下文类型</typeparam>
        /// <param name="whereLambda">筛选条件表达式(支持null值即查询全部) linq表达式+扩展支持Linqkit组件</param>
        /// <param name="sortString">排序字段（使用多字段排序时，在该字段使用英文逗号隔开，如"id desc,name desc"）</param>
        /// <param name="total">总记录数</param>
        /// <param name="pageIndex">当天页数</param>
        /// <param name="pageSize">页面大小</param>
        /// <returns></returns>
        public virtual IList<T> GetPage(Expression<Func<T, bool>> whereLambda, string sortString, out int total, int pageIndex = 1, int pageSize = 10)
        {
            // Entity Framework requires an ordered query before Skip, so a sort key is mandatory
            // here.
            if (string.IsNullOrWhiteSpace(sortString))
                throw new Exception("分页查询必须提供一个排序键");
            // Page numbers below 1 fall back to the first page; pageSize is used as given.
            if (pageIndex <= 0) pageIndex = 1;
            using (C db = new C())
            {
                // Zero-based row offset: pageIndex 3 with pageSize 10 gives start 20, so rows 21
                // to 30 are returned.
                int start = (pageIndex - 1) * pageSize;
                // AsExpandable lets LinqKit expand predicates built with PredicateBuilder or
                // Invoke before translation; a null predicate selects every row.
                var q = whereLambda != null ? db.Set<T>().AsExpandable().Where(whereLambda) : db.Set<T>().AsExpandable();
                // Counted before sorting and paging, so total is the full number of matching rows,
                // not the page size.
                total = q.Count();
                // Dynamic LINQ parses the sort string, e.g. "id desc,name desc", into chained
                // OrderBy and ThenBy calls.
                q = q.OrderBy(sortString);
                // The first page (start 0) needs no Skip.
                q = start == 0 ? q.Take(pageSize) : q.Skip(start).Take(pageSize);
                return q.ToList();
            }
        }
        #endregion
        #region 使用Ado.net分页--只分页出需要属性，在取完一行后对象再实例化

        /// <summary>
        /// 分页查询符合掉条件的所有数据（此方法进行SQL拼接时没有进行非法字符的验证、效率比使用数据库存储过程分页方法差、返回的结果为字典型集合）
        /// </summary>
        /// <param name="listSQL">查询列表的SQL(inner join等等,不带ORDER BY) 尽量使用explict指定要查询的列而不要使用*</param>
        /// <param name="totalSQL">查询总数的SQL(count、sum等等)</param>
        /// <param name="sortConfig">排序的键字段(多排序字段的话使用英文逗号分隔，英文逗号左右不加空格)</param>
        /// <param name="pageIndex">当前页下标索引(必须大于0)</param>
        /// <param name="pageSize">每页显示的条数(必须大于0)</param>
        /// <param name="total">返回的总条数</param>
        /// <returns></returns>
        public virtual IList<Hashtable> GetPage(string listSQL, string totalSQL, string sortConfig,
            int pageIndex, int pageSize, out int total, string unQueryAffixColumns = "")
        {
            //全部返回
            total = 0;
            // Placeholders: {0} page size, {1} sort columns, {2} listSQL as a derived table, {3}
            // and {4} the row-number bounds, {5} totalSQL run as a second statement, {6} extra
            // text placed after the star. ROW_NUMBER starts at 1, and every returned row also
            // carries the __RowNumber column.
            const string sql = "SELECT TOP {0} * {6} FROM (SELECT ROW_NUMBER() OVER (ORDER BY {1}) AS __RowNumber,* FROM ({2}) AS TB ) AS T WHERE T.__RowNumber > {3} AND T.__RowNumber <= {4};{5}";

            // Unlike the LINQ overload, a non-positive page size falls back to 10.
            if (pageSize <= 0) pageSize = 10;
            if (pageIndex <= 0) pageIndex = 1;
            // Exclusive lower and inclusive upper bounds: pageIndex 2 with pageSize 10 gives ps 10
            // and pe 20, so row numbers 11 to 20 are returned.
            int ps = pageSize * (pageIndex - 1);
            int pe = ps + pageSize;
            string fsql = string.Format(sql, pageSize, sortConfig, listSQL, ps, pe, totalSQL, unQueryAffixColumns);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                IList<Hashtable> list = new List<Hashtable>();
                IDbCommand icmd = new SqlCommand(fsql, conn);
                if (icmd.Connection.State != ConnectionState.Open) icmd.Connection.Open();
                // CloseConnection closes the connection when the reader is closed, in addition to
                // the using block around conn.
                IDataReader reader = icmd.ExecuteReader(CommandBehavior.CloseConnection);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        Hashtable ht = new Hashtable();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader.GetValue(i);
                            // Database nulls become plain null, so callers can test Hashtable
                            // values against null.
                            if (value.GetType() == typeof(System.DBNull))
                            {
                                value = null;
                            }
                            // Keys are column names; when two columns share a name, the later one
                            // overwrites the earlier.
                            ht[reader.GetName(i)] = value;
                        }
                        list.Add(ht);
                    }
                    // total comes from the first column of the first row of the second result set;
                    // it stays 0 when totalSQL yields no result set, no row or a null.
                    if (reader.NextResult() && reader.Read() && !reader.IsDBNull(0)) total = Convert.ToInt32(reader[0]);
                    reader.Close();
                    reader.Dispose();
                }
                return list;
            }
        }
        #endregion

        /// <summary>
        /// 添加
        /// </summary>
        public virtual bool Add(T model)
        {
            // A null model is reported through strLastErr and a false return instead of an
            // exception.
            if (model == null)
            {
                strLastErr = "要新增的对象为null";
                return false;
            }
            using (C db = new C())
            {
                db.Set<T>().Add(model);
                try
                {
                    // SaveChanges returns the number of entries written, so true means at least
                    // one insert reached the database.
                    return db.SaveChanges() > 0;
                }
                catch (DbEntityValidationException ex)
                {
                    // The validation catch precedes the general one, so validation failures report
                    // the offending property and message.
                    SetLastError(ex, "", "");
                    return false;
                }
                catch (Exception er)
                {
                    SetLastError(er, "", "");
                    return false;
                }
            }
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        public virtual bool Add(IList<T> list)
        {
            // All items are queued and saved in one SaveChanges call, which Entity Framework runs
            // in one transaction, so either every insert succeeds or none does; an empty list
            // saves nothing and returns false.
            using (C db = new C())
            {
                foreach (var item in list)
                {
                    db.Set<T>().Add(item);
                }
                try
                {
                    return db.SaveChanges() > 0;
                }
                catch (DbEntityValidationException ex)
                {
                    SetLastError(ex, "", "");
                    return false;
                }
                catch (Exception er)
                {
                    SetLastError(er, "", "");
                    return false;
                }
            }
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        public virtual bool Update(T model)
        {
            if (model == null)
            {
                strLastErr = "要修改的对象为null";
                return false;
            }
            using (C db = new C())
            {
                // Attaching and then setting Modified flags every mapped property, so the UPDATE
                // writes all columns, including ones left at default values in model.
                db.Set<T>().Attach(model);//附加对象数据到当前上下文，以便进行修改属性字段
                db.Entry<T>(model).State = EntityState.Modified;//设置修改状态
                try
                {
                    return db.SaveChanges() > 0;
                }
                catch (DbEntityValidationException ex)
                {
                    SetLastError(ex, "", "");
                    return false;
                }
                catch (Exception er)
                {
                    SetLastError(er, "", "");
                    return false;
                }
            }
        }

        /// <summary>
        /// 更新指定键
        /// </summary>
        /// <param name="model"></param>
        /// <param name="editKeys"></param>
        /// <returns></returns>
        public virtual bool Update(T model, string[] editKeys)
        {
            if (model == null)
            {
                strLastErr = "要修改的对象为null";
                return false;
            }
            if (editKeys == null || editKeys.Length == 0)
            {
                strLastErr = "必须指定要修改的属性集合";
                return false;
            }
            using (C db = new C())
            {
                // Entry on a detached model followed by Unchanged attaches it with no properties
                // flagged, so only the names in editKeys become SET columns in the UPDATE.
                var temp = db.Entry<T>(model);
                temp.State = EntityState.Unchanged; //必须先初始化状态
                for (int i = 0; i < editKeys.Length; i++)
                {
                    // Each name must be a mapped property of T.
                    temp.Property(editKeys[i]).IsModified = true;
                }
                try
                {
                    return db.SaveChanges() > 0;
                }
                catch (DbEntityValidationException ex)
                {
                    SetLastError(ex, "", "");
                    return false;
                }
                catch (Exception er)
                {
                    SetLastError(er, "", "");
                    return false;
                }
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        public bool Delete(params object[] keyValues)
        {
            using (var db = new C())
            {
                // Loads the row first, so a missing key is reported with the joined key values and
                // false rather than a concurrency error from SaveChanges.
                var item = db.Set<T>().Find(keyValues);
                if (item == null)
                {
                    strLastErr = string.Format("没有找到主键值={0}记录", string.Join(",", keyValues));
                    return false;
                }
                db.Set<T>().Attach(item);
                // The Deleted state makes SaveChanges issue the DELETE for the loaded row.
                db.Entry<T>(item).State = EntityState.Deleted;
                try
                {
                    return db.SaveChanges() > 0;
                }
                catch (Exception er)
                {
                    SetLastError(er, "", "");
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes by one key, e.g. "5", or a comma-separated list, e.g. "3,7,9", and returns the
        /// row count from SaveChanges, or 0 when nothing was removed or saving failed.
        /// </summary>
        public int Delete(string ids)
        {
            //默认批量删除只能用主键或唯一键
            if (string.IsNullOrEmpty(ids))
            {
                strLastErr = "主键参数为空值";
                return 0;
            }
            using (C db = new C())
            {
                bool hasRemoved = false;
                if (ids.IndexOf(",") < 1)
                {
                    // Keys are converted to int, so this method fits only entities whose primary
                    // key is a single int column.
                    int id = Convert.ToInt32(ids);
                    var model = db.Set<T>().Find(id);
                    if (model != null)
                    {
                        db.Set<T>().Remove(model);
                        hasRemoved = true;
                    }
                    else
                    {
                        strLastErr = string.Format("没有找到主键值={0}记录", ids);
                    }
                }
                else
                {
                    // Each key is looked up and removed separately; a missing key does not stop
                    // the others but overwrites strLastErr, so only the last bad value is
                    // reported.
                    string[] arr = ids.Split(',');
                    int id = 0;
                    for (int i = 0; i < arr.Length; i++)
                    {
                        id = Convert.ToInt32(arr[i]);
                        var model = db.Set<T>().Find(id);
                        if (model != null)
                        {
                            db.Set<T>().Remove(model);
                            if (!hasRemoved) hasRemoved = true;
                        }
                        else
                        {
                            strLastErr = string.Format("主键值参数={0}错误", arr[i]);
                        }
                    }
                }
                // SaveChanges runs only when something was removed: for "3,7,9" with 9 missing,
                // two rows are deleted and 2 is returned.
                if (hasRemoved)
                {
                    try
                    {
                        return db.SaveChanges();
                    }
                    catch (Exception er)
                    {
                        SetLastError(er, "", "");
                        return 0;
                    }
                }
                return 0;
            }
        }

        #region DynamicLinq查询
        /// <summary>
        /// DynamicLinq动态查询表达式
        /// 使用时在调用方引用System.Linq.Dynamic等类(一个类库)
        /// 其实在底层用的是反射机制，查询表达式用简单字符串表示
        /// 当reference到System.Dynamic以及引入命名空间using System.Linq.Dynamic;后可以用： Student.Where("Id>10").Select("Id").ToList();  
        /// </summary>
        /// <param name="conditionLinq"></param>
        /// <returns></returns>
        public virtual IList<T> GetList(string conditionLinq)
        {
            using (C db = new C())
            {
                if (!string.IsNullOrEmpty(conditionLinq))
                {
                    // conditionLinq is a Dynamic LINQ string such as "Id>10"; an empty string
                    // returns the whole table.
                    return db.Set<T>().Where(conditionLinq).ToList();
                }
                else
                {
                    return db.Set<T>().ToList<T>();
                }
            }
        }

        /// <summary>
        /// 动态查询指定对象的带条件的数据集合，此方式可以实现指定选择列
        /// </summary>
        /// <param name="top">结果集前几条数据</param>
        /// <param name="selector">要获取的列 如 "new(UserId, UserName)"</param>
        /// <param name="conditionLinq">查询语句 如"Id>10"</param>
        /// <param name="order">排序条件 如"UserId desc,UserName"</param>
        /// <returns></returns>
        public virtual IList<T> GetList(int top, string selector, string conditionLinq, string order)
        {
            using (C db = new C())
            {
                // Steps run as filter, then sort, then Take, so top takes the first rows of the
                // sorted result; top of 0 or less means no limit.
                IQueryable<T> result = string.IsNullOrEmpty(conditionLinq) ? db.Set<T>() : db.Set<T>().Where(conditionLinq);
                if (!string.IsNullOrEmpty(order))
                {
                    result = result.OrderBy(order);
                }
                if (top > 0)
                {
                    result = result.Take(top);
                }
                // Dynamic LINQ builds a runtime type with only the selected columns, so just those
                // columns are read from the database.
                IQueryable result1 = result.Select(selector); //result1的类型是一个匿名类

                IList<T> list = new List<T>();
                PropertyInfo[] pis = new PropertyInfo[1];
                int count = 0;
                foreach (var item in result1)
                {
                    // A fresh T for each row keeps list entries independent; columns not in
                    // selector keep T's defaults.
                    T model = new T();
                    if (count == 0)
                    {
                        // Every row has the same projected type, so its properties are reflected
                        // once and reused for the rest of the rows.
                        pis = item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                        count = pis.Length;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        PropertyInfo outerPI = model.GetType().GetProperty(pis[i].Name, BindingFlags.Instance | BindingFlags.Public);
                        if (outerPI != null) outerPI.SetValue(model, pis[i].GetValue(item, null), null);
                    }
                    list.Add(model);
                }
                return list;
            }
        }
        #endregion
    }

}
