using System.Collections.Generic;
using System.Web;

namespace CalneLix.Internals
{
    /// <summary>
    /// Comparer to sort the news items according to ther date
    /// </summary>
    internal class YoungerToOlderItemComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Compares the dates between two news items and sorts them accordingly
        /// </summary>
        /// <param name="x">Variable representing the date of an items during comparison</param>
        /// <param name="y">Variable representing the date of an items during comparison</param>
        /// <returns>-1 if x is later than y, 0 if both fall on the same day, 1 otherwise</returns>
        public int Compare(object x, object y)
        {
            if( x is ListEntry && y is ListEntry )
            {
                // Items on the same calendar day, compared by the short date string in the current
                // culture, are equal whatever their time. Otherwise the later date sorts first.
                if( ((ListEntry)x).Date.ToShortDateString() == ((ListEntry)y).Date.ToShortDateString() ) 
                {
                    return 0;
                }
                else if( ((ListEntry)x).Date > ((ListEntry)y).Date )
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Arguments that are not ListEntry compare as equal instead of throwing.
                return 0;
            }
        }
    }
}
