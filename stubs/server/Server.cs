// Part of the stand-in for the application server: the TCP loop and the dispatch of calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// What the server knows of one connection.
    /// </summary>
    public class Session
    {
        public string User;
    }

    public delegate void Handler(Session ses, TrPackage req, TrPackage rep);

    /// <summary>
    /// Listens on 127.0.0.1; each connection reads a package, handles it and writes the reply.
    /// A handler is found by "tran/fun", else by fun code for a tran listed in sys_user_tran.
    /// </summary>
    public class Server
    {
        private Store _store;
        private TcpListener _listener;
        private List<TcpClient> _clients = new List<TcpClient>();

        public Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>();
        public Dictionary<string, Handler> Generic = new Dictionary<string, Handler>();

        public Server(string dataDir)
        {
            _store = new Store(dataDir);
            new SystemTran(_store).Register(this);
            new GenericTran(_store).Register(this);
            new OrderTran(_store).Register(this);
            new InvTran(_store).Register(this);
            new StatTran(_store).Register(this);
            new CashTran(_store).Register(this);
        }

        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient c in _clients)
                {
                    c.Close();
                }
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient c = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(c);
                    }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // 监听已停止
            }
        }

        private void Serve(TcpClient c)
        {
            Session ses = new Session();
            try
            {
                NetworkStream ns = c.GetStream();
                while (true)
                {
                    TrPackage req = TrPackage.Read(ns);
                    TrPackage.Write(ns, Handle(ses, req));
                }
            }
            catch (Exception)
            {
                // 客户端断开
            }
            lock (_clients)
            {
                _clients.Remove(c);
            }
            c.Close();
        }

        private TrPackage Handle(Session ses, TrPackage req)
        {
            TrPackage rep = new TrPackage(req.TranCode, req.FunCode);
            lock (_store.Ds)
            {
                try
                {
                    bool open = req.TranCode == "system" && (req.FunCode == "login" || req.FunCode == "ping");
                    if (!open && ses.User == null)
                    {
                        throw new Exception("未登录");
                    }
                    FindHandler(req)(ses, req, rep);
                }
                catch (Exception ex)
                {
                    _store.Ds.RejectChanges();
                    rep = new TrPackage(req.TranCode, req.FunCode);
                    rep.addObject("exception", ex.Message);
                }
            }
            return rep;
        }

        private Handler FindHandler(TrPackage req)
        {
            Handler h;
            if (Handlers.TryGetValue(req.TranCode + "/" + req.FunCode, out h))
            {
                return h;
            }
            if (req.TranCode != null && _store.Table("sys_user_tran").Rows.Find(req.TranCode) != null
                && Generic.TryGetValue(req.FunCode ?? "", out h))
            {
                return h;
            }
            throw new Exception("未知交易[" + req.TranCode + "/" + req.FunCode + "]");
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = new Server(args[1]).Start(int.Parse(args[0]));
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
