/*
 * Shared data access for menu rows. Every operation comes from CommonDao, bound to ContentEntity,
 * RBACContent and the DbModelRbacWms context, and callers reach it through GetInstance.
 */
using tallaViaCommon.Common.Dao;
using elriTro.ORM;
using elriTro.RBAC.Entity;

namespace elriTro.RBAC.Dao
{
    /// <summary>
    /// RBACContent的数据访问
    /// </summary>
    public class ContentDao : CommonDao<ContentEntity, RBACContent, DbModelRbacWms>
    {
        private static object Lock = new object();
        private static ContentDao Instance = null;

        private ContentDao() { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        public static ContentDao GetInstance()
        {
            // The outer check skips the lock once the instance exists; the inner one stops two
            // racing first callers from each building one.
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new ContentDao();
                    }
                }
            }
            return Instance;
        }
    }
}
