/*
 * Provides one shared service for user-role link records; its operations are inherited from
 * CommonService and run through the RoleUserDao instance passed to the base constructor.
 */
using tallaViaCommon.Common.Service;
using elriTro.ORM;
using elriTro.RBAC.Dao;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Service
{
    public class RoleUserService : CommonService<RoleUserEntity, RBACRoleUser,DbModelRbacWms>
    {
        private static object Lock = new object();
        private static RoleUserService Instance = null;

        private RoleUserService() : base(RoleUserDao.GetInstance()) { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        /// <returns></returns>
        public static RoleUserService GetInstance()
        {
            // The same double-checked creation as the other services: the lock is taken only while
            // the instance is still null.
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new RoleUserService();
                    }
                }
            }
            return Instance;
        }
       
    }
}
