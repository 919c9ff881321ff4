/*
 * Declares the WCF service contract that remote clients call on the engine's endpoint. Apart from
 * ServerTime, each operation takes a screen description as an XML string, returns success as a
 * bool and passes detail text back through the out message parameter.
 */
using RendaDex.Media.Constant;
using System.Collections.Generic;
using System.ServiceModel;

namespace LEDEngine
{
    [ServiceContract()]
    public interface ILEDEngineContract
    {
        [OperationContract()]
        string ServerTime();
        [OperationContract()]
        bool AddProgram(string ledXml, string programXml, List<program_File_content> contents, out string message);
        [OperationContract()]
        bool GetScreenStatus(string ledXml, out string message);
        [OperationContract()]
        bool SendScreenInfo(string ledXml, out string message);
        [OperationContract()]
        bool PowerOn(string ledXml, out string message);
        [OperationContract()]
        bool PowerOff(string ledXml, out string message);
        [OperationContract()]
        bool ResizeTime(string ledXml, out string message);
        [OperationContract()]
        bool SetScreenTimerPowerOnOff(string ledXml, string timerPower, out string message);
        [OperationContract()]
        bool SetScreenCancelTimerPowerOnOff(string ledXml, out string message);
    }
}
