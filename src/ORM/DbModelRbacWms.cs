/*
 * Entity Framework context over the SQLite file named in Resources, exposing the five RBAC tables;
 * CommonService creates a new one for each operation.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using elriTro.Properties;

namespace elriTro.ORM
{
    /// <summary>
    /// 权限数据库上下文，表由RBAC.sql建立
    /// </summary>
    public class DbModelRbacWms : DbContext
    {
        static DbModelRbacWms()
        {
            // A null initializer stops EF from creating or checking the schema itself, so the
            // script must have run first.
            Database.SetInitializer<DbModelRbacWms>(null);
        }

        /// <summary>
        /// true hands the connection to the context, so disposing the context disposes the
        /// connection too.
        /// </summary>
        public DbModelRbacWms() : base(new SQLiteConnection(Resources.ConnectionString), true)
        {
        }

        public virtual DbSet<RBACUser> RBACUsers { get; set; }

        public virtual DbSet<RBACRole> RBACRoles { get; set; }

        public virtual DbSet<RBACRoleUser> RBACRoleUsers { get; set; }

        public virtual DbSet<RBACContent> RBACContents { get; set; }

        public virtual DbSet<RBACRoleContent> RBACRoleContents { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Keeps table names equal to the class names instead of plural forms.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<RBACUser>().HasMany(x => x.RBACRoleUsers).WithRequired().HasForeignKey(x => x.userid);
            modelBuilder.Entity<RBACContent>().HasMany(x => x.RBACRoleContents).WithRequired().HasForeignKey(x => x.contentid);
        }
    }
}
