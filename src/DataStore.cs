/*
 * Persistent key-value store over a container named MobileDissector in the app's local settings,
 * shared as one lazily created instance. Every dictionary member passes straight through to the
 * container's Values, so writes are kept in local app settings rather than in memory here.
 * Building the instance opens or creates the container and then blocks until the app data version
 * has been set to 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Storage;
using System.Runtime.CompilerServices;

namespace Ralnotro.MobileDissector.Tracker
{
    internal partial class DataStore : IDictionary<string, object>
    {
        private const string MobileDissectorContainerName = "MobileDissector";

        /// <summary>
        /// Used only while the single instance is first created.
        /// </summary>
        private static readonly object LockedObject;

        private static DataStore _dataStore;

        private ApplicationDataContainer _dataContainer;

        /// <summary>
        /// Set to true once the version handler has run.
        /// </summary>
        private bool _isInit;

        static DataStore()
        {
            LockedObject = new object();
        }

        private DataStore()
        {
            ApplicationDataContainer settingsLocal = ApplicationData.Current.LocalSettings;
            IReadOnlyDictionary<string, ApplicationDataContainer> containers = settingsLocal.Containers;
            // Reuses an existing container so that values stored in earlier runs stay reachable;
            // otherwise a new one is created.
            if (containers.ContainsKey(MobileDissectorContainerName))
            {
                _dataContainer = containers[MobileDissectorContainerName];
            }
            else
            {
                _dataContainer = settingsLocal.CreateContainer(MobileDissectorContainerName, ApplicationDataCreateDisposition.Always);
            }

            // Runs the version update on a pool thread and waits for it, so the constructor
            // returns only after SetVersionAsync has finished.
            Task t = Task.Factory.StartNew(() =>
                {
                    var task = ApplicationData.Current.SetVersionAsync(1, _ApplicationDataSetVersionHandler).AsTask();
                    task.Wait();
                });
            t.Wait();
        }

        /// <summary>
        /// Does no data migration: it marks the store initialized and completes the deferral right
        /// away, which lets SetVersionAsync finish.
        /// </summary>
        private void _ApplicationDataSetVersionHandler(SetVersionRequest setVersionRequest)
        {
            _isInit = true;
            SetVersionDeferral deferral = setVersionRequest.GetDeferral();
            deferral.Complete();
        }

        /// <summary>
        /// Double-checked creation: the unlocked check serves the common case cheaply, and the
        /// second check inside the lock stops two threads that both saw null from building two
        /// stores.
        /// </summary>
        public static DataStore Default
        {
            get
            {
                if (_dataStore != null)
                {
                    return _dataStore;
                }
                lock (LockedObject)
                {
                    if (_dataStore == null)
                    {
                        _dataStore = new DataStore();
                    }
                    else
                    {
                        return _dataStore;
                    }
                }
                return _dataStore;
            }
        }

        /// <summary>
        /// Add and the indexer setter write straight into local settings, so the value must be a
        /// type that app settings can store.
        /// </summary>
        public void Add(string key, object value)
        {
            _dataContainer.Values.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _dataContainer.Values.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return _dataContainer.Values.Keys; }
        }

        public bool Remove(string key)
        {
            return _dataContainer.Values.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _dataContainer.Values.TryGetValue(key, out value);
        }

        public ICollection<object> Values
        {
            get { return _dataContainer.Values.Values; }
        }

        public object this[string key]
        {
            get
            {
                return _dataContainer.Values[key];
            }
            set
            {
                _dataContainer.Values[key] = value;
            }
        }

        public void Add(KeyValuePair<string, object> item)
        {
            _dataContainer.Values.Add(item);
        }

        /// <summary>
        /// Removes every value in the MobileDissector container, including values stored in earlier
        /// runs.
        /// </summary>
        public void Clear()
        {
            _dataContainer.Values.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return _dataContainer.Values.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            _dataContainer.Values.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _dataContainer.Values.Count; }
        }

        public bool IsReadOnly
        {
            get { return _dataContainer.Values.IsReadOnly; }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return _dataContainer.Values.Remove(item);
        }

        /// <summary>
        /// Enumerates the container's current values directly.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _dataContainer.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dataContainer.Values.GetEnumerator();
        }
    }
}
