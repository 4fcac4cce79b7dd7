/// <summary>
/// Friend profile kinds as the backend sends them in a friend's ProfileType: developer profiles (the studio's
/// camps, such as the NPC "Kala's Camp") cannot be reported and stay out of the friend list's edit mode.
/// </summary>
public static class GGFriendManager
{
    public static class GGFriendProfileType
    {
        public const int Player = 0;
        public const int Developer = 1;
    }
}
