using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.IO;
using RendaDex.Media.Constant;

namespace LEDEngine
{
    [DataContract]
    public class program_File_content
    {
        public program_File_content()
            : this("", null)
        {
        }
        /// <summary>
        /// Stores the arguments as given. A null content or an empty src makes the instance count
        /// as empty.
        /// </summary>
        public program_File_content(string src, byte[] content)
        {
            Src = src;
            Content = content;
        }
        /// <summary>
        /// 文件名称，包含扩展名
        /// </summary>
        [DataMember]
        public string Src { get; set; }
        /// <summary>
        /// 文件二进制内容
        /// </summary>
        [DataMember]
        public byte[] Content { get; set; }
        /// <summary>
        /// 文件内容是否为空
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (string.IsNullOrEmpty(Src)) return true;
                if (Content == null) return true;
                if (Content.Length == 0) return true;

                return false;
            }
        }

        /// <summary>
        /// 将二进制数据保存为文件，返回文件路径
        /// </summary>
        /// <returns></returns>
        public string SaveAsPath()
        {
            // Callers must check IsEmpty first, because an empty instance throws here rather than
            // returning a path.
            if (IsEmpty)
            {
                throw new ExSys("无文件内容。");
            }

            string ext = ""; //文件后缀
            // The extension keeps its dot, e.g. "a.bmp" gives ".bmp". A name with no dot gives no
            // extension, and a trailing dot gives just ".".
            int index = Src.LastIndexOf('.');
            if (index >= 0 && Src.Length > index)
            {
                ext = Src.Substring(index);
            }
            //临时文件
            string file_raw = FileHelper.GetTempFile();
            // Appends the extension to the temp name, producing a second file next to the one
            // GetTempFile returned, which is then deleted. The caller owns the new file and must
            // delete it.
            string file_new = file_raw + ext;

            //正式文件内容
            File.WriteAllBytes(file_new, Content);
            FileHelper.TryDeleteFile(file_raw);

            return file_new;
        }
    }
}
