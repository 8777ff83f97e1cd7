/*
 * Code-based EF6 setup that lets contexts on SQLite connections resolve both the ADO.NET factory
 * and EF's provider services.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace elriTro.ORM
{
    /// <summary>
    /// EF6按代码注册SQLite提供程序（由EF在本程序集中自动发现）
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // EF's provider services are taken from the EF6 factory but registered under the plain
            // invariant name used for SQLiteFactory above.
            SetProviderServices("System.Data.SQLite",
                (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
