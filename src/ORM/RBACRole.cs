namespace elriTro.ORM
{
    public class RBACRole
    {
        public int id { get; set; }

        public string rolename { get; set; }
    }
}
