/*
 * Appends each message, stamped to the second, to <name>.log in the temp folder. Each call does
 * one AppendAllText under a lock on the instance, and an IOException drops the message instead of
 * reaching the caller.
 */
using System;
using System.IO;

namespace Taldaria.Misc
{
    public enum Level
    {
        DEBUG = 0,
        INFO = 1,
        ERROR = 2
    }

    /// <summary>
    /// Appends time-stamped lines to &lt;name&gt;.log in the temporary folder.
    /// </summary>
    public class TinyLog
    {
        private readonly string _file;
        private readonly Level _level;

        public TinyLog(string name, Level level)
        {
            _file = Path.Combine(Path.GetTempPath(), name + ".log");
            _level = level;
        }

        public void Write(string msg)
        {
            lock (this)
            {
                try
                {
                    File.AppendAllText(_file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + msg + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
