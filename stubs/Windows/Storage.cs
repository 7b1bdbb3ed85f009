// Stand-in for the Windows Runtime (Windows.Storage and its .NET stream extensions), which these
// machines lack: files of the app's folder and local settings kept in memory for the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        private readonly string _path;

        internal StorageFolder(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Fails with FileNotFoundException where the folder has no such file.
        /// </summary>
        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return new AsyncOperation<StorageFile>(Task.Run(() =>
            {
                string path = Path.Combine(_path, name);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("The system cannot find the file specified.", path);
                }
                return new StorageFile(path);
            }));
        }
    }

    public sealed class StorageFile
    {
        private readonly string _path;

        internal StorageFile(string path)
        {
            _path = path;
        }

        public IAsyncOperation<IInputStream> OpenSequentialReadAsync()
        {
            return new AsyncOperation<IInputStream>(Task.Run(() => (IInputStream)new InputStream(File.OpenRead(_path))));
        }
    }

    public sealed class ApplicationData
    {
        /// <summary>
        /// This starts at 0 in every process and is never saved, so any nonzero desired version
        /// calls the handler again on each run, whereas Windows keeps the app data version between
        /// launches.
        /// </summary>
        private uint _version;

        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();

        /// <summary>
        /// Where the version changes, calls the handler and completes once its deferral, if it
        /// took one, is completed.
        /// </summary>
        public IAsyncAction SetVersionAsync(uint desiredVersion, ApplicationDataSetVersionHandler handler)
        {
            return new AsyncAction(Task.Run(async () =>
            {
                if (desiredVersion != _version)
                {
                    var request = new SetVersionRequest();
                    handler(request);
                    await request.Deferrals.AllCompleted();
                    _version = desiredVersion;
                }
            }));
        }
    }

    public delegate void ApplicationDataSetVersionHandler(SetVersionRequest setVersionRequest);

    public sealed class SetVersionRequest
    {
        internal readonly DeferralSet Deferrals = new DeferralSet();

        public SetVersionDeferral GetDeferral()
        {
            return new SetVersionDeferral(Deferrals.Take());
        }
    }

    public sealed class SetVersionDeferral
    {
        private readonly Action _complete;

        internal SetVersionDeferral(Action complete)
        {
            _complete = complete;
        }

        public void Complete()
        {
            _complete();
        }
    }

    public enum ApplicationDataCreateDisposition
    {
        Always = 0,
    }

    public sealed class ApplicationDataContainer
    {
        private readonly Dictionary<string, ApplicationDataContainer> _containers = new Dictionary<string, ApplicationDataContainer>();

        public IReadOnlyDictionary<string, ApplicationDataContainer> Containers
        {
            get { return _containers; }
        }

        /// <summary>
        /// These values are held only in memory and are lost when the process ends, whereas Windows
        /// keeps local settings across launches of the app.
        /// </summary>
        public IPropertySet Values { get; } = new PropertySet();

        /// <summary>
        /// Always opens the container of that name, creating it where there is none.
        /// </summary>
        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            ApplicationDataContainer container;
            if (!_containers.TryGetValue(name, out container))
            {
                container = new ApplicationDataContainer();
                _containers[name] = container;
            }
            return container;
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    /// <summary>
    /// A readable .NET stream seen as a Windows Runtime one.
    /// </summary>
    internal sealed class InputStream : IInputStream
    {
        internal InputStream(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return ((InputStream)windowsRuntimeStream).Stream;
        }
    }
}
