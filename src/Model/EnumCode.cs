namespace Common.Model
{
    /// <summary>
    /// 结果代码
    /// </summary>
    public enum EnumCode
    {
        Success = 0,
        Fail = 1,
        Error = 2
    }

    /// <summary>
    /// 带代码的结果
    /// </summary>
    public interface IResult
    {
        EnumCode Code { get; }
    }

    /// <summary>
    /// 带代码的异常
    /// </summary>
    public interface ICodeException
    {
        EnumCode Code { get; }
    }
}
