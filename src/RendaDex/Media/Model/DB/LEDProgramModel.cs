namespace RendaDex.Media.Model.DB
{
    /// <summary>
    /// LED 节目
    /// </summary>
    public class LEDProgramModel
    {
        /// <summary>节目内容 XML</summary>
        public string Xml { get; set; }
    }
}
