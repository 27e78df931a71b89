/*
 * Listens on Address and Port with a background thread that accepts clients and starts one
 * background reader thread per client. Each non-empty trimmed line a client sends raises PhoneIn
 * with that line and the client's endpoint, on that client's reader thread. The connected clients
 * list is shared by these threads and guarded by locking it. stop clears the listener field before
 * closing the listener and all clients, which ends the accept loop, and wait joins that loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Taldaria.HardBridge;
using Taldaria.Misc;

namespace Taldaria.Device
{
    /// <summary>
    /// 手机端来电服务：客户端每发一行即一个来电号码
    /// </summary>
    public class AppServer
    {
        public static readonly AppServer DEFAULT = new AppServer();

        private TcpListener _listener;
        private Thread _thread;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public event EventHandler<PropChangeArgs> PhoneIn;

        /// <summary>
        /// 空或 "0.0.0.0" 为所有地址
        /// </summary>
        public string Address { get; set; }

        public int Port { get; set; }

        public bool IsRunning
        {
            // Running is judged by the listener field alone, which stop clears before stopping the
            // listener.
            get { return _listener != null; }
        }

        public AppServer()
        {
            Address = "";
        }

        public void start()
        {
            if (IsRunning)
            {
                return;
            }
            // An empty Address listens on every interface; other text goes through
            // IPAddress.Parse, and start throws if parsing or Start fails.
            IPAddress ip = Address.Length == 0 ? IPAddress.Any : IPAddress.Parse(Address);
            TcpListener l = new TcpListener(ip, Port);
            l.Start();
            _listener = l;
            // The listener is handed to the thread so accept can later tell whether it is still
            // the current one.
            _thread = new Thread(() => accept(l));
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void stop()
        {
            TcpListener l = _listener;
            // Clearing the field first lets accept treat the exception from Stop as shutdown and
            // skip logging it.
            _listener = null;
            if (l != null)
            {
                l.Stop();
            }
            lock (_clients)
            {
                // Closing a client makes its blocked reader fail, so that reader thread ends too.
                foreach (TcpClient c in _clients)
                {
                    c.Close();
                }
                _clients.Clear();
            }
        }

        /// <summary>
        /// 等待接收线程结束
        /// </summary>
        public void wait()
        {
            Thread t = _thread;
            if (t != null)
            {
                // Blocks until the accept loop ends, which happens only when its listener throws.
                t.Join();
            }
        }

        /// <summary>
        /// 已连接客户端的 "地址:端口"
        /// </summary>
        public List<string> getClientList()
        {
            List<string> l = new List<string>();
            lock (_clients)
            {
                foreach (TcpClient c in _clients)
                {
                    l.Add(c.Client.RemoteEndPoint.ToString());
                }
            }
            return l;
        }

        private void accept(TcpListener l)
        {
            try
            {
                // Runs until AcceptTcpClient throws, normally because stop closed the listener.
                while (true)
                {
                    TcpClient c = l.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(c);
                    }
                    Thread t = new Thread(() => read(c));
                    t.IsBackground = true;
                    t.Start();
                }
            }
            catch (Exception e)
            {
                // Logs only when this listener is still current, so a failure caused by stop or by
                // a newer start stays silent.
                if (_listener == l)
                {
                    Exp.Log("AppServer: " + e.Message);
                }
            }
        }

        private void read(TcpClient c)
        {
            // Captured once and passed as the source of every number from this client.
            string from = c.Client.RemoteEndPoint.ToString();
            try
            {
                StreamReader rdr = new StreamReader(c.GetStream(), Encoding.UTF8);
                string line;
                while ((line = rdr.ReadLine()) != null)
                {
                    line = line.Trim();
                    // The handler is copied before the check so an unsubscribe in between cannot
                    // leave a null to call.
                    EventHandler<PropChangeArgs> h = PhoneIn;
                    if (line.Length > 0 && h != null)
                    {
                        // Runs on this client's reader thread, so handlers that touch UI must
                        // marshal themselves.
                        h(this, new PropChangeArgs(line, from));
                    }
                }
            }
            catch (Exception)
            {
                // 连接断开或服务停止
            }
            // Reached on end of stream or on error; the client is then forgotten and closed.
            lock (_clients)
            {
                _clients.Remove(c);
            }
            c.Close();
        }
    }
}
