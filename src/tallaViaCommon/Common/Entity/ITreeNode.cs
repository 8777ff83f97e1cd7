using System.Collections.Generic;

namespace tallaViaCommon.Common.Entity
{
    /// <summary>
    /// 树节点，顶级节点的ParentId为-1
    /// </summary>
    public interface ITreeNode<T>
    {
        int Id { get; }

        int ParentId { get; }

        /// <summary>
        /// Settable so TreeHelper can assign the grouped child lists.
        /// </summary>
        List<T> Children { get; set; }
    }
}
