/*
 * Drives incoming-call handling: an app server that reads a phone number per TCP line and raises
 * PhoneIn, a modem port that picks numbers out of caller-ID text, the main form recording a call
 * while a dialog is open, and the settings that bind modem ports and start the app server. Tests
 * that touch process-wide defaults release what they started, bound or created in finally blocks,
 * so later tests in the shared collection start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Device;
using Taldaria.HardBridge;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Classes in the xUnit collection named server share one ServerFixture and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection("server")]
    public class CallTests
    {
        public CallTests(ServerFixture fx)
        {
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped at
        /// once so the server under test can bind that port.
        /// </summary>
        private static int freePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void AppServerTakesANumberAndListsTheApp()
        {
            AppServer server = new AppServer();
            server.Address = "127.0.0.1";
            server.Port = freePort();
            List<PropChangeArgs> calls = new List<PropChangeArgs>();
            server.PhoneIn += (s, e) => { lock (calls) { calls.Add(e); } };
            server.start();
            try
            {
                using (TcpClient app = new TcpClient("127.0.0.1", server.Port))
                {
                    StreamWriter w = new StreamWriter(app.GetStream());
                    w.WriteLine("13800001111");
                    w.Flush();
                    // Polls up to 50 times at 100 ms, about five seconds, before asserting.
                    for (int i = 0; i < 50 && calls.Count == 0; i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Equal("13800001111", calls[0].Phone);
                    Assert.Equal(new[] { "127.0.0.1:" + ((IPEndPoint)app.Client.LocalEndPoint).Port }, server.getClientList().ToArray());
                }
            }
            finally
            {
                server.stop();
            }
        }

        [Fact]
        public void ModemPortReadsTheCallerIdLine()
        {
            List<string> numbers = new List<string>();
            ModemPort port = new ModemPort("/dev/ttyUSB9", a => numbers.Add(a.Phone));
            // Of these lines only the NMBR line carrying digits yields a number; RING, the blank
            // line, DATE and the NMBR line without digits give none.
            port.ReadLines(new StringReader("RING\r\n\r\nDATE = 1214\r\nNMBR = 13800001111\r\nNMBR = P\r\n"));
            Assert.Equal(new[] { "13800001111" }, numbers.ToArray());
        }

        [Fact]
        public void CallIsRecordedWithoutAWindowWhileADialogRuns()
        {
            FormMain main = new FormMain();
            main.DialogRunning = true;
            PhoneMsg msg = new PhoneMsg();
            msg._args = new PropChangeArgs("13900000077", "/dev/ttyUSB0");
            main.procPhoneMsg(msg);
            // Reads the called table back from the server; its first row must be the call just
            // recorded.
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage("called", "query"));
            DataRow newest = r.TranDataSet.Tables["called"].Rows[0];
            Assert.Equal("13900000077", newest["phone"]);
            Assert.Equal("/dev/ttyUSB0", newest["line"]);
        }

        [Fact]
        public void PnlPortSavesTheBoundPort()
        {
            // A port listed as serial; one named by a /dev path is read as a file.
            string dev = "/dev/ttyUSB9";
            // The file is created only if absent, and made records that so the finally block
            // deletes only what this test created.
            bool made = !File.Exists(dev);
            if (made)
            {
                File.WriteAllText(dev, "");
            }
            ModemPort port = ModemMng.DEFAULT.getPort(dev);
            PnlPort pnl = new PnlPort();
            try
            {
                port.Bound = true;
                pnl.refreshDev();
                // The private _bChanged flag is set by reflection because nothing is edited
                // through the panel before Save.
                typeof(PnlPort).GetField("_bChanged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pnl, true);
                pnl.Save();
                List<string> saved = new List<string>();
                foreach (XmlConfig c in ClientConfig.DEFAULT.getXmlConfigs(ClientConfig.CFG_MODEMDS, ClientConfig.CFG_PORT))
                {
                    saved.Add(c.getConfig(".name"));
                }
                Assert.Equal(new[] { dev }, saved.ToArray());
            }
            finally
            {
                port.Bound = false;
                if (made)
                {
                    File.Delete(dev);
                }
            }
        }

        [Fact]
        public void PortsBindAllOrNothing()
        {
            string dev = Path.GetTempFileName();
            ClientConfig cfg = ClientConfig.DEFAULT;
            // initPorts is private and is invoked by reflection; its result tells whether the
            // listed ports were bound.
            MethodInfo initPorts = typeof(ClientConfig).GetMethod("initPorts", BindingFlags.NonPublic | BindingFlags.Instance);
            XmlConfigs ports = cfg.newConfigs(ClientConfig.CFG_MODEMDS, ClientConfig.CFG_PORT);
            try
            {
                ports.RemoveAll();
                Assert.False((bool)initPorts.Invoke(cfg, null));
                ports.NewChild().setConfig(".name", dev);
                ports.NewChild().setConfig(".name", "/dev/no_such_port");
                // One existing path plus one missing path fails as a whole, and the existing port
                // is left unbound rather than bound on its own.
                Assert.False((bool)initPorts.Invoke(cfg, null));
                Assert.False(ModemMng.DEFAULT.getPort(dev).Bound);
                ports.RemoveAll();
                ports.NewChild().setConfig(".name", dev);
                Assert.True((bool)initPorts.Invoke(cfg, null));
                Assert.True(ModemMng.DEFAULT.getPort(dev).Bound);
            }
            finally
            {
                ModemMng.DEFAULT.getPort(dev).Bound = false;
                ports.RemoveAll();
                File.Delete(dev);
            }
        }

        [Fact]
        public void WifiStartsOnlyWhenEnabledAndDefaultsItsPort()
        {
            ClientConfig cfg = ClientConfig.DEFAULT;
            cfg.setConfig(ClientConfig.CFG_WIFI_ADDR, "127.0.0.1");
            cfg.setConfig(ClientConfig.CFG_WIFI_PORT, "");
            cfg.setConfig(ClientConfig.CFG_WIFI_ENABLE, "TRUE");
            cfg.initWifi();
            // The enable flag is matched case-sensitively: TRUE in upper case leaves the app
            // server stopped.
            Assert.False(AppServer.DEFAULT.IsRunning);
            cfg.setConfig(ClientConfig.CFG_WIFI_ENABLE, "true");
            cfg.initWifi();
            try
            {
                Assert.True(AppServer.DEFAULT.IsRunning);
                // initWifi fills the empty port setting with the default text and starts the
                // server on the matching port value.
                Assert.Equal(ClientConfig.CFG_DEF_WIFI_PORT, cfg.getConfig(ClientConfig.CFG_WIFI_PORT));
                Assert.Equal(ClientConfig.CFG_DEF_WIFI_PORT_SHORT, AppServer.DEFAULT.Port);
            }
            finally
            {
                AppServer.DEFAULT.stop();
                cfg.setConfig(ClientConfig.CFG_WIFI_ENABLE, "false");
            }
        }
    }
}
