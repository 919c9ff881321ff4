namespace RendaDex.Media.Constant
{
    /// <summary>
    /// 公用常量
    /// </summary>
    public static class Common
    {
        /// <summary>程序版本号 (the assembly's version)</summary>
        public static string Version
        {
            get { return typeof(Common).Assembly.GetName().Version.ToString(); }
        }
    }
}
