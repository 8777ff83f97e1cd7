/*
 * Shared data access for role rows. CommonDao supplies every operation for the RoleEntity and
 * RBACRole pair, and GetInstance creates the single instance on its first call.
 */
using tallaViaCommon.Common.Dao;
using elriTro.ORM;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Dao
{
    /// <summary>
    /// RBACRole的数据访问
    /// </summary>
    public class RoleDao : CommonDao<RoleEntity, RBACRole, DbModelRbacWms>
    {
        private static object Lock = new object();
        private static RoleDao Instance = null;

        /// <summary>
        /// Private so that no other code can make a second instance.
        /// </summary>
        private RoleDao() { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        public static RoleDao GetInstance()
        {
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RoleDao();
                    }
                }
            }
            return Instance;
        }
    }
}
