/*
 * Keeps an in-memory table of stat values by string key, plus a list of listeners per key. Update
 * overwrites a value and Increment adds to an integer value. After either change, every listener
 * registered for that key is called with the key and the new value. The lifecycle methods do
 * nothing, so the service holds state only while this instance lives.
 */
using BrataRen.Framework.Services;
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons {
  public class GameStatsService : AbstractService, IGameStatsService {
    private readonly Dictionary<string, object> statMap = new();
    private readonly Dictionary<
      string,
      List<Action<string, object>>
    > callbackMap = new();

    public GameStatsService() : base(null) {}

    public void TrackStat(string statKey, Action<string, object> callback) {
      if (string.IsNullOrEmpty(statKey))
        return;

      if (callback == null)
        return;

      List<Action<string, object>> callbackList = null;
      // Listeners are only ever added, so registering the same delegate twice makes it run twice
      // per change.
      if (!callbackMap.ContainsKey(statKey)) {
        callbackList = new List<Action<string, object>>();
        callbackMap[statKey] = callbackList;
      }
      else {
        callbackList = callbackMap[statKey];
      }

      callbackList.Add(callback);
    }

    public void Update(string statKey, object value) {
      if (string.IsNullOrEmpty(statKey))
        return;

      // Any object is accepted, including null, and it replaces whatever was stored under the key.
      statMap[statKey] = value;

      triggerCallbacks(statKey);
    }

    public void Increment(string statKey, int incrementValue) {
      if (string.IsNullOrEmpty(statKey))
        return;

      // A key with no stored value counts from 0. For example, Increment("x", 3) on an empty map
      // stores 3.
      int incremented = 0;
      if (statMap.ContainsKey(statKey)) {
        // Unboxing to int throws if the stored value is not a boxed int, such as a value stored
        // earlier by Update.
        incremented = (int)statMap[statKey];
      }

      incremented += incrementValue;

      statMap[statKey] = incremented;

      triggerCallbacks(statKey);
    }

    private void triggerCallbacks(string statKey) {
      // Changing a key that has no listeners stores the value and notifies no one.
      if (!callbackMap.ContainsKey(statKey))
        return;

      List<Action<string, object>> callbackList = callbackMap[statKey];

      // Listeners run in registration order and all receive the value just stored.
      foreach (Action<string, object> callback in callbackList) {
        callback(statKey, statMap[statKey]);
      }
    }

    #region Implementing IService

    public void Awake() {}

    public void Start() {}

    public void Destroy() {}

    #endregion
  }
}
