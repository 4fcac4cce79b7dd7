using UnityEngine;

/// <summary>
/// Component to display a floating action button NGUI element that allows the player to upgrade a component directly.
/// </summary>
public class Component_NGUI_DirectUpgrade : MonoBehaviour
{

    public UILabel UpgradeCost; // Text showing the number coin gems needed to upgrade.

    GameObject _target; // The object to tow towards
    Vector3 _offset; // The offset from the object
    
    public void Init(int upgradeCost)
    {
        UpgradeCost.text = upgradeCost.ToString();
    }

    public void SetTarget(Vector3 offset, GameObject target)
    {
        _offset = offset;
        _target = target;
    }

    /// <summary>
    /// The button follows the target every frame at a fixed scale of 0.006. Without a target it
    /// stays where it is.
    /// </summary>
    private void Update()
    {
        if(_target!=null)
        {
            transform.position = _target.transform.position + _offset;
            transform.localScale = 0.006f * Vector3.one;
        }
    }

    public void OnUpgradeClicked()
    {
        // SetTarget must have been given an object that has a DirectUpgradeObject.
        _target.GetComponent<DirectUpgradeObject>().OnUpgradeClicked();
    }
}
