using System.Globalization;
using UnityEngine;
using BrataRen.MergeDragons.Developer;

public class GuiManager : Singleton<GuiManager>
{
    // layer names
    public const string k_SortingLayer_UI = "Screen UI";
    public const string k_SortingLayer_Default = "Default";

    public static Vector3 k_NGUI_UIRootScale = new Vector3(0.001388889f, 0.001388889f, 1f);

    public static bool Aspect16x9
    {
        get
        {
            return GameLoader.UseAspect16x9;
        }
    }
    public static bool Aspect4x3
    {
        get
        {
            return GameLoader.UseAspect4x3;
        }
    }

    public static float DPI
    {
        get
        {
            return Screen.dpi;
        }
    }

    private static GameObject s_uiRoot;
    public static GameObject UIRoot
    {
        get
        {
            if (s_uiRoot == null)
            {
                s_uiRoot = FindObjectOfType<UIRoot>().gameObject;
                
                if (s_uiRoot == null)
                {
                    Debug.LogError("An instance of UIRoot is needed in the scene, but there is none.");
                }
            }
            return s_uiRoot;
        }
    }

    private static Camera m_uiCamera;
    public static Camera UICamera
    {
        get
        {
            if (m_uiCamera == null)
            {
                m_uiCamera = UIRoot.GetComponentInChildren<Camera>();
                if (m_uiCamera == null)
                {
                    Debug.LogError("An instance of Camera under UIRoot is needed in the scene, but there is none.");
                }
            }
            return m_uiCamera;
        }
    }

    private static bool IsErrorPopupEnabled()
    {
        return false;
    }

    private void OnGUI()
    {
        ShowAnyMessages();
    }

    private static bool s_currentlyTickingBonusPoints = false;

    private void Update()
    {
        if(Game.GameState == GameStateID.InLevel)
            Update_InLevelUI();
    }

    void Update_InLevelUI()
    {
        Update_Points();
    }

