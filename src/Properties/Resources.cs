namespace elriTro.Properties
{
    /// <summary>
    /// 模块资源
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// 日志目录
        /// </summary>
        public static string LogDir = "log";

        /// <summary>
        /// 新用户与重置后的初始密码
        /// </summary>
        public static string InitPassword = "123456";

        /// <summary>
        /// 数据库连接：由ORM/RBAC.sql建成的SQLite文件
        /// </summary>
        public static string ConnectionString = "Data Source=rbac.db;Foreign Keys=True";
    }
}
