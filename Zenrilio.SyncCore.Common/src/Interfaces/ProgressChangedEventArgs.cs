/*
 * Event data that holds a whole-number percentage and the Marque flag, both set once when the
 * object is constructed.
 */
using System;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public readonly int Percentage;
        public readonly bool Marque;

        public ProgressChangedEventArgs(double percentage, bool marque)
        {
            // Math.Round uses banker's rounding by default, so 12.5 becomes 12 and 13.5 becomes
            // 14.
            Percentage = (int)Math.Round(percentage);
            Marque = marque;
        }
    }
}
