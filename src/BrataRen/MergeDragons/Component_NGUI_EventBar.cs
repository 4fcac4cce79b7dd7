/*
 * Drives an event progress bar: a slider and "val/outOf" label for the current reward tier, a row
 * of indicator sprites for finished tiers, icons for the event currency and the next reward, and
 * an offline marker polled once a second. AnimateIncrease tweens one float holding level plus
 * fraction. Its update callback splits that float apart again, moving the slider and, on each tier
 * crossed, refreshing the indicators and next-reward icon. On a crossing it also pauses the tween
 * behind a reward popup, using the tween id kept in a field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BrataRen.MergeDragons
{
	public class Component_NGUI_EventBar : Singleton<Component_NGUI_EventBar>
	{
		public UILabel progressLabel;
		public UISlider uiSlider;
		public UISprite[] progressIndicators;
		public UISprite resourceIcon;
		public Component_NGUI_DrawnObjectIcon nextReward;
		public GameObject offlineIcon;

		public string indicator_circle_unfilled_name;
		public string indicator_circle_filled_name;
		public string indicator_star_unfilled_name;
		public string indicator_star_filled_name;

		private int fullWidth;

		private int tweenId;

		private void Awake()
		{
			resourceIcon.gameObject.SetActive(false);
			nextReward.gameObject.SetActive(false);
		}

		private void OnEnable()
		{
			StartCoroutine(CheckOnlineStatus());
		}

		private void OnDisable()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Runs while the object is enabled; OnDisable stops it and OnEnable starts a new loop. The
		/// marker shows while the timer service reports itself dirty.
		/// </summary>
		private IEnumerator CheckOnlineStatus()
		{
			while (true)
			{
				yield return new WaitForSeconds(1);
				if (offlineIcon != null)
				{
					offlineIcon.SetActive(GGServices.GetTimerService().isDirty);
				}
			}
		}

		public void SetEventCurrencyIcon(GGEventDefinition eventDefinition)
		{
			resourceIcon.gameObject.SetActive(!String.IsNullOrEmpty(eventDefinition.GetEventResourceId()));

			if (!resourceIcon.gameObject.activeSelf)
			{
				return;
			}

			string atlasName = eventDefinition.GetEventAtlasName();
			if (String.IsNullOrEmpty(atlasName))
			{
				return;
			}

			// The atlas loads asynchronously, so the null check on resourceIcon skips the
			// assignment if the component was destroyed before the load finished.
			PrefabDB.GetPrefabAsync<GameObject>(atlasName, (GameObject atlasObj) =>
			{
				if (atlasObj != null && resourceIcon != null)
				{
					resourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
					resourceIcon.spriteName = eventDefinition.GetEventResourceIconSpriteName();
				}
			});
		}

		public void SetReward(string nextRewardId)
		{
			nextReward.gameObject.SetActive(!String.IsNullOrEmpty(nextRewardId));
			if (nextReward.gameObject.activeSelf)
			{
				DrawnObject.CreateIcon_ForNGUI(nextRewardId, nextReward, false);
			}
		}

		/// <summary>
		/// Indicators with an index below val are filled: for val 2 and five indicators, indices 0
		/// and 1 are filled, 2 to 4 empty, and the last is drawn as a star.
		/// </summary>
		public void SetOverallRewardProgress(int val)
		{
			for (int i = 0; i < progressIndicators.Length; i++)
			{
				progressIndicators[i].spriteName = GetSpriteName(i, val);
			}
		}

		public void SetCurrentRewardProgress(int val, int outOf)
		{
			this.SetBarFraction((float) val / (float) outOf );
			progressLabel.text = String.Format("{0}/{1}", val, outOf);
		}

		private void SetBarFraction(float fraction)
		{
			uiSlider.value = Mathf.Clamp01(fraction);
		}

		public void AnimateIncrease(GGEventProgress oldProgress, GGEventProgress newProgress, List<GGEventRewardTier> rewards)
		{
			// Whole part is the tier and fractional part the progress inside it, so level 1 at 0.5
			// becomes 1.5.
			float start = (float)oldProgress.level + oldProgress.relativeProgressInCurrentTier;
			float end = (float)newProgress.level + newProgress.relativeProgressInCurrentTier;

			// Base the duration on the number of levels animated across.
			float duration = 0.3f + ( (float) Mathf.Floor(end - start) * 0.3f );

			// With start 1.5 and end 3.2 the duration is 0.3 + floor(1.7) * 0.3 = 0.6 seconds.
			LTDescr tween = LeanTween.value(start, end, duration);
			tweenId = tween.id;

			int level = (int)start;
			// If the start is already at or past the last tier, no update or completion handler is
			// attached, so the bar is left as it is.
			if (level >= rewards.Count)
			{
				return;
			}

			tween.setOnUpdate(
				delegate(float value)
				{
					// Update the UI

					int tempLevel = (int)value;
					float fraction = value % 1;

					// Picked before the crossing check, so on a crossing this is the tier just
					// finished, whose reward gets announced.
					GGEventRewardTier reward = rewards[Mathf.Min(level, rewards.Count - 1)];
					// For value 2.1 after level 1, two indicators fill, rewards[1] is announced,
					// the bar switches to rewards[2] with fraction 0.1. Past the last tier the bar
					// is held full.
					if (tempLevel > level)
					{
						level = tempLevel;
						SetOverallRewardProgress(tempLevel);

						ShowRewardReceived(reward.rewardId);

						if (level < rewards.Count)
						{
							reward = rewards[level];
							SetReward(reward.rewardId);
						}
						else
						{
							fraction = 1;
						}
					}

					int points = Mathf.RoundToInt(fraction * reward.pointsInTier);
					SetCurrentRewardProgress(points, reward.pointsInTier);
					SetBarFraction(fraction);
				}
			);

			tween.setOnComplete(() =>
			{
				GGEventManager.HighlightReceivedRewards();
			});
		}

		/// <summary>
		/// The popup's button resumes the tween through the same tweenId. rewardId must be a key of
		/// the definitions table.
		/// </summary>
		private void ShowRewardReceived(string rewardId)
		{
			LeanTween.pause(tweenId);

			MatchObjectDefinition matchObject = MatchObjectDefinition.Definitions[rewardId];

			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Event_Reward_Title,
					string.Format(ScriptLocalization.Script.Event_Reward_Description, 1, matchObject.Name),
					ScriptLocalization.Script.Button_Okay,
					true,
					matchObject,
					true,
					() => LeanTween.resume(tweenId)),
				PopupAdditionMode.STACK);
		}

		#region Sprite Names

		private string GetSpriteName(int index, int progress)
		{
			if (index < progress)
			{
				return GetFilledSprite(index);
			}

			return GetUnfilledSprite(index);
		}

		private string GetUnfilledSprite(int index)
		{
			if (IsStar(index))
			{
				return indicator_star_unfilled_name;
			}

			return indicator_circle_unfilled_name;
		}

		private string GetFilledSprite(int index)
		{
			if (IsStar(index))
			{
				return indicator_star_filled_name;
			}

			return indicator_circle_filled_name;
		}

		private bool IsStar(int index)
		{
			return index == progressIndicators.Length - 1;
		}

		#endregion
	}
}
