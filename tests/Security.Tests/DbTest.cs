using System.Data.SQLite;
using System.IO;
using elriTro.Properties;
using Xunit;

// Every test recreates the one database file that Resources names.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Base of the tests: each test starts on a fresh database made from the shipped schema.
    /// </summary>
    public abstract class DbTest
    {
        protected DbTest()
        {
            File.Delete(new SQLiteConnectionStringBuilder(Resources.ConnectionString).DataSource);
            using (var connection = new SQLiteConnection(Resources.ConnectionString))
            {
                connection.Open();
                new SQLiteCommand(File.ReadAllText(Path.Combine("ORM", "RBAC.sql")), connection).ExecuteNonQuery();
            }
        }
    }
}
