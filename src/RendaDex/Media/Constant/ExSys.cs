/*
 * An exception whose message is string.Format(format, args), so a malformed format throws
 * FormatException instead.
 */
using System;

namespace RendaDex.Media.Constant
{
    /// <summary>
    /// 系统异常，消息由格式字符串和参数组成
    /// </summary>
    public class ExSys : Exception
    {
        public ExSys(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }
    }
}
