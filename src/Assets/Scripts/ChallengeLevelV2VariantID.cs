// Variant of the challenge levels A/B test; MergeDragonsAppConfig casts (variant number - 1) to it.
public enum ChallengeLevelV2VariantID
{
    Variant1_Easy = 0,
    Variant2_Normal = 1,
    Variant3_Hard = 2,
}
