using System;
using System.IO;

namespace Solveto.IO
{
    /// <summary>
    /// Encapsulates the transactionally-safe update of a file. 
    /// A FileStream object is returned for the writer to update
    /// using standard file I/O operations. The disk file is created
    /// in a location other than the given location, and that file
    /// is moved to replace the given path with the new content.
    /// </summary>
    public class TransactionalFileStream : Stream
    {
        #region Constructor

        /// <summary>
        /// Rolls back on Close unless Commit is called first.
        /// </summary>
        public TransactionalFileStream(FileInfo file)
            : this(file, false)
        {
        }

        /// <summary>
        /// Writes go to a sibling file with the extension changed to .tmp. For C:\d\a.xml that is
        /// C:\d\a.tmp, so two target files that differ only in extension share one temporary file;
        /// a target that is already C:\d\a.tmp writes to C:\d\a.tmp.tmp.
        /// FileShare.None blocks a second concurrent writer of that same path.
        /// </summary>
        public TransactionalFileStream(FileInfo file, bool autoCommit)
        {
            if (file == null) throw new ArgumentNullException("file");
            _FileInfo = file;
            _AutoCommit = autoCommit;
            string tmp = TemporaryFilePath;
            Logging.Verbose("TransactionalFileStream.ctor({0}) tmp={1}", file.FullName, tmp);
            // The target directory is created before the temporary file is opened, because the
            // temporary file lives in that directory.
            Directory.CreateDirectory(_FileInfo.DirectoryName);
            this.stm = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        #endregion Constructor

        private FileStream stm;
        private readonly FileInfo _FileInfo;
        private bool _AutoCommit;

        /// <summary>
        /// Defend against invalid usage after stream has been disposed.
        /// </summary>
        private FileStream BaseStreamOrThrow
        {
            get
            {
                if (this.stm == null) throw new ObjectDisposedException("Stream");
                return this.stm;
            }
        }

        /// <summary>
        /// Path to the output file.
        /// </summary>
        public string Name { get { return _FileInfo.FullName; } }

        /// <summary>
        /// File extension tag for the transaction in-progress file to avoid a name-collision using
        /// Path.GetTempFileName.
        /// </summary>
        private string TemporaryFilePath { get { string tmp = Path.ChangeExtension(_FileInfo.FullName, ".tmp"); return String.Equals(tmp, _FileInfo.FullName, StringComparison.OrdinalIgnoreCase) ? tmp + ".tmp" : tmp; } }

        /// <summary>
        /// Deletes the existing output file so the temporary file can take its place.
        /// </summary>
        private void DeleteExistingFile()
        {
            FileInfo file = _FileInfo;
            if (file.Exists)
            {
                file.Delete();
            }
        }

        /// <summary>
        /// True to commit on close, false (default) to rollback.
        /// </summary>
        public bool AutoCommit { get { return _AutoCommit; } set { this._AutoCommit = value; } }

        /// <summary>
        /// Commits or rolls back according to AutoCommit before the base Close runs, which also
        /// covers Dispose and using blocks.
        /// </summary>
        public override void Close()
        {
            Logging.Verbose("TransactionalFileStream.Close({0}): AutoCommit={1}", _FileInfo.FullName, _AutoCommit);
            if (_AutoCommit)
            {
                Commit();
            }
            else
            {
                Rollback();
            }
            base.Close();
        }

        /// <summary>
        /// Does nothing after a commit or rollback, so calling it twice is harmless. Once it has
        /// run, every stream member throws ObjectDisposedException.
        /// </summary>
        public void Commit()
        {
            if (this.stm != null)
            {
                string tmp = this.stm.Name;
                FileInfo file = this._FileInfo;
                Logging.Verbose("TransactionalFileStream.Commit({0}) tmp={1}", file.FullName, tmp);
                // The temporary file must be closed before it can be moved.
                this.stm.Close();
                this.stm = null;
                // File.Move will not overwrite, so the old target is deleted first. If the move
                // then fails, neither file is left at the target path.
                DeleteExistingFile();
                File.Move(tmp, file.FullName);
                file.Refresh();
            }
        }

        /// <summary>
        /// Close and delete failures are logged rather than thrown, so a rollback during cleanup
        /// never masks an earlier exception.
        /// </summary>
        public void Rollback()
        {
            if (this.stm != null)
            {
                string tmp = this.stm.Name;
                Logging.Verbose("TransactionalFileStream.Rollback({0}) tmp={1}", _FileInfo.FullName, tmp);
                try
                {
                    this.stm.Close();
                }
                catch (Exception x)
                {
                    Logging.Fail(x, "TransactionalFileStream.Rollback: close failure ignored");
                }
                this.stm = null;
                try
                {
                    File.Delete(tmp);
                }
                catch (Exception x)
                {
                    Logging.Fail(x, "TransactionalFileStream.Rollback: could not delete tmp file {0}", tmp);
                }
            }
        }

        #region Stream members

        public override bool CanRead
        {
            get { return this.BaseStreamOrThrow.CanRead; }
        }

        public override bool CanSeek
        {
            get { return this.BaseStreamOrThrow.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return this.BaseStreamOrThrow.CanWrite; }
        }

        public override long Length
        {
            get { return this.BaseStreamOrThrow.Length; }
        }

        public override long Position
        {
            get { return this.BaseStreamOrThrow.Position; }
            set { this.BaseStreamOrThrow.Position = value; }
        }

        public override void Flush()
        {
            this.BaseStreamOrThrow.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return this.BaseStreamOrThrow.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            this.BaseStreamOrThrow.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.BaseStreamOrThrow.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.BaseStreamOrThrow.Write(buffer, offset, count);
        }

        #endregion Stream members
    }
}
