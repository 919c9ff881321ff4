namespace RendaDex.Media.Serialization
{
    /// <summary>
    /// 服务器配置 (App_data\serverconfiguration.xml)
    /// </summary>
    public class ServerConfiguration
    {
        /// <summary>服务监听的 IP</summary>
        public string IP { get; set; }
    }
}
