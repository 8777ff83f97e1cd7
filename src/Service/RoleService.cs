/*
 * Deletes roles together with the rows that reference them. User-role links and role-menu grants
 * are removed first, then the roles themselves, all committed in one SaveChanges. The single-id
 * Delete goes through the list version and decides success from msg alone.
 */
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using tallaViaCommon.Common.Service;
using tallaViaCommon.Utils;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Dao;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Service
{
    public class RoleService:CommonService<RoleEntity,RBACRole,DbModelRbacWms>
    {
        private static object Lock = new object();
        private static RoleService Instance = null;

        private RoleService() : base(RoleDao.GetInstance()) { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        /// <returns></returns>
        public static RoleService GetInstance()
        {
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RoleService();
                    }
                }
            }
            return Instance;
        }
        /// <summary>
        /// 根据Id删除记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="msg">返回消息</param>
        /// <returns>返回删除的Id</returns>
        public override int Delete(int id, out string msg)
        {
            // Success is judged only by an empty msg: an id that matches no role makes the list
            // delete report 0 without a message, so id is still returned.
            Delete(new List<int>{id},out msg);
            return string.IsNullOrEmpty(msg) ? id : -1;
        }
        /// <summary>
        /// 根据id集合删除记录
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="msg">返回消息</param>
        /// <returns>返回删除的记录数</returns>
        public override int Delete(List<int> ids, out string msg)
        {
            msg = "";
            var dbModel = new DbModelRbacWms();
            try
            {
                // Dependent link rows are removed before the roles, so no user or grant is left
                // pointing at a deleted role.
                var userRoleList = dbModel.RBACRoleUsers.Where(x => ids.Contains(x.roleid)).ToList();
                foreach (var ur in userRoleList)
                {
                    dbModel.RBACRoleUsers.Remove(ur);
                }
                var roleContentList = dbModel.RBACRoleContents.Where(x => ids.Contains(x.roleid)).ToList();
                foreach (var rc in roleContentList)
                {
                    dbModel.RBACRoleContents.Remove(rc);
                }
                var roleList = dbModel.RBACRoles.Where(x => ids.Contains(x.id)).ToList();
                foreach (var role in roleList)
                {
                    dbModel.RBACRoles.Remove(role);
                }
                // One SaveChanges commits all three removals, so on failure none of them take
                // effect; e.g. ids {3, 9} with only role 3 present removes role 3 and its links
                // and returns 1.
                dbModel.SaveChanges();
                // Returns the number of roles found and deleted.
                return roleList.Count;

            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                    .SelectMany(validationResult => validationResult.ValidationErrors)
                    .Select(m => m.ErrorMessage);

                msg = string.Join(", ", errorMessages);
                LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Delete", msg);
                // 0 is also the success result when no id matched, so callers must read msg to
                // tell the two cases apart.
                return 0;
            }
            catch (System.Exception e)
            {
                msg = e.Message;
                LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Delete", e.Message);
                return 0;
            }
            finally
            {
                dbModel.Dispose();
            }
        }
        
    }
}
