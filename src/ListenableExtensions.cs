/// <summary>
/// Gives every IListenable the listener calls directly, and each one forwards its arguments
/// unchanged to the instance's Broadcaster. An implementer only has to expose a Broadcaster, since
/// registering, removing, firing with optional data and resetting all happen there.
/// </summary>
public static class ListenableExtensions
{
	public static void ResetListeners<TEventKey>(this IListenable<TEventKey> instance)
	{
		instance.Broadcaster.ResetListeners();
	}

	public static void AddListener<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType, System.Action<TEventKey, object> callBack)
	{
		instance.Broadcaster.AddListener(eventType, callBack);
	}

	public static void RemoveListener<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType, System.Action<TEventKey, object> callBack)
	{
		instance.Broadcaster.RemoveListener(eventType, callBack);
	}

	public static void FireListeners<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType, object optionalData = null)
	{
		instance.Broadcaster.FireListeners(eventType, optionalData);
	}
}
