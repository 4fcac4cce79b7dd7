/*
 * Sticky-rewards modal that holds inspector references for standard and premium reward wheels,
 * spin and collect buttons, reward item prefabs and a preview window. The only behaviour in this
 * class is the error logged in Awake.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalStickyRewards : MonoBehaviour
{
	public Transform LeftButtonPosition;
    public Transform SpinButton;
	public Transform CollectButton;
	public Transform StandardWheel;
	public Transform PremiumWheel;
	
    public UILabel ButtonDescription;
    public UILabel Title;

    public Component_NGUI_StickyRewards_Item RewardItemPrefab;
    public Component_NGUI_StickyRewards_Item RewardItemPrefabPremium;

    public Transform StandardSpinnerContainer;
    public Transform PremiumSpinnerContainer;

    public GameObject PreviewWindow;
    public GameObject PreviewButton;

    public Transform RightTransform;
    public Transform CenterTransform;
    public Transform LeftTransform;

    public UILabel SpinnerCTA;
    private Component_NGUI_StickyRewards_Item[] rewardDiscsStandard;
    private Component_NGUI_StickyRewards_Item[] rewardDiscsPremium;
    private string[] standardRewards;
    private string[] premiumRewards;

    private float radius = 380f;

    private bool _isLocked;
    private bool _isPremiumWheel = false;
    private int _numSpinsWheel1 = 0;
    private int _numSpinsWheel2 = 0;
    private int purchaseCost;
    private bool _isPreviewWindowActive;
    private int _result = -1;

    private bool _isSpinRigged;

    public Component_NGUI_UITransition m_transitioner;

	/// <summary>
	/// Awake runs when the component's object is first activated, so every loaded copy of this
	/// modal logs the error.
	/// </summary>
	void Awake ()
	{
		Debug.LogError("Competition events are deprecated!");
	}
}
