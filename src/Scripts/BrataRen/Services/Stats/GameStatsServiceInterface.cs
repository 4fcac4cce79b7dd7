/*
 * Stat service contract: set or increment a value by string key, and register a callback taking a
 * string and an object for a tracked key.
 */
using System;
using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons
{
	public interface IGameStatsService : global::BrataRen.Framework.Services.IService
	{
		void TrackStat(string i_statKey, Action<string, object> i_callback);
		void Update(string i_statKey, object i_value);
		void Increment(string i_statKey, int i_incrementValue);
	}
}
