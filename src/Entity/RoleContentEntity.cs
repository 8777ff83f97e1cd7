/*
 * One grant: a role's integer value for one menu item, mapped field for field to and from
 * RBACRoleContent.
 */
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 角色-菜单权值
    /// </summary>
    public class RoleContentEntity : IEntity<RBACRoleContent>
    {
        public int Id { get; set; }

        public int RoleId { get; set; }

        public int ContentId { get; set; }

        /// <summary>
        /// Held as a plain integer; the example grants 3 to one role and 1 to another for the same
        /// menu.
        /// </summary>
        public int Value { get; set; }

        public RoleContentEntity()
        {
        }

        public RoleContentEntity(RBACRoleContent roleContent)
        {
            Id = roleContent.id;
            RoleId = roleContent.roleid;
            ContentId = roleContent.contentid;
            Value = roleContent.value;
        }

        public RBACRoleContent ToOrm()
        {
            return new RBACRoleContent { id = Id, roleid = RoleId, contentid = ContentId, value = Value };
        }
    }
}
