/*
 * Spawns short-lived world-space text popups for speech, chain and celebration labels, dragon
 * power, event currency, points and info messages. Each static creator instantiates or builds a
 * text object and hands it to FinishCreation. FinishCreation sets the text through a TextMeshPro
 * or a localization toggler and then adds this component. Init starts a grow tween, a rise tween
 * and a 2-second timer. Update then advances the timer, optionally homes toward a UI element,
 * scales out in the last 0.15 seconds and destroys the object. Numeric popups scale with the
 * base-3 log of the amount. The instance setters return the same object, so calls can be chained.
 */
using System;
using Facebook.Unity;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class FloatingText : MonoBehaviour
{
	/// <summary>
	/// Setting transform.parent keeps the world position that Create gave the text, so the speech
	/// starts in place and then follows attachTo.
	/// </summary>
	public static void CreateOverheadSpeech(string text, GameObject textPrefab, Vector3 position, GameObject attachTo)
	{
		FloatingText newFloatingText = FloatingText.Create(text, TextTypeID.Text, textPrefab, position, 0.25f, 0.1f, 2f, 1f);
		newFloatingText.transform.parent = attachTo.transform;
	}
	
	/// <summary>
	/// Picks the chain prefab by chain count and clamps to the last entry. For example, with 5
	/// prefabs a chain of 7 uses index 4. The text passed in is a localization key, not display
	/// text.
	/// </summary>
	public static void CreateChainText(string textLocKey, int chainCount, Vector3 mostRecentMatchLeaderPosition)
	{
		int indexOfChainTextPrefab = chainCount;
		if(indexOfChainTextPrefab >= FloatingTextManager.Instance.ChainTextPrefabs.Length)
		{
			indexOfChainTextPrefab = FloatingTextManager.Instance.ChainTextPrefabs.Length-1;
		}
		FloatingText.Create(textLocKey, TextTypeID.LocKey, FloatingTextManager.Instance.ChainTextPrefabs[indexOfChainTextPrefab], mostRecentMatchLeaderPosition, 1.5f, 0.2f, 22f, 1.2f);
	}
	
	/// <summary>
	/// Point and dragon-power popups scale by 1 plus (log3 of the amount / log3 of the cap) times
	/// the matching max increase. An amount equal to the cap gets the full increase.
	/// </summary>
	const float k_maxPointsPossible = 525000f;
	const float k_maxScaleIncreasePointsText = 2f;
	static readonly float k_log3MaxPoints = Mathf.Log(k_maxPointsPossible, 3f);													//never show more points than this
	static readonly float k_maxDragonPower = 4200f;
	static readonly float k_log3MaxDragonPower = Mathf.Log(k_maxDragonPower, 3f);
	static readonly float k_maxScaleIncreaseDragonPower = 3f;
	
	/// <summary>
	/// Localization keys for celebration popups. One is picked at random, together with a random
	/// chain prefab for the background.
	/// </summary>
	public static string[] K_CELEBRATION_TEXT_KEYS = new string[] { "Misc/Combo_3B", "Misc/Combo_3C", "Misc/Combo_4B", "Misc/Combo_4C", "Misc/Combo_5B", "Misc/Combo_6B", "Misc/Combo_8A", "Misc/Combo_8C" };
    public static void CreateCelebrationText(Vector3 positionOfThingToCelebrate)
    {
		string locKeyToUse = K_CELEBRATION_TEXT_KEYS[Globals.RandomInt(0, K_CELEBRATION_TEXT_KEYS.Length - 1)];
		GameObject bgPrefab = FloatingTextManager.Instance.ChainTextPrefabs[Globals.RandomInt(0, FloatingTextManager.Instance.ChainTextPrefabs.Length - 1)];
		FloatingText.Create(locKeyToUse, TextTypeID.LocKey, bgPrefab, positionOfThingToCelebrate, 1.5f, 0.2f, 22f, 1.2f);
    }
    
	/// <summary>
	/// Creates floating text over the specified dragon with the dragon's point value
	/// </summary>
	/// <param name="dragonPowerOwner"></param>
	public static void CreateDragonPowerUp(DrawnObject dragonPowerOwner)
	{
		// Does nothing when the owner is null or fails Verify. Otherwise it shows the definition's
		// DragonPower.
		if(dragonPowerOwner != null && dragonPowerOwner.Verify())
		CreateDragonPowerUp(dragonPowerOwner, dragonPowerOwner.Definition.DragonPower);
	}

	/// <summary>
	/// Creates floating text over the specified dragon with the overrideAmount instead of the dragon's point value
	/// </summary>
	/// <param name="dragonPowerOwner"></param>
	/// <param name="overrideAmount"></param>
	public static void CreateDragonPowerUp(DrawnObject dragonPowerOwner, int overrideAmount)
	{
		if(dragonPowerOwner != null && dragonPowerOwner.Verify())
		{
			// Example: 81 has log3 4, and log3(4200) is about 7.59. The increase is then about
			// 0.53 * 3 = 1.58, giving a scale of about 2.58. An amount of 4200 gives exactly 4.
			float numDivisorUsed = Mathf.Log(overrideAmount, 3f);
			float requestedScaleIncrease = (numDivisorUsed / k_log3MaxDragonPower) * k_maxScaleIncreaseDragonPower;
			float scaleToUse = 1f + requestedScaleIncrease; 
			FloatingText.Create("+" + overrideAmount, TextTypeID.Text, PrefabDB.GetPrefab("FloatingTextPro_DragonPower_Up"), dragonPowerOwner.transform.position, 1f, 0.1f, 0f, scaleToUse);
		}
	}

	/// <summary>
	/// Create a dragon power up text at a particular location
	/// </summary>
	public static void CreateDragonPowerUpAtLocation(Vector3 locationToShow, int deltaToShow)
	{
		// Same scale formula as the overload above, but at a fixed world position and with no
		// owner check.
		float numDivisorUsed = Mathf.Log(deltaToShow, 3f);
		float requestedScaleIncrease = (numDivisorUsed / k_log3MaxDragonPower) * k_maxScaleIncreaseDragonPower;
		float scaleToUse = 1f + requestedScaleIncrease; 
		FloatingText.Create("+" + deltaToShow, TextTypeID.Text, PrefabDB.GetPrefab("FloatingTextPro_DragonPower_Up"), locationToShow, 1f, 0.1f, 0f, scaleToUse);       
	}

    public static FloatingText CreateEventCurrencyAtLocation(Vector3 locationToShow, int deltaToShow)
    {
        FloatingText ft = FloatingText.Create("+" + deltaToShow, TextTypeID.Text, PrefabDB.GetPrefab("FloatingTextPro_EngagementEventCurrency"), locationToShow, 1f, 0.1f, 0f, 1.5f);

        // The sound length follows the amount: 1 to 6 plays short, 7 and 8 play medium, above 8
        // plays long. Zero and negative amounts reach the medium branch, because its test is only
        // an upper bound.
        if (deltaToShow > 0 && deltaToShow <= 6)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PointsEarned_Short_2);
        }
        else if (deltaToShow <= 8)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PointsEarned_Medium);
        }
        else if (deltaToShow > 8)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PointsEarned_Long_2);
        }

        // When the event bar exists, the popup homes toward it during an extra half second added
        // to its lifetime.
        if (Singleton<Component_NGUI_EventBar>.Exists)
            ft.FlyToUIElement(Singleton<Component_NGUI_EventBar>.Instance.gameObject, 0.5f);

        return ft;
    }

    /// <summary>
    /// Target and duration of the final homing phase. Update homes only while _UITarget is set.
    /// </summary>
    GameObject _UITarget;
    float _additionalTravelTime;

    /// <summary>
    /// Extends the lifetime by time, so the normal 2-second rise still plays. Update then pulls the
    /// text toward uiTarget once TimeLeft falls to time.
    /// </summary>
    FloatingText FlyToUIElement(GameObject uiTarget, float time)
    {
        _UITarget = uiTarget;
        _additionalTravelTime = time;
        m_lifetime.AddTime(time);
        return this;
    }

	/// <summary>
	/// Specialized function for locking on currency scale change
	/// </summary>
	/// <param name="text"></param>
	/// <param name="currencyID"></param>
	/// <param name="position"></param>
	/// <param name="itemLevelForScale"></param>
	public static void CreateCurrencyFloatingText(string text, CurrencyID currencyID, Vector3 position, int itemLevelForScale)
	{
		// Level 1 gives scale 1, and each further level adds 0.2, so level 6 gives 2.
		float scaleToUse = 1f + ((itemLevelForScale-1f) * .2f);
		FloatingText.Create(text, TextTypeID.Text, FloatingTextManager.GetCurrencyFloatingText(currencyID), position, 0.5f, 0.1f, 6f, scaleToUse);
	}
	
	public static void CreateBonusPointsText(string text, int points, GameObject prefab, Vector3 position, int pointsItemLevel)
	{
		// Example: 729 points is 3^6, and log3(525000) is about 12. The increase is 0.5 * 2 = 1,
		// giving a scale of 2.
		float numDivisorUsed = Mathf.Log(points, 3f);
		float requestedScaleIncrease = (numDivisorUsed / k_log3MaxPoints) * k_maxScaleIncreasePointsText;
		float scaleToUse = 1f + requestedScaleIncrease; 
		FloatingText.Create(text, TextTypeID.Text, prefab, position, 0.5f, 0.1f, 6f, scaleToUse);
	}


    /// <summary>
    /// Moment, in TotalSeconds units, before which matched-points popups are skipped. Zero means no
    /// mute is active.
    /// </summary>
    static long _muteUntil = 0;

    public static void MuteFor(long time)
    {
        _muteUntil = System.DateTime.Now.TotalSeconds() + time;
    }

	const float k_pointsScale = 0.85f;
	public static void CreateObjectMatchedPointsText(int points, GameObject prefab, DrawnObject overObject)
	{
        // Only this creator checks the mute. While it is active, the popup is not created at all.
        if (_muteUntil > System.DateTime.Now.TotalSeconds())
        {
            return;
        }
		float numDivisorUsed = Mathf.Log(points, 3f);
		float requestedScaleIncrease = (numDivisorUsed / k_log3MaxPoints) * k_maxScaleIncreasePointsText;
		float scaleToUse = 1f + requestedScaleIncrease; 
		// The log scale is reduced by 0.85, so 729 points gives 2 * 0.85 = 1.7. That same factor
		// also widens the random rise range and the x drift.
		scaleToUse = scaleToUse * k_pointsScale;
		FloatingText.Create("+" + points, TextTypeID.Text, prefab, overObject.PositionTopCenter, Globals.Random(0.5f, 0.5f * scaleToUse), 0.5f * scaleToUse, 6f, scaleToUse);
	}
	
	public static void CreateDeathHealedPointsText(int points, GameObject prefab, Vector3 position)
	{
		FloatingText.Create("+" + points, TextTypeID.Text, prefab, position, Globals.Random(0.5f, 1f), 0.5f, 6f, 1f);
	}
	
	public static FloatingText CreateInfoText(string text, InfoTextColorID infoColor, DrawnObject showOver)
	{
		// The shorter overloads leave the text unparented, with no x drift, a fixed 0.2 rise and
		// no rotation.
		return FloatingText.CreateInfoText(text, infoColor, showOver, false, false, false, false, TextAppearLocationID.Above);
	}
	
	public static FloatingText CreateInfoText(string text, InfoTextColorID infoColor, DrawnObject showOver, TextAppearLocationID textAppearLocation)
	{
		return FloatingText.CreateInfoText(text, infoColor, showOver, false, false, false, false, textAppearLocation);
	}
	
	/// <summary>
	/// The position is already computed from the object's and the text's bounds, so FinishCreation
	/// is told not to lift the text again.
	/// </summary>
	public static FloatingText CreateInfoText(string text, InfoTextColorID infoColor, DrawnObject showOver, bool parentToObject, bool moveX, bool moveY, bool rotate, TextAppearLocationID textAppearLocation)
	{
		GameObject floatingTextObj = FloatingText.CreateGameObject(infoColor);
		Localization_TextObjectToggler textObject = FloatingText.InitTextToggler(floatingTextObj, text);
		Vector3 position = FloatingText.GetPositionForText(textObject, showOver, textAppearLocation);
		
		// Parenting to the animation target makes the text follow that object's animated offset.
		if(parentToObject)
			floatingTextObj.transform.parent = showOver.LocalPositionAnimTarget.transform;
		
		float randXMovement = (moveX) ? 0.5f : 0f;
		float riseYDistance = (moveY) ? Globals.Random(0.5f, 1f) : 0.2f;
		float randRotation = (rotate) ? 6f : 0f;
		return FloatingText.FinishCreation(floatingTextObj, text, TextTypeID.Text, position, riseYDistance, randXMovement, randRotation, 1f, false);
	}
	
	public static Localization_TextObjectToggler InitTextToggler(GameObject obj, string text)
	{
		// SetText assigns display text directly rather than a localization key. If no toggler is
		// found, the object is destroyed and null is returned.
		Localization_TextObjectToggler textObjectToggler = obj.GetComponentInChildren<Localization_TextObjectToggler>();
		if(textObjectToggler != null)
		{
			textObjectToggler.SetText(text, string.Empty, string.Empty);
			return textObjectToggler;
		}
		else
		{
			GuiManager.ErrorMessage("Could not get a Localization_TextObjectToggler in FloatingText::CreateInfoText(): " + text + ". It needs one.");
			Destroy(obj);
			return null;
		}
	}
	
	public static Vector3 GetPositionForText(Localization_TextObjectToggler textObjectToggler, DrawnObject relativeToObj, TextAppearLocationID appearLocation)
	{
		// Uses the bounds of the active text mesh. Vector3.one is returned as a fallback when
		// there is none.
		GameObject textMeshGameObject = textObjectToggler.GetActiveTextGameObject();
		if(textMeshGameObject == null)
		{
			GuiManager.ErrorMessage("Found null text mesh object in TextObjectToggler in FloatingText::GetPositionForText()");
			return Vector3.one;
		}
		
		Bounds contTotalBounds = Globals.GetTotalBounds(relativeToObj.Root);
		Bounds textTotalBounds = Globals.GetTotalBounds(textMeshGameObject);
		
		switch(appearLocation)
		{
		// Example: with the object's top at y 3 and text 0.4 tall, y is 3.2, so the text's lower
		// edge touches the top. The other cases mirror this on their own axis.
		case TextAppearLocationID.Above:
			return new Vector3(relativeToObj.X, contTotalBounds.max.y + textTotalBounds.size.y/2f, relativeToObj.Z);
		case TextAppearLocationID.Below:
			return new Vector3(relativeToObj.X, contTotalBounds.min.y - textTotalBounds.size.y/2f, relativeToObj.Z);
		case TextAppearLocationID.Right:
			return new Vector3(contTotalBounds.max.x + textTotalBounds.size.x/2f, relativeToObj.Y, relativeToObj.Z);
		case TextAppearLocationID.Left:
			return new Vector3(contTotalBounds.min.x - textTotalBounds.size.x/2f, relativeToObj.Y, relativeToObj.Z);
		}
		
		// Any other location value places the text at the object's own position.
		return new Vector3(relativeToObj.X, relativeToObj.Y, relativeToObj.Z);
	}
	
	public static FloatingText Create(string textOrLocKey, TextTypeID textType, GameObject textPrefab, Vector3 position, float riseYDistance, float randomXMovement, float rotationRandomDegrees, float growToScale)
	{
		// Instantiates at position and asks FinishCreation to lift the text so its bottom sits
		// there.
		return FloatingText.FinishCreation(Globals.CreateFromPrefabAt(textPrefab, position), textOrLocKey, textType, position, riseYDistance, randomXMovement, rotationRandomDegrees, growToScale, true);
	}
	
	public static FloatingText FinishCreation(GameObject textObj, string textOrLocKey, TextTypeID textType, Vector3 position, float riseYDistance = 0.2f, float randomXMovement = 0f, float rotationRandomDegrees = 0f, float growToScale = 1f, bool putBottomAtSpecifiedPosition = false)
	{
		if(textObj == null)
		{
			GuiManager.ErrorMessage("Could not instantiate Text from FloatingText::Create(): " + textOrLocKey);
			return null;
		}
		
		//position it correctly and have its bottom in the correct location
		textObj.transform.position = position;
		float offsetAdjust = 0f;
		// Lifts by half the renderer's height. When this flag is set, the root object needs a
		// Renderer.
		if(putBottomAtSpecifiedPosition)
			offsetAdjust = textObj.GetComponent<Renderer>().bounds.size.y/2f;
		textObj.transform.position = new Vector3(textObj.transform.position.x, textObj.transform.position.y + offsetAdjust, textObj.transform.position.z);
		
		//initialize the text component
		if(textType == TextTypeID.LocKey)
		{
			Localization_TextObjectToggler locTextMeshToggler = textObj.GetComponentInChildren<Localization_TextObjectToggler>();
			if(locTextMeshToggler == null)
			{
				GuiManager.ErrorMessage("Could not get a Localization_TextObjectToggler component in FloatingText::Create(): " + textOrLocKey + ". It needs one.");
				Destroy(textObj);
				return null;
			}
			locTextMeshToggler.SetText_ByLocKey(textOrLocKey, string.Empty, string.Empty, string.Empty);
		}
		else
		{
			TextMeshPro textMesh = textObj.GetComponent<TextMeshPro>();
			if(textMesh != null)
			{
				textMesh.text = textOrLocKey;
			}
			else
			{
				Localization_TextObjectToggler locTextMeshToggler = textObj.GetComponentInChildren<Localization_TextObjectToggler>();
				if(locTextMeshToggler == null)
				{
					GuiManager.ErrorMessage("Could not get a TextMeshPro component or  Localization_TextObjectToggler in FloatingText::Create(): " + textOrLocKey + ". It needs one.");
					Destroy(textObj);
					return null;
				}
				locTextMeshToggler.SetText(textOrLocKey, string.Empty, string.Empty);
			}
		}

		//add motion and rotation and lifetime to floating text object
		FloatingText floatingText = textObj.AddComponent<FloatingText>();
		floatingText.Init(riseYDistance, randomXMovement, rotationRandomDegrees, growToScale);
		
		return floatingText;
	}
	
	const float k_secondsToLive = 2f;
	const float k_fadeOverSeconds = .15f;
	Timer m_lifetime;
	bool m_startedScaleOut = false;
	bool m_initialized = false;
	
	void Init(float riseYDistance, float randomXMovement, float rotationRandomDegrees, float growToScale)
	{
		// Every popup lives 2 seconds, plus any time added later by FlyToUIElement.
		m_lifetime = new Timer(k_secondsToLive);
		transform.Rotate(0f, 0f, Globals.Random(-rotationRandomDegrees, rotationRandomDegrees));
		// Starts with zero width and height (z stays 1) and grows to growToScale over 0.5 seconds.
		// Meanwhile it rises over 2 seconds with an ease-out curve and drifts by a random x within
		// plus or minus randomXMovement.
		transform.localScale = new Vector3(0f, 0f, 1f);
		Tween.ScaleTo(this.gameObject, "Floating Text - Scale Up", 0.5f, growToScale, growToScale, iTween.LoopType.none);
		Tween.MoveBy(this.gameObject, "Floating Text - Rise", 2f, Globals.Random(-randomXMovement, randomXMovement), riseYDistance, iTween.LoopType.none, iTween.EaseType.easeOutQuint);
		
		m_initialized = true;
	}
	
	void Update()
    {
		// Catches a component added outside FinishCreation. Destroy(this) removes only the
		// component and leaves the text object in place.
		if(!m_initialized)
		{
			GuiManager.ErrorMessage("Somehow floating text was made without being initialized.");
			Destroy(this);
			return;
		}

        // Within one frame the steps run in this order: homing, then scale-out, then destruction.
        m_lifetime.Update(Time.deltaTime);

        if (m_lifetime.TimeLeft <= _additionalTravelTime && _UITarget != null)
        {
            Update_MoveToPosition();
        }

		// The scale-out starts in the last 0.15 seconds, so the text shrinks to zero just as the
		// timer ends.
		if(m_lifetime.TimeLeft <= k_fadeOverSeconds)
		{
			Update_ScaleOut();
		}
		
		if(m_lifetime.Done)
		{
			DestroyFloatingText();
		}
	}

    void Update_MoveToPosition()
    {
        Vector3 targetPos = GuiManager.GetWorldPositionOfGUI(_UITarget);
        Vector2 worldPos = new Vector2(targetPos.x, targetPos.y);
        // Each frame it covers 10 * deltaTime of the remaining gap, about one sixth at 60 fps, so
        // it slows as it arrives. Converting Vector2 to Vector3 sets z to 0.
        gameObject.transform.position = (Vector2)gameObject.transform.position + (worldPos-(Vector2)gameObject.transform.position) * 10f * Time.deltaTime;
    }

	void Update_ScaleOut()
	{
		// The flag keeps the scale-out tween from restarting every frame.
		if(m_startedScaleOut == false)
		{
			m_startedScaleOut = true;
			Tween.ScaleTo(this.gameObject, "Floating Text - Scale Out", k_fadeOverSeconds, 1f, 0f, iTween.LoopType.none);
		}
	}

    /// <summary>
    /// Set by AddCompleteCallback and invoked once, just before the popup is destroyed.
    /// </summary>
    Action _callback;
	void DestroyFloatingText()
	{
        if(DEBUG.PrintObjectDestruction)
        {
            Globals.LogUnityMessage("Destroying Floating Text: " + this.name);
        }
    if (_callback != null)
    {
        _callback.Invoke();
    }
        // Stopping the tweens first keeps iTween from driving a destroyed object. Destroy takes
        // effect at the end of the frame, so SetActive(false) hides the text immediately.
        iTween.Stop(gameObject);
		Destroy(this.gameObject);
		this.gameObject.SetActive(false);
	}

	public FloatingText OverUI(UIWidget value)
	{
		// Moves the text onto the widget's layer and zeroes its local position. The added render
		// queue modifier then draws it in front of that widget.
		Globals.SetLayerOnAll(gameObject, value.gameObject.layer);
		transform.localPosition = Vector3.zero;
		gameObject.AddComponent<Component_RenderQueueModifier>().Init(value, RenderQueueModifierID.FRONT);
		return this;
	}

    public FloatingText AddCompleteCallback(Action callback)
    {
        // Holds a single callback, so a later call replaces an earlier one.
        _callback = callback;
        return this;
    }

    public FloatingText Reparent(GameObject parent)
    {
        // Zeroing the local position snaps the text to the new parent's origin.
        transform.parent = parent.transform;
        transform.localPosition = Vector3.zero;
        return this;
    }
	
	public static GameObject CreateGameObject(InfoTextColorID infoColor)
	{
		// The prefab name is built from the color ID. Null is returned when nothing is
		// instantiated.
		GameObject floatingTextObj = Globals.CreateFromPrefab("FloatingTextPro_InfoNormal_" + infoColor);
		if(floatingTextObj == null)
		{
			GuiManager.ErrorMessage("Could not instantiate EasyText from FloatingText::CreateInfoText(): " + infoColor);
			return null;
		}
		return floatingTextObj;
	}

}
