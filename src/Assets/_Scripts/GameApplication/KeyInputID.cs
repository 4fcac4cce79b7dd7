/// Logical inputs that InputManager reports (the main action is the left mouse button or the first finger).
public enum KeyInputID
{
    MainAction,
}
