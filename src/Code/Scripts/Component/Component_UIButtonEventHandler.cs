/*
 * Holds the handlers that UI buttons call. Most open a shop, menu or offer through the
 * InLevel_UIEventHandler singleton or a menu class, and most also send an analytics funnel or UI
 * event. Store funnel events tag where the store was opened: map or in_game from the game state,
 * or a fixed value for event-only screens.
 */
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;

// This file is for small things, i.e. tweens.  Also some io/action handlers are in Singleton<InLevel_UIEventHandler>
public class Component_UIButtonEventHandler : MonoBehaviour {

	public void BuildButton_Pressed() {
		Component_NGUI_BuildMenu.BuildMenuButtonPressed();
		GGAnalyticsHelper.SendStoreFunnelEvent("build_shop", "storeOpen", 
			statusChange:Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
	}
	
	public void ShopButton_Pressed() {
		Component_NGUI_ShopMenu.ShopMenuButtonPressed( ShopButtonID.ChestShop );
		string location = Game.GameState == GameStateID.WorldMap ? "map" : "in_game";
		// An event level overrides the location, even when the shop is opened from the world map.
		if (Game.Instance.CurrentLevel.Data.IsEventLevel) {
			location = "event";
		}
		GGAnalyticsHelper.SendStoreFunnelEvent("shop", "storeOpen", statusChange:location);
	}

	public void EggShopButton_Pressed() {
		Component_NGUI_ShopMenu.ShopMenuButtonPressed( ShopButtonID.EggShop );
		GGAnalyticsHelper.SendStoreFunnelEvent("egg_shop", "storeOpen", 
			statusChange:Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
	}

	public void EggBankButton_Pressed() {
		GGAnalyticsHelper.SendUIEvent("InGame", "EggBank");
		Singleton<InLevel_UIEventHandler>.Instance.ShowEggBank();
	}

	public void DragonBookButton_Pressed() {
		GGAnalyticsHelper.SendUIEvent("InGame", "DragonBook");
		Singleton<InLevel_UIEventHandler>.Instance.ShowDragonBook();
	}

	public void GachaButton_Pressed() {
		Debug.Log( "Gacha button pressed" );
		GGAnalyticsHelper.SendStoreFunnelEvent("gacha", "storeOpen", statusChange: "event");
		Singleton<InLevel_UIEventHandler>.Instance.OpenGacha();
	}

	public void Event_TimedOffer_Pressed(){
		GGAnalyticsHelper.SendStoreFunnelEvent("event_offer", "storeOpen", statusChange: "event");
		Singleton<InLevel_UIEventHandler>.Instance.OpenEventTimedOffer();
	}

	#region premium land offer 2

	public void Land2TimedOffer_Pressed() {
		GGAnalyticsHelper.SendStoreFunnelEvent("premium_land_2c","premium_land_2c", statusChange: "event");
		// The flag passed is whether DrawnObject.TotalDragonPower is above 4.
		Singleton<InLevel_UIEventHandler>.Instance.ShowPremiumLand2TimedOffer(DrawnObject.TotalDragonPower > 4);
	}

	#endregion
	#region uber shop
	public void UberShop_Buton_Pressed(){
		Singleton<InLevel_UIEventHandler>.Instance.ShowUberShop();
	}
	#endregion

	#region Boosters
	public void BoosterShovel_Pressed() {
		// The three booster handlers only log an error and change nothing.
		Debug.LogError( "Competition events are deprecated!" );
	}
	
	public void BoosterBomb_Pressed() {
		Debug.LogError( "Competition events are deprecated!" );
	}

	public void BoosterSwapper_Pressed() {
		Debug.LogError( "Competition events are deprecated!" );
	}
	#endregion
	#region REWARD VIDEO 

	public void RewardVideo_Premium()
	{
		// Nothing happens when no rewarded ad is ready, and premium currency is credited only when
		// the callback reports VideoCallBack.Reward.
		if (Advertising.IsRewardedAdReady("reward"))
		{
			Advertising.ShowRewardedAd("","Gem",( o )=>{
				VideoCallBack callBack = (VideoCallBack)o;
				if(callBack == VideoCallBack.Reward)
				{
					Currencies.Credit(CurrencyID.Premium, WWWManager.Video_Premium);
				}
			});
		}
	}
	#endregion

}
