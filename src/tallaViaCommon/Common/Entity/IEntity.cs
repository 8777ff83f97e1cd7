namespace tallaViaCommon.Common.Entity
{
    /// <summary>
    /// 与ORM类对应的实体，另需一个以ORM对象为参数的构造函数
    /// </summary>
    public interface IEntity<TOrm>
    {
        /// <summary>
        /// Read after Save for the new key, and by Update and Find to locate the row.
        /// </summary>
        int Id { get; }

        TOrm ToOrm();
    }
}
