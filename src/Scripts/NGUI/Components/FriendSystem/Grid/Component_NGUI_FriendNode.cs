/*
 * Shows up to three friend profile pictures stacked at one map node and, on each tap, tweens them
 * apart or back together. Init must run before any tap, because it sets _friendCount and builds
 * profilePics, and both the expand and collapse loops index that array. _isExpanded records which
 * way the next tap goes.
 */
using UnityEngine;

public class Component_NGUI_FriendNode : MonoBehaviour
{
    public GameObject framePrefab;
    public Component_NGUI_CampProfilePic[] profilePics;
    public bool enableNGUIInput;
    public float collapsedDistance = 8f;
    public float expandedDistance = 35f;

    int _friendCount;
    bool _isExpanded = false;

    public void Init(string[] urls)
    {
        // URLs after the first three are ignored. An empty array gives no pictures at all.
        _friendCount = Mathf.Min(urls.Length, 3);
        profilePics = new Component_NGUI_CampProfilePic[_friendCount];
        for (int i = 0; i < _friendCount; i++)
        {
            profilePics[i] = Instantiate(framePrefab).GetComponent<Component_NGUI_CampProfilePic>();
            profilePics[i].transform.SetParent(transform);
            profilePics[i].transform.localPosition = GetLocalPicturePositionAtIndex(i);
            // The scale is reset after SetParent so that each picture keeps unit local scale under
            // this node.
            profilePics[i].transform.localScale = Vector3.one;
            profilePics[i].Init(urls[i]);

            UISprite sprite = profilePics[i].GetComponent<UISprite>();
            if (sprite != null)
            {
                // Frame depth is -2i and picture depth is -2i-1. For i = 0 the values are 0 and
                // -1; for i = 1 they are -2 and -3. Earlier pictures therefore draw over later
                // ones, and each inner picture sits just below its own frame.
                sprite.depth = -i * 2;
                profilePics[i].ProfilePicture.depth = ((-i * 2) - 1);
            }
            else
            {
                // When there is no UISprite, the same numbers are used as SpriteRenderer sorting
                // orders.
                profilePics[i].GetComponent<SpriteRenderer>().sortingOrder = -i * 2;
                profilePics[i].SpriteRenderer.sortingOrder = ((-i * 2) - 1);
            }
        }
    }

    public void OnNodeTapped()
    {
        // A node with exactly one picture ignores taps, so it never toggles or plays the sound.
        if (_friendCount != 1)
        {
            if (_isExpanded)
            {
                CollapsePictures();
            }
            else
            {
                ExpandPictures();
            }
            _isExpanded = !_isExpanded;

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_MapToggleGroupExpand, 1f);
        }
    }

    private
    void ExpandPictures()
    {
        for (int i = 0; i < _friendCount; i++)
        {
            // The expanded x is i*(collapsedDistance+expandedDistance). With the defaults of 8 and
            // 35 this gives 0, 43 and 86.
            Vector3 expandedLocalPos = GetLocalPicturePositionAtIndex(i) + new Vector3(i * expandedDistance, 0, 0);
            LeanTween.moveLocal(profilePics[i].gameObject, expandedLocalPos, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
    }

    private
    void CollapsePictures()
    {
        for (int i = 0; i < _friendCount; i++)
        {
            Vector3 collapsedLocalPos = GetLocalPicturePositionAtIndex(i);
            LeanTween.moveLocal(profilePics[i].gameObject, collapsedLocalPos, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
    }

    Vector3 GetLocalPicturePositionAtIndex(int i)
    {
        // The collapsed spacing uses the same index, so with the default of 8 the pictures sit at
        // x = 0, 8 and 16.
        return new Vector3(collapsedDistance * i, 0, 0);
    }
}
