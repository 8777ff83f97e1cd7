/*
 * Shared data access for user rows: CommonDao's save, update, delete and query bound to UserEntity
 * and RBACUser, obtained through GetInstance.
 */
using tallaViaCommon.Common.Dao;
using elriTro.ORM;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Dao
{
    /// <summary>
    /// RBACUser的数据访问
    /// </summary>
    public class UserDao : CommonDao<UserEntity, RBACUser, DbModelRbacWms>
    {
        private static object Lock = new object();
        private static UserDao Instance = null;

        private UserDao() { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        public static UserDao GetInstance()
        {
            if (Instance == null)
            {
                // Only callers that find Instance null contend for the lock; later calls return
                // without locking.
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new UserDao();
                    }
                }
            }
            return Instance;
        }
    }
}
