using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Count-down timers by id (bundle offers, retry delays, dupe cases...). A started timer runs from its
	/// ActivationTime for Duration seconds of wall-clock time, also while the app is closed: the timers are kept
	/// in the persistency service. Once a second each running timer's listener gets (id, duration, remaining, status);
	/// the last call says EXPIRED.
	/// </summary>
	public class TimerService : AbstractService, ITimerService
	{
		private const string KEY_TIMERS = MDConsts.PERSISTENCY_KEY__TIMER_MANAGER_DATA;

		[ServiceDependency(typeof(IPersistencyService))]
		private IPersistencyService persistencyService;

		private readonly Dictionary<string, TimerData> timers = new Dictionary<string, TimerData>();
		private readonly Dictionary<string, Action<string, double, double, EnumTimerStatus>> listeners = new Dictionary<string, Action<string, double, double, EnumTimerStatus>>();
		private readonly HashSet<string> stoppedByCall = new HashSet<string>();
		private Coroutine ticker;
		private bool remoteTimeDirty = true;

		public TimerService() : base(null)
		{
		}

		#region Remote time
		public bool isDirty => remoteTimeDirty;
		public double RemoteLastUpdatedTime { get; private set; }
		public DateTime RemoteLastUpdatedLocalTime { get; private set; }
		public double RemoteLocalTimeDelta { get; private set; }

		/// <summary>
		/// Asks the backend for the server's clock (CommonGBSModule.GetCurrentServerUTC) and keeps server time less
		/// local time; until an answer comes the remote time stays dirty.
		/// </summary>
		public void UpdateRemoteTime()
		{
			GameBackend.CommonModule.GetCurrentServerUTC(null, (payload, serverSeconds, serverMilliseconds) =>
			{
				RemoteLastUpdatedLocalTime = DateTime.UtcNow;
				RemoteLastUpdatedTime = serverSeconds.Value;
				RemoteLocalTimeDelta = RemoteLastUpdatedTime - TimeUtils.ToEpochSeconds(RemoteLastUpdatedLocalTime);
				MarkRemoteTimeClear();
			}, error => Debug.LogWarning("TimerService: no server time: " + error.Message));
		}

		public bool IsRemoteTimeDirty() => remoteTimeDirty;
		public void MarkRemoteTimeDirty() => remoteTimeDirty = true;
		public void MarkRemoteTimeClear() => remoteTimeDirty = false;

		public DateTime UtcNow()
		{
			return DateTime.UtcNow.AddSeconds(RemoteLocalTimeDelta);
		}
		#endregion

		#region IService
		public void Awake()
		{
			load();
		}

		public void Start()
		{
			UpdateRemoteTime();
			ticker = SceneAttachment.AttachCoroutine(tick());
		}

		public void Destroy()
		{
			SceneAttachment.DetachCoroutine(ticker);
			ticker = null;
			save();
		}
		#endregion

		#region Timer entries
		public void AddTimer(TimerData i_timerData, bool i_start = false)
		{
			if (i_timerData == null || string.IsNullOrEmpty(i_timerData.ID))
			{
				return;
			}
			timers[i_timerData.ID] = i_timerData;
			stoppedByCall.Remove(i_timerData.ID);
			updateRemaining(i_timerData);
			if (i_start)
			{
				StartTimer(i_timerData.ID);
			}
			else
			{
				save();
			}
		}

		public TimerData GetTimer(string i_timerID)
		{
			TimerData timer;
			if (i_timerID == null || !timers.TryGetValue(i_timerID, out timer))
			{
				return null;
			}
			updateRemaining(timer);
			return timer;
		}

		public void RemoveTimer(string i_timerID)
		{
			if (i_timerID != null && timers.Remove(i_timerID))
			{
				listeners.Remove(i_timerID);
				stoppedByCall.Remove(i_timerID);
				save();
			}
		}

		public List<string> GetTimerIDList()
		{
			return new List<string>(timers.Keys);
		}
		#endregion

		#region Timer runner
		/// <summary>
		/// Sets the timer's listener (one per timer). A listener on a timer that was added but never started nor
		/// stopped starts it.
		/// </summary>
		public bool AddListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_listenerFunction)
		{
			TimerData timer;
			if (i_timerID == null || i_listenerFunction == null || !timers.TryGetValue(i_timerID, out timer))
			{
				return false;
			}
			listeners[i_timerID] = i_listenerFunction;
			if (timer.Status == EnumTimerStatus.STOPPED && !stoppedByCall.Contains(i_timerID))
			{
				StartTimer(i_timerID);
			}
			return true;
		}

		public void RemoveListener(string i_timerID)
		{
			if (i_timerID != null)
			{
				listeners.Remove(i_timerID);
			}
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public bool HasListener(string i_timerID)
		{
			return i_timerID != null && listeners.ContainsKey(i_timerID);
		}

		public void StartTimer(string i_timerID)
		{
			TimerData timer;
			if (i_timerID == null || !timers.TryGetValue(i_timerID, out timer))
			{
				return;
			}
			stoppedByCall.Remove(i_timerID);
			updateRemaining(timer);
			timer.Status = timer.RemainingTime > 0 ? EnumTimerStatus.STARTED : EnumTimerStatus.EXPIRED;
			save();
		}

		public void StopTimer(string i_timerID)
		{
			TimerData timer;
			if (i_timerID == null || !timers.TryGetValue(i_timerID, out timer))
			{
				return;
			}
			stoppedByCall.Add(i_timerID);
			if (timer.Status == EnumTimerStatus.STARTED)
			{
				updateRemaining(timer);
				timer.Status = EnumTimerStatus.STOPPED;
			}
			save();
		}
		#endregion

		#region Private methods
		private IEnumerator tick()
		{
			while (true)
			{
				foreach (TimerData timer in new List<TimerData>(timers.Values))
				{
					if (timer.Status != EnumTimerStatus.STARTED || !timers.ContainsKey(timer.ID))
					{
						continue;
					}
					updateRemaining(timer);
					if (timer.RemainingTime <= 0)
					{
						timer.Status = EnumTimerStatus.EXPIRED;
						save();
					}
					Action<string, double, double, EnumTimerStatus> listener;
					if (listeners.TryGetValue(timer.ID, out listener))
					{
						listener(timer.ID, timer.Duration, timer.RemainingTime, timer.Status);
					}
				}
				yield return new WaitForSeconds(1f);
			}
		}

		private void updateRemaining(TimerData i_timer)
		{
			if (i_timer.Status == EnumTimerStatus.STOPPED && stoppedByCall.Contains(i_timer.ID))
			{
				return;
			}
			DateTime activation = i_timer.ActivationTime.Kind == DateTimeKind.Local ? i_timer.ActivationTime.ToUniversalTime() : i_timer.ActivationTime;
			i_timer.RemainingTime = Math.Max(0d, i_timer.Duration - (UtcNow() - activation).TotalSeconds);
		}

		private class SavedTimer
		{
			public string ID;
			public DateTime ActivationTime;
			public double Duration;
			public double RemainingTime;
			public EnumTimerStatus Status;
			public bool RemoteSyncFlag;
			public bool StoppedByCall;
		}

		private void save()
		{
			if (persistencyService == null)
			{
				return;
			}
			List<SavedTimer> saved = new List<SavedTimer>();
			foreach (TimerData timer in timers.Values)
			{
				saved.Add(new SavedTimer { ID = timer.ID, ActivationTime = timer.ActivationTime.Kind == DateTimeKind.Local ? timer.ActivationTime.ToUniversalTime() : timer.ActivationTime, Duration = timer.Duration, RemainingTime = timer.RemainingTime, Status = timer.Status, RemoteSyncFlag = timer.RemoteSyncFlag, StoppedByCall = stoppedByCall.Contains(timer.ID) });
			}
			persistencyService.SetString(KEY_TIMERS, JsonConvert.SerializeObject(saved), true);
		}

		private void load()
		{
			string json = persistencyService != null ? persistencyService.GetString(KEY_TIMERS, null) : null;
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			List<SavedTimer> saved = JsonConvert.DeserializeObject<List<SavedTimer>>(json);
			foreach (SavedTimer s in saved ?? new List<SavedTimer>())
			{
				TimerData timer = new TimerData(s.ID, DateTime.SpecifyKind(s.ActivationTime, DateTimeKind.Utc), s.Duration, s.RemoteSyncFlag);
				timer.Status = s.Status;
				timer.RemainingTime = s.RemainingTime;
				timers[s.ID] = timer;
				if (s.StoppedByCall)
				{
					stoppedByCall.Add(s.ID);
				}
			}
		}
		#endregion
	}
}
