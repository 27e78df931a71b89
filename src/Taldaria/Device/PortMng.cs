/*
 * Generic registry of line ports by name, with raise as every port's callback, so PhoneIn fires on
 * each port's reading thread. getPort creates and caches a port on first request, but only if the
 * name is a present serial port or an existing file. Devices lists a port for each available name,
 * BoundDevs the cached ones now bound, and Close unbinds every cached port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Taldaria.HardBridge;

namespace Taldaria.Device
{
    /// <summary>
    /// 端口管理：按名字保存端口对象，端口读到号码时触发 PhoneIn（在读线程中）
    /// </summary>
    public abstract class PortMng<T> where T : LinePort
    {
        private readonly Dictionary<string, T> _ports = new Dictionary<string, T>();

        public event EventHandler<PropChangeArgs> PhoneIn;

        protected abstract T newPort(string name);

        protected void raise(PropChangeArgs args)
        {
            EventHandler<PropChangeArgs> h = PhoneIn;
            if (h != null)
            {
                h(this, args);
            }
        }

        public List<T> Devices
        {
            get
            {
                List<T> l = new List<T>();
                foreach (string name in LinePort.portNames())
                {
                    // Goes through getPort, so listing also caches a port object for each
                    // available name.
                    l.Add(getPort(name));
                }
                return l;
            }
        }

        public List<T> BoundDevs
        {
            get
            {
                List<T> l = new List<T>();
                foreach (T p in _ports.Values)
                {
                    if (p.Bound)
                    {
                        l.Add(p);
                    }
                }
                return l;
            }
        }

        /// <summary>
        /// 没有这个端口返回 null；路径名只要文件存在即可
        /// </summary>
        public T getPort(string name)
        {
            T p;
            if (_ports.TryGetValue(name, out p))
            {
                return p;
            }
            bool exists = name.StartsWith("/") ? File.Exists(name) : LinePort.portNames().Contains(name);
            if (!exists)
            {
                return null;
            }
            p = newPort(name);
            // A cached port is returned even if its device later disappears.
            _ports[name] = p;
            return p;
        }

        public void Close()
        {
            foreach (T p in _ports.Values)
            {
                // Unbinding a port that is not bound does nothing.
                p.Bound = false;
            }
        }
    }
}
