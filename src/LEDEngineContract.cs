/*
 * Drives one LED display through the static LED_Yangbang calls. Each operation is a bool method
 * that returns false and fills message when a call returns a nonzero code or an exception is
 * caught. Every method that takes ledXml follows the same order: delete screen 1, register it
 * again from ledXml through AddScreen, issue its command, then delete screen 1 again. Error codes
 * are turned into text with GetErrorMessage and logged through NTrace. AddProgram also turns the
 * elements of programXml into text, time and picture areas before sending. It writes each
 * element's text to a temp file and saves matching uploads from contents, and its finally block
 * removes them all.
 */
using System;
using System.Collections.Generic;
using RendaDex.Media.Constant;
using System.ServiceModel;
using System.IO;
using RendaDex.Media.Model.DB;

namespace LEDEngine
{
    /// <summary>
    /// 销控板
    /// </summary>
    public class LEDEngineContract : ILEDEngineContract
    {
        /// <summary>
        /// 屏幕编号
        /// </summary>
        private const int _ScreenNo = 1;
        /// <summary>
        /// 节目编号
        /// </summary>
        private const int _ProgramNo = 0;
        /// <summary>
        /// 获取当前时间字符串 YYYY-MM-DD HH24:mi:ss
        /// </summary>
        /// <returns></returns>
        public string ServerTime()
        {
            // HH gives a zero-padded 24-hour clock, and DateTime.Now reads the server's local time
            // rather than UTC.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #region IContract 成员

        /// <summary>
        /// 添加节目
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="programXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool AddProgram(string ledXml, string programXml, List<program_File_content> contents, out string message)
        {
            int errorno = 0;
            message = "";
            // Only null or empty input is rejected here. Malformed XML fails inside the try and is
            // reported through the catch.
            if (string.IsNullOrEmpty(ledXml) || string.IsNullOrEmpty(programXml))
            {
                message = "parameter is null";
                return false;
            }
            // Collects every temp file written here. The finally below deletes them, after sending, on an
            // early return and on an exception alike.
            List<string> contentpaths = new List<string>();//需要删除的文件
            try
            {
                NTrace.LogAppMessage("Server", "ledXml:{0}", ledXml);
                NTrace.LogAppMessage("Server", "programXml:{0}", programXml);
                LEDModel lm = XmlHelper.FromOuterXml<LEDModel>(ledXml);
                LEDProgramModel pm = XmlHelper.FromOuterXml<LEDProgramModel>(programXml);
                // Each parsed element is read by attribute name below. The code treats a missing
                // attribute as null and falls back to a default.
                var ed = RendaDex.Media.Model.ProgramData.ElementDataHelper.Parse(pm.Xml);

                // The delete result is only logged, so a screen that does not exist yet does not
                // stop the call. This delete also clears a screen 1 left by an earlier call that
                // returned before its final delete.
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));

                //添加屏幕
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                //添加节目
                errorno = LED_Yangbang.AddScreenProgram(_ScreenNo, _ProgramNo, 0, 65535, 11, 26, 2011, 11, 26, 1, 1, 1, 1, 1, 1, 1, 0, 0, 23, 59);
                NTrace.LogAppMessage("Server", "AddScreenProgram:{0}", LED_Yangbang.GetErrorMessage(errorno));

                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // The area index must match the order in which areas were added. It advances as
                // each area is added, so an element of an unknown type, which adds none, takes none.
                int areano = -1;
                #region 添加节目区域
                //添加节目区域
                foreach (var e in ed.Elements)
                {
                    // An element with only content set becomes singletext at 0,0, 80 wide and 32
                    // high, with speed 30. Convert.ToInt32 or Convert.ToBoolean throw
                    // FormatException on text such as "abc", or "1" for a boolean, and the catch
                    // below turns that into message.
                    var type = e["type"] == null ? "singletext" : e["type"];
                    var left = Convert.ToInt32(e["left"] == null ? "0" : e["left"]);
                    var top = Convert.ToInt32(e["top"] == null ? "0" : e["top"]);
                    var width = Convert.ToInt32(e["width"] == null ? "80" : e["width"]);
                    var height = Convert.ToInt32(e["height"] == null ? "32" : e["height"]);
                    var bold = Convert.ToBoolean(e["bold"] == null ? "false" : e["bold"]);
                    var italic = Convert.ToBoolean(e["italic"] == null ? "false" : e["italic"]);
                    var font_size = Convert.ToInt32(e["fontSize"] == null ? "0" : e["fontSize"]);
                    var font_name = e["fontName"] == null ? "宋体" : e["fontName"];
                    var content = e["content"] == null ? " " : e["content"];
                    var speed = Convert.ToInt32(e["speed"] == null ? "30" : e["speed"]);
                    var showtime = Convert.ToInt32(e["showtime"] == null ? "0" : e["showtime"]);
                    if (type == "multitext")
                    {
                        // Both <br/> and </br> become line breaks before the text is written, so
                        // the file holds real line breaks.
                        content = content.Replace("<br/>", Environment.NewLine).Replace("</br>", Environment.NewLine);
                    }
                    //保存内容到文本文件
                    var contentpath = FileHelper.GetTempFile();
                    var contentextpath = contentpath + ".txt";
                    contentpaths.Add(contentpath);
                    // Encoding.Unicode writes UTF-16 little-endian with a byte order mark.
                    File.WriteAllText(contentextpath, content, System.Text.Encoding.Unicode);
                    contentpaths.Add(contentextpath);

                    // Matching ignores case. A missing or unknown colour falls back to the same
                    // value as red, 255.
                    var forecolor = 255;
                    switch ((e["forecolor"] ?? "").ToLower())
                    {
                        case "red":
                            forecolor = 255;
                            break;
                        case "green":
                            forecolor = 65280;
                            break;
                        case "yellow":
                            forecolor = 65535;
                            break;
                        default:
                            forecolor = 255;
                            break;
                    }
                    // A missing or unknown direction gives 2, the same as showdirect.
                    var showType = 2;
                    switch ((e["movedirection"] ?? "").ToLower())
                    {
                        case "showdirect":
                            showType = 2;
                            break;
                        case "r2l":
                            showType = 4;
                            break;
                        case "b2t":
                            showType = 6;
                            break;
                        default:
                            showType = 2;
                            break;
                    }
                    //如果是文本类型
                    if (type == "singletext" || type == "multitext")
                    {
                        // Single-line text passes 1 and multi-line text passes 0 as the argument
                        // after the file path.
                        var switchLine = 1;
                        if (type == "multitext")
                        {
                            content = content.Replace("<br/>", Environment.NewLine).Replace("</br>", Environment.NewLine);
                            switchLine = 0;
                        }
                        //添加bmp文本区域
                        errorno = LED_Yangbang.AddScreenProgramBmpTextArea(_ScreenNo, _ProgramNo, left, top, width, height);
                        NTrace.LogAppMessage("Server", "AddScreenProgramBmpTextArea:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }
                        // The index advances only after the area was added, so a failed add
                        // returns before it moves. The first area added gets 0, and the file below
                        // attaches to that area.
                        areano++;
                        //添加bmp节目区域的txt文本
                        errorno = LED_Yangbang.AddScreenProgramAreaBmpTextFile(_ScreenNo, _ProgramNo, areano, contentextpath,
                             switchLine, 0,
                             font_name, font_size,
                             bold ? 1 : 0,
                             forecolor,
                             showType,
                             speed, showtime);
                        NTrace.LogAppMessage("Server", "AddScreenProgramAreaBmpTextText:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }

                    }//时间类型
                    else if (type == "datetime")
                    {
                        // Underline is read only for time areas.
                        var underline = Convert.ToBoolean(e["underline"] == null ? "false" : e["underline"]);
                        var showChoose = 1;
                        bool showT = true, showC = false, showE = false;
                        // The format is compared in lower case, so yyyy-MM-dd and HH:mm:ss both
                        // match. An unmatched or missing format keeps showChoose 1 with only showT
                        // set.
                        switch ((e["format"] ?? "").ToLower())
                        {
                            case "yyyy-mm-dd":
                                showChoose = 8;
                                showT = true;
                                showC = false;
                                showE = false;
                                break;
                            case "hh:mm:ss":
                                showChoose = 2;
                                showT = false;
                                showC = true;
                                showE = false;
                                break;
                            case "d":
                                showChoose = 0;
                                showT = false;
                                showC = false;
                                showE = true;
                                break;
                            default: break;
                        }
                        //添加时间节目区域
                        errorno = LED_Yangbang.AddScreenProgramTimeArea(_ScreenNo, _ProgramNo, left, top, width, height);
                        NTrace.LogAppMessage("Server", "AddScreenProgramTimeArea:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }
                        areano++;
                        //添加时间区域文件
                        errorno = LED_Yangbang.AddScreenProgramTimeAreaFile(_ScreenNo, _ProgramNo, areano, "", font_name, 0, 1, font_size, bold ? 1 : 0, italic ? 1 : 0,
                            underline ? 1 : 0, 0, forecolor,
                            showT ? 1 : 0, showChoose, forecolor,
                            showE ? 1 : 0, showChoose, forecolor,
                            showC ? 1 : 0, showChoose, forecolor, 0);
                        NTrace.LogAppMessage("Server", "AddScreenProgramTimeAreaFile:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }
                    }
                    else if (type == "ledpicture")
                    {
                        //添加bmp文本区域
                        errorno = LED_Yangbang.AddScreenProgramBmpTextArea(_ScreenNo, _ProgramNo, left, top, width, height);
                        NTrace.LogAppMessage("Server", "AddScreenProgramBmpTextArea:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }
                        // The index advances before the item and file checks. So a picture element
                        // with no item, no src or no matching upload still holds an index, and its
                        // area gets no content.
                        areano++;

                        //单个片源类型
                        if (e.Items.Count < 1) continue;
                        //源路径
                        var item = e.Items[0];
                        var src = item["src"];
                        if (string.IsNullOrEmpty(src)) continue;

                        //获取客户端上传文件流保存至临时目录中
                        var BmpFilePath = "";
                        // Matches by file name without regard to case. If several uploads match,
                        // each one is saved and the last saved path wins; all of them are deleted
                        // at the end.
                        foreach (var fileContent in contents)
                        {
                            // IsEmpty is tested first, so Src is never null when ToLower runs.
                            // contents is read only here; if it is null, the foreach throws and
                            // the catch reports it.
                            if (!fileContent.IsEmpty && fileContent.Src.ToLower() == src.ToLower())
                            {
                                // SaveAsPath throws on empty content, but the IsEmpty test above
                                // keeps such entries from reaching it.
                                BmpFilePath = fileContent.SaveAsPath();//保存文件
                                contentpaths.Add(BmpFilePath);
                            }
                        }
                        // If no upload matches, or the save produced no file, the area stays empty.
                        if (string.IsNullOrEmpty(BmpFilePath) || !File.Exists(BmpFilePath))
                        {
                            continue;//文件不存在时，跳过添加节目内容
                        }

                        NTrace.LogAppMessage("Server", "BmpFilePath:{0}", BmpFilePath);
                        // The saved picture path goes to the same file call as text, always with 1
                        // in the line-mode slot.
                        errorno = LED_Yangbang.AddScreenProgramAreaBmpTextFile(_ScreenNo, _ProgramNo, areano, BmpFilePath,
                         1, 0, font_name, font_size, bold ? 1 : 0, forecolor, showType, speed, showtime);
                        NTrace.LogAppMessage("Server", "AddScreenProgramAreaBmpTextFile:{0}", LED_Yangbang.GetErrorMessage(errorno));
                        if (errorno != 0)
                        {
                            message = LED_Yangbang.GetErrorMessage(errorno);
                            return false;
                        }
                    }
                }
                #endregion
                //在开机屏下载节目
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41456, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo:{0}", LED_Yangbang.GetErrorMessage(errorno));
                // The screen is deleted before the result is checked, so screen 1 is removed
                // whether or not the send worked.
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from XML parsing, number conversion, file writing or the LED_Yangbang
                // calls end here. The finally block still runs after this return.
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            finally
            {
                //删除临时文件
                foreach (var item in contentpaths)
                {
                    // The bare GetTempFile path recorded before each .txt file is passed to
                    // TryDeleteFile as well.
                    FileHelper.TryDeleteFile(item);
                }
            }
            // Every nonzero code has already returned false above, so at this point this yields
            // true.
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 获取屏状态
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool GetScreenStatus(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                // This is the same rebuild as in AddProgram: delete, then register from ledXml.
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // Only the returned code decides the result. No status value reaches the caller,
                // so true means only that the query call returned 0.
                errorno = LED_Yangbang.GetScreenStatus(_ScreenNo, 2);
                NTrace.LogAppMessage("Server", "SendScreenInfo:{0}", LED_Yangbang.GetErrorMessage(errorno));
                // Screen 1 is removed before the code is checked, as in the other methods.
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 发送配置信息 校对时间等
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SendScreenInfo(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // This is the same delete, register, send, delete sequence as the other methods.
                // Only the code passed to the send differs, and it comes from no input.
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41471, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 开关机
        /// ledxml中包含了开关机时间段
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PowerOn(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // Here ledXml serves only AddScreen, which reads the attributes it lists; the send
                // itself uses a fixed code.
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41727, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo PowerOn:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// Mirrors PowerOn step for step; only the code passed to the send differs.
        /// </summary>
        public bool PowerOff(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41726, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo PowerOff:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 调整屏显示时段
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool ResizeTime(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // Same pattern again. Nothing besides AddScreen's attributes is read from ledXml
                // before this fixed-code send.
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41723, 0);
                NTrace.LogAppMessage("Server", "ResizeTime:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 定时开关机
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="timerPower"></param>
        /// <returns></returns>
        public bool SetScreenTimerPowerOnOff(string ledXml, string timerPower, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // The send code depends on timerPower. An empty string gives the cancel code and
                // skips SetScreenTimerPowerONOFF entirely, leaving errorno at the 0 from
                // AddScreen.
                int no = 41725;//开启定时开关机
                if (string.IsNullOrEmpty(timerPower))//空内容，取消定时开关机
                {
                    no = 41724;
                }
                else
                {
                    // 255 is the value any slot keeps when it is not parsed.
                    int onHour1 = 255, onMinute1 = 255, offHour1 = 255, offMinute1 = 255, onHour2 = 255, onMinute2 = 255;
                    int offHour2 = 255, offMinute2 = 255, onHour3 = 255, onMinute3 = 255, offHour3 = 255, offMinute3 = 255;
                    // Expected format: three fields split by '|', each holding "a:b-c:d" pairs,
                    // plus a trailing enable flag. The twelve numbers are read left to right into
                    // onHour1 through offMinute3.
                    var values = timerPower.Split('|');
                    // Only the last segment acts as the flag, compared without case. Any text
                    // other than empty or false enables, even a time range. A disabled string
                    // still calls SetScreenTimerPowerONOFF below with every slot at 255, and then
                    // sends the cancel code.
                    if (values.Length < 1 || string.IsNullOrEmpty(values[values.Length - 1]) || values[values.Length - 1].ToLower() == "false")
                    {
                        no = 41724;
                    }
                    else
                    {
                        // For 08:00-12:00|13:30-18:00|19:00-22:00|true, the first segment gives 8,
                        // 0, 12, 0, and the third ends with 22, 0. With 08:00-12:00|true,
                        // values[1] is "true", so Convert.ToInt32 throws at onHour2. The empty
                        // catch keeps 8, 0, 12, 0 and leaves the rest at 255.
                        try
                        {
                            onHour1 = Convert.ToInt32(values[0].Split('-')[0].Split(':')[0]);
                            onMinute1 = Convert.ToInt32(values[0].Split('-')[0].Split(':')[1]);
                            offHour1 = Convert.ToInt32(values[0].Split('-')[1].Split(':')[0]);
                            offMinute1 = Convert.ToInt32(values[0].Split('-')[1].Split(':')[1]);
                            onHour2 = Convert.ToInt32(values[1].Split('-')[0].Split(':')[0]);
                            onMinute2 = Convert.ToInt32(values[1].Split('-')[0].Split(':')[1]);
                            offHour2 = Convert.ToInt32(values[1].Split('-')[1].Split(':')[0]);
                            offMinute2 = Convert.ToInt32(values[1].Split('-')[1].Split(':')[1]);
                            onHour3 = Convert.ToInt32(values[2].Split('-')[0].Split(':')[0]);
                            onMinute3 = Convert.ToInt32(values[2].Split('-')[0].Split(':')[1]);
                            offHour3 = Convert.ToInt32(values[2].Split('-')[1].Split(':')[0]);
                            offMinute3 = Convert.ToInt32(values[2].Split('-')[1].Split(':')[1]);
                        }
                        catch { }
                    }
                    // The twelve values are stored first; the send below then carries the enable
                    // or cancel code chosen above.
                    errorno = LED_Yangbang.SetScreenTimerPowerONOFF(_ScreenNo,
                        onHour1, onMinute1, offHour1, offMinute1, onHour2, onMinute2,
                        offHour2, offMinute2, onHour3, onMinute3, offHour3, offMinute3);
                }
                // errorno here comes from SetScreenTimerPowerONOFF, or from AddScreen when
                // timerPower was empty.
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // Screen 1 is deleted right after this send, whatever it returns.
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, no, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo SetScreenTimerPowerOnOff:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        /// <summary>
        /// 取消定时开关屏
        /// </summary>
        /// <param name="ledXml"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SetScreenCancelTimerPowerOnOff(string ledXml, out string message)
        {
            int errorno = 0;
            message = "";
            if (string.IsNullOrEmpty(ledXml))
            {
                message = "parameter is null";
                return false;
            }
            try
            {
                errorno = LED_Yangbang.DeleteScreen(_ScreenNo);
                NTrace.LogAppMessage("Server", "DeleteScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
                errorno = AddScreen(ledXml);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
                // This uses the same code that SetScreenTimerPowerOnOff picks for an empty or
                // disabled string, without storing any times first.
                errorno = LED_Yangbang.SendScreenInfo(_ScreenNo, 41724, 0);
                NTrace.LogAppMessage("Server", "SendScreenInfo ScreenCancelTimerPowerOnOff:{0}", LED_Yangbang.GetErrorMessage(errorno));
                LED_Yangbang.DeleteScreen(_ScreenNo);
                if (errorno != 0)
                {
                    message = LED_Yangbang.GetErrorMessage(errorno);
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                NTrace.LogAppError("Server", ex.Message);
                return false;
            }
            return errorno == 0 ? true : false;
        }

        #endregion

        #region private
        /// <summary>
        /// EControlType
        /// </summary>
        enum EControlType
        {
            /// <summary>
            /// Only names and values are used: AddScreen looks up the name given in modeltype and
            /// passes its value as an int. Values are hexadecimal; for example, BX_5A2 is 0x351,
            /// which is 849.
            /// </summary>
            BX_5AT = 0x51,
            BX_5A0 = 0x151,
            BX_5A1 = 0x251,
            BX_5A2 = 0x351,
            BX_5A3 = 0x451,
            BX_5A4 = 0x551,
            BX_5A1_WIFI = 0x651,
            BX_5A2_WIFI = 0x751,
            BX_5A4_WIFI = 0x851,
            BX_5A = 0x951,
            BX_5A2_RF = 0x1351,
            BX_5A4_RF = 0x1551,
            BX_5AT_WIFI = 0x1651,
            BX_5AL = 0x1851,
            AX_AT = 0x2051,
            AX_A0 = 0x2151,
            BX_5MT = 0x552,
            BX_5M1 = 0x52,
            BX_5M1X = 0x152,
            BX_5M2 = 0x252,
            BX_5M3 = 0x352,
            BX_5M4 = 0x452,
            BX_5E1 = 0x154,
            BX_5E2 = 0x254,
            BX_5E3 = 0x354,
            BX_5UT = 0x55,
            BX_5U0 = 0x155,
            BX_5U1 = 0x255,
            BX_5U2 = 0x355,
            BX_5U3 = 0x455,
            BX_5U4 = 0x555,
            BX_5U5 = 0x655,
            BX_5U = 0x755,
            BX_5UL = 0x855,
            AX_UL = 0x2055,
            AX_UT = 0x2155,
            AX_U0 = 0x2255,
            AX_U1 = 0x2355,
            AX_U2 = 0x2455,
            BX_5Q0 = 0x56,
            BX_5Q1 = 0x156,
            BX_5Q2 = 0x256,
            BX_5Q0P = 0x1056,
            BX_5Q1P = 0x1156,
            BX_5Q2P = 0x1256,
            BX_5QL = 0x1356,
            BX_5QS1 = 0x157,
            BX_5QS2 = 0x257,
            BX_5QS = 0x357,
            BX_5QS1P = 0x1157,
            BX_5QS2P = 0x1257,
            BX_5QSP = 0x1357,
        }
        /// <summary>
        /// Registers screen 1 from ledXml and returns the raw error code, which every caller treats
        /// as success only when it is 0. It deletes nothing itself, so callers delete first.
        /// </summary>
        private int AddScreen(string ledXml)
        {
            int errorno;
            var lm = XmlHelper.FromOuterXml<LEDModel>(ledXml);
            var mt = lm.GetAttributeValueByName("modeltype");
            // This Enum.Parse overload matches names case-sensitively. It throws ArgumentException
            // for an unknown name and ArgumentNullException when the attribute is null, and the
            // callers' catch blocks report either. A numeric string such as 849 is also accepted,
            // even one that names no member.
            var controltype = (int)Enum.Parse(typeof(EControlType), mt);
            var ip = lm.GetAttributeValueByName("ip");
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for
            // non-numeric text, so a missing attribute becomes 0 here.
            var port = Convert.ToInt32(lm.GetAttributeValueByName("remoteport"));
            var width = Convert.ToInt32(lm.GetAttributeValueByName("width"));
            var height = Convert.ToInt32(lm.GetAttributeValueByName("height"));
            var screentype = Convert.ToInt32(lm.GetAttributeValueByName("screentype"));
            var pixelmode = Convert.ToInt32(lm.GetAttributeValueByName("pixelmode"));
            var datada = Convert.ToInt32(lm.GetAttributeValueByName("datada"));
            var dataoe = Convert.ToInt32(lm.GetAttributeValueByName("dataoe"));
            var roworder = Convert.ToInt32(lm.GetAttributeValueByName("roworder"));
            // The status file path sits in the folder FileHelper.AssemblyFolder names and goes in
            // as the last argument.
            var screenstatusfile = Path.Combine(FileHelper.AssemblyFolder, "ScreenStatus.ini");
            // Apart from the control type, the parsed sizes and modes, ip, port and that path,
            // every argument is a literal.
            errorno = LED_Yangbang.AddScreen(controltype, _ScreenNo, 2,
                width, height, screentype, pixelmode, datada, dataoe, roworder,
                0, 0, "", 9600, ip, port, 0, 0, "", "", "", 0, "", "", "", 0, "", 0, "", screenstatusfile);
            NTrace.LogAppMessage("Server", "AddScreen:{0}", LED_Yangbang.GetErrorMessage(errorno));
            return errorno;
        }

        /// <summary>
        /// 解析定时开关机字符串
        /// </summary>
        /// <param name="timerPower"></param>
        /// <param name="part"></param>
        /// <returns></returns>
        private int GetTimes(string timerPower, int part)
        {
            return 0;
        }
        #endregion
    }
}
