/*
 * Orders ListEntry objects by Date ascending, but treats two entries on the same short-date day as
 * equal. Entries at 9:00 and 17:00 on one day compare as 0, and an entry on an earlier day
 * compares as -1. Any pair that is not two ListEntry objects compares as 0.
 */
using System.Collections;
using System.Collections.Generic;

namespace CalneLix.Internals
{
    class OlderToYoungerItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is ListEntry && y is ListEntry)
                if (((ListEntry)x).Date.ToShortDateString() == ((ListEntry)y).Date.ToShortDateString())
                    return 0;
                else if (((ListEntry)x).Date > ((ListEntry)y).Date)
                    return 1;
                else
                    return -1;
            else
                return 0;
        }

    }
}
