/*
 * Keeps a process-wide static registry of ServiceArgs keyed by each instance's GetUniqueKey, plus
 * a single lock-guarded set of arguments to restore. Add accepts only one distinct key: a
 * different key throws once an entry exists, and re-adding the same key does nothing.
 * RestoreServiceArgs keeps its first value until it is cleared with null, and each read returns a
 * fresh copy.
 */
using Zenrilio.SyncCore.Common.ServiceArguments;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace Zenrilio.SyncCore.Common.Tasks
{
    public class SynchroConnectionPool
    {          
        private static ServiceArgs _restoreServiceArgs = null;
        private static object mylock = new object();
        public static ConcurrentDictionary<string, ServiceArgs> ServiceArgsDictionary { get; set; }

        public static ServiceArgs RestoreServiceArgs
        {
            get
            {
                lock (mylock)
                {
                    // Each read returns a new object made by a Newtonsoft JSON round trip, so
                    // callers can change it without affecting the stored one; when nothing is
                    // stored, the read returns null.
                    return JsonConvert.DeserializeObject<ServiceArgs>(JsonConvert.SerializeObject(_restoreServiceArgs));
                }
            }
            set
            {
                lock (mylock)
                {
                    // The first write wins: after A is stored, setting B is ignored and A remains;
                    // setting null clears it, and B can then be stored.
                    if (_restoreServiceArgs == null || value == null)
                    {
                        _restoreServiceArgs = value;
                    }
                }
            }
        }

        static SynchroConnectionPool()
        {
            ServiceArgsDictionary = new ConcurrentDictionary<string, ServiceArgs>();
        }
        public static ServiceArgs Get(string key)
        {
            ServiceArgs serviceArgs = null;
            // Leaves serviceArgs null when the key is absent; a null key makes
            // ConcurrentDictionary throw ArgumentNullException.
            ServiceArgsDictionary.TryGetValue(key, out serviceArgs);
            return serviceArgs;
        }
        public static void Add(ServiceArgs serviceArgs)
        {
            // Only one database is allowed: another key is refused once one entry is stored.
            if (ServiceArgsDictionary.Count > 0 && !ServiceArgsDictionary.ContainsKey(serviceArgs.GetUniqueKey()))
            {
                throw new System.NotImplementedException("Na razie wspierana jest tylko jedna baza danych na raz");
            }
            // Re-adding a key already stored is a no-op, and the existing entry is kept, not
            // replaced.
            string key = serviceArgs.GetUniqueKey();
            if (ServiceArgsDictionary.ContainsKey(key))
            {
                return;
            }
            ServiceArgsDictionary.TryAdd(key, serviceArgs);
        }

        public static List<string> GetAllKeys()
        {
            // Returns a snapshot list of the keys; ConcurrentDictionary enumeration does not
            // guarantee any order.
            return ServiceArgsDictionary.Select(x =>
            {
                return x.Key;
            }).ToList();
        }

        public static List<ServiceArgs> GetAllDatabaseInfo()
        {
            return ServiceArgsDictionary.Select(x =>
            {
                return x.Value;
            }).ToList();
        }
    }
}
