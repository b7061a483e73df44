using System;
using System.IO;
using System.Text;

namespace ZipLib
{
    /// <summary>
    /// The file encoding of project, library and user database files: every byte is XOR-ed with a
    /// fixed key, repeated by file position. Opened with a path alone, the whole file is read and
    /// decoded into memory and the file is closed again; a file that starts as a plain zip or a
    /// plain XML text is read as it is. Opened with a key (null for the fixed key), the file is
    /// created or overwritten and everything written is encoded.
    /// </summary>
    public class XorStream : Stream
    {
        private static readonly byte[] FixedKey = Encoding.ASCII.GetBytes("SafePLC");

        private readonly Stream _inner;
        private readonly byte[] _key;
        private readonly bool _encodeOnAccess;

        public XorStream(string path)
        {
            var data = File.ReadAllBytes(path);
            _key = FixedKey;
            if (!IsPlain(data))
            {
                Apply(data, 0, data.Length, 0);
            }
            _inner = new MemoryStream(data, false);
        }

        public XorStream(string path, byte[] key)
        {
            _key = key ?? FixedKey;
            _encodeOnAccess = true;
            _inner = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
        }

        /// <summary>
        /// A zip starts with "PK", an XML text with "&lt;", after an optional UTF-8 byte order mark.
        /// </summary>
        private static bool IsPlain(byte[] data)
        {
            var start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            if (data.Length <= start)
                return true;
            return data[start] == (byte)'<' ||
                   (data.Length >= start + 2 && data[start] == (byte)'P' && data[start + 1] == (byte)'K');
        }

        private void Apply(byte[] buffer, int offset, int count, long position)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[offset + i] ^= _key[(position + i) % _key.Length];
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var position = _inner.Position;
            var read = _inner.Read(buffer, offset, count);
            if (_encodeOnAccess)
            {
                Apply(buffer, offset, read, position);
            }
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var encoded = new byte[count];
            Buffer.BlockCopy(buffer, offset, encoded, 0, count);
            if (_encodeOnAccess)
            {
                Apply(encoded, 0, count, _inner.Position);
            }
            _inner.Write(encoded, 0, count);
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => _inner.CanSeek;
        public override bool CanWrite => _inner.CanWrite;
        public override long Length => _inner.Length;

        public override long Position
        {
            get { return _inner.Position; }
            set { _inner.Position = value; }
        }

        public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
        public override void SetLength(long value) => _inner.SetLength(value);
        public override void Flush() => _inner.Flush();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
