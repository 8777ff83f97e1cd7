/*
 * Service layer that turns DAO errors into return values. Every public method passes a lambda to
 * Run, which opens a new context and runs the DAO work. On an exception, Run puts the error into
 * msg, logs it, and returns a fixed failure value chosen by the method.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using tallaViaCommon.Common.Dao;
using tallaViaCommon.Common.Entity;
using tallaViaCommon.Utils;
using elriTro.Properties;

namespace tallaViaCommon.Common.Service
{
    /// <summary>
    /// 服务基类：每个操作打开自己的数据库上下文并调用DAO，出错时填写msg并记录日志
    /// </summary>
    public abstract class CommonService<TEntity, TOrm, TDbModel>
        where TEntity : IEntity<TOrm> where TOrm : class where TDbModel : DbContext, new()
    {
        /// <summary>
        /// Shared DAO instance; no context is kept between calls.
        /// </summary>
        private readonly CommonDao<TEntity, TOrm, TDbModel> Dao;

        protected CommonService(CommonDao<TEntity, TOrm, TDbModel> dao)
        {
            Dao = dao;
        }

        /// <summary>
        /// 保存，返回新Id，出错返回-1
        /// </summary>
        public virtual int Save(TEntity t, out string msg)
        {
            return Run("Save", -1, dbModel => Dao.Save(t, dbModel), out msg);
        }

        /// <summary>
        /// 修改，返回Id，出错返回-1
        /// </summary>
        public virtual int Update(TEntity t, out string msg)
        {
            return Run("Update", -1, dbModel => Dao.Update(t, dbModel), out msg);
        }

        /// <summary>
        /// 根据Id删除，返回Id，出错返回-1
        /// </summary>
        public virtual int Delete(int id, out string msg)
        {
            return Run("Delete", -1, dbModel => Dao.Delete(id, dbModel), out msg);
        }

        /// <summary>
        /// 根据Id集合删除，返回删除的记录数，出错返回0
        /// </summary>
        public virtual int Delete(List<int> ids, out string msg)
        {
            return Run("Delete", 0, dbModel => Dao.Delete(ids, dbModel), out msg);
        }

        /// <summary>
        /// 根据条件查询，出错返回空列表
        /// </summary>
        public virtual List<TEntity> QueryByParam(QueryParam param, out string msg)
        {
            return Run("QueryByParam", new List<TEntity>(), dbModel => Dao.QueryByParam(param, dbModel), out msg);
        }

        /// <summary>
        /// 根据条件分页查询，带出记录总数与当前页码
        /// </summary>
        public virtual List<TEntity> QueryByParam(QueryParam param, out string msg, out int totalNum, out int currentPage)
        {
            // Locals are needed because out parameters cannot be used inside a lambda. They start
            // at 0 and 1, which is what the caller sees if the query throws before setting them.
            int total = 0, page = 1;
            var result = Run("QueryByParam", new List<TEntity>(),
                dbModel => Dao.QueryByParam(param, dbModel, out total, out page), out msg);
            totalNum = total;
            currentPage = page;
            return result;
        }

        private TResult Run<TResult>(string method, TResult failed, Func<TDbModel, TResult> work, out string msg)
        {
            // An empty message means success.
            msg = "";
            using (var dbModel = new TDbModel())
            {
                try
                {
                    return work(dbModel);
                }
                catch (DbEntityValidationException ex)
                {
                    // Validation failures carry one message per invalid property; these are joined
                    // with commas.
                    msg = string.Join(", ", ex.EntityValidationErrors
                        .SelectMany(validationResult => validationResult.ValidationErrors)
                        .Select(m => m.ErrorMessage));
                }
                catch (Exception e)
                {
                    msg = e.Message;
                }
                // Reached only after a catch; the line records this object's ToString, the
                // operation name and the message.
                LogTextHelper.WriteLog(Resources.LogDir, ToString(), method, msg);
                // The using block still disposes the context after this return.
                return failed;
            }
        }
    }
}
