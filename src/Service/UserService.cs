/*
 * Manages RBAC user records through one lazily created shared instance. Each method that touches
 * the database opens its own DbModelRbacWms context, reads or changes RBACUser rows and their
 * RBACRoleUser links, and saves once. On an exception it puts the message in msg, logs it under
 * Resources.LogDir and returns a sentinel (0, -1, an empty list or null) instead of throwing.
 * Passwords are stored and compared only in their ParseMd5 form, so ChangePassword, ResetPassword,
 * Save and Login hash before touching that column. The query methods and Login load users first,
 * then attach roles with extra queries; Login also builds the user's first-level menu contents
 * from role-content values.
 */
using tallaViaCommon.Common.Entity;
using tallaViaCommon.Common.EnumType;
using tallaViaCommon.Common.Service;
using tallaViaCommon.Utils;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Dao;
using elriTro.RBAC.Entity;
using System;
using System.Collections.Generic;
using System.Linq;


namespace elriTro.RBAC.Service
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public class UserService : CommonService<UserEntity, RBACUser, DbModelRbacWms>
    {
        //实例
        private static UserService Instance = null;

        //对象锁，防止线程冲突
        private static object Lock = new object();

        /// <summary>
        /// The private constructor passes UserDao's instance to the CommonService base, so outside
        /// code can reach this class only through GetInstance.
        /// </summary>
        private UserService() : base(UserDao.GetInstance())
        {
        }

        /// <summary>
        /// 获取当前UserService对象实例
        /// </summary>
        public static UserService GetInstance()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the second test inside the lock stops two threads that both saw null from each
            // building their own UserService.
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new UserService();
                    }
                }
            }
            return Instance;
        }

        /// <summary>
        /// 修改用户状态，多个用户
        /// </summary>
        /// <param name="ids">用户ID列表</param>
        /// <param name="status">状态 0-无效 1-有效</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public int ChangeStatus(List<int> ids, int status, out string msg)
        {
            // msg starts empty so callers can treat an empty message as success.
            msg = "";
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // Contains on the id list becomes a single filtered query, so all matching
                    // users load at once; ids that match no row add nothing, and an empty list
                    // yields 0 without error.
                    List<RBACUser> users = dbModel.RBACUsers
                        .Where(x => ids.Contains(x.id))
                        .ToList();
                    // The status is written as passed and reaches the database only at
                    // SaveChanges; the return value is the number of users found, not of values
                    // that actually changed.
                    users.ForEach(x => x.status = status);
                    dbModel.SaveChanges();
                    return users.Count;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "ChangeStatus", e.Message);
                    // Returning 0 on failure looks the same as finding no users, so callers must
                    // check msg to tell the two apart.
                    return 0;
                }
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="oldPassword">原始密码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public int ChangePassword(int id, string oldPassword, string newPassword, out string msg)
        {
            msg = "";
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // The old password is hashed the same way stored passwords are, so a row
                    // matching both id and hash shows the caller knows the current password; a
                    // wrong old password gives a different hash, no row, and the -1 path below.
                    string oPass = oldPassword.ParseMd5();
                    List<RBACUser> users = dbModel.RBACUsers
                        .Where(x => x.id == id && x.password == oPass)
                        .ToList();
                    if (users.Count <= 0)
                    {
                        msg = "您输入的原始密码错误！";
                        return -1;
                    }
                    users[0].password = newPassword.ParseMd5();
                    dbModel.SaveChanges();
                    // On success the user's id is returned rather than a row count; -1 covers both
                    // a wrong old password and an exception.
                    return id;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "ChangePassword", e.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public int ResetPassword(int id, out string msg)
        {
            msg = "";
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    List<RBACUser> users = dbModel.RBACUsers
                        .Where(x => x.id == id)
                        .ToList();
                    if (users.Count <= 0)
                    {
                        msg = "未找到指定用户！";
                        return -1;
                    }
                    // The reset value comes from Resources.InitPassword and is stored hashed, the
                    // same value Save gives every new user.
                    users[0].password = Resources.InitPassword.ParseMd5();
                    dbModel.SaveChanges();
                    // Returns the id on success; a missing user and an exception both give -1,
                    // told apart only by msg.
                    return id;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "ResetPassword", e.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 根据指定ID删除
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public override int Delete(int id, out string msg)
        {
            // Wraps the id in a one-item list so single and batch deletes share one path; a count
            // of 0, whether from a missing user or an error, becomes -1, otherwise the id is
            // returned.
            int count = Delete(new List<int>() {id}, out msg);
            return count > 0 ? id : -1;
        }

        /// <summary>
        /// 根据指定一批ID删除
        /// </summary>
        /// <param name="ids">ID列表</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public override int Delete(List<int> ids, out string msg)
        {
            msg = "";
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // Role links are marked for removal before the users in the same context, so
                    // one SaveChanges removes the users together with every RBACRoleUser row that
                    // points at them.
                    List<RBACRoleUser> entitys = dbModel.RBACRoleUsers
                        .Where(x => ids.Contains(x.userid))
                        .ToList();
                    entitys.ForEach(x => dbModel.RBACRoleUsers.Remove(x));

                    List<RBACUser> users = dbModel.RBACUsers
                        .Where(x => ids.Contains(x.id))
                        .ToList();
                    users.ForEach(x => dbModel.RBACUsers.Remove(x));
                    dbModel.SaveChanges();
                    // The count covers only user rows, not removed links; an id with links but no
                    // user still has its links removed and adds nothing to the count.
                    return users.Count;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "DeleteBatch", e.Message);
                    return 0;
                }
            }
        }

        /// <summary>
        /// 保存一个非空指定实体
        /// </summary>
        /// <param name="user">指定实体</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public override int Save(UserEntity user, out string msg)
        {
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    msg = "";
                    // Any password on the incoming entity is replaced with the hashed initial
                    // password, so new users always start with Resources.InitPassword; the
                    // caller's entity is changed as well.
                    user.Password = Resources.InitPassword.ParseMd5();

                    RBACUser u = user.ToOrm();
                    // Each role becomes a link row added through the new user's navigation
                    // collection, so the link is tied to the user when both are inserted;
                    // user.Roles must not be null here.
                    user.Roles.ForEach(x => u.RBACRoleUsers.Add(new RBACRoleUser()
                    {
                        roleid = x.Id
                    }));

                    dbModel.RBACUsers.Add(u);
                    dbModel.SaveChanges();
                    // u.id is read after SaveChanges, so any key assigned on insert is what the
                    // caller gets back.
                    return u.id;
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    // Every validation message from every failing entity is joined into one msg,
                    // e.g. failures "A" and "B" give "A, B".
                    string errorMessages = string.Join(", ",
                        ex.EntityValidationErrors.SelectMany(validationResult => validationResult.ValidationErrors)
                            .Select(m => m.ErrorMessage));

                    msg = errorMessages;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "Save", msg);
                    return -1;
                }
                catch (Exception e)
                {
                    // An HResult equal to the EDbError.重复主键 code is reported by that enum member's
                    // name instead of the raw exception text; any other error keeps its own
                    // message.
                    msg = e.HResult == (int)EDbError.重复主键 ? EDbError.重复主键.ToString() : e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "Save", msg);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 更新一个非空指定实体
        /// </summary>
        /// <param name="user">指定实体</param>
        /// <param name="msg">消息</param>
        /// <returns>影响行数</returns>
        public override int Update(UserEntity user, out string msg)
        {
            msg = "";
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // First throws when no user has this id, which lands in the general catch and
                    // returns -1.
                    RBACUser u = dbModel.RBACUsers.First(x => x.id == user.Id);
                    // The stored hash is kept before the property copy and put back after it, so
                    // Update never changes the password even if the entity carries one or the
                    // column map includes it.
                    string password = u.password;
                    EntityPropHelper<UserEntity, RBACUser>.CopyProp(user, u, UserEntity.GetColumnMap());
                    u.password = password;

                    // All existing role links are removed and rebuilt from user.Roles, so the
                    // update replaces the whole role set; an empty Roles list leaves the user with
                    // no roles.
                    List<RBACRoleUser> entitys = dbModel.RBACRoleUsers
                        .Where(x => x.userid == user.Id)
                        .ToList();
                    entitys.ForEach(x => dbModel.RBACRoleUsers.Remove(x));
                    user.Roles.ForEach(x => u.RBACRoleUsers.Add(new RBACRoleUser()
                    {
                        roleid = x.Id
                    }));
                    // One SaveChanges applies the field changes, link removals and new links
                    // together.
                    dbModel.SaveChanges();
                    return u.id;
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    string errorMessages = string.Join(", ",
                        ex.EntityValidationErrors.SelectMany(validationResult => validationResult.ValidationErrors)
                            .Select(m => m.ErrorMessage));

                    msg = errorMessages;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "Update", msg);
                    return -1;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "Update", e.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="param">检索条件</param>
        /// <param name="msg">消息</param>
        /// <returns>数据列表</returns>
        public override List<UserEntity> QueryByParam(QueryParam param, out string msg)
        {
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    msg = "";
                    // UserDao runs the filtered query on this same context; the rest attaches
                    // roles with two queries instead of one per user.
                    List<UserEntity> result = UserDao.GetInstance().QueryByParam(param, dbModel);

                    //获取用户-角色列表
                    List<int> userIds = new List<int>();
                    // userDict lets each link row find its user by id; Dictionary.Add throws if
                    // the DAO returns the same id twice, which sends the call to the catch and an
                    // empty list.
                    Dictionary<int, UserEntity> userDict = new Dictionary<int, UserEntity>();
                    result.ForEach(x =>
                    {
                        userIds.Add(x.Id);
                        userDict.Add(x.Id, x);
                    });
                    List<RBACRoleUser> entitys = dbModel.RBACRoleUsers
                        .Where(x => userIds.Contains(x.userid))
                        .ToList();

                    //获取所有角色列表
                    List<int> roleIds = new List<int>();
                    Dictionary<int, RoleEntity> roleDict = new Dictionary<int, RoleEntity>();
                    // roleIds is gathered without duplicates so each role is loaded once, e.g.
                    // links (user 1, role 5), (2, 5), (2, 7) give roleIds [5, 7].
                    entitys.ForEach(x =>
                    {
                        if (!roleIds.Contains(x.roleid))
                        {
                            roleIds.Add(x.roleid);
                        }
                    });
                    List<RBACRole> roles = dbModel.RBACRoles
                        .Where(x => roleIds.Contains(x.id))
                        .ToList();
                    roles.ForEach(x => roleDict.Add(x.id, new RoleEntity(x)));

                    //用户中设置角色列表
                    entitys.ForEach(x =>
                    {
                        // Both lookups require every link's user and role to have been loaded; a
                        // link to a role id with no RBACRole row throws KeyNotFoundException and
                        // the whole query returns an empty list.
                        UserEntity user = userDict[x.userid];
                        RoleEntity role = roleDict[x.roleid];
                        user.Roles.Add(role);
                    });

                    //设置角色显示名
                    result.ForEach(x =>
                    {
                        // Each name is appended with a trailing comma and the last comma is then
                        // cut off, e.g. roles Admin and Clerk give "Admin,Clerk"; EndsWith needs
                        // DisplayRoleNames to be non-null for users with no roles.
                        x.Roles.ForEach(y =>
                        {
                            x.DisplayRoleNames = x.DisplayRoleNames + y.RoleName + ",";
                        });
                        if (x.DisplayRoleNames.EndsWith(","))
                        {
                            x.DisplayRoleNames = x.DisplayRoleNames.Substring(0, x.DisplayRoleNames.Length - 1);
                        }
                    });

                    return result;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "QueryByParam", e.Message);
                    return new List<UserEntity>();
                }
            }
        }

        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="param">检索条件</param>
        /// <param name="msg">消息</param>
        /// <param name="totalNum">代出参数-符合条件的记录总数</param>
        /// <param name="currentPage">代出参数-当前页码</param>
        /// <returns>数据列表</returns>
        public override List<UserEntity> QueryByParam(QueryParam param, out string msg, out int totalNum, out int currentPage)
        {
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    msg = "";

                    // The DAO fills totalNum and currentPage; the role attachment below matches
                    // the unpaged overload and covers only users on the returned page.
                    List<UserEntity> result = UserDao.GetInstance().QueryByParam(param, dbModel, out totalNum, out currentPage);

                    //获取用户-角色列表
                    List<int> userIds = new List<int>();
                    Dictionary<int, UserEntity> userDict = new Dictionary<int, UserEntity>();
                    result.ForEach(x =>
                    {
                        userIds.Add(x.Id);
                        userDict.Add(x.Id, x);
                    });
                    List<RBACRoleUser> entitys = dbModel.RBACRoleUsers
                        .Where(x => userIds.Contains(x.userid))
                        .ToList();

                    //获取所有角色列表
                    List<int> roleIds = new List<int>();
                    Dictionary<int, RoleEntity> roleDict = new Dictionary<int, RoleEntity>();
                    entitys.ForEach(x =>
                    {
                        if (!roleIds.Contains(x.roleid))
                        {
                            roleIds.Add(x.roleid);
                        }
                    });
                    List<RBACRole> roles = dbModel.RBACRoles
                        .Where(x => roleIds.Contains(x.id))
                        .ToList();
                    roles.ForEach(x => roleDict.Add(x.id, new RoleEntity(x)));

                    //用户中设置角色列表
                    entitys.ForEach(x =>
                    {
                        UserEntity user = userDict[x.userid];
                        RoleEntity role = roleDict[x.roleid];
                        user.Roles.Add(role);
                    });

                    //设置角色显示名
                    result.ForEach(x =>
                    {
                        x.Roles.ForEach(y =>
                        {
                            x.DisplayRoleNames = x.DisplayRoleNames + y.RoleName + ",";
                        });
                        if (x.DisplayRoleNames.EndsWith(","))
                        {
                            x.DisplayRoleNames = x.DisplayRoleNames.Substring(0, x.DisplayRoleNames.Length - 1);
                        }
                    });

                    return result;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    // Out parameters must be set on every path, so the failure path reports zero
                    // records and page 1.
                    totalNum = 0;
                    currentPage = 1;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "QueryByParam", e.Message);
                    return new List<UserEntity>();
                }
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="msg">消息</param>
        /// <returns>返回已登录的用户实体 失败返回NULL</returns>
        public UserEntity Login(string username, string password, out string msg)
        {
            msg = "";
            // Null or empty username and password are rejected before any database work, each with
            // its own message.
            if (String.IsNullOrEmpty(username))
            {
                msg = "用户名不能为空";
                return null;
            }
            if (String.IsNullOrEmpty(password))
            {
                msg = "密码不能为空";
                return null;
            }
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // Only users whose stored hash matches and whose status is 1 can log in, so a
                    // user set to any other status by ChangeStatus is blocked; a wrong name, wrong
                    // password and inactive user all get the same message.
                    string pass = password.ParseMd5();
                    List<RBACUser> users = dbModel.RBACUsers
                        .Where(x => x.username == username && x.password == pass && x.status == 1)
                        .ToList();
                    if (users.Count <= 0)
                    {
                        msg = "用户名或密码错误！";
                        return null;
                    }
                    UserEntity user = new UserEntity(users[0]);

                    //查询用户-角色-权值表
                    List<RBACRoleUser> entitys = dbModel.RBACRoleUsers
                        .Where(x => x.userid == user.Id)
                        .ToList();
                    List<int> roleIds = new List<int>();
                    foreach (RBACRoleUser e in entitys)
                    {
                        roleIds.Add(e.roleid);
                    }

                    //查询相关的全部角色
                    List<RBACRole> roles = dbModel.RBACRoles
                        .Where(x => roleIds.Contains(x.id))
                        .ToList();
                    // Role names are joined with commas and the trailing comma removed, as in the
                    // query methods.
                    roles.ForEach(x =>
                    {
                        user.Roles.Add(new RoleEntity(x));
                        user.DisplayRoleNames = user.DisplayRoleNames + x.rolename + ",";
                    });
                    if (user.DisplayRoleNames.EndsWith(","))
                    {
                        user.DisplayRoleNames = user.DisplayRoleNames.Substring(0, user.DisplayRoleNames.Length - 1);
                    }

                    //查询角色-内容-权值表
                    List<RBACRoleContent> roleContents = dbModel.RBACRoleContents
                        .Where(x => roleIds.Contains(x.roleid))
                        .ToList();
                    List<int> contentIds = new List<int>();
                    Dictionary<int, int> contentValues = new Dictionary<int, int>();
                    // When several roles grant the same content, the highest value wins; e.g. one
                    // role grants content 3 with value 1 and another with value 2, so
                    // contentValues[3] ends as 2.
                    foreach (RBACRoleContent rc in roleContents)
                    {
                        //合并限制值
                        if (!contentIds.Contains(rc.contentid))
                        {
                            contentIds.Add(rc.contentid);
                            contentValues.Add(rc.contentid, rc.value);
                        }
                        else
                        {
                            if (contentValues[rc.contentid] < rc.value)
                            {
                                contentValues[rc.contentid] = rc.value;
                            }
                        }
                    }

                    //查询1~N级菜单
                    List<RBACContent> contentList = dbModel.RBACContents
                       .Where(x => contentIds.Contains(x.id))
                       .OrderBy(x => x.contentindex)
                       .ToList();
                    // Contents come in contentindex order, and each takes its merged value from
                    // contentValues, which has an entry for every content id loaded.
                    List<ContentValueEntity> cvList = new List<ContentValueEntity>();
                    foreach (RBACContent c in contentList)
                    {
                        cvList.Add(new ContentValueEntity(c, contentValues[c.id]));
                    }
                    // The dictionary from TreeHelper is read at key -1 for the first level; if
                    // that key is absent an empty list is used instead of a missing-key error.
                    Dictionary<int, List<ContentValueEntity>> cvDict = TreeHelper<ContentValueEntity>.GetChildrenDictionary(cvList);
                    List<ContentValueEntity> level1 = (cvDict.ContainsKey(-1) ? cvDict[-1] : new List<ContentValueEntity>());
                    // Only first-level entries whose Type equals ContentType.菜单 are added to
                    // user.Contents; entries of other types are skipped.
                    foreach (ContentValueEntity level in level1)
                    {
                        //暂时只加载菜单
                        if (ContentType.菜单.Equals(level.Type))
                        {
                            user.Contents.Add(level);
                        }
                    }
                    
                    // A null return marks failure, with the reason in msg.
                    return user;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogTextHelper.WriteLog(Resources.LogDir, this.ToString(), "Login", e.Message);
                    return null;
                }
            }
        }
    }
}
