/*
 * Two content-type values, fixed at 0 and 1.
 */
namespace elriTro.RBAC.EnumType
{
    public enum EContentType
    {   
        /// <summary>
        /// Explicit numbers keep each value unchanged if members are reordered.
        /// </summary>
        用于BS端的菜单 = 0,
        用于CS端的菜单 = 1
    }
}
