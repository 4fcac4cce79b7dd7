/*
 * Record of one event reward tier; the event manager checks rewardId as a prefab on load and
 * grants it when a score gain crosses the tier.
 */
namespace BrataRen.MergeDragons
{
    public class GGEventRewardTier
    {
        public int level;
        public int scoreThreshold;
        public string rewardId;
        public int pointsInTier;

        public GGEventRewardTier(int level, int scoreThreshold, string rewardId, int pointsInTier)
        {
            this.level = level;
            this.scoreThreshold = scoreThreshold;
            this.rewardId = rewardId;
            this.pointsInTier = pointsInTier;
        }
    }
}
