public enum StarTallyStateID
{
    NONE = 0,
    Star1 = 1,
    Star2 = 2,
    Star3 = 3,
}
