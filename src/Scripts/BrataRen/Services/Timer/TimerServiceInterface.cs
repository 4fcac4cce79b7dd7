/*
 * Timer service contract keyed by timer id: timers are added, looked up, removed, started, stopped
 * and observed by listeners. It also tracks remote time with a dirty flag.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons
{
	public interface ITimerService : global::BrataRen.Framework.Services.IService
	{
		bool isDirty { get; }
		double RemoteLastUpdatedTime { get; }
		DateTime RemoteLastUpdatedLocalTime { get; }
		double RemoteLocalTimeDelta { get; }

		//  Timer Entry
		void AddTimer(TimerData i_timerData, bool i_start = false);
		TimerData GetTimer(string i_timerID);
		void RemoveTimer(string i_timerID);
		List<string> GetTimerIDList();

		//  Timer Runner
		bool AddListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_listenerFunction);
		void RemoveListener(string i_timerID);
		void RemoveAllListeners();
		bool HasListener(string i_timerID);
		void StartTimer(string i_timerID);
		void StopTimer(string i_timerID);
		void UpdateRemoteTime();
		bool IsRemoteTimeDirty();
		void MarkRemoteTimeDirty();
		void MarkRemoteTimeClear();
		DateTime UtcNow();
	}
}
