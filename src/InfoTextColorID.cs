public enum InfoTextColorID
{
    Red,
    Green,
    Blue,
}
