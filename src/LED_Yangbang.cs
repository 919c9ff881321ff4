/*
 * Declares the native entry points of the BX_IV.dll control-card library and turns their integer
 * return codes into English text. Every import returns an int that GetErrorMessage can describe,
 * with 0 meaning success. The error texts show the order the library expects. A screen is added
 * with AddScreen before anything else uses its number, and it must be deleted before it is added
 * again. A program exists before its areas, and an area exists before the file or time text put
 * into it, both addressed by ordinal. Code 0xFD reports that a send to the screen is still
 * running.
 */
using System;
using System.Runtime.InteropServices;

namespace LEDEngine
{
    /// <summary>
    /// 控制卡 SDK (BX_IV.dll) 接口
    /// </summary>
    public static class LED_Yangbang
    {
        /// <summary>
        /// Every DllImport names this constant. The library is looked up on the first call to any
        /// import, and if it is missing a DllNotFoundException appears then, not at startup.
        /// </summary>
        private const string Dll = "BX_IV.dll";

        /// <summary>SDK 回调</summary>
        public delegate void SdkCallback(IntPtr data);

        /// <summary>
        /// The callback delegate is marshalled to a native function pointer. The managed delegate
        /// must stay referenced for as long as the library may call it, or the garbage collector
        /// can reclaim it.
        /// </summary>
        [DllImport(Dll)]
        public static extern int Initialize(IntPtr app, SdkCallback callback);

        [DllImport(Dll)]
        public static extern int Uninitialize();

        /// <summary>
        /// No CharSet is set, so string arguments use the default ANSI marshalling. The argument
        /// order must match the native signature exactly, since P/Invoke does not check it.
        /// </summary>
        [DllImport(Dll)]
        public static extern int AddScreen(int controlType, int screenNo, int sendMode, int width, int height,
            int screenType, int pixelMode, int dataDA, int dataOE, int rowOrder, int dataFlow, int freqPar,
            string com, int baud, string ip, int port, int staticIpMode, int serverMode, string barcode,
            string networkId, string serverIp, int serverPort, string serverUser, string serverPassword,
            string wifiIp, int wifiPort, string gprsIp, int gprsPort, string gprsId, string screenStatusFile);

        [DllImport(Dll)]
        public static extern int DeleteScreen(int screenNo);

        [DllImport(Dll)]
        public static extern int AddScreenProgram(int screenNo, int programType, int playLength,
            int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay,
            int mon, int tue, int wed, int thu, int fri, int sat, int sun,
            int startHour, int startMinute, int endHour, int endMinute);

        [DllImport(Dll)]
        public static extern int AddScreenProgramBmpTextArea(int screenNo, int programOrd, int x, int y, int width, int height);

        [DllImport(Dll)]
        public static extern int AddScreenProgramAreaBmpTextFile(int screenNo, int programOrd, int areaOrd, string fileName,
            int showSingle, int align, string fontName, int fontSize, int bold, int fontColor, int stunt, int runSpeed, int showTime);

        [DllImport(Dll)]
        public static extern int AddScreenProgramTimeArea(int screenNo, int programOrd, int x, int y, int width, int height);

        [DllImport(Dll)]
        public static extern int AddScreenProgramTimeAreaFile(int screenNo, int programOrd, int areaOrd, string inputText,
            string fontName, int single, int align, int fontSize, int bold, int italic, int underline,
            int useText, int textColor, int useYmd, int ymdStyle, int ymdColor, int useWeek, int weekStyle, int weekColor,
            int useHms, int hmsStyle, int hmsColor, int autoSet);

        [DllImport(Dll)]
        public static extern int SetScreenTimerPowerONOFF(int screenNo,
            int onHour1, int onMinute1, int offHour1, int offMinute1,
            int onHour2, int onMinute2, int offHour2, int offMinute2,
            int onHour3, int onMinute3, int offHour3, int offMinute3);

        [DllImport(Dll)]
        public static extern int SendScreenInfo(int screenNo, int command, int reserved);

        [DllImport(Dll)]
        public static extern int GetScreenStatus(int screenNo, int sendMode);

        /// <summary>
        /// 返回码的说明
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            // Known codes map to fixed texts and any other value falls through to default. For
            // example, code 3 yields "Unknown error code 3 (0x3)." and 244 yields "Unknown error
            // code 244 (0xF4).".
            switch (code)
            {
                case 0x00: return "No error.";
                case 0xF5: return "USB disk not found.";
                case 0xF6: return "USB is not supported.";
                case 0xF7: return "Wrong area type.";
                case 0xF8: return "The screen is already added; delete it first.";
                case 0xF9: return "The area's file was not found.";
                case 0xFA: return "No such area.";
                case 0xFB: return "No such program.";
                case 0xFC: return "No such screen; add it first.";
                case 0xFD: return "A send to this screen is under way.";
                case 0xFF: return "Other error.";
                default: return string.Format("Unknown error code {0} (0x{0:X}).", code);
            }
        }
    }
}
