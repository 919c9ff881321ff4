using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace LEDEngine.Tests
{
    /// <summary>The two starts of LEDEngine.exe, as the README runs them; the host is at App_data's 127.0.0.1.</summary>
    public class StartTests
    {
        private static readonly string Log = Path.Combine(Host.ProgramFolder, "LEDEngine.log");

        private static Process Start(string arguments)
        {
            var info = new ProcessStartInfo("mono", arguments) { UseShellExecute = false };
            // MONO_IOMAP=all lets mono resolve paths whose case or separators differ from the
            // files on disk.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static string LogSince(long offset)
        {
            // FileShare.ReadWrite allows reading while the running process still holds the log
            // open for writing. The seek skips lines from earlier runs.
            using (var reader = new StreamReader(new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Window_StartsTheHost()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")), "run under xvfb-run, as the README does");
            // The current length marks where this run's lines begin, or 0 when there is no log
            // yet.
            long offset = File.Exists(Log) ? new FileInfo(Log).Length : 0;
            using (var process = Start("\"" + Path.Combine(Host.ProgramFolder, "LEDEngine.exe") + "\""))
            {
                try
                {
                    Assert.NotNull(Host.WaitForServerTime("127.0.0.1", process));
                    Assert.Matches(@"\[LEDEngine\] LEDEngine v[\d.]+ started\.", LogSince(offset));
                }
                finally
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }

        [Fact]
        public void Service_StartsAndStopsTheHost()
        {
            long offset = File.Exists(Log) ? new FileInfo(Log).Length : 0;
            var lockFile = Path.GetTempFileName();
            // Deleting the new temp file leaves an unused path for mono-service's lock file.
            File.Delete(lockFile);
            using (var process = Start("/usr/lib/mono/4.5/mono-service.exe -l:" + lockFile + " \""
                + Path.Combine(Host.ProgramFolder, "LEDEngine.exe") + "\" -S"))
            {
                try
                {
                    Assert.NotNull(Host.WaitForServerTime("127.0.0.1", process));
                }
                finally
                {
                    // The test expects SIGTERM to stop the service cleanly within 30 s, leaving
                    // the stopping and stopped lines in the log.
                    Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                    Assert.True(process.WaitForExit(30000));
                }
            }
            Assert.Matches(@"started\.[\s\S]*is stopping\.\.\.[\s\S]*stopped\.", LogSince(offset));
        }

        [Fact]
        public void Start_FailsWhileThePortIsTaken_AndTriesAgainOnceItIsFree()
        {
            // Port 30091 is the one Host.Client dials. Holding it makes Start throw, and the
            // second Start after release shows that a failed start leaves SvcManager able to start
            // again.
            var taken = new TcpListener(IPAddress.Loopback, 30091);
            taken.Start();
            try
            {
                Assert.ThrowsAny<Exception>(() => SvcManager.Start());
            }
            finally
            {
                taken.Stop();
            }
            SvcManager.Start();
            try
            {
                Assert.NotNull(Host.Client("localhost").ServerTime());
            }
            finally
            {
                SvcManager.Stop();
            }
        }
    }
}
