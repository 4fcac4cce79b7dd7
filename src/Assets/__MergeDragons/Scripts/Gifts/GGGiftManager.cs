/*
 * Picks a random gift by weighted draw over a fixed table, where each entry's chance is a relative
 * weight.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class GGGiftManager
{
    /// <summary>
    /// The weights sum to about 0.7849, so Magic_Coin_1_Root wins about 36% of draws; entries with
    /// weight 0 are never picked.
    /// </summary>
    private static GGGiftVO[] GiftData = new GGGiftVO[]
    {
        new GGGiftVO("Dreamflower_3", 0.0033f),
        new GGGiftVO("Dreamflower_2", 0.01500f),
        new GGGiftVO("Magic_Coin_1_Root", 0.285f),
        new GGGiftVO("Life_Orb_1_Root", 0.285f),
        new GGGiftVO("Dreamflower_1", 0.02000f),
        new GGGiftVO("Green_Tree_1", 0.02000f),
        new GGGiftVO("Green_Tree_2", 0.0033f),
        new GGGiftVO("Elder_Tree_1", 0.0033f),
        new GGGiftVO("Autumn_Tree_Leaf", 0.02f),
        new GGGiftVO("Grass_1", 0.00f),
        new GGGiftVO("Unearthed Skeleton", 0.00f),
        new GGGiftVO("Dragon_Friend_0", 0.03f),
        new GGGiftVO("Dragon_Friend_0_Fragment", 0.100f)
    };

    public static GGGiftVO GetRandomGift()
    {
        // The first entry is the fallback when no running sum exceeds the drawn value.
        GGGiftVO retVal = GiftData[0];

        // Calc the sum of all chances
        float sumOfChances = 0.0f;
        foreach (var gift in GiftData)
        {
            sumOfChances += gift.chance;
        }

        // Scales the 0 to 1 random value to the total weight, so the weights do not need to sum to
        // 1.
        float randomValue = Random.value * sumOfChances;

        float currentChance = 0;
        foreach (var gift in GiftData)
        {
            // Walks the running sum until it passes the draw. For example, 0.31 passes 0.0033,
            // 0.0183 and 0.3033 before reaching 0.5883, so it picks Life_Orb_1_Root.
            currentChance += gift.chance;

            if (currentChance > randomValue)
            {
                retVal = gift;
                break;
            }
        }

        return retVal;
    }
}
