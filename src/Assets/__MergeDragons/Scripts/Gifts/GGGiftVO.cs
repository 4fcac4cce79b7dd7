/// <summary>
/// Pairs a reward id with its relative weight for GGGiftManager's weighted draw.
/// </summary>
public class GGGiftVO
{
    public string rewardId;
    public float chance;

    public GGGiftVO(string rewardId, float chance)
    {
        this.rewardId = rewardId;
        this.chance = chance;
    }
}
