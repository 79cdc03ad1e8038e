/*
 * Tracks, per object type name, the ids of objects whose synchronization failed, so later steps
 * can test a single id or ask whether any object of a type failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrilio.SyncCore.Common.Services
{
    public class FailedSynchroObjects
    {
        private Dictionary<string, List<int>> _failedObjects;

        public FailedSynchroObjects()
        {
            _failedObjects = new Dictionary<string, List<int>>();
        }

        public bool IsAnyFailed(string type)
        {
            if (!_failedObjects.ContainsKey(type))
                return false;

            return _failedObjects[type].Any();
        }

        public bool IsFailed(string type, int id)
        {
            // Id 0 is never recorded, so it is always reported as not failed.
            if (id == 0)
                return false;

            if (!_failedObjects.ContainsKey(type))
                return false;

            return _failedObjects[type].Contains(id);
        }

        public void AddFailed(string type, int id)
        {
            if (id == 0)
                return;

            if (_failedObjects.ContainsKey(type))
            {
                // A repeated id is stored again because this is a List; lookups only test
                // presence, so duplicates do not change their answers.
                _failedObjects[type].Add(id);
            }
            else
            {
                _failedObjects[type] = new List<int> {id};
            }
        }
    }
}
