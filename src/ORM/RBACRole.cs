/*
 * Role table row: key and name only.
 */
namespace elriTro.ORM
{
    /// <summary>
    /// 角色表
    /// </summary>
    public class RBACRole
    {
        public int id { get; set; }

        public string rolename { get; set; }
    }
}
