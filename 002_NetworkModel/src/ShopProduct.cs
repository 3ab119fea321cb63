using Soomla.Store;
using UnityEngine;

public class ShopProduct : MonoBehaviour
{
	public int uniqItemId = new int();
	public string packName;
	public string description;
	public float defaultPrice;
	[SerializeField] string productMarketId_google_play;
	[SerializeField] string productMarketId_ios;
	[SerializeField] string productMarketId_gamekit;
	//rewards
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt common;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt premium;
	public GameEvents.Event packEvent = GameEvents.Event.Last;

	public string productMarketId
	{
		get
		{
#if UNITY_ANDROID && !GAMEKIT
			return productMarketId_google_play;
#elif UNITY_IOS && GAMEKIT
            return productMarketId_gamekit;
#elif UNITY_IOS
            return productMarketId_ios;   
#else
			return productMarketId_gamekit;
#endif
		}
	}

	public PurchasableVirtualItem GetItem()
	{
		return ShopDescription.findProduct(productMarketId);
	}
}
