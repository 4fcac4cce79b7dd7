/*
 * Drives the Ezra HUD face, speech bubbles and voice clips. SetExpression starts a timed coroutine
 * that swaps the face sprite, hides the eyelids for non-normal faces, plays a random clip and then
 * reverts to normal; the isAnimating flag blocks overlapping expressions. The goal and generic
 * bubbles are shown with their info and hidden after K_GOAL_DURATION by a coroutine run on the
 * bubble itself. Nothing is shown while the HUD is inactive in the hierarchy or the game is in an
 * event area.
 */
using System.Collections;
using System.Collections.Generic;
using SRF;
using UnityEngine;

public class GGEzraHud : MonoBehaviour
{
    public enum Expression
    {
        Normal,
        Happy,
        Excited,
        Worried,
        Surprised,
        Impressed
    }
    /// <summary>
    /// Maps each expression to its face sprite name; SetExpression rejects any expression missing
    /// from this map.
    /// </summary>
    Dictionary<Expression, string> spriteNames = new Dictionary<Expression, string>()
    {
        { Expression.Normal, "normal" },
        { Expression.Happy, "happy" },
        { Expression.Excited, "excited" },
        { Expression.Worried, "worried" },
        { Expression.Surprised, "surprised" },
        { Expression.Impressed, "impressed" },
    };

    public UISprite faceSprite;
    public GameObject eyelids;
    public Animator animator;

    public GGGoalSpeechBubble goalBubble;
    public GGGenericSpeechBubble genericBubble;

    public AudioClip[] happyClips;
    public AudioClip[] worriedClips;
    public AudioClip[] attentionCLips;
    public AudioClip[] impressedClips;
    public AudioClip[] surprisedClips;

    /// <summary>
    /// True while ShowExpression runs; a new expression is ignored until it clears.
    /// </summary>
    private bool isAnimating;
    const float K_GOAL_DURATION = 5.0f;
    const float K_EXPRESSION_DURATION_MIN = 2.0f;
    const float K_EXPRESSION_DURATION_MAX = 5.0f;

    private Dictionary<Expression, AudioClip[]> clips;

    void Awake()
    {
        // Built in Awake because the serialized clip arrays are assigned by then. Normal has no
        // entry, so it plays no sound, and Excited uses attentionCLips.
        clips = new Dictionary<Expression, AudioClip[]>
        {
            { Expression.Happy, happyClips },
            { Expression.Excited, attentionCLips },
            { Expression.Worried, worriedClips },
			{ Expression.Surprised, surprisedClips },
            { Expression.Impressed, impressedClips }
        };

        goalBubble.gameObject.SetActive(false);
        genericBubble.gameObject.SetActive(false);
	}

    void OnDisable()
    {
        // Unity stops this object's coroutines on disable, so without this reset an interrupted
        // ShowExpression would leave isAnimating true and block every later expression.
        isAnimating = false;
        HideGenericBubble();
    }

    public void OnTapGoalBubble()
    {
        goalBubble.gameObject.SetActive(false);
    }

    public void OnTapEzraWorldMap()
    {
        HideGenericBubble();
    }

    public void ShowGoalBubble(string goalPrefabName, int count)
    {
        if (gameObject.activeInHierarchy && !Game.InAnEventArea)
        {
            // Unknown or empty goal prefab names are ignored so the bubble never shows a missing
            // object.
            if (string.IsNullOrEmpty(goalPrefabName) ||
                !MatchObjectDefinition.Definitions.ContainsKey(goalPrefabName))
            {
                return;
            }

            goalBubble.gameObject.SetActive(true);
            goalBubble.SetInfo(goalPrefabName, count);

            // The timer runs on the bubble, so hiding or disabling the bubble early also stops its
            // pending hide.
            goalBubble.StartCoroutine(
                DoAfter(K_GOAL_DURATION, () => goalBubble.gameObject.SetActive(false)));
        }
    }

    public void ShowGenericBubble(string spriteName, string text, string info)
    {
        if (gameObject.activeInHierarchy && !Game.InAnEventArea)
        {
            genericBubble.gameObject.SetActive(true);
            genericBubble.SetInfo(spriteName, text, info);
            genericBubble.StartCoroutine(
                DoAfter(K_GOAL_DURATION, () => HideGenericBubble()));
        }
    }

    public void HideGenericBubble()
    {
        genericBubble.gameObject.SetActive(false);
    }

    public void SetExpression(Expression expression)
    {
        if (gameObject.activeInHierarchy)
        {
            if (!spriteNames.ContainsKey(expression))
            {
                Debug.Log("[EzraHUD] Expression is not found: " + expression);
                return;
            }

            // Expressions play only when nothing is animating and the game is outside home and
            // event areas; each one lasts a random 2 to 5 seconds.
            if (!isAnimating && !Game.InAHomeArea && !Game.InAnEventArea)
            {
                StartCoroutine(ShowExpression(expression,
                    Random.Range(K_EXPRESSION_DURATION_MIN, K_EXPRESSION_DURATION_MAX)));
            }
        }
    }

    /// <summary>
    /// A chance of 0.3 shows the expression on roughly three calls in ten; a chance of 1 or more
    /// always shows it.
    /// </summary>
    public void SetExpression(Expression expression, float chance)
    {
        // randomly add the expression if the randomValue is within the probability range
        if (Random.Range(0.0f, 1.0f) <= chance)
        {
            SetExpression(expression);
        }
    }

    private IEnumerator ShowExpression(Expression expression, float duration)
    {
        isAnimating = true;
        animator.SetTrigger("Bounce");
        if (clips.ContainsKey(expression))
        {
            Singleton<AudioManager>.Instance.Play(clips[expression].Random());
        }
        faceSprite.spriteName = spriteNames[expression];
        // The eyelids are visible only on the normal face, and they are turned back on when the
        // expression ends.
        eyelids.gameObject.SetActive(expression == Expression.Normal);
        yield return new WaitForSeconds(duration);
        faceSprite.spriteName = spriteNames[Expression.Normal];
        eyelids.gameObject.SetActive(true);
        isAnimating = false;
    }

    public void PlayRandomSound(Expression expression)
    {
        if (clips.ContainsKey(expression))
        {
            Singleton<AudioManager>.Instance.Play(clips[expression].RandomElement());
        }
    }

    IEnumerator DoAfter(float time, System.Action work)
    {
        yield return new WaitForSeconds(time);
        work();
    }
}
