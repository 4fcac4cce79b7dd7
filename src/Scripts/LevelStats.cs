
/*
 * Tracks per-level gameplay counters and reports level start and end to analytics. LevelStats is a
 * plain set of counts and flags that Reset zeroes. LevelUtils keeps one shared instance, exposed
 * through Stats, which other code fills during play. StartLevel sends a snapshot of the level and
 * currency state. EndLevel adds the shared counters and which star goal chains were completed to
 * the end event.
 */
namespace BrataRen.MergeDragons
{
    public class LevelStats : IMDStats
    {
        public int mergeCount;
        public int movesCount;
        public int orderCount;
        public int comboCount;
        public int coinsEarned;
        public int gemsEarned;
        public int stonesEarned;
        public int lifeEarned;
        public int noOfTilesHealedByMerge;
        public int noOfTilesHealedByHearts;
        public int noOfTilesHealedByBoosts;
        public int noOfTilesHealedByAutomaticallyAtEnd;
        public bool allTilesHealed;

        /// <summary>
        /// Starts from the same zeroed state that Reset produces.
        /// </summary>
        public LevelStats()
        {
            Reset();
        }

        public void Reset()
        {
            mergeCount = 0;
            movesCount = 0;
            orderCount = 0;
            comboCount = 0;
            coinsEarned = 0;
            gemsEarned = 0;
            stonesEarned = 0;
            lifeEarned = 0;
            noOfTilesHealedByMerge = 0;
            noOfTilesHealedByHearts = 0;
            noOfTilesHealedByBoosts = 0;
            noOfTilesHealedByAutomaticallyAtEnd = 0;
            allTilesHealed = false;
        }
    }

    public static class LevelUtils
    {
        /// <summary>
        /// Created once and never replaced here, so every reader of Stats sees the same object, and
        /// its counts persist until Reset is called on it.
        /// </summary>
        static LevelStats levelStats = new LevelStats();

        public static LevelStats Stats
        {
            get { return levelStats; }
        }

        /// <summary>
        /// A null level sends nothing; the new-level flag is true when the level has no save file,
        /// and attempts are wins plus losses, e.g. 3 wins and 2 losses report 5.
        /// </summary>
        public static void StartLevel(Level i_level)
        {
            if (i_level != null)
            {
                GGAnalyticsHelper.SendStartLevelEvent(i_level.Data.IsAHomeArea, !i_level.HasSaveFile, i_level.ID, i_level.Data.TimesWon, i_level.Data.TimesWon + i_level.Data.TimesLost, -1, Currencies.GetCurrencyAmount(CurrencyID.Emblems), Currencies.GetCurrencyAmount(CurrencyID.Premium), Currencies.GetCurrencyAmount(CurrencyID.Stone), i_level.Data.IsSecret, i_level.Data.IsChallenge);
            }
        }

        public static void EndLevel(Level i_level, EnumLevelEndStatus i_levelEndStatus)
        {
            if (i_level == null)
                return;

            bool completedFirstChain = false;
            bool completedSecondChain = false;
            bool completedThirdChain = false;

            // Each chain flag turns true if any completed star goal belongs to that chain; goals
            // with other chain ids set no flag.
            foreach (Goal goal in GoalManager.StarGoals)
            {
                if (goal.Complete)
                {
                    if (goal.ChainID == GoalChainID.A)
                    {
                        completedFirstChain = true;
                    }
                    else if (goal.ChainID == GoalChainID.B)
                    {
                        completedSecondChain = true;
                    }
                    else if (goal.ChainID == GoalChainID.C)
                    {
                        completedThirdChain = true;
                    }
                }
            }

            // Home areas always report CAMP, whatever status the caller passed.
            if (i_level.Data.IsAHomeArea)
            {
                i_levelEndStatus = EnumLevelEndStatus.CAMP;
            }

            // Levels report player time and home areas report session duration; the last flag is
            // true only for challenge levels when the app config makes challenges optional.
            GGAnalyticsHelper.SendEndLevelEvent
            (
                i_levelEndStatus,
                i_level.ID,
                i_level.Data.TimesWon + i_level.Data.TimesLost,
                -1,
                !i_level.Data.IsAHomeArea ? i_level.PlayerTime.Time : i_level.SessionDuration.Time,
                i_level.Points,
                levelStats.mergeCount,
                levelStats.movesCount,
                levelStats.orderCount,
                levelStats.comboCount,
                completedFirstChain,
                completedSecondChain,
                completedThirdChain,
                levelStats.coinsEarned,
                levelStats.gemsEarned,
                levelStats.stonesEarned,
                levelStats.noOfTilesHealedByMerge,
                levelStats.noOfTilesHealedByHearts,
                levelStats.noOfTilesHealedByBoosts,
                levelStats.noOfTilesHealedByAutomaticallyAtEnd,
                levelStats.allTilesHealed,
                i_level.Data.IsSecret,
                i_level.Data.IsAHomeArea,
                i_level.Data.IsChallenge,
                i_level.Data.IsChallenge && MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL);
        }
    }
}
