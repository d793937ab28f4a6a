/*
 * Keeps an in-memory object, built from one file on disk, current as that file changes. Setup is
 * deferred into Initialize, which the constructor hands to a Lazy wrapper that Entity reads.
 * Initialize creates a FileSystemWatcher for the file's directory and name, and queues thread-pool
 * work that parses the file once and then turns on change notifications. Each parse runs the
 * caller's Func over a shared read stream, swaps the result in, releases waiting readers and
 * raises Changed. Entity blocks until the first load attempt ends, and any parse or I/O failure
 * leaves the previous value in place.
 */
using System;
using System.IO;
using System.Threading;

using SolraDex.Framework.Util;


namespace SolraDex.Framework.Configuration
{
    public class FileWatch <T> : IDisposable
    where T : class
    {
        /// <summary>
        /// Matters only until the first load attempt finishes; after that the event stays signaled
        /// and WaitOne returns at once.
        /// </summary>
        private const int initialLoadTimeoutMilliseconds = 60000;


        private FileSystemWatcher fileWatcher;
        /// <summary>
        /// This is the same event that Initialize returns, so both the setter and the queued work
        /// item signal it.
        /// </summary>
        private ManualResetEvent loadedEvent;
        private T entity;
        private Func _fileToEntity;
        private SolraDex.Framework.Util.Lazy<ManualResetEvent> fileChangeEvent;


        /// <summary>
        /// Gets the full path of the file being watched.
        /// </summary>
        private string _filePath = string.Empty;


        public FileWatch(string filePath, Func fileToEntity )
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");

            if (fileToEntity == null)
                throw new ArgumentNullException("fileToEntity");

            _filePath = filePath;
            _fileToEntity = fileToEntity;

            // Initialize is passed here, not called, so no watcher or thread-pool work is created
            // in the constructor.
            fileChangeEvent = new SolraDex.Framework.Util.Lazy<ManualResetEvent>(Initialize);
        }

        public delegate T Func(FileStream p_fsFile);


        public event EventHandler Changed;


        /// <remarks>
        /// This property shall block for at most the initialLoadTimeoutMilliseconds.
        /// </remarks>
        public T Entity
        {
            get
            {
                // A missing or unparsable file still ends the wait, because the work item sets the
                // event after every first attempt; Entity then returns null.
                if (!fileChangeEvent.Value.WaitOne(initialLoadTimeoutMilliseconds))
                    throw new TimeoutException(string.Format("Failed to perform initial file load within {0} milliseconds:{1}",
                                                             initialLoadTimeoutMilliseconds,
                                                             _filePath));

                // Comparing with null and writing null changes nothing, so this is an atomic read:
                // a null field stays null, and any other value is returned unchanged.
                return Interlocked.CompareExchange(ref entity, default(T), default(T));
            }

            private set
            {
                Interlocked.Exchange(ref entity, value);
                // Readers waiting for the first load are released before Changed is raised, so a
                // handler can read Entity.
                loadedEvent.Set();
                // Handlers receive null EventArgs, and any exception they throw is swallowed by
                // the catch in UpdateFile.
                OnChanged(null);
            }
        }


        private void OnChanged(EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }


        private ManualResetEvent Initialize()
        {
            FileInfo fileInfo = new FileInfo(_filePath);

            ManualResetEvent initLoadEvent = new ManualResetEvent(false);
            loadedEvent = initLoadEvent;

            fileWatcher = new FileSystemWatcher(fileInfo.DirectoryName, fileInfo.Name);
            fileWatcher.Changed += fileWatcher_Changed;

            // The first load runs before EnableRaisingEvents, so change events cannot start a
            // concurrent rebuild during it. The event is set only after the load (by the setter
            // when it succeeds), so callers released from the wait see the loaded value.
            ThreadPool.QueueUserWorkItem(p_objState =>
            {
                UpdateFile();

                // The field is copied to a local because Dispose may null it concurrently; the
                // null check and the ObjectDisposedException catch both cover Dispose racing this
                // work item.
                FileSystemWatcher watcher = fileWatcher;
                try
                {
                    if (watcher != null)
                        watcher.EnableRaisingEvents = true;
                }
                catch (ObjectDisposedException)
                {
                }

                initLoadEvent.Set();
            });

            return initLoadEvent;
        }

        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // This runs on a watcher thread, so reloads may overlap; the Interlocked exchange in
            // the setter keeps each swap whole.
            UpdateFile();
        }


        private void UpdateFile()
        {
            try
            {
                // A missing file is skipped silently, and the previous Entity is kept.
                if (File.Exists(_filePath))
                {
                    T local;
                    // FileShare.ReadWrite lets the file be opened while another process holds it
                    // open for writing.
                    using (FileStream fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            local = _fileToEntity(fs);
                        }
                        catch (IOException exception)
                        {
                            throw exception;
                        }
                        Entity = local;
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        ~FileWatch()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        protected virtual void Dispose (bool isDisposing)
        {
            if (isDisposing)
            {
                // Only the watcher is released; on the finalizer path nothing happens because
                // isDisposing is false.
                if (fileWatcher != null)
                {
                    fileWatcher.Dispose();
                    fileWatcher = null;
                }
            }
        }
    }
}
