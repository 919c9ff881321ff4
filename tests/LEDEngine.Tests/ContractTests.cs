/*
 * Drives each LEDEngine contract operation against a host started in the test process and checks
 * the result by reading back ScreenStatus.ini beside the test assembly. HostFixture starts
 * SvcManager once for the class and stops it afterwards, and every test shares its one channel.
 * Each test sends the same 128×32 screen description, calls an operation and then calls Status.
 * Failures come back as false plus the out message, which the asserts print.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using RendaDex.Media.Constant;
using Xunit;

namespace LEDEngine.Tests
{
    /// <summary>The host that SvcManager opens in this process (localhost, as no App_data is beside the tests).</summary>
    public class HostFixture : IDisposable
    {
        public readonly ILEDEngineContract Client;

        /// <summary>
        /// CreateChannel only builds the proxy, so a host that failed to start shows up at the
        /// first call rather than here.
        /// </summary>
        public HostFixture()
        {
            SvcManager.Start();
            Client = Host.Client("localhost");
        }

        public void Dispose()
        {
            SvcManager.Stop();
        }
    }

    /// <summary>Each job through LEDEngineContract as the host serves it, read back from ScreenStatus.ini.</summary>
    public class ContractTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// Every screen setting is an XML attribute. The mistake test varies this string by
        /// replacing parts of it.
        /// </summary>
        private const string Led = "<LEDModel modeltype=\"BX_5E1\" ip=\"127.0.0.1\" remoteport=\"5005\" width=\"128\" height=\"32\""
            + " screentype=\"1\" pixelmode=\"2\" datada=\"0\" dataoe=\"0\" roworder=\"0\" />";
        private readonly ILEDEngineContract client;
        private string message;

        public ContractTests(HostFixture host)
        {
            client = host.Client;
        }

        private static string Program(string elements)
        {
            // The elements become text of the Xml child, so XElement escapes them, giving the
            // shape of LEDProgramModel with the program document in Xml.
            return new XElement("LEDProgramModel", new XElement("Xml", "<program>" + elements + "</program>")).ToString();
        }

        private bool AddProgram(string elements, params program_File_content[] files)
        {
            return client.AddProgram(Led, Program(elements), new List<program_File_content>(files), out message);
        }

        private string Status()
        {
            // Runs GetScreenStatus before the file is read, so asserts see the state after that
            // call and never a stale file.
            Assert.True(client.GetScreenStatus(Led, out message), message);
            return File.ReadAllText(Path.Combine(FileHelper.AssemblyFolder, "ScreenStatus.ini"));
        }

        [Fact]
        public void ServerTime_IsTheLocalTime()
        {
            var time = DateTime.ParseExact(client.ServerTime(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AddProgram_SendsOneAreaPerElement()
        {
            // Four elements give Area0 to Area3 in document order. The multitext content unescapes
            // to one<br/>two and is expected as two lines. The upload logo.bmp is expected to
            // serve src='Logo.bmp', so names are matched without regard to case.
            Assert.True(AddProgram(
                "<element type='singletext' left='0' top='0' width='128' height='16' content='Welcome' forecolor='green' movedirection='r2l'/>"
                + "<element type='multitext' left='0' top='16' width='64' height='16' content='one&lt;br/&gt;two' forecolor='yellow'/>"
                + "<element type='datetime' left='64' top='16' width='64' height='16' format='hh:mm:ss'/>"
                + "<element type='ledpicture' left='0' top='0' width='32' height='16'><item src='Logo.bmp'/></element>",
                new program_File_content("logo.bmp", new byte[70])), message);
            var status = Status();
            // The expected values are effect 4 for r2l, effect 2 without movedirection, and colour
            // 0x0000FF for the datetime element, which has no forecolor.
            Assert.Contains("[Area0]\nkind=text\nx=0\ny=0\nwidth=128\nheight=16\ncolor=0x00FF00\neffect=4\n", status);
            Assert.Contains("line1=Welcome\nlines=1\n", status);
            Assert.Contains("[Area1]\nkind=text\nx=0\ny=16\nwidth=64\nheight=16\ncolor=0x00FFFF\neffect=2\n", status);
            Assert.Contains("singleline=0\nfont=宋体\nfontsize=0\nline1=one\nline2=two\nlines=2\n", status);
            Assert.Contains("[Area2]\nkind=time\nx=64\ny=16\nwidth=64\nheight=16\ncolor=0x0000FF\n", status);
            Assert.Contains("date=0\ndatestyle=2\nweek=0\nweekstyle=2\ntime=1\ntimestyle=2\n", status);
            // The picture is expected under a .tmp.bmp name holding all 70 uploaded bytes, and $
            // makes Area3 the last section.
            Assert.Matches(@"\[Area3\]\nkind=text\nx=0\ny=0\nwidth=32\nheight=16\n[\s\S]*image=\w+\.tmp\.bmp\nimagebytes=70\n$", status);
        }

        [Fact]
        public void AddProgram_AppliesDefaultsToMissingAttributes()
        {
            Assert.True(AddProgram("<element type='singletext'/>"), message);
            // With only a type given, the area is expected at 0,0 with size 80×32, colour
            // 0x0000FF, effect 2 and speed 30.
            Assert.Contains("[Area0]\nkind=text\nx=0\ny=0\nwidth=80\nheight=32\ncolor=0x0000FF\neffect=2\nspeed=30\n", Status());
        }

        [Fact]
        public void AddProgram_PictureWithoutUpload_LeavesItsAreaEmpty()
        {
            Assert.True(AddProgram("<element type='ledpicture' left='0' top='0' width='32' height='16'><item src='missing.bmp'/></element>"
                + "<element type='singletext' left='32' top='0' width='96' height='16' content='Next'/>"), message);
            var status = Status();
            // The picture with no upload still takes Area0 as content=none, so the next element
            // stays Area1.
            Assert.Contains("[Area0]\nkind=text\nx=0\ny=0\nwidth=32\nheight=16\ncontent=none\n", status);
            Assert.Matches(@"\[Area1\]\nkind=text\nx=32\ny=0\nwidth=96\nheight=16\n[^\[]*line1=Next\n", status);
        }

        [Fact]
        public void AddProgram_UnknownElementType_TakesNoArea()
        {
            Assert.True(AddProgram("<element type='clock'/><element type='singletext' left='32' top='16' width='96' height='16' content='After'/>"), message);
            // The clock element gets no area, so the text becomes Area0, and $ makes it the only
            // area.
            Assert.Matches(@"\[Area0\]\nkind=text\nx=32\ny=16\nwidth=96\nheight=16\n[^\[]*line1=After\nlines=1\n$", Status());
        }

        [Fact]
        public void SendScreenInfo_LoadsTheParameters()
        {
            Assert.True(client.SendScreenInfo(Led, out message), message);
            Assert.Contains("[Parameters]\nloaded=1\ncontroltype=340\nwidth=128\nheight=32\nscreentype=1\npixelmode=2\n", Status());
        }

        [Fact]
        public void PowerOnAndOff_SetThePower()
        {
            Assert.True(client.PowerOn(Led, out message), message);
            Assert.Contains("power=on\n", Status());
            Assert.True(client.PowerOff(Led, out message), message);
            Assert.Contains("power=off\n", Status());
        }

        [Fact]
        public void ResizeTime_CorrectsTheClock()
        {
            Assert.True(client.ResizeTime(Led, out message), message);
            Assert.Contains("clock=" + DateTime.Now.ToString("yyyy-MM-dd HH:"), Status());
        }

        [Fact]
        public void TimerPower_IsSetAndCancelled()
        {
            // Three on-off pairs separated by |, then a flag. The pair 7:30 is expected back as
            // 07:30, while 255:255 pairs pass through unchanged.
            const string timer = "7:30-22:00|255:255-255:255|255:255-255:255|";
            Assert.True(client.SetScreenTimerPowerOnOff(Led, timer + "true", out message), message);
            Assert.Contains("timer=set\non1=07:30\noff1=22:00\non2=255:255\noff2=255:255\non3=255:255\noff3=255:255\n", Status());
            Assert.True(client.SetScreenCancelTimerPowerOnOff(Led, out message), message);
            Assert.Contains("timer=none\n", Status());

            // A false flag or an empty string is expected to cancel like
            // SetScreenCancelTimerPowerOnOff. The timer is set again first, so each case starts
            // from timer=set.
            foreach (var cancel in new[] { timer + "false", "" })
            {
                Assert.True(client.SetScreenTimerPowerOnOff(Led, timer + "true", out message), message);
                Assert.True(client.SetScreenTimerPowerOnOff(Led, cancel, out message), message);
                Assert.Contains("timer=none\n", Status());
            }
        }

        [Fact]
        public void Mistakes_ComeBackAsFalseWithAMessage()
        {
            Assert.False(client.PowerOn("", out message));
            Assert.Equal("parameter is null", message);
            Assert.False(client.AddProgram(Led, "", new List<program_File_content>(), out message));
            Assert.Equal("parameter is null", message);

            // An unknown modeltype and a missing width attribute each fail with a message naming
            // what was wrong.
            Assert.False(client.SendScreenInfo(Led.Replace("BX_5E1", "BX_NONE"), out message));
            Assert.Contains("BX_NONE", message);
            Assert.False(client.SendScreenInfo(Led.Replace(" width=\"128\"", ""), out message));
            Assert.Contains("width", message);

            // An area starting at x=100 with width 64 ends at 164, past the 128 columns, and the
            // expected message is the 0xFF text.
            Assert.False(AddProgram("<element type='singletext' left='100' width='64' height='16'/>"));
            Assert.Equal(LED_Yangbang.GetErrorMessage(0xFF), message);

            // The host still answers after these failures.
            Assert.NotNull(client.ServerTime());
        }
    }
}
