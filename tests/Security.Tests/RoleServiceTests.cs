/*
 * Exercises the role services against the database that DbTest provides. The tests save, update,
 * query and delete roles, manage role-user links, and replace a role's grants as a whole. Grants
 * are read back through GrantsOf, which orders them by content id so the expected tuples can be
 * compared in sequence. Several tests assert that whole tables are empty, so they rely on each
 * test starting with no rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using elriTro.Properties;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;
using tallaViaCommon.Common.Entity;
using Xunit;

namespace Security.Tests
{
    public class RoleServiceTests : DbTest
    {
        private readonly RoleService roles = RoleService.GetInstance();
        private readonly RoleContentService grants = RoleContentService.GetInstance();

        private List<RoleContentEntity> GrantsOf(int roleId)
        {
            // Filters on RoleId and sorts ascending by ContentId, so the results line up with the
            // expected tuples; the count from the out value is discarded.
            return grants.QueryByParam(new QueryParam { Conditions = { { "RoleId", roleId } }, Order = { { "ContentId", "ASC" } } }, out _);
        }

        [Fact]
        public void RolesAreSavedUpdatedAndQueried()
        {
            var id = roles.Save(new RoleEntity { RoleName = "admin" }, out var msg);

            // Update returns the id of the row it changed, so a successful rename gives back the
            // same id.
            Assert.Equal(id, roles.Update(new RoleEntity { Id = id, RoleName = "root" }, out msg));
            Assert.Equal(id, roles.QueryByParam(new QueryParam { Conditions = { { "RoleName", "root" } } }, out msg).Single().Id);
        }

        [Fact]
        public void DeleteRemovesRolesWithTheirLinksAndCountsOnlyFoundRoles()
        {
            int a = Role("a"), b = Role("b");
            Grant(a, (Menu(-1, 1), 1));
            User("tom", a, b);

            // Deleting a single id returns that id. The list overload returns how many roles it
            // found: b counts and 999 does not, which gives 1.
            Assert.Equal(a, roles.Delete(a, out var msg));
            Assert.Equal(1, roles.Delete(new List<int> { b, 999 }, out msg));

            // Deleting the roles also removes their user links and grants, so all three tables end
            // up empty even though tom was linked to both roles.
            Assert.Empty(roles.QueryByParam(new QueryParam(), out msg));
            Assert.Empty(RoleUserService.GetInstance().QueryByParam(new QueryParam(), out msg));
            Assert.Empty(grants.QueryByParam(new QueryParam(), out msg));
        }

        [Fact]
        public void RoleUserLinksAreSavedQueriedAndDeleted()
        {
            var links = RoleUserService.GetInstance();
            int role = Role("a"), user = User("tom");

            var id = links.Save(new RoleUserEntity { UserId = user, RoleId = role }, out var msg);

            Assert.Equal(role, links.QueryByParam(new QueryParam { Conditions = { { "UserId", user } } }, out msg).Single().RoleId);
            Assert.Equal(id, links.Delete(id, out msg));
            Assert.Empty(links.QueryByParam(new QueryParam(), out msg));
        }

        [Fact]
        public void SaveGrantsReplacesTheRolesGrantsUnderThatRole()
        {
            int role = Role("a"), m1 = Menu(-1, 1), m2 = Menu(-1, 2);
            Grant(role, (m1, 1));

            // Saving under a role id replaces that role's existing grants. m1 goes from 1 to 2 and
            // m2 is added with 3. The new entities carry no RoleId, so it must come from the role
            // argument.
            var saved = grants.Save(role, new List<RoleContentEntity>
            {
                new RoleContentEntity { ContentId = m1, Value = 2 }, new RoleContentEntity { ContentId = m2, Value = 3 }
            }, out var msg);

            Assert.Equal("", msg);
            Assert.All(saved, g => Assert.True(g.Id > 0 && g.RoleId == role));
            Assert.Equal(new[] { (m1, 2), (m2, 3) }, GrantsOf(role).Select(g => (g.ContentId, g.Value)));
        }

        [Fact]
        public void SaveGrantsRefusesTheSameContentTwiceAndKeepsTheOldGrants()
        {
            int role = Role("a"), m1 = Menu(-1, 1);
            Grant(role, (m1, 1));

            // Two entries for the same content break uniqueness. Nothing is saved, the message
            // names the violation, and the earlier grant with value 1 is kept.
            var saved = grants.Save(role, new List<RoleContentEntity>
            {
                new RoleContentEntity { RoleId = role, ContentId = m1 }, new RoleContentEntity { RoleId = role, ContentId = m1 }
            }, out var msg);

            Assert.Empty(saved);
            Assert.Equal("UniqueConstraintViolation", msg);
            Assert.Equal(1, Assert.Single(GrantsOf(role)).Value);
        }

        [Fact]
        public void AnErrorWritesItsLineToTheLog()
        {
            // The log directory is removed first, so the files read afterwards hold only what this
            // test writes.
            if (Directory.Exists(Resources.LogDir))
            {
                Directory.Delete(Resources.LogDir, true);
            }

            // Updating a missing id fails with -1. The failure message is then expected in the
            // log, after the word Update.
            Assert.Equal(-1, roles.Update(new RoleEntity { Id = 999, RoleName = "x" }, out var msg));

            var log = string.Concat(Directory.GetFiles(Resources.LogDir).Select(File.ReadAllText));
            Assert.Contains("Update " + msg, log);
        }
    }
}
