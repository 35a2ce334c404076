/*
 * Compares boxed StatsGenTopX.stTopXStats by Value in descending order, so ArrayList.Sort puts the
 * largest first; equal values return 0, leaving tied rows in no guaranteed order.
 */
namespace Conan_Stats
{
    using System.Collections;

    class SortByHighestValue : IComparer
    {
        public SortByHighestValue() { }

        int IComparer.Compare(object x, object y)
        {
            StatsGenTopX.stTopXStats tempStatX = (StatsGenTopX.stTopXStats)x;
            StatsGenTopX.stTopXStats tempStatY = (StatsGenTopX.stTopXStats)y;

            if (tempStatX.Value > tempStatY.Value)
                return -1;
            else if (tempStatX.Value < tempStatY.Value)
                return 1;
            else
                return 0;
        }
    }
}
