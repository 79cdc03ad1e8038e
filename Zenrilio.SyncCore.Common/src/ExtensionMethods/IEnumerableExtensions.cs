/*
 * Adds a List-style ForEach to any sequence, running the action on each item in enumeration order;
 * a null sequence or action throws ArgumentNullException before enumeration starts.
 */
using System;
using System.Collections.Generic;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (enumerable == null) { throw new ArgumentNullException("enumerable"); }
            if (action == null) { throw new ArgumentNullException("action"); }

            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
