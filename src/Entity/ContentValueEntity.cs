/*
 * Menu node paired with the value a role grant gives it. It has no parameterless constructor and
 * no ToOrm, so it is made from a row plus a value and cannot pass through CommonDao.
 */
using System.Collections.Generic;
using tallaViaCommon.Common.Entity;
using elriTro.ORM;

namespace elriTro.RBAC.Entity
{
    /// <summary>
    /// 带权值的菜单
    /// </summary>
    public class ContentValueEntity : ITreeNode<ContentValueEntity>
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public int ContentIndex { get; set; }

        public ContentType Type { get; set; }

        public int Value { get; set; }

        public List<ContentValueEntity> Children { get; set; } = new List<ContentValueEntity>();

        public ContentValueEntity(RBACContent content, int value)
        {
            Id = content.id;
            ParentId = content.parentid;
            ContentIndex = content.contentindex;
            Type = content.type;
            Value = value;
        }
    }
}
