namespace elriTro.ORM
{
    public class RBACRoleUser
    {
        public int id { get; set; }

        public int userid { get; set; }

        public int roleid { get; set; }
    }
}
