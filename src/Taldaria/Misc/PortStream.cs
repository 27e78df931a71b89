/*
 * Write-only Stream over a FileStream opened on a port name or file path. Writes and flushes go
 * straight to the file; every read, seek, length and position member throws NotSupportedException,
 * and disposing closes the file.
 */
using System;
using System.IO;

namespace Taldaria.Misc
{
    /// <summary>
    /// Write-only stream to a character printer port, opened as a file; a plain file is appended to.
    /// </summary>
    public class PortStream : Stream
    {
        private readonly FileStream _file;

        public PortStream(string portName)
        {
            // 设备（串口、pty）不能定位，只有普通文件才追加到末尾
            _file = new FileStream(portName, FileMode.OpenOrCreate, FileAccess.Write);
            // OpenOrCreate creates a missing plain file; seeking to its end makes writes append
            // instead of overwriting from the start.
            if (_file.CanSeek)
            {
                _file.Seek(0, SeekOrigin.End);
            }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            // Reports false even when the underlying file is seekable, since Seek always throws.
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _file.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _file.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an explicit Dispose closes the file here; a finalizer call leaves it to the
                // FileStream itself.
                _file.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
