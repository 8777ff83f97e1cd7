/*
 * Serves menu records for role-based access: it builds a user's menu tree from role links, deletes
 * a menu only when it has no sub-menus, and refuses updates that would place a menu under itself
 * or its descendants. Each public method opens its own DbModelRbacWms context. Update passes that
 * same context to CanMove and to the DAO, so the check and the write work on one view of the data.
 * Errors are caught and come back as a null or -1 result, with the reason in msg and a log entry.
 */
using System.Data.Entity.Validation;
using System.Linq;
using tallaViaCommon.Common.Entity;
using tallaViaCommon.Common.EnumType;
using tallaViaCommon.Common.Service;
using tallaViaCommon.Utils;
using elriTro.ORM;
using elriTro.Properties;
using elriTro.RBAC.Dao;
using elriTro.RBAC.Entity;
using System.Collections.Generic;

namespace elriTro.RBAC.Service
{
    /// <summary>
    /// Base operations use the ContentDao instance passed to CommonService; the overrides below add
    /// the menu tree rules on top of them.
    /// </summary>
    public class ContentService : CommonService<ContentEntity, RBACContent,DbModelRbacWms>
    {
        private static object Lock = new object();
        /// <summary>
        /// Created lazily in GetInstance; the private constructor leaves that method as the only
        /// way to obtain the service.
        /// </summary>
        private static ContentService Instance = null;

        private ContentService() : base(ContentDao.GetInstance()) { }

        /// <summary>
        /// 获取共享实例
        /// </summary>
        /// <returns></returns>
        public static ContentService GetInstance()
        {
            // The unlocked check skips the lock once the instance exists; the second check inside
            // the lock stops two threads that both saw null from each creating an instance.
            if (Instance == null)
            {
                lock (Lock)
                {
                    if (Instance == null)
                    {
                        Instance = new ContentService();
                    }
                }
            }
            return Instance;
        }

