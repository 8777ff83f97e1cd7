namespace elriTro.ORM
{
    /// <summary>
    /// 内容类型，以整数存储
    /// </summary>
    public enum ContentType
    {
        菜单 = 0,
        按钮 = 1
    }
}
