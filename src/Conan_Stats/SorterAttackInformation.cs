/*
 * Compares boxed StatsGenEntity.stAttackInformation rows by TotalDmg, largest first, so sorted
 * attack and heal lists lead with their biggest totals; equal totals return 0 and keep no fixed
 * order.
 */
using System.Collections;

namespace Conan_Stats
{
    class SorterAttackInformation : IComparer
    {
        public SorterAttackInformation() 
        {
        }

        int IComparer.Compare(object x, object y)
        {
            StatsGenEntity.stAttackInformation tempX;
            StatsGenEntity.stAttackInformation tempY;

            tempX = (StatsGenEntity.stAttackInformation)x;
            tempY = (StatsGenEntity.stAttackInformation)y;

            if (tempX.TotalDmg > tempY.TotalDmg)
                return -1;
            else if (tempX.TotalDmg < tempY.TotalDmg)
                return 1;
            else
                return 0;
        }
    }
}
