// The library's short example: a fresh database from the shipped schema, two roles, a menu tree
// granted to them, a user with both roles, and a login.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Entity;
using elriTro.RBAC.Service;

// Removes the previous database file so every run starts empty; the path is read from the same
// connection string the contexts use.
File.Delete(new SQLiteConnectionStringBuilder(Resources.ConnectionString).DataSource);
using (var connection = new SQLiteConnection(Resources.ConnectionString))
{
    connection.Open();
    // The whole schema script runs as one command, before any service opens its own context.
    new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ORM", "RBAC.sql")), connection).ExecuteNonQuery();
}

var roles = RoleService.GetInstance();
// Save returns the new Id, and out _ discards the error message.
var admin = roles.Save(new RoleEntity { RoleName = "admin" }, out _);
var operatorRole = roles.Save(new RoleEntity { RoleName = "operator" }, out _);

var contents = ContentService.GetInstance();
// ParentId -1 makes this the top-level menu. The next two items hang under it, ordered by
// ContentIndex.
var menu = contents.Save(new ContentEntity { ParentId = -1, ContentIndex = 1 }, out _);
var subMenu = contents.Save(new ContentEntity { ParentId = menu, ContentIndex = 1 }, out _);
var button = contents.Save(new ContentEntity { ParentId = menu, ContentIndex = 2, Type = ContentType.按钮 }, out _);

var grants = RoleContentService.GetInstance();
// admin gets value 3 on the menu and the submenu only. operator gets 1 on all three, including the
// button.
grants.Save(admin, new List<RoleContentEntity>
{
    new RoleContentEntity { ContentId = menu, Value = 3 }, new RoleContentEntity { ContentId = subMenu, Value = 3 }
}, out _);
grants.Save(operatorRole, new List<RoleContentEntity>
{
    new RoleContentEntity { ContentId = menu, Value = 1 }, new RoleContentEntity { ContentId = subMenu, Value = 1 },
    new RoleContentEntity { ContentId = button, Value = 1 }
}, out _);

var users = UserService.GetInstance();
// No password is set here; the login below uses Resources.InitPassword.
users.Save(new UserEntity
{
    UserName = "tom", Status = 1, Roles = { new RoleEntity { Id = admin }, new RoleEntity { Id = operatorRole } }
}, out _);

var user = users.Login("tom", Resources.InitPassword, out var msg);
Console.WriteLine($"{user.UserName}: {user.DisplayRoleNames}");
Print(user.Contents, "  ");

// A wrong password; msg then holds the service's message.
users.Login("tom", "wrong", out msg);
Console.WriteLine($"wrong password: {msg}");

void Print(List<ContentValueEntity> items, string indent)
{
    // Depth first, with each level indented two more spaces.
    foreach (var item in items)
    {
        Console.WriteLine($"{indent}{item.Type} {item.Id}, value {item.Value}");
        Print(item.Children, indent + "  ");
    }
}
