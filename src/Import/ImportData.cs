/*
 * Reads import records line by line from a stream. The constructor checks whether the first line
 * carries the {} flag and then reads the header record if asked for one. GetNextRecord decodes
 * each later line through the supplied format provider. The object owns its StreamReader, and its
 * reading members throw once it is disposed.
 */
namespace Huxley.Services.ImportExport.Import
{
    using System.IO;
    using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

    internal class ImportData : IImportData
    {
        private static readonly string HUXLEY_FILE_FLAG = "{}";

        private readonly IRecord _header;
        private readonly StreamReader _reader;

        public bool HasHeader { get; private set; }

        public IDataFormatProvider FormatProvider { get; private set; }

        public bool IsHuxleyFormat { get; private set; }

        public ImportData(Stream stream, IDataFormatProvider dataFormatter, bool hasHeader)
        {
            Disposed = false;
            _reader = new StreamReader(stream);
            // Order matters: the flag line is consumed or rewound first, and FormatProvider must
            // be set before the header is read, since GetNextRecord decodes through it.
            IsHuxleyFormat = GetFileFormatVersion();
            FormatProvider = dataFormatter;
            HasHeader = hasHeader;
            if (hasHeader)
            {
                _header = GetNextRecord();
            }
        }

        public void Close()
        {
            Dispose();
        }

        public bool EndOfData
        {
            get
            {
                ThrowIfDisposed();
                return _reader.EndOfStream;
            }
        }

        public IRecord GetHeader()
        {
            ThrowIfDisposed();
            return _header;
        }

        public IRecord GetNextRecord()
        {
            ThrowIfDisposed();
            // Returns null once the stream is exhausted. Each record keeps both its decoded values
            // and the raw line.
            if (EndOfData)
            {
                return null;
            }

            string line = _reader.ReadLine();

            var values = FormatProvider.DecodeLine(line);

            return new Record(values, line);
        }

        protected bool Disposed { get; private set; }

        public void Dispose()
        {
           Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        protected virtual void Cleanup()
        {
            if (_reader != null)
            {
                _reader.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose closes the reader, and with it the stream. The finalizer
            // path only marks the object as disposed.
            if (!Disposed)
            {
                if (disposing)
                {
                    Cleanup();
                }
            }
            Disposed = true;
        }
        
        ~ImportData()
        {
            Dispose(false);
        }

        protected void ThrowIfDisposed()
        {
            if (Disposed)
            {
                throw new System.ObjectDisposedException(GetType().ToString(), "Object already disposed");
            }
        }

        private bool GetFileFormatVersion()
        {
            if (_reader == null || _reader.EndOfStream)
            {
                return false;
            }

            string line = _reader.ReadLine();

            if (line.StartsWith(HUXLEY_FILE_FLAG))
            {
                return true;
            }
            else
            {
                // Without the flag, the buffered text is dropped and the stream is rewound, so the
                // first line is read again as the header or as data; this requires a seekable
                // stream. An empty stream reads nothing and returns false.
                _reader.DiscardBufferedData();
                _reader.BaseStream.Seek(0, SeekOrigin.Begin);
                _reader.BaseStream.Position = 0;
                return false;
            }
        }
    }
}
