/*
 * Tests for the menu service on a fresh database: the order of queries, which menu items a user's
 * roles receive, and the rules for deleting and moving menus. Each test builds its data with
 * DbTest's helpers and checks both the return values and the messages in msg.
 */
using System.Linq;
using elriTro.ORM;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;
using tallaViaCommon.Common.Entity;
using Xunit;

namespace Security.Tests
{
    public class ContentServiceTests : DbTest
    {
        private readonly ContentService contents = ContentService.GetInstance();

        private int GrantCount()
        {
            // An empty QueryParam has no conditions and no paging, so this counts every grant row.
            return RoleContentService.GetInstance().QueryByParam(new QueryParam(), out _).Count;
        }

        [Fact]
        public void MenusAreSavedAndQueriedInOrder()
        {
            // Saved before the menu, so it gets the smaller Id and only ContentIndex can put it
            // second.
            var button = contents.Save(new ContentEntity { ParentId = -1, ContentIndex = 2, Type = ContentType.按钮 }, out var msg);
            var menu = Menu(-1, 1);

            var list = contents.QueryByParam(new QueryParam { Order = { { "ContentIndex", "ASC" } } }, out msg);

            Assert.Equal(new[] { (menu, ContentType.菜单), (button, ContentType.按钮) }, list.Select(c => (c.Id, c.Type)));
        }

        [Fact]
        public void GetContentValueByUserGivesWhatTheUsersRoleIsGranted()
        {
            int a = Role("A"), b = Role("B");
            int top = Menu(-1, 1), subA = Menu(top, 1), subB = Menu(top, 2);
            Menu(top, 3);
            Grant(a, (top, 1), (subA, 1));
            // Role B gets the top menu and subB only; subA belongs to A, and the third child to no
            // role.
            Grant(b, (top, 5), (subB, 6));

            // Only the role Id is set on the user, and no user is saved.
            var list = contents.GetContentValueByUser(new UserEntity { Roles = { new RoleEntity { Id = b } } }, out var msg);

            var menu = Assert.Single(list);
            Assert.Equal((top, 5), (menu.Id, menu.Value));
            var child = Assert.Single(menu.Children);
            Assert.Equal((subB, 6), (child.Id, child.Value));

            // Role C has no grants.
            Assert.Null(contents.GetContentValueByUser(new UserEntity { Roles = { new RoleEntity { Id = Role("C") } } }, out msg));
            Assert.Equal("没有找到菜单", msg);
        }

        [Fact]
        public void DeleteRemovesTheMenuAndItsGrantsButRefusesMenusWithSubMenus()
        {
            int parent = Menu(-1, 1), child = Menu(parent, 1);
            Grant(Role("a"), (parent, 1), (child, 1));

            Assert.Equal(-1, contents.Delete(parent, out var msg));
            Assert.Equal("该菜单有子菜单，请先删除子菜单！", msg);
            // A refused delete leaves both grants in place.
            Assert.Equal(2, GrantCount());

            Assert.Equal(child, contents.Delete(child, out msg));
            // Deleting the child also removed its grant row.
            Assert.Equal(1, GrantCount());
            Assert.Equal(-1, contents.Delete(999, out msg));
        }

        [Fact]
        public void UpdateMovesMenusButNotUnderThemselvesOrUnknownParents()
        {
            int a = Menu(-1, 1), b = Menu(a, 1), c = Menu(-1, 2);

            Assert.Equal(c, contents.Update(new ContentEntity { Id = c, ParentId = b, ContentIndex = 5 }, out var msg));
            var moved = contents.QueryByParam(new QueryParam { Conditions = { { "Id", c } } }, out msg).Single();
            Assert.Equal((b, 5), (moved.ParentId, moved.ContentIndex));

            // After the first move c sits under b, which sits under a, so a would end up below its
            // own descendant.
            Assert.Equal(-1, contents.Update(new ContentEntity { Id = a, ParentId = c }, out msg));
            Assert.Equal("不能将菜单移动到本身或其子菜单下", msg);
            Assert.Equal(-1, contents.Update(new ContentEntity { Id = a, ParentId = 999 }, out msg));
            Assert.Equal("目标菜单不存在", msg);
        }
    }
}
