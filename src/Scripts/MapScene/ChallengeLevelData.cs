// One challenge of a challenge level: beat it within TimeLimit seconds to win Reward (or buy a duplicate for
// RewardDupeCostGems). Version 2 levels have three, read from the level row's "Challenge N Reward" and
// "Challenge N Dupe Cost" columns; version 1 has one ("v1 ..." columns).
public class ChallengeLevelData
{
    public float TimeLimit;
    public float BaseTimeLimit;
    public MatchObjectDefinition Reward;
    public int RewardDupeCostGems;
    public ChallengeLevelDifficultyID Difficulty;

    public ChallengeLevelData() { }

    public ChallengeLevelData(ExcelRow row, string challengeNumber, float targetTime, ChallengeLevelDifficultyID difficulty, float baseTimeLimit)
    {
        float timeLimit = targetTime > 0f ? targetTime : baseTimeLimit;
        Init(timeLimit, (string)row["Challenge " + challengeNumber + " Reward"], (int)row["Challenge " + challengeNumber + " Dupe Cost"], difficulty, baseTimeLimit);
    }

    public void Init(float timeLimit, string rewardPrefab, int rewardDupeCostGems, ChallengeLevelDifficultyID difficulty, float baseTimeLimit)
    {
        TimeLimit = timeLimit;
        BaseTimeLimit = baseTimeLimit;
        MatchObjectDefinition reward = null;
        if (!string.IsNullOrEmpty(rewardPrefab) && !MatchObjectDefinition.Definitions.TryGetValue(rewardPrefab, out reward))
            GuiManager.ErrorMessage("Challenge reward " + rewardPrefab + " has no object definition.");
        Reward = reward;
        RewardDupeCostGems = rewardDupeCostGems;
        Difficulty = difficulty;
    }
}