    void Update_Points()
    {
        bool changes = false;
        if(Game.Instance.CurrentLevel != null)
        {
            changes = UpdateUINumberIncrementally(
                Singleton<InLevel_UIEventHandler>.Instance.ScoreLabel_PointsAmount,
                Game.Instance.CurrentLevel.Points,
                "Points");
        }
        
        if (!changes)
        {
            s_currentlyTickingBonusPoints = false;
        }
        else if (s_currentlyTickingBonusPoints)
        {
            Vector3 pos = GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.ScorePointsFlyTarget.gameObject);
            Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_Points_MeterTickUp_Bonus, pos, 1f);
        }
    }

    public void SwapToBonusPointSoundAndVFX()
    {
        s_currentlyTickingBonusPoints = true;
    }

    // convert from a numeric greater than 1 and less than 1 mil
    // number of steps is equal to how frequently the label updates
    // a smaller number makes the label update more frequently
    const int k_numUINumberSteps = 25;
    const int k_numUINumberStepsForNegativeDeltas = 2;
    public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug, bool decreaseStepsForNegativeDeltas)
    {
        int steps = k_numUINumberSteps;

        if(decreaseStepsForNegativeDeltas)
        {
            // we need to retrieve the numeric out of the number label text so we can perform a delta, should remove commas
            int displayNumber = 0;
            if(!int.TryParse(numberLabel.text, NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out displayNumber))
            {
                ErrorMessage("Error trying to convert " + nameOfLabelDebug + " number label to an int: " + numberLabel.text);
                return false;
            }

            if (targetAmount <= displayNumber)
                steps = k_numUINumberStepsForNegativeDeltas;
        }
        return UpdateUINumberIncrementally(numberLabel, targetAmount, nameOfLabelDebug, steps);
    }

    public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug)
    {
        return UpdateUINumberIncrementally(numberLabel, targetAmount, nameOfLabelDebug, k_numUINumberSteps);
    }

    public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug, int numberOfSteps)
    {
        // we need to retrieve the numeric out of the number label text so we can perform a delta, should remove commas
        string displayNumberText = numberLabel.text;
        int displayNumber = 0;
        if (!int.TryParse(displayNumberText, NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out displayNumber))
        {
            ErrorMessage("Error trying to convert " + nameOfLabelDebug + " number label to an int: " + displayNumberText);
            return false;
        }

        // if nothing has changed, nothing to do
        if (targetAmount == displayNumber)
            return false;

        // determine if we are iterating up or down
        int lookupDelta = targetAmount - displayNumber;
        int algebraicDirection = lookupDelta >= 0 ? 1 : -1;
       
        // determine the amount to change per-step (minimum 1)
        int iterationDelta = System.Math.Abs(lookupDelta) / numberOfSteps;
        if (iterationDelta == 0)
            iterationDelta = 1;

        // account for algebraic direction
        iterationDelta = iterationDelta * algebraicDirection;

        // change
        displayNumber += iterationDelta;

        // update the label itself, formatted nicely
        numberLabel.text = string.Format("{0:n0}", displayNumber);

        return true;
    }
    #region Messages
    static System.Collections.Generic.Queue<DevMessage> MessageQueue = new System.Collections.Generic.Queue<DevMessage>();
    static bool s_errorsEnabled = true;
    void ShowAnyMessages()
    {
        if (MessageQueue.Count == 0 || !s_errorsEnabled)
        {
            return;
        }
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(2, 2, 1));
        GUILayout.BeginArea(new Rect(100, 100, 500, 400));
        if (GUILayout.Button("Okay"))
        {
            MessageQueue.Dequeue();
        }
        if (MessageQueue.Count > 0)
        {
            GUILayout.TextArea(MessageQueue.Peek().Message);
        }
        if (GUILayout.Button("Disable Errors"))
        {
            s_errorsEnabled = false; // Meant for motion sickness prevention.
        }
        GUILayout.EndArea();
    }

    public static void Message(string message)
    {
        if(IsErrorPopupEnabled())
            ErrorMessage(message, false);
    }

    public static void ErrorMessage(string message)
    {
        Globals.RecordException("Error", message);
        if (IsErrorPopupEnabled())
            ErrorMessage(message, true);
    }

    public static void ErrorMessage(string message, bool showTrace)
    {
        Globals.RecordException("Error", message);
        if (IsErrorPopupEnabled())
        {
            DevMessage m = new DevMessage(message, showTrace);
            EnqueueMessage(m);
            Debug.LogError(m.Message);
        }
    }

    public static void ErrorMessage(System.Exception e)
    {
        Globals.RecordException(e);
        if (IsErrorPopupEnabled())
        {
            DevMessage m = new DevMessage(e);
            EnqueueMessage(m);
            Debug.LogError(m.Message);
        }
    }

    public static void ErrorMessage(System.Exception e, string message)
    {
        Globals.RecordException(e);

        if (IsErrorPopupEnabled())
        {
            Debug.LogException(e);
            Debug.LogError(message);
            EnqueueMessage(new DevMessage(e, message));
        }
    }

    static void EnqueueMessage(DevMessage message)
    {
        // Don't let there be duplicates on the queue.
        if (!IsErrorPopupEnabled())
            return;

        foreach (DevMessage m in MessageQueue)
        {
            if (m.Equals(message))
                return; // No point in queueing a message that is already queued.
        }
        MessageQueue.Enqueue(message);
    }
    #endregion Messages
    
    public static void StretchBackdropSpriteAcrossScreen(UISprite backdrop, Transform transformToAnchorTo)
    {
        backdrop.leftAnchor.target = transformToAnchorTo;
        backdrop.rightAnchor.target = transformToAnchorTo;
        backdrop.topAnchor.target = transformToAnchorTo;
        backdrop.bottomAnchor.target = transformToAnchorTo;

        // Add 5px on either side as a buffer in case the camera moves from it's current loc
        backdrop.leftAnchor.Set(0f, -5f);
        backdrop.rightAnchor.Set(1f, 5f);
        backdrop.topAnchor.Set(1f, 5f);
        backdrop.bottomAnchor.Set(0f, -5f);

        backdrop.ResetAnchors();
        backdrop.UpdateAnchors();
    }

    public static Rect GetScreenSpaceRectByRatio(float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY)
    {
        int xpos = (int)((float)Screen.width * ratioStartX);
        int ypos = (int)((float)Screen.height * ratioStartY);
        int width = (int)(((float)ratioEndX - ratioStartX) * Screen.width);
        int height = (int)(((float)ratioEndY - ratioStartY) * Screen.height);
        return new Rect(xpos, ypos, width, height);
    }

    /// <summary>
    /// Gets the world space cordinate of the center of the visible scree
    /// </summary>
    /// <returns>Vector3(float x, float y, float z) of center of screen</returns>
    public static Vector3 GetScreenCenterInWorldSpace()
    {
        return CameraManager.Camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
    }

    public static Vector3 GetScreenCenterInScreenSpace()
    {
        return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }

    public static Rect GetWorldSpaceRectOfScreenByRatio(float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY)
    {
        Rect screenRect = GetScreenSpaceRectByRatio(ratioStartX, ratioStartY, ratioEndX, ratioEndY);
        Vector3 worldA = CameraManager.Camera.ScreenToWorldPoint(new Vector3(screenRect.xMin, screenRect.yMax, 0));
        Vector3 worldB = CameraManager.Camera.ScreenToWorldPoint(new Vector3(screenRect.xMax, screenRect.yMin, 0));
        return new Rect(worldA.x, worldA.y, worldB.x - worldA.x, worldB.y - worldA.y);
    }

    public static Rect GetScreenSpaceRectOfSize(int pixelWidth, int pixelHeight)
    {
#if UNITY_EDITOR
        int ypos = ((int)UnityEditor.Handles.GetMainGameViewSize().y - pixelHeight) / 2;
        int xpos = ((int)UnityEditor.Handles.GetMainGameViewSize().x - pixelWidth) / 2;
#else
        int ypos = (Screen.height - pixelHeight) / 2;
        int xpos = (Screen.width - pixelWidth) / 2;
#endif

        if (ypos < 0)
            ypos = 0;
        if (xpos < 0)
            xpos = 0;

        return new Rect(xpos, ypos, pixelWidth, pixelHeight);
    }

    public static Vector3 GetWorldPositionOfGUI(GameObject GuiObject)
    {
        return CameraManager.Camera.ScreenToWorldPoint(UICamera.WorldToScreenPoint(GuiObject.transform.position));
    }

    public static float GuiPixelsToScreenPixels(int guiPixels)
    {
        return (UICamera.WorldToScreenPoint(new Vector3(guiPixels, 0, 0)).x) * k_NGUI_UIRootScale.x;
    }

    // Intended for use with VFX_CameraFaceActiveCamera
    public static Vector3 GetUIParticleWorldSpacePositionOfGUI(GameObject GuiObject)
    {
        return CameraManager.UIVFX_Camera.ScreenToWorldPoint(UICamera.WorldToScreenPoint(GuiObject.transform.position));
    }
}
