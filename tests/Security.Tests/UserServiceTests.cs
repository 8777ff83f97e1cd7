using System.Collections.Generic;
using elriTro.Properties;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;
using Xunit;

namespace Security.Tests
{
    public class UserServiceTests : DbTest
    {
        private readonly UserService users = UserService.GetInstance();

        [Fact]
        public void SavedUserLogsInWithItsRole()
        {
            var roleId = RoleService.GetInstance().Save(new RoleEntity { RoleName = "admin" }, out _);
            var id = users.Save(new UserEntity { UserName = "tom", Status = 1, Roles = new List<RoleEntity> { new RoleEntity { Id = roleId } } }, out var msg);
            Assert.Equal("", msg);

            var user = users.Login("tom", Resources.InitPassword, out msg);

            Assert.Equal("", msg);
            Assert.Equal(id, user.Id);
            Assert.Equal("admin", Assert.Single(user.Roles).RoleName);
        }
    }
}
