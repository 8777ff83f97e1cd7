/*
 * Exercises the user service. The tests cover login with its input checks, role aggregation and
 * the menu tree, saving with the initial password and role links, updates, deletes, status
 * changes, password changes and resets, and filtered, ordered and paged queries. Users, roles,
 * menus and grants are built with the DbTest helpers and read back through Find. Failures show up
 * as a null user or -1, with the message in the out parameter.
 */
using System.Collections.Generic;
using System.Linq;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;
using tallaViaCommon.Common.Entity;
using Xunit;

namespace Security.Tests
{
    public class UserServiceTests : DbTest
    {
        private readonly UserService users = UserService.GetInstance();

        private UserEntity Find(int id)
        {
            // Single throws unless the Id condition matches exactly one user.
            return users.QueryByParam(new QueryParam { Conditions = { { "Id", id } } }, out _).Single();
        }

        [Fact]
        public void LoginGivesRolesAndTopMenusWithSubMenusAndHighestValue()
        {
            int admin = Role("admin"), op = Role("operator");
            // Menus are created out of order, with sub nested under first and one of button type,
            // to check how login sorts, nests and filters them.
            int second = Menu(-1, 2), first = Menu(-1, 1), sub = Menu(first, 1), button = Menu(-1, 0, ContentType.按钮);
            // Both roles grant first and sub with different values. Login keeps the higher value
            // of each: first gets 2 from operator and sub gets 3 from admin. Only operator grants
            // second.
            Grant(admin, (first, 1), (sub, 3), (button, 1));
            Grant(op, (first, 2), (second, 1), (sub, 1));
            User("tom", admin, op);

            var user = users.Login("tom", Resources.InitPassword, out var msg);

            Assert.Equal("", msg);
            Assert.Equal("admin,operator", user.DisplayRoleNames);
            Assert.Equal(new[] { admin, op }, user.Roles.Select(r => r.Id));
            // Only the top menus are listed. first comes before second although it was created
            // later, button is absent, and sub appears only as first's child.
            Assert.Equal(new[] { (first, 2), (second, 1) }, user.Contents.Select(c => (c.Id, c.Value)));
            var child = Assert.Single(user.Contents[0].Children);
            Assert.Equal((sub, 3), (child.Id, child.Value));
        }

        [Fact]
        public void LoginRefusesEmptyNameEmptyPasswordAndWrongPassword()
        {
            User("tom");
            // The checks run in order: empty name, then empty password, then wrong credentials,
            // and each gives its own message.
            Assert.Null(users.Login("", "x", out var msg));
            Assert.Equal("用户名不能为空", msg);
            Assert.Null(users.Login("tom", "", out msg));
            Assert.Equal("密码不能为空", msg);
            Assert.Null(users.Login("tom", "wrong", out msg));
            Assert.Equal("用户名或密码错误！", msg);
        }

        [Fact]
        public void SaveStoresInitPasswordAndRoleLinksAndRefusesTakenName()
        {
            var id = User("tom", Role("a"), Role("b"));

            Assert.Equal("e14fcd72fc01736928c70c08a0328de5", Find(id).Password); // MD5 of InitPassword 123456
            Assert.Equal(2, Find(id).Roles.Count);
            // A second user named tom is refused with -1 instead of being saved.
            Assert.Equal(-1, users.Save(new UserEntity { UserName = "tom" }, out var msg));
            Assert.Equal("重复主键", msg);
        }

        [Fact]
        public void UpdateChangesNameStatusAndRolesButKeepsPassword()
        {
            int a = Role("a"), b = Role("b");
            var id = User("tom", a);

            // The Password set here is not stored, as the check below shows. The role list is
            // replaced rather than extended, so only b remains.
            var result = users.Update(new UserEntity { Id = id, UserName = "jim", Status = 0, Password = "x", Roles = { new RoleEntity { Id = b } } }, out var msg);

            Assert.Equal(id, result);
            var user = Find(id);
            Assert.Equal(("jim", 0, "e14fcd72fc01736928c70c08a0328de5"), (user.UserName, user.Status, user.Password));
            Assert.Equal(b, Assert.Single(user.Roles).Id);
        }

        [Fact]
        public void DeleteRemovesUsersAndTheirRoleLinks()
        {
            var role = Role("a");
            int a = User("a", role), b = User("b", role), c = User("c", role);

            Assert.Equal(a, users.Delete(a, out _));
            // As with roles, the list delete counts only ids that existed: b counts and 999 does
            // not.
            Assert.Equal(1, users.Delete(new List<int> { b, 999 }, out _));

            Assert.Equal(c, users.QueryByParam(new QueryParam(), out _).Single().Id);
            // Only c's role link is left, so deleting a user also removes its links.
            Assert.Equal(c, RoleUserService.GetInstance().QueryByParam(new QueryParam(), out _).Single().UserId);
        }

        [Fact]
        public void ChangeStatusToZeroStopsLogin()
        {
            int a = User("a"), b = User("b");

            // ChangeStatus returns how many users it changed: 2, because 999 is not found.
            Assert.Equal(2, users.ChangeStatus(new List<int> { a, b, 999 }, 0, out _));

            // A disabled user gets the same message as a wrong password.
            Assert.Null(users.Login("a", Resources.InitPassword, out var msg));
            Assert.Equal("用户名或密码错误！", msg);
        }

        [Fact]
        public void ChangePasswordNeedsTheOldOne()
        {
            var id = User("tom");

            // A wrong old password returns -1 and leaves the password as it was; success returns
            // the user id.
            Assert.Equal(-1, users.ChangePassword(id, "wrong", "new", out var msg));
            Assert.Equal("您输入的原始密码错误！", msg);
            Assert.Equal(id, users.ChangePassword(id, Resources.InitPassword, "new", out msg));
            Assert.NotNull(users.Login("tom", "new", out msg));
        }

        [Fact]
        public void ResetPasswordRestoresInitPassword()
        {
            var id = User("tom");
            users.ChangePassword(id, Resources.InitPassword, "new", out _);

            Assert.Equal(id, users.ResetPassword(id, out var msg));
            Assert.NotNull(users.Login("tom", Resources.InitPassword, out msg));
            // Resetting an id that does not exist fails with -1.
            Assert.Equal(-1, users.ResetPassword(999, out msg));
            Assert.Equal("未找到指定用户！", msg);
        }

        [Fact]
        public void QueryByParamFiltersOrdersPagesAndFillsRoles()
        {
            int admin = Role("admin"), op = Role("operator");
            User("ann", admin, op);
            User("bob", op);
            // cid is created and at once set to status 0, so the Status 1 filter below leaves it
            // out.
            users.ChangeStatus(new List<int> { User("cid") }, 0, out _);
            User("dan");

            var list = users.QueryByParam(new QueryParam { Conditions = { { "Status", 1 } }, Order = { { "UserName", "DESC" } } }, out var msg);

            // Descending name order over the three users that still have status 1.
            Assert.Equal(new[] { "dan", "bob", "ann" }, list.Select(u => u.UserName));
            // list[2] is ann, whose two role names are joined with a comma in role order.
            Assert.Equal("admin,operator", list[2].DisplayRoleNames);

            // The paged query has no status condition, so it sees all four users. Sorted ascending
            // with three per page, page 2 holds only dan, which shows pages count from 1; total is
            // 4 and the current page is 2.
            var page = users.QueryByParam(new QueryParam { Order = { { "UserName", "ASC" } }, PageIndex = 2, PageSize = 3 }, out msg, out var total, out var current);

            Assert.Equal("dan", Assert.Single(page).UserName);
            Assert.Equal((4, 2), (total, current));
        }
    }
}
