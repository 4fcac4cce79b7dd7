/*
 * Fills a speech bubble with an icon sprite, a text line and an optional info line.
 */
using UnityEngine;

public class GGGenericSpeechBubble : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel textLabel;
    public UILabel infoLabel;

    public void SetInfo(string iconName, string text, string info)
    {
        iconSprite.spriteName = iconName;
        textLabel.text = text;
        // The info label is hidden when info is null or empty.
        infoLabel.gameObject.SetActive(!string.IsNullOrEmpty(info));
        infoLabel.text = info;
    }
}
