// Stand-in for NGUI's UI2DSprite: a widget showing a Unity Sprite; the files use it through UIWidget only.
public class UI2DSprite : UIBasicSprite
{
}
