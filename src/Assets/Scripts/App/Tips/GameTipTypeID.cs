public enum GameTipTypeID
{
    Tip_DoubleTap,
    Tip_InfoBar,
    Tip_AllAsleep,
    Tip_ManySleep,
    Tip_WakeTest_AllAsleep,
    Tip_DragonsChill,
    Tip_LandFull,
    Tip_CoinsFull,
    Tip_StoneCollected,
    Tip_StoneFull,
    Tip_EggBank,
    Tip_Challenge_Levels_Shop,
    Tip_Challenge_Stage1,
    Tip_Challenge_Stage2,
    Tip_Challenge_Stage3,
}
