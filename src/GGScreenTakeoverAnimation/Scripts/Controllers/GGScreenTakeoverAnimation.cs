/*
 * Holds a single callback from Init. When the confirm button is clicked, it calls the callback, if
 * one was set, and then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class GGScreenTakeoverAnimation : MonoBehaviour
{
    private System.Action _onTutorialConfirmed;

    public void Init(System.Action onTutorialConfirmed)
    {
        _onTutorialConfirmed = onTutorialConfirmed;
    }

    public void OnTutorialConfirmClicked()
    {
        if(_onTutorialConfirmed != null)
        {
            _onTutorialConfirmed();
        }

        Destroy(gameObject);
    }
}
