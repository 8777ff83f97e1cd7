/*
 * Shared data access for role-to-menu grant rows. It inherits all of CommonDao's operations for
 * RoleContentEntity and RBACRoleContent, and the private constructor leaves GetInstance as the way
 * to obtain it.
 */
using tallaViaCommon.Common.Dao;
using elriTro.ORM;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Dao
{
    /// <summary>
    /// RBACRoleContent的数据访问
    /// </summary>
    public class RoleContentDao : CommonDao<RoleContentEntity, RBACRoleContent, DbModelRbacWms>
    {
        private static object Lock = new object();
        private static RoleContentDao Instance = null;

        private RoleContentDao() { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        public static RoleContentDao GetInstance()
        {
            if (Instance == null)
            {
                lock (Lock)
                {
                    // Checked again under the lock so a thread that waited does not replace an
                    // instance just created.
                    if (Instance == null)
                    {
                        Instance = new RoleContentDao();
                    }
                }
            }
            return Instance;
        }
    }
}
