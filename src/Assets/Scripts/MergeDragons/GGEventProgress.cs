/*
 * Holds one snapshot of a score's place along the event reward tiers; the event manager compares
 * level before and after a gain and feeds the tier fields to the event bar.
 */
namespace BrataRen.MergeDragons
{
    public class GGEventProgress
    {
        public int level;
        public int pointsInCurrentTier;
        public int progressInCurrentTier;
        /// <summary>
        /// Casts both sides to float, so 30 of 120 gives 0.25 and a zero tier size gives NaN or
        /// infinity instead of throwing.
        /// </summary>
        public float relativeProgressInCurrentTier { get { return (float)progressInCurrentTier / (float)pointsInCurrentTier; } }
        public string rewardId;

        public GGEventProgress(int level, int pointsInCurrentTier, int progressInCurrentTier, string rewardId)
        {
            this.level = level;
            this.pointsInCurrentTier = pointsInCurrentTier;
            this.progressInCurrentTier = progressInCurrentTier;
            this.rewardId = rewardId;
        }
    }
}
