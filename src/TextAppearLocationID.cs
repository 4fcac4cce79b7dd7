public enum TextAppearLocationID
{
    Above,
    Below,
    Left,
    Right,
}
