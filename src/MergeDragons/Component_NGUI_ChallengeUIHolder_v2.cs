using UnityEngine;

/// <summary>
/// The second version of the challenge part of the level info panel: three challenges of rising difficulty,
/// each with its time target and a mark once won.
/// </summary>
public class Component_NGUI_ChallengeUIHolder_v2 : MonoBehaviour
{
    public UILabel[] Label_TimeTargets;
    public GameObject[] CompletedMarks;

    public void Init(LevelData levelData)
    {
        if (levelData == null)
        {
            return;
        }
        float[] targets = { levelData.TimeTarget_Good, levelData.TimeTarget_Great, levelData.TimeTarget_Epic };
        for (int i = 0; i < targets.Length; i++)
        {
            if (Label_TimeTargets != null && i < Label_TimeTargets.Length && Label_TimeTargets[i] != null)
            {
                Label_TimeTargets[i].text = Component_NGUI_ChallengeUIHolder_v1.FormatSeconds(targets[i]);
            }
            if (CompletedMarks != null && i < CompletedMarks.Length && CompletedMarks[i] != null)
            {
                CompletedMarks[i].SetActive(levelData.ChallengeStars > i);
            }
        }
    }
}
