namespace tallaViaCommon.Common.EnumType
{
    /// <summary>
    /// 数据库错误
    /// </summary>
    public enum EDbError
    {
        重复主键 = -2146233087,
        UniqueConstraintViolation = 2627
    }
}
