/*
 * Holds one alarm clock offer: its ids, prefab name, and the sleepReduction, timeout and discount
 * numbers. attachedDrawnObjectGuid is not set by the constructor.
 */
namespace BrataRen.MergeDragons {
  public class GGAlarmClock {
    public string id;
    public string iapId;
    public string prefabName;
    public int sleepReduction;
    public int timeout;
    public int discount;
    public string attachedDrawnObjectGuid;

    public GGAlarmClock(string id, string iapId, string prefabName, int sleepReduction, int timeout, int discount) {
      this.id = id;
      this.iapId = iapId;
      this.prefabName = prefabName;
      this.sleepReduction = sleepReduction;
      this.timeout = timeout;
      this.discount = discount;
    }
  }
}