        /// <summary>
        /// 根据用户查询菜单
        /// </summary>
        /// <returns></returns>
        public List<ContentValueEntity> GetContentValueByUser(UserEntity user, out string msg)
        {
            msg = "";
            using (DbModelRbacWms dbModelRbacWms = new DbModelRbacWms())
            {
                try
                {
                    // Only the user's first role is used, so menus granted solely through the
                    // user's other roles are not returned.
                    var userRoleId = user.Roles.FirstOrDefault().Id;
                    // Top-level menus have parentid -1 and are matched by any of their role links.
                    var contents =
                        dbModelRbacWms.RBACContents.Where(
                            x => x.RBACRoleContents.Any(r => r.roleid == userRoleId) && x.parentid == -1).ToList();
                    var contentValueEntities=new List<ContentValueEntity>();
                    if (contents.Count > 0)
                    {
                        foreach (var content in contents)
                        {
                            // Each menu carries the value that the user's role grants it.
                            var t = new ContentValueEntity(content,content.RBACRoleContents.First(r => r.roleid == userRoleId).value);
                            // Only one level below each top-level menu is loaded, and only the
                            // sub-menus the role is granted. Deeper sub-menus are not part of the result.
                            var childs =
                                dbModelRbacWms.RBACContents.Where(c => c.parentid == content.id && c.RBACRoleContents.Any(r => r.roleid == userRoleId)).ToList();
                            var children = new List<ContentValueEntity>();
                            if(childs.Count>0)
                                childs.ForEach(d=>children.Add(new ContentValueEntity(d,d.RBACRoleContents.First(r => r.roleid == userRoleId).value)));
                            // Children is always set, to an empty list when the role grants no
                            // sub-menus, so callers need not test it for null.
                            t.Children = children;
                            contentValueEntities.Add(t);
                        }
                        
                        return contentValueEntities;
                    }
                    else
                    {
                        // When no top-level menu is granted, the result is null with a message,
                        // not an empty list; sub-menus whose parent the role lacks are never
                        // reached.
                        msg = "没有找到菜单";
                        return null;
                    }
                    
                }
                catch (System.Exception e)
                {
                    msg = e.Message;
                    // Any failure, including a user with no roles (FirstOrDefault gives null
                    // before .Id is read), yields null with the exception text in msg.
                    LogTextHelper.WriteLog(Resources.LogDir, ToString(), "GetContentValueByUser", e.Message);
                    return null;
                }
            }
        }
        /// <summary>
        /// 根据id删除记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="msg">返回消息</param>
        /// <returns>成功返回Id,否则返回-1</returns>
        public override int Delete(int id, out string msg)
        {
            msg = "";
            var dbModel = new DbModelRbacWms();
            try
            {
                // The role links are only staged for removal here; nothing reaches the database
                // until SaveChanges.
                var roles = dbModel.RBACRoleContents.Where(x => x.contentid == id).ToList();
                foreach (var role in roles)
                {
                    
                    dbModel.RBACRoleContents.Remove(role);
                    
                }
                // First throws when no menu has this id, and the general catch turns that into -1
                // with the exception text.
                var model = dbModel.RBACContents.First(x => x.id == id);
                var childCount = dbModel.RBACContents.Where(x => x.parentid == id).ToList().Count;
                // Returning here skips SaveChanges, so the link removals staged above are
                // discarded with the context and the menu keeps its grants.
                if (childCount > 0)
                {
                    msg = "该菜单有子菜单，请先删除子菜单！";
                    return -1;
                }
                // The links and the menu go out in one SaveChanges, so a successful delete leaves
                // no role link pointing at the removed id.
                dbModel.RBACContents.Remove(model);
                dbModel.SaveChanges();
                return id;

            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                    .SelectMany(validationResult => validationResult.ValidationErrors)
                    .Select(m => m.ErrorMessage);

                msg = string.Join(", ", errorMessages);
                LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Delete", msg);
                return -1;
            }
            catch (System.Exception e)
            {
                msg = e.Message;
                LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Delete", e.Message);
                return -1;
            }
            finally
            {
                // Disposed in finally because this context is created outside a using block.
                dbModel.Dispose();
            }
        }
        /// <summary>
        /// 判断菜单是否可以移动
        /// </summary>
        /// <param name="sourceId">起始菜单Id</param>
        /// <param name="targetId">结果菜单Id</param>
        /// <param name="msg">返回消息</param>
        /// <returns></returns>
        private bool CanMove(int sourceId, int targetId, DbModelRbacWms dbModel,out string msg)
        {
            msg = "";
            // All menus are loaded on the caller's context, ordered by ContentIndex, to build the
            // parent-to-children map used for the descendant check.
            var allcontent=ContentDao.GetInstance().QueryByParam(new QueryParam{Order = new Dictionary<string, object>{ {"ContentIndex", "ASC"} } },dbModel);
            // A null load refuses the move with an empty msg.
            if (allcontent == null)
            {
                return false;
            }
            var ids = new List<int>();
            foreach (var model in allcontent)
            {
                ids.Add(model.Id);
            }
            var dic = TreeHelper<ContentEntity>.GetChildrenDictionary(allcontent);
            // The value -1 stands for the top level, so it passes the existence checks even though
            // no record has that id.
            if (!ids.Contains(sourceId)&&!sourceId.Equals(-1))
            {
                msg = "起始菜单不存在";
                return false;
            }
            if (!ids.Contains(targetId)&&!targetId.Equals(-1))
            {
                msg = "目标菜单不存在";
                return false;
            }
            // The target is tested against the source and its descendants in the map; placing a
            // menu under its own subtree would create a cycle in the parent links.
            if (TreeHelper<ContentEntity>.IsChildOrEq(targetId, sourceId, dic))
            {
                msg = "不能将菜单移动到本身或其子菜单下";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 修改记录,不能将菜单移动到本身或其子菜单下
        /// </summary>
        /// <param name="t"></param>
        /// <param name="msg">返回消息</param>
        /// <returns>成功返回Id,否则返回-1</returns>
        public override int Update(ContentEntity t, out string msg)
        {
            using (DbModelRbacWms dbModel = new DbModelRbacWms())
            {
                try
                {
                    // The menu's own Id is the source and its new ParentId the target, so the tree
                    // check runs before any write on the same context.
                    if (!CanMove(t.Id,t.ParentId,dbModel,out msg))
                    {
                        return -1;
                    }
                    return ContentDao.GetInstance().Update(t, dbModel);
                   
                }
                catch (DbEntityValidationException ex)
                {
                    var errorMessages = ex.EntityValidationErrors
                    .SelectMany(validationResult => validationResult.ValidationErrors)
                    .Select(m => m.ErrorMessage);
                
                    msg = string.Join(", ", errorMessages);
                    LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Update", msg);
                    return -1;
                }
                catch (System.Exception e)
                {
                    // An HResult equal to EDbError.重复主键 is reported with a fixed message instead
                    // of the raw exception text.
                    msg = e.HResult==(int)EDbError.重复主键?"此纪录已存在":e.Message;
                   
                    LogTextHelper.WriteLog(Resources.LogDir, ToString(), "Update", msg);
                    return -1;
                }
            }
           

        }
    }
}
