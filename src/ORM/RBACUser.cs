/*
 * User table row. Its RBACRoleUsers navigation is tied through userid in DbModelRbacWms and begins
 * empty.
 */
using System.Collections.Generic;

namespace elriTro.ORM
{
    /// <summary>
    /// 用户表
    /// </summary>
    public class RBACUser
    {
        public int id { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public int status { get; set; }

        public virtual ICollection<RBACRoleUser> RBACRoleUsers { get; set; } = new List<RBACRoleUser>();
    }
}
