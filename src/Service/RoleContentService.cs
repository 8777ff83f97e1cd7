/*
 * Replaces the whole set of menu grants for one role. The existing role-content rows are removed
 * and the supplied entries are inserted under that role in a single SaveChanges, so either the new
 * set is stored in full or nothing changes. Failures return an empty list with the reason in msg
 * instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using tallaViaCommon.Common.EnumType;
using tallaViaCommon.Common.Service;
using tallaViaCommon.Utils;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Dao;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Service
{
    public class RoleContentService:CommonService<RoleContentEntity, RBACRoleContent,DbModelRbacWms>
    {
        private static object Lock = new object();
        private static RoleContentService Instance = null;

        private RoleContentService() : base(RoleContentDao.GetInstance()) { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        /// <returns></returns>
        public static RoleContentService GetInstance()
        {
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RoleContentService();
                    }
                }
            }
            return Instance;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="roleId">角色ID</param>
        /// <param name="roleContents">角色权限</param>
        /// <param name="msg">反馈消息</param>
        /// <returns></returns>
        public List<RoleContentEntity> Save(int roleId,List<RoleContentEntity> roleContents,out string msg)
        {
            msg = "";
            using (var dbModel = new DbModelRbacWms())
            {
                try
                {

                    // Every current grant of the role is staged for removal, so an entry left out
                    // of roleContents loses its grant, and an empty list clears the role.
                    var oldRoles = dbModel.RBACRoleContents.Where(x => x.roleid == roleId).ToList();
                    foreach (var role in oldRoles)
                    {
                        dbModel.RBACRoleContents.Remove(role);
                    }
                    var newContents=new List<RBACRoleContent>();
                    foreach (var rc in roleContents)
                    {
                        // Every grant is saved under roleId, whatever RoleId the entry carries.
                        var row = rc.ToOrm();
                        row.roleid = roleId;
                        newContents.Add(row);
                    }
                    foreach (var newContent in newContents)
                    {
                        dbModel.RBACRoleContents.Add(newContent);
                    }
                    // Removals and inserts commit together here; if this call throws, the old
                    // grants stay in the database.
                    dbModel.SaveChanges();
                    var datas = new List<RoleContentEntity>();
                    foreach (var newContent in newContents)
                    {
                        // The returned entities are built from the rows just saved, not from the
                        // input objects.
                        datas.Add(new RoleContentEntity(newContent));
                    }

                    return datas;
                }
                catch (System.Exception e)
                {
                    // A duplicate key is reported as the name EDbError.UniqueConstraintViolation,
                    // and other errors pass their own message. Saving an empty set also returns an
                    // empty list, so only msg tells that result apart from a failure.
                    msg = e.HResult==(int)EDbError.重复主键?EDbError.UniqueConstraintViolation.ToString():e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Save", msg);
                    return new List<RoleContentEntity>();
                }
                finally
                {
                    dbModel.Dispose();
                }

            }
            
        }
        
    }
}
