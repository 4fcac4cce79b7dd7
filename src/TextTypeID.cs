public enum TextTypeID
{
    Text,
    LocKey,
}
