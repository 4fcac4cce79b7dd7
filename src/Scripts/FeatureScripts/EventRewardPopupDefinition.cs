/// <summary>
/// Opens a live event popup (the upsell or the double items offer) with the event's save data, whose reward
/// thresholds and rewards it shows.
/// </summary>
public class EventRewardPopupDefinition : ModalDialogDefinition
{
    public readonly SaveData_Event EventSave;

    public EventRewardPopupDefinition(string prefabName, SaveData_Event eventSave) : base(prefabName)
    {
        EventSave = eventSave;
    }
}
