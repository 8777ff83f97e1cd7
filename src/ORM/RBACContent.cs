/*
 * Menu table row. RBACRoleContents is the grant list tied to it by contentid, and it starts as an
 * empty list so a new row has none.
 */
using System.Collections.Generic;

namespace elriTro.ORM
{
    /// <summary>
    /// 菜单表，顶级菜单的parentid为-1
    /// </summary>
    public class RBACContent
    {
        public int id { get; set; }

        public int parentid { get; set; }

        public int contentindex { get; set; }

        public ContentType type { get; set; }

        public virtual ICollection<RBACRoleContent> RBACRoleContents { get; set; } = new List<RBACRoleContent>();
    }
}
