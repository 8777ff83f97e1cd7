using System.Collections.Generic;

namespace elriTro.ORM
{
    public class RBACContent
    {
        public int id { get; set; }

        public int parentid { get; set; }

        public int contentindex { get; set; }

        public ContentType type { get; set; }

        public virtual ICollection<RBACRoleContent> RBACRoleContents { get; set; } = new List<RBACRoleContent>();
    }
}
