/// <summary>
/// An object whose changes can be listened to through its Broadcaster (see ListenableExtensions).
/// </summary>
public interface IListenable<TEventKey>
{
	BrataRen.Framework.Services.Database.EventBroadcaster<TEventKey> Broadcaster { get; }
}
