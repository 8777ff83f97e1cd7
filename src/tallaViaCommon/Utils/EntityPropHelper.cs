/*
 * Copies chosen property values from one type to another, by name, as listed in a map.
 */
using System.Collections.Generic;

namespace tallaViaCommon.Utils
{
    /// <summary>
    /// 属性复制工具
    /// </summary>
    public static class EntityPropHelper<TFrom, TTo>
    {
        /// <summary>
        /// 按映射复制属性，键为源属性名，值为目标属性名
        /// </summary>
        public static void CopyProp(TFrom from, TTo to, Dictionary<string, string> columnMap)
        {
            foreach (var column in columnMap)
            {
                // Names must match exactly, not ignoring case. A name missing on either type makes
                // GetProperty return null, and the call throws.
                typeof(TTo).GetProperty(column.Value).SetValue(to, typeof(TFrom).GetProperty(column.Key).GetValue(from));
            }
        }
    }
}
