/*
 * Test base that rebuilds the database from the schema script before each test. Its helpers insert
 * roles, users, menus and grants through the service singletons.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;
using Xunit;

// Every test recreates the one database file that Resources names.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Base of the tests: each test starts on a fresh database made from the shipped schema, and
    /// fills it through the services.
    /// </summary>
    public abstract class DbTest
    {
        protected DbTest()
        {
            // File.Delete does nothing if the file is absent, and the path comes from the
            // connection string the contexts use.
            File.Delete(new SQLiteConnectionStringBuilder(Resources.ConnectionString).DataSource);
            using (var connection = new SQLiteConnection(Resources.ConnectionString))
            {
                connection.Open();
                // The script path is resolved against the current working directory.
                new SQLiteCommand(File.ReadAllText(Path.Combine("ORM", "RBAC.sql")), connection).ExecuteNonQuery();
            }
        }

        protected static int Role(string name)
        {
            // Returns -1 if saving failed, since the message is discarded.
            return RoleService.GetInstance().Save(new RoleEntity { RoleName = name }, out _);
        }

        protected static int User(string name, params int[] roleIds)
        {
            // The roles carry only their Ids.
            return UserService.GetInstance().Save(new UserEntity
            {
                UserName = name, Status = 1, Roles = roleIds.Select(id => new RoleEntity { Id = id }).ToList()
            }, out _);
        }

        protected static int Menu(int parentId, int index, ContentType type = ContentType.菜单)
        {
            return ContentService.GetInstance().Save(new ContentEntity { ParentId = parentId, ContentIndex = index, Type = type }, out _);
        }

        protected static void Grant(int roleId, params (int content, int value)[] grants)
        {
            // RoleId is set on every entry as well as being passed on its own.
            RoleContentService.GetInstance().Save(roleId,
                grants.Select(g => new RoleContentEntity { RoleId = roleId, ContentId = g.content, Value = g.value }).ToList(), out _);
        }
    }
}
