public enum TimeDownEndStateID
{
    ShowExpired,
    Destroy,
}
