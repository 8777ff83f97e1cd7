/*
 * Links flat nodes into parent-child lists and answers ancestry questions over the resulting map.
 */
using System.Collections.Generic;
using System.Linq;
using tallaViaCommon.Common.Entity;

namespace tallaViaCommon.Utils
{
    /// <summary>
    /// 树结构工具
    /// </summary>
    public static class TreeHelper<T> where T : ITreeNode<T>
    {
        /// <summary>
        /// 按父Id分组，顶级节点在-1下，并设置每个节点的Children
        /// </summary>
        public static Dictionary<int, List<T>> GetChildrenDictionary(List<T> list)
        {
            var dict = new Dictionary<int, List<T>>();
            foreach (var node in list)
            {
                if (!dict.ContainsKey(node.ParentId))
                {
                    dict.Add(node.ParentId, new List<T>());
                }
                dict[node.ParentId].Add(node);
            }
            foreach (var node in list)
            {
                // Children points at the same list stored in the dictionary, and a node without
                // children gets a new empty list. Example: nodes 1 (parent -1), 2 and 3 (parent 1)
                // give {-1:[1], 1:[2,3]}, and node 1's Children is [2,3].
                node.Children = dict.ContainsKey(node.Id) ? dict[node.Id] : new List<T>();
            }
            return dict;
        }

        /// <summary>
        /// id是否为ancestorId本身或其任意层级的子节点
        /// </summary>
        public static bool IsChildOrEq(int id, int ancestorId, Dictionary<int, List<T>> dict)
        {
            // Depth first: with 3 under 2 under 1, IsChildOrEq(3, 1) goes from 1 to 2 to 3 and
            // returns true.
            return id == ancestorId
                || dict.ContainsKey(ancestorId) && dict[ancestorId].Any(x => IsChildOrEq(id, x.Id, dict));
        }
    }
}
