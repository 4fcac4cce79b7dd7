using System;

/// <summary>
/// Opens the dragon naming popup for a dragon (the first dragon of the game, or one renamed from the dragon book);
/// the callback gets the name the player chose.
/// </summary>
public class SetDragonNamePopupDefinition : ModalDialogDefinition
{
    public readonly bool IsFirstDragon;
    public readonly Monster Dragon;
    public readonly Action<string> Callback;

    public SetDragonNamePopupDefinition(bool isFirstDragon, Monster dragon, Action<string> callback)
        : base("ModalSetDragonName")
    {
        IsFirstDragon = isFirstDragon;
        Dragon = dragon;
        Callback = callback;
        CloseWithExternalTap = !isFirstDragon;
    }
}
