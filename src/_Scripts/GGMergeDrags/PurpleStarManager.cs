using System;

namespace BrataRen.MergeDragons.Goals
{
    /// Purple stars: a goal reward that may fall instead of a normal fallen star, a few per day.
    /// Each yes from CanCreatePurpleStar takes one of the day's stars; they refill a day after the first was taken.
    public static class PurpleStarManager
    {
        public const int k_purpleStarsPerDay = 3;
        public static readonly TimeSpan k_refillTime = TimeSpan.FromHours( 24 );

        private static int s_purpleStarsLeft = k_purpleStarsPerDay;
        private static DateTime s_refillAt = DateTime.MinValue;

        public static int PurpleStarsLeft
        {
            get
            {
                RefillIfDue();
                return s_purpleStarsLeft;
            }
        }

        static void RefillIfDue()
        {
            if( s_refillAt != DateTime.MinValue && DateTime.UtcNow >= s_refillAt )
            {
                s_purpleStarsLeft = k_purpleStarsPerDay;
                s_refillAt = DateTime.MinValue;
            }
        }

        public static bool CanCreatePurpleStar()
        {
            RefillIfDue();
            if( s_purpleStarsLeft <= 0 )
            {
                return false;
            }
            if( s_purpleStarsLeft == k_purpleStarsPerDay )
            {
                s_refillAt = DateTime.UtcNow + k_refillTime;
            }
            s_purpleStarsLeft--;
            return true;
        }
    }
}
