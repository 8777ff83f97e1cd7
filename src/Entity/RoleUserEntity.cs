/*
 * Link saying a user holds a role. It stores just the two ids and its own key, copied field for
 * field to and from RBACRoleUser.
 */
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 用户-角色
    /// </summary>
    public class RoleUserEntity : IEntity<RBACRoleUser>
    {
        /// <summary>
        /// Own key of the link, separate from UserId and RoleId.
        /// </summary>
        public int Id { get; set; }

        public int UserId { get; set; }

        public int RoleId { get; set; }

        public RoleUserEntity()
        {
        }

        public RoleUserEntity(RBACRoleUser roleUser)
        {
            Id = roleUser.id;
            UserId = roleUser.userid;
            RoleId = roleUser.roleid;
        }

        public RBACRoleUser ToOrm()
        {
            return new RBACRoleUser { id = Id, userid = UserId, roleid = RoleId };
        }
    }
}
