using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using LEDEngine;

namespace LEDEngine.Tests
{
    /// <summary>A WCF client of LEDEngine, as its callers join it.</summary>
    static class Host
    {
        public static ILEDEngineContract Client(string host)
        {
            return new ChannelFactory<ILEDEngineContract>(new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":30091/LEDEngine").CreateChannel();
        }

        /// <summary>ServerTime from the host, once it answers within 30 s.</summary>
        public static string WaitForServerTime(string host, Process process)
        {
            for (var until = DateTime.Now.AddSeconds(30); DateTime.Now < until && !process.HasExited; Thread.Sleep(500))
            {
                try { return Client(host).ServerTime(); }
                catch (Exception) { }   // not listening yet
            }
            return null;
        }

        /// <summary>src/bin, where the README's build puts LEDEngine.exe.</summary>
        public static string ProgramFolder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "src", "LEDEngine.csproj"))) dir = dir.Parent;
                return Path.Combine(dir.FullName, "src", "bin");
            }
        }
    }
}
