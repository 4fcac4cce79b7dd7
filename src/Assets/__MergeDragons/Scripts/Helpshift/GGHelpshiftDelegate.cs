using System;
using BrataRen.MergeDragons;
using UnityEngine;

public class GGHelpshiftDelegate : Singleton<GGHelpshiftDelegate>
{
    Action<int> onNotificationCountChanged;

    // This message is sent when a new conversation is started. Original language is English.
    public void newConversationStarted(string newConversationMessage)
    {
        GGServices.GetPushNotification().Register();
    }

    // This message is sent when the number of unread messages has changed.
    public void didReceiveUnreadMessagesCount(string countString)
    {
        int count = -1;
        // A failed TryParse sets count to 0, not -1, so subscribers receive 0 for unparsable text.
        int.TryParse(countString, out count);

        if (onNotificationCountChanged != null)
        {
            onNotificationCountChanged(count);
        }
    }

    // This message is sent when when session is ended.
    public void helpshiftSessionEnded()
    {
        Debug.Log("Helpshit Session Ended");
        Helpshift.HelpshiftSdk.getInstance().requestUnreadMessagesCount(true);
    }

    public void SubscribeToNotificationCountChange(Action<int> callback)
    {
        // Multicast delegate: subscribing the same callback twice calls it twice, and each
        // unsubscribe removes one.
        onNotificationCountChanged += callback;
    }

    public void UnsubscribeToNotificationCountChange(Action<int> callback)
    {
        onNotificationCountChanged -= callback;
    }
}
