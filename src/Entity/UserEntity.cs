/*
 * User account as the services use it. The four stored columns map to RBACUser, while Roles,
 * DisplayRoleNames and Contents exist only on the entity and are left at their empty defaults by
 * both constructors.
 */
using System.Collections.Generic;
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 用户
    /// </summary>
    public class UserEntity : IEntity<RBACUser>
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 状态 0-无效 1-有效
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// The example and tests set only role Ids here when saving a user.
        /// </summary>
        public List<RoleEntity> Roles { get; set; } = new List<RoleEntity>();

        /// <summary>
        /// 角色名，以逗号分隔
        /// </summary>
        public string DisplayRoleNames { get; set; } = "";

        /// <summary>
        /// 可用的顶级菜单及其子菜单
        /// </summary>
        public List<ContentValueEntity> Contents { get; set; } = new List<ContentValueEntity>();

        public UserEntity()
        {
        }

        public UserEntity(RBACUser user)
        {
            Id = user.id;
            UserName = user.username;
            Password = user.password;
            Status = user.status;
        }

        public RBACUser ToOrm()
        {
            return new RBACUser { id = Id, username = UserName, password = Password, status = Status };
        }

        /// <summary>
        /// 实体属性 → RBACUser属性
        /// </summary>
        public static Dictionary<string, string> GetColumnMap()
        {
            // Leaves out Id, so copying with this map cannot change the key. Each pair is ordered
            // entity name first, as EntityPropHelper expects source then target.
            return new Dictionary<string, string>
            {
                { "UserName", "username" }, { "Password", "password" }, { "Status", "status" }
            };
        }
    }
}
