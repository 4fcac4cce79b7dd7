/*
 * Popup with a title and an optional description. A non-empty description plays the bulleted
 * animation and waits for a click, while an empty one hides the popup when the header animation
 * ends.
 */
using System;
using UnityEngine;

public class Component_VictoryPopup : MonoBehaviour
{
    public UILabel title;
    public UILabel description;
    public GameObject bulletPanel;
    public Animator animator;

    /// <summary>
    /// Stays false from Show until OnBulletsAnimOver, so clicks during the animation don't close
    /// the popup.
    /// </summary>
    public bool inputEnabled;
    bool showBulletPoints;

    System.Action _onPopupHidden;

    // Update is called once per frame
    void Update()
    {
        if (inputEnabled && Input.GetMouseButtonDown(0))
        {
            Hide();
        }
    }

    public void Show(string title, string description, Action onPopupHidden = null)
    {
        bulletPanel.SetActive(false);
        showBulletPoints = !String.IsNullOrEmpty(description);
        inputEnabled = false;
        gameObject.gameObject.gameObject.SetActive(true);
        animator.SetTrigger(showBulletPoints ? "Play_Bulletted" : "Play");
        this.title.text = title;
        this.description.text = description;
        _onPopupHidden = onPopupHidden;
    }

    public void Hide()
    {
        animator.SetTrigger("End");
        gameObject.SetActive(false);
        // The callback runs after the object is deactivated.
        if (_onPopupHidden != null)
            _onPopupHidden();
    }

    public void OnHeaderAnimOver()
    {
        if (!showBulletPoints)
            Hide();
    }

    public void OnBulletsAnimOver()
    {
        inputEnabled = true;
    }
}
