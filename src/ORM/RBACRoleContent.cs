/*
 * Grant table row linking roleid and contentid with an integer value.
 */
namespace elriTro.ORM
{
    /// <summary>
    /// 角色-菜单权值表
    /// </summary>
    public class RBACRoleContent
    {
        public int id { get; set; }

        public int roleid { get; set; }

        public int contentid { get; set; }

        public int value { get; set; }
    }
}
