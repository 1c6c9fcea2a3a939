/*
 * Holds the built-in table of store products, mapping each GameProductId to a StoreConfigData that
 * carries its store id and name. StoreData is a lazily created singleton whose constructor fills
 * the table, and GetProductKey looks ids up in it. StoreConfigData can also serialise itself with
 * LitJson into IAP and item config JSON records that share the same id.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale.Zenmenia;
using TabTale;

public class StoreConfigData
{
	public GameProductId productID;

	public string id;
	public string name;
	public bool noAdsIap;

	public string keyName;

	public StoreConfigData(string _id, string _name, bool _isNoAds = false)
	{
		id = _id;
		name = _name;
		noAdsIap = _isNoAds;
	}

	/// <summary>
	/// Builds a non-consumable IAP record whose id and iapId both equal the store id, with an empty
	/// description and store, and returns it as a JSON string.
	/// </summary>
	public string GetDBIAPData()
	{
		IAPConfigData pIAPData = new IAPConfigData();
		pIAPData.id = id;
		pIAPData.iapId = id;
		pIAPData.name = name;
		pIAPData.description = string.Empty;
		pIAPData.store = string.Empty;
		pIAPData.consumable = false;
		pIAPData.noAdsIap = noAdsIap;

		return LitJson.JsonMapper.ToJson(pIAPData);
	}

	/// <summary>
	/// The item record points back at the IAP record through iapConfigId, which is set to the same
	/// id, so the two JSON outputs describe one product.
	/// </summary>
	public string GetDBItemData()
	{
		ItemConfigData pItemData = new ItemConfigData();
		pItemData.id = id;
		pItemData.name = name;
		pItemData.iapConfigId = id;
		pItemData.category = "Store_Product";

		return LitJson.JsonMapper.ToJson(pItemData);
	}
}

//내장의 모든 스토어 정보 ( DB로 이전 가능 )
public class StoreData{

	private static StoreData _this;  
	public static StoreData Instance {
		get {
			// There is no lock here, so creation is not synchronised; the first access creates the
			// instance, and that runs InitInfo.
			if (_this == null) {
				_this = new StoreData();
			}
			return _this;
		}
	}


	public Dictionary<GameProductId, StoreConfigData> m_ConfigData = new Dictionary<GameProductId, StoreConfigData>();
	public StoreData()
	{
		InitInfo();
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate GameProductId, so each key can be registered only once;
	/// only FullVersion and NoAds are flagged noAdsIap.
	/// </summary>
	protected void InitInfo()
	{
		StoreConfigData fullversion = new StoreConfigData("com.zenmenia.babyboss.fullversion", "fullversion"); // android product.id
		fullversion.noAdsIap = true;
		m_ConfigData.Add(GameProductId.FullVersion, fullversion);

		StoreConfigData park = new StoreConfigData("com.zenmenia.babyboss.park", "park");
		m_ConfigData.Add(GameProductId.Park, park);

		StoreConfigData bath = new StoreConfigData("com.zenmenia.babyboss.bath", "bath");
		m_ConfigData.Add(GameProductId.Bath, bath);

		StoreConfigData doctor = new StoreConfigData("com.zenmenia.babyboss.doctor", "doctor");
		m_ConfigData.Add(GameProductId.Doctor, doctor);

		StoreConfigData photobooth = new StoreConfigData("com.zenmenia.babyboss.photobooth", "photobooth");
		m_ConfigData.Add(GameProductId.Photobooth, photobooth);

		StoreConfigData allItems = new StoreConfigData("com.zenmenia.babyboss.allitems", "allitems");
		m_ConfigData.Add(GameProductId.AllItems, allItems);

		StoreConfigData noads = new StoreConfigData("com.zenmenia.babyboss.noads", "noads");
		noads.noAdsIap = true;
		m_ConfigData.Add(GameProductId.NoAds, noads);
	}

	/// <summary>
	/// An unknown id logs an error and returns an empty string instead of throwing.
	/// </summary>
	public string GetProductKey(GameProductId ID)
	{
		if (m_ConfigData.ContainsKey(ID))
			return m_ConfigData[ID].id;
		else
		{
			Debug.LogError(string.Format("{0} is exist in StoreData", ID));
			return string.Empty;
		}
	}
}
