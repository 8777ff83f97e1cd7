/*
 * Link table row recording that userid holds roleid.
 */
namespace elriTro.ORM
{
    /// <summary>
    /// 用户-角色表
    /// </summary>
    public class RBACRoleUser
    {
        public int id { get; set; }

        public int userid { get; set; }

        public int roleid { get; set; }
    }
}
