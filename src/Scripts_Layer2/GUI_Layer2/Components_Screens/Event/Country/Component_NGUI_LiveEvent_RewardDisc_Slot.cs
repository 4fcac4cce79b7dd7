/*
 * Animates one reward disc by scrolling the vertical UV offset of two textures, a sharp one and a
 * blurred one, through a shared half-height window. SpinTheWheel tweens the offset from 0 to a
 * target with an overshooting ease. It shows the blurred texture while the tween value is below
 * 0.8 and lights the frame only when the target number is 0.
 */
using UnityEngine;
using System;

public class Component_NGUI_LiveEvent_RewardDisc_Slot : Component_NGUI_LiveEvent_RewardDisc
{
    public GameObject FrameGlow;
    public UITexture BlurredNumbers;
    public UITexture UnblurredImage;

    void Start()
    {
        FrameGlow.gameObject.SetActive(false);
        SetWheel(0.5f);
        UnblurredImage.gameObject.SetActive(true);
        BlurredNumbers.gameObject.SetActive(false);
    }


    void SetWheel(float value)
    {
        UnblurredImage.uvRect = new Rect(0, value, 1, .5f);
        // Both textures get the same window, so they stay aligned when one is swapped for the
        // other.
        BlurredNumbers.uvRect = new Rect(0, value, 1, .5f);
    }

    public void SpinTheWheel(int targetNumber, Action onSpinComplete = null, int slotIndex = 0)
    {
        FrameGlow.gameObject.SetActive(false);
        // Target number 0 ends the offset at 5.0; any other number ends it at 5.5, half a texture
        // further.
        var targetValue = targetNumber == 0 ? 5.0f : 5.5f;
        // Each later slot spins 0.2 s longer, plus up to 0.1 s at random. Slot 0 runs 1.2–1.3 s
        // and slot 2 runs 1.6–1.7 s.
        LeanTween.value(gameObject, 0, 1, 1.2f + slotIndex * 0.2f + UnityEngine.Random.Range(0.0f, 0.1f))
            .setOnUpdate(value =>
            {
                SetWheel(value * targetValue);

                if (value < 0.8f)
                {
                    UnblurredImage.gameObject.SetActive(false);
                    BlurredNumbers.gameObject.SetActive(true);
                }
                else
                {
                    UnblurredImage.gameObject.SetActive(true);
                    BlurredNumbers.gameObject.SetActive(false);
                }
            })
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() =>
            {
                FrameGlow.gameObject.SetActive(targetNumber == 0);
                if (onSpinComplete != null)
                {
                    onSpinComplete();
                }
            });
    }
}
