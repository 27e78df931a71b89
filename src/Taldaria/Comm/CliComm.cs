using System;
using System.IO;
using System.Net.Sockets;
using Taldaria.Misc;

namespace Taldaria.Comm
{
    /// <summary>
    /// One TCP connection to the application server. Calls are serialised: each writes one
    /// package and reads one back.
    /// </summary>
    public class CliComm
    {
        private TcpClient _client;
        private NetworkStream _stream;
        private readonly object _lock = new object();

        public void Connect(string addr, int port)
        {
            Close();
            _client = new TcpClient(addr, port);
            _stream = _client.GetStream();
        }

        public void Close()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        /// <summary>
        /// A failure on the server comes back as the object "exception" and is thrown as Exp.
        /// </summary>
        public TrPackage callTran(TrPackage pk)
        {
            TrPackage r;
            lock (_lock)
            {
                Exp.assertNotNull(_stream, "未连接服务器");
                TrPackage.Write(_stream, pk);
                r = TrPackage.Read(_stream);
            }
            object err = r.getObject("exception");
            if (err != null)
            {
                throw new Exp(err.ToString());
            }
            return r;
        }

        public void downloadFile(string type, string name, string localPath)
        {
            TrPackage pk = new TrPackage("system", "download_file");
            pk.addObject("type", type);
            pk.addObject("name", name);
            File.WriteAllBytes(localPath, (byte[])callTran(pk).getObject("data"));
        }

        public void uploadFile(string type, string localPath)
        {
            TrPackage pk = new TrPackage("system", "upload_file");
            pk.addObject("type", type);
            // The program's paths use '\', which Path.GetFileName does not split on here.
            pk.addObject("name", localPath.Substring(localPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
            pk.addObject("data", File.ReadAllBytes(localPath));
            callTran(pk);
        }
    }
}
