/*
 * Shared data access for user-to-role link rows, typed for RoleUserEntity and RBACRoleUser. It
 * adds nothing to CommonDao beyond lazy single-instance creation.
 */
using tallaViaCommon.Common.Dao;
using elriTro.ORM;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Dao
{
    /// <summary>
    /// RBACRoleUser的数据访问
    /// </summary>
    public class RoleUserDao : CommonDao<RoleUserEntity, RBACRoleUser, DbModelRbacWms>
    {
        private static object Lock = new object();
        /// <summary>
        /// Stays null until the first GetInstance call; the lock object guards its one assignment.
        /// </summary>
        private static RoleUserDao Instance = null;

        private RoleUserDao() { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        public static RoleUserDao GetInstance()
        {
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RoleUserDao();
                    }
                }
            }
            return Instance;
        }
    }
}
