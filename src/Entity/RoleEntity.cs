/*
 * Role with an Id and a name, converted one-to-one to and from RBACRole. Other entities refer to a
 * role by building one with only its Id set.
 */
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 角色
    /// </summary>
    public class RoleEntity : IEntity<RBACRole>
    {
        public int Id { get; set; }

        public string RoleName { get; set; }

        public RoleEntity()
        {
        }

        public RoleEntity(RBACRole role)
        {
            Id = role.id;
            RoleName = role.rolename;
        }

        public RBACRole ToOrm()
        {
            return new RBACRole { id = Id, rolename = RoleName };
        }
    }
}
