/*
 * Connects VFDvdFramework to the remote test application through the Agilent.Infiniium.AppFW
 * remote library. Connect uses the outer object for remoting, starting the application and
 * logging, then attaches message events. It sets the outer connected flag only at the very end.
 */
using System;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFDvdFramework
    {
        internal sealed partial class VFAgilentDvdFramework
        {
            /// <summary>
            /// Keeps the outer framework object; Connect works through its remoting, logging and
            /// m_Connected flag.
            /// </summary>
            public VFAgilentDvdFramework(VFDvdFramework dvdFramework)
            {
                m_DvdFramework = dvdFramework;
            }

            /// <summary>
            /// Connects to the application over .NET Remoting once the scope's VISA connection is
            /// open, starting the application when it is not running, and has its prompts sent to
            /// OnUserMessage.
            /// </summary>
            public void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
            {
                // Because of short-circuiting, IsCorrectAppRunning is checked only after remoting
                // succeeds. If either step fails, the application is started and the pair is tried
                // exactly once more.
                if (!m_DvdFramework.TryConnectDotNetRemoting() || !IsCorrectAppRunning())
                {
                    m_DvdFramework.StartApplication();
                    if (!m_DvdFramework.TryConnectDotNetRemoting() || !IsCorrectAppRunning())
                    {
                        // On the second failure m_RemoteTester is left null, and the exception
                        // leaves m_Connected as it was.
                        m_RemoteTester = null;
                        throw new VFInstrumentConnectionException("Could not connect to " + m_DvdFramework.GetApplicationName(m_DvdFramework.Model) + " on the scope " + m_DvdFramework.m_IPAddress + ".");
                    }
                }
                // The log line reads the application name and version from the connected tester.
                m_DvdFramework.Log(VFLogSeverityTypeE.Info, "Connected to " + m_RemoteTester.ApplicationName + " " + m_RemoteTester.ApplicationVersion + " on the scope " + m_DvdFramework.m_IPAddress + ".");
                m_DvdFramework.CheckIfVersionIsTested();

                // Simple and data-input messages share one handler, and both are attached before
                // redirection to the client is turned on.
                m_EventSink = new Agilent.Infiniium.AppFW.Remote.Advanced.AteEventSink(m_RemoteTester);
                m_EventSink.SimpleMessageEvent += OnUserMessageInternal;
                m_EventSink.DataInputMessageEvent += OnUserMessageInternal;
                m_EventSink.RedirectMessagesToClient = true;
                // Set last, so it is true only when every earlier step returned without throwing.
                m_DvdFramework.m_Connected = true;
            }
        }
    }
}
