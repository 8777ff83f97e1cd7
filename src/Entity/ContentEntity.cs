/*
 * Menu or button node as the services see it. It is built from an RBACContent row, turned back
 * into one by ToOrm, and carries a Children list that TreeHelper can fill.
 */
using System.Collections.Generic;
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 菜单，顶级菜单的ParentId为-1
    /// </summary>
    public class ContentEntity : IEntity<RBACContent>, ITreeNode<ContentEntity>
    {
        public int Id { get; set; }

        /// <summary>
        /// Defaults to -1, so a node saved without a parent is top-level.
        /// </summary>
        public int ParentId { get; set; } = -1;

        public int ContentIndex { get; set; }

        public ContentType Type { get; set; }

        /// <summary>
        /// Not carried by ToOrm, so children are not saved through their parent.
        /// </summary>
        public List<ContentEntity> Children { get; set; } = new List<ContentEntity>();

        public ContentEntity()
        {
        }

        public ContentEntity(RBACContent content)
        {
            Id = content.id;
            ParentId = content.parentid;
            ContentIndex = content.contentindex;
            Type = content.type;
        }

        public RBACContent ToOrm()
        {
            return new RBACContent { id = Id, parentid = ParentId, contentindex = ContentIndex, type = Type };
        }
    }
}
