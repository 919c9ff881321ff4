/*
 * Runs LEDEngine as a Windows service named App.Name. SvcManager starts when the service starts
 * and stops when the service stops.
 */
using System.ServiceProcess;

namespace LEDEngine
{
    /// <summary>
    /// Windows 服务 (LEDEngine.exe -S)
    /// </summary>
    public class WindowsService : ServiceBase
    {
        public WindowsService()
        {
            this.ServiceName = App.Name;
        }

        protected override void OnStart(string[] args)
        {
            SvcManager.Start();
        }

        protected override void OnStop()
        {
            SvcManager.Stop();
        }
    }
}
