/*
 * Generic data access for every DAO. It turns entities into rows with ToOrm, and turns rows back
 * through the entity's row-taking constructor. Each method works on a context the caller passes in
 * and saves before returning, so the caller owns that context. Query conditions and ordering are
 * built from property names at run time as expression trees.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using tallaViaCommon.Common.Entity;

namespace tallaViaCommon.Common.Dao
{
    /// <summary>
    /// 数据访问基类，实体属性名与ORM属性名不分大小写对应
    /// </summary>
    public abstract class CommonDao<TEntity, TOrm, TDbModel>
        where TEntity : IEntity<TOrm> where TOrm : class where TDbModel : DbContext
    {
        /// <summary>
        /// 保存，返回新Id
        /// </summary>
        public virtual int Save(TEntity t, TDbModel dbModel)
        {
            var row = t.ToOrm();
            dbModel.Set<TOrm>().Add(row);
            dbModel.SaveChanges();
            // SaveChanges writes the generated key into row, so rebuilding an entity from it
            // yields the new Id; t itself keeps its old Id.
            return ToEntity(row).Id;
        }

        /// <summary>
        /// 修改，返回Id
        /// </summary>
        public virtual int Update(TEntity t, TDbModel dbModel)
        {
            var row = dbModel.Set<TOrm>().Find(t.Id);
            if (row == null)
            {
                throw new KeyNotFoundException("未找到Id为" + t.Id + "的记录");
            }
            // SetValues copies every value of the fresh row onto the tracked one by property name,
            // including values t left at defaults.
            dbModel.Entry(row).CurrentValues.SetValues(t.ToOrm());
            dbModel.SaveChanges();
            return t.Id;
        }

        /// <summary>
        /// 根据Id删除，返回Id
        /// </summary>
        public virtual int Delete(int id, TDbModel dbModel)
        {
            if (Delete(new List<int> { id }, dbModel) == 0)
            {
                throw new KeyNotFoundException("未找到Id为" + id + "的记录");
            }
            return id;
        }

        /// <summary>
        /// 根据Id集合删除，返回删除的记录数
        /// </summary>
        public virtual int Delete(List<int> ids, TDbModel dbModel)
        {
            var set = dbModel.Set<TOrm>();
            // Ids with no row are dropped, so the count covers only rows actually found; an empty
            // list returns 0.
            var rows = ids.Select(id => set.Find(id)).Where(x => x != null).ToList();
            set.RemoveRange(rows);
            dbModel.SaveChanges();
            return rows.Count;
        }

        /// <summary>
        /// 根据条件查询
        /// </summary>
        public virtual List<TEntity> QueryByParam(QueryParam param, TDbModel dbModel)
        {
            return QueryByParam(param, dbModel, out _, out _);
        }

        /// <summary>
        /// 根据条件查询：相等条件，排序，给出每页记录数时只取一页
        /// </summary>
        public virtual List<TEntity> QueryByParam(QueryParam param, TDbModel dbModel, out int totalNum, out int currentPage)
        {
            IQueryable<TOrm> query = dbModel.Set<TOrm>();
            var x = Expression.Parameter(typeof(TOrm), "x");
            foreach (var condition in param.Conditions)
            {
                var column = Column(x, condition.Key);
                // 值经由对象成员传入，EF以参数而非SQL文本传值
                var value = Activator.CreateInstance(typeof(Tuple<>).MakeGenericType(column.Type), condition.Value);
                var equal = Expression.Equal(column, Expression.Property(Expression.Constant(value), "Item1"));
                query = query.Where(Expression.Lambda<Func<TOrm, bool>>(equal, x));
            }
            // Counted after filtering but before ordering and paging, so it is the total number of
            // matches.
            totalNum = query.Count();

            // With no order given, rows come by Id ascending, so a page always has a defined
            // order.
            var order = param.Order.Count > 0 ? param.Order : new Dictionary<string, object> { { "Id", "ASC" } };
            var method = "OrderBy";
            foreach (var o in order)
            {
                var key = Expression.Lambda(Column(x, o.Key), x);
                // Any value other than DESC, in any case and including null, sorts ascending.
                var name = "DESC".Equals(o.Value?.ToString(), StringComparison.OrdinalIgnoreCase) ? method + "Descending" : method;
                // Built as a call expression because the key's type differs per column. The first
                // key uses OrderBy and later keys use ThenBy.
                query = query.Provider.CreateQuery<TOrm>(Expression.Call(typeof(Queryable), name,
                    new[] { typeof(TOrm), key.ReturnType }, query.Expression, Expression.Quote(key)));
                method = "ThenBy";
            }

            currentPage = param.PageIndex;
            if (param.PageSize > 0)
            {
                // Clamps the page to the range 1 through the last page. With 23 matches and 10 per
                // page, the last page is (23+9)/10 = 3, so PageIndex 5 becomes 3 and skips 20
                // rows. With no matches the page becomes 1.
                currentPage = Math.Max(1, Math.Min(param.PageIndex, (totalNum + param.PageSize - 1) / param.PageSize));
                var skip = (currentPage - 1) * param.PageSize;
                var take = param.PageSize;
                // EF6's lambda overloads of Skip and Take, which pass the numbers as query
                // parameters.
                query = query.Skip(() => skip).Take(() => take);
            }
            return query.ToList().Select(ToEntity).ToList();
        }

        private static MemberExpression Column(ParameterExpression x, string entityProperty)
        {
            // Finds the ORM property by name ignoring case, for example ContentIndex to
            // contentindex. An unknown name gives null and makes Expression.Property throw.
            return Expression.Property(x, typeof(TOrm).GetProperty(entityProperty,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance));
        }

        private static TEntity ToEntity(TOrm row)
        {
            // Needs each entity to have a public constructor that takes the ORM row.
            return (TEntity)Activator.CreateInstance(typeof(TEntity), row);
        }
    }
}
