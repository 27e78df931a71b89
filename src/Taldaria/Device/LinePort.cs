/*
 * Abstract caller-ID reader: setting Bound true opens the named device and starts a background
 * thread that reads ASCII lines until the stream ends or fails. Subclasses decide which lines hold
 * a number through getNumber and may send an InitCmd after a serial port opens. Each number found
 * calls the callback given at construction with the number and the port name, on the reading
 * thread. Names starting with "/" are opened read-only as files, all others as serial ports at
 * 9600 baud.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Taldaria.HardBridge;
using Taldaria.Misc;

namespace Taldaria.Device
{
    /// <summary>
    /// 按行读取来电号码的端口。/dev 等路径按文件打开（Mono 的 SerialPort 打不开伪终端），
    /// 其余用 SerialPort 9600。
    /// </summary>
    public abstract class LinePort
    {
        private readonly Action<PropChangeArgs> _onPhone;
        /// <summary>
        /// Either the FileStream or the SerialPort; non-null means bound.
        /// </summary>
        private IDisposable _dev;
        private Thread _thread;

        protected LinePort(string name, Action<PropChangeArgs> onPhone)
        {
            Name = name;
            _onPhone = onPhone;
        }

        public string Name { get; private set; }

        public bool Bound
        {
            get { return _dev != null; }
            set
            {
                // Setting the current value again does nothing.
                if (value == Bound)
                {
                    return;
                }
                if (value)
                {
                    open();
                }
                else
                {
                    // The field is cleared before disposing so run sees its read error as caused
                    // by unbinding and doesn't log it.
                    IDisposable dev = _dev;
                    _dev = null;
                    dev.Dispose();
                    // 关闭不会唤醒阻塞在终端上的读
                    _thread.Abort();
                }
            }
        }

        /// <summary>
        /// 从行中取号码，不是号码行返回 null
        /// </summary>
        protected abstract string getNumber(string line);

        /// <summary>
        /// 打开串口后发送的命令，null 不发
        /// </summary>
        protected virtual string InitCmd
        {
            get { return null; }
        }

        /// <summary>
        /// 读到结束为止，每个号码触发一次来电
        /// </summary>
        public void ReadLines(TextReader rdr)
        {
            string line;
            while ((line = rdr.ReadLine()) != null)
            {
                // Null or empty results are skipped, so a subclass rejects a line by returning
                // null.
                string num = getNumber(line.Trim());
                if (!string.IsNullOrEmpty(num))
                {
                    _onPhone(new PropChangeArgs(num, Name));
                }
            }
        }

        private void open()
        {
            Stream s;
            if (Name.StartsWith("/"))
            {
                // If the FileStream or the Open call throws, _dev stays null and the port stays
                // unbound; FileShare.ReadWrite lets other processes keep writing to the same path.
                FileStream fs = new FileStream(Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _dev = fs;
                s = fs;
            }
            else
            {
                SerialPort sp = new SerialPort(Name, 9600);
                sp.Open();
                _dev = sp;
                // Sent right after opening, before the reading thread starts.
                if (InitCmd != null)
                {
                    sp.Write(InitCmd);
                }
                s = sp.BaseStream;
            }
            // The thread keeps this device so run can compare it with _dev after a failure.
            IDisposable dev = _dev;
            _thread = new Thread(() => run(s, dev));
            _thread.IsBackground = true;
            _thread.Start();
        }

        private void run(Stream s, IDisposable dev)
        {
            try
            {
                ReadLines(new StreamReader(s, Encoding.ASCII));
            }
            catch (Exception e)
            {
                // 解除绑定时读线程因关闭而出错，不记
                if (_dev == dev)
                {
                    Exp.Log(Name + ": " + e.Message);
                }
            }
        }

        /// <summary>
        /// 可用端口名：串口名加上已有的 /dev/ttyUSB*、/dev/ttyACM*
        /// </summary>
        internal static List<string> portNames()
        {
            // Paths under /dev are added only if not already listed; without a /dev directory only
            // the serial names are returned.
            List<string> names = new List<string>(SerialPort.GetPortNames());
            if (Directory.Exists("/dev"))
            {
                foreach (string pat in new string[] { "ttyUSB*", "ttyACM*" })
                {
                    foreach (string f in Directory.GetFiles("/dev", pat))
                    {
                        if (!names.Contains(f))
                        {
                            names.Add(f);
                        }
                    }
                }
            }
            return names;
        }
    }
}
