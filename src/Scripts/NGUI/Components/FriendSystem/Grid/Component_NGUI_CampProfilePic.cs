using UnityEngine;

/// <summary>
/// A camp's profile picture: a sprite named by the picture id (or a web picture, framed as a Facebook one),
/// that can be selected and reports its picture when clicked.
/// </summary>
public class Component_NGUI_CampProfilePic : MonoBehaviour
{
    public UISprite ProfilePicture;
    public SpriteRenderer SpriteRenderer;
    public GameObject FbFrame;
    public GameObject SelectedFrame;

    private string m_pictureUrl;
    private System.Action<string> m_onClicked;

    public void Init(string pictureUrl, System.Action<string> onClicked = null)
    {
        m_pictureUrl = pictureUrl;
        m_onClicked = onClicked;

        bool isWebPicture = !string.IsNullOrEmpty(pictureUrl) && (pictureUrl.StartsWith("http://") || pictureUrl.StartsWith("https://"));
        if (ProfilePicture != null && !isWebPicture)
        {
            ProfilePicture.spriteName = pictureUrl;
        }
        if (FbFrame != null)
        {
            FbFrame.SetActive(isWebPicture);
        }
    }

    public void SetIsActive(bool isActive)
    {
        if (SelectedFrame != null)
        {
            SelectedFrame.SetActive(isActive);
        }
    }

    // NGUI click
    private void OnClick()
    {
        if (m_onClicked != null)
        {
            m_onClicked(m_pictureUrl);
        }
    }
}
