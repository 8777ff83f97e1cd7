using System.Collections.Generic;

namespace tallaViaCommon.Common.Entity
{
    /// <summary>
    /// 检索条件
    /// </summary>
    public class QueryParam
    {
        /// <summary>
        /// 相等条件：实体属性名 → 值
        /// </summary>
        public Dictionary<string, object> Conditions { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// 排序：实体属性名 → "ASC"/"DESC"
        /// </summary>
        public Dictionary<string, object> Order { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// 页码，从1开始
        /// </summary>
        public int PageIndex { get; set; } = 1;

        /// <summary>
        /// 每页记录数，0为不分页
        /// </summary>
        public int PageSize { get; set; }
    }
}
