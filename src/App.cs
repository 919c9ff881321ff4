/*
 * Starts the LEDEngine process either as a Windows service or as a desktop window, depending on a
 * "-S" command-line switch, after adding trace file listeners under the app name. It also exposes
 * a net.tcp address for the StoreEngine endpoint, built from the IP in an XML server configuration
 * one folder above the assembly's folder, with a fallback to localhost when that lookup fails. The
 * address is computed on first access and kept in a static field.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;
using RendaDex.Media.Constant;
using RendaDex.Media.Serialization;

namespace LEDEngine
{
    /// <summary>
    /// Application
    /// </summary>
    static class App
    {
        /// <summary>欲偵測的執行檔</summary>
        public const string Name = "LEDEngine";

        /// <summary>取得版本號碼</summary>
        public static string Ver { get { return Common.Version; } }

        #region -> Static Cach Reference

        /// <summary>StoreEngine位置</summary>
        private static string pStoreEngine = null;

        #endregion ########################


        #region -> Static Reference

        /// <summary>取得StoreEngine位置</summary>
        public static string StoreEngine
        {
            get
            {
                if (pStoreEngine == null)
                {
                    try
                    {
                        var directoryInfo = new System.IO.DirectoryInfo(FileHelper.AssemblyFolder);
                        // The configuration sits in App_data under the parent of the assembly
                        // folder, so an assembly folder of C:\Srv\bin gives
                        // C:\Srv\App_data\serverconfiguration.xml.
                        string strConfig = System.IO.Path.Combine(directoryInfo.Parent.FullName, @"App_data\serverconfiguration.xml");
                        if (!System.IO.File.Exists(strConfig)) throw new ExSys("Not found ServerConfiguration.xml.({0}", strConfig);

                        var config = ConfigurationHelper<ServerConfiguration>.LoadByXMLPath(strConfig);
                        // Port 30091 and the /LEDEngine path are fixed; only the host comes from
                        // the configuration.
                        pStoreEngine = $"net.tcp://{config.IP}:30091/LEDEngine";
                    }
                    catch
                    {
                        // Any failure, including the missing-file exception above, yields the
                        // localhost address, which is cached like a successful result, so later
                        // calls never retry the file.
                        pStoreEngine = "net.tcp://localhost:30091/LEDEngine";
                    }
                }
                return pStoreEngine;
            }
        }

        #endregion ########################


        /// <summary>
        /// Main entry point
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            NTrace.AddFileListeners(Name);
            bool bStartService = false;

            #region -> Analysis argument
            if (args != null)
            {
                foreach (string sArg in args)
                {
                    // Matching ignores case, so "-s" also selects service mode; every other
                    // argument is ignored.
                    if (sArg.ToUpper() == "-S")
                    {
                        bStartService = true;
                        break;
                    }
                }
            }
            #endregion ########################


            // Service mode hands control to the service control manager; otherwise a WinForms
            // message loop runs until the main window closes.
            if (bStartService) ServiceBase.Run(new WindowsService());
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new WindowsApplication());
            }
        }
    }
}
