using UnityEngine;

/// <summary>
/// The first version of the challenge part of the level info panel: one challenge, beaten within the time target.
/// </summary>
public class Component_NGUI_ChallengeUIHolder_v1 : MonoBehaviour
{
    public UILabel Label_TimeTarget;
    public GameObject CompletedMark;

    public void Init(LevelData levelData)
    {
        if (levelData == null)
        {
            return;
        }
        if (Label_TimeTarget != null)
        {
            Label_TimeTarget.text = FormatSeconds(levelData.TimeTarget_Good);
        }
        if (CompletedMark != null)
        {
            CompletedMark.SetActive(levelData.EverCompleted);
        }
    }

    public static string FormatSeconds(float seconds)
    {
        System.TimeSpan span = System.TimeSpan.FromSeconds(Mathf.Max(0f, seconds));
        return span.TotalHours >= 1 ? span.ToString(@"h\:mm\:ss") : span.ToString(@"m\:ss");
    }
}
