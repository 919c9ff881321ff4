/*
 * Owns one process-wide ServiceHost that exposes LEDEngineContract through the ILEDEngineContract
 * endpoint over NetTcpBinding at App.StoreEngine. Start does nothing while a host exists.
 * Otherwise it calls LED_Yangbang.Initialize, then builds and opens the host. Stop works in
 * reverse: it calls LED_Yangbang.Uninitialize before closing the host, then clears the field so
 * Start can run again.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using RendaDex.Media.Constant;
using LEDEngine;
namespace LEDEngine
{
    public static class SvcManager
    {
        /// <summary>
        /// Null until Start opens a host, and null again after Stop or a failed Start, so the field
        /// doubles as the running flag.
        /// </summary>
        private static System.ServiceModel.ServiceHost SvcServer;

        public static void Start()
        {
            if (SvcManager.SvcServer == null)
            {
                try
                {
                    LED_Yangbang.Initialize(IntPtr.Zero, null);
                    NTrace.LogAppMessage("LEDEngine", "LEDEngine v{0} is starting...", new object[] { App.Ver });
                    SvcManager.SvcServer = new ServiceHost(typeof(LEDEngineContract));
                    SvcManager.SvcServer.Description.Name = "LEDEngine";
                    // Security is turned off, and every size and reader quota is raised to
                    // int.MaxValue. This lifts the binding's default limits on message size and
                    // XML shape, which large AddProgram payloads could otherwise exceed.
                    System.ServiceModel.NetTcpBinding tcpBinding = new System.ServiceModel.NetTcpBinding();
                    tcpBinding.Security.Mode = System.ServiceModel.SecurityMode.None;
                    tcpBinding.MaxBufferPoolSize = int.MaxValue;
                    tcpBinding.MaxReceivedMessageSize = int.MaxValue;
                    tcpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                    tcpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                    tcpBinding.ReaderQuotas.MaxDepth = int.MaxValue;
                    tcpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
                    tcpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

                    SvcManager.SvcServer.AddServiceEndpoint(typeof(ILEDEngineContract), tcpBinding, App.StoreEngine);

                    // Faults sent to clients include exception details whether or not the host
                    // already has a debug behavior. Adding a second behavior of the same type
                    // would throw, hence the lookup.
                    ServiceDebugBehavior debug = SvcManager.SvcServer.Description.Behaviors.Find<ServiceDebugBehavior>();
                    if (debug == null)
                    {
                        ServiceDebugBehavior newDebug = new ServiceDebugBehavior();
                        newDebug.IncludeExceptionDetailInFaults = true;
                        SvcManager.SvcServer.Description.Behaviors.Add(newDebug);
                    }
                    else
                    {
                        SvcManager.SvcServer.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
                    }
                    // Open comes last, because the endpoint and behaviors must be on the
                    // Description before the host opens.
                    SvcManager.SvcServer.Open();
                    NTrace.LogAppMessage("LEDEngine", "LEDEngine v{0} started.", new object[] { App.Ver });
                }
                catch (Exception e)
                {
                    NTrace.LogError(e);
                    // A host that did not open is not kept, so a later Start tries again; the caller learns of the failure.
                    if (SvcManager.SvcServer != null) SvcManager.SvcServer.Abort();
                    SvcManager.SvcServer = null;
                    throw;
                }
            }
        }

        public static void Stop()
        {
            if (SvcManager.SvcServer != null)
            {
                // Records whether Uninitialize or Close threw, so the finally block can fall back
                // to Abort, which tears the host down without a graceful close.
                bool aborted = false;
                try
                {
                    // Uninitialize runs before Close. If it throws, Close is skipped and the host
                    // is aborted instead.
                    LED_Yangbang.Uninitialize();
                    NTrace.LogAppMessage("LEDEngine", "LEDEngine v{0} is stopping...", new object[] { App.Ver });
                    SvcManager.SvcServer.Close();
                    NTrace.LogAppMessage("LEDEngine", "LEDEngine v{0} stopped.", new object[] { App.Ver });
                }
                catch (Exception e)
                {
                    aborted = true;
                    NTrace.LogError(e);
                }
                finally
                {
                    try
                    {
                        if (aborted)
                        {
                            SvcManager.SvcServer.Abort();
                            NTrace.LogAppMessage("LEDEngine", "LEDEngine v{0} stopped.", new object[] { App.Ver });
                        }
                    }
                    catch (Exception e)
                    {
                        NTrace.LogError(e);
                    }
                }
                // The field is cleared whatever happened above, so a later Start builds a fresh
                // host.
                SvcManager.SvcServer = null;
            }
        }
    }



}
