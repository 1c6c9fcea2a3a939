// Stand-in for the SDK's config models: the in-app purchase and item rows of the config database,
// which the game fills from its store data (StoreConfigData's JSON rows).
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class IAPConfigData
    {
        public string id;
        public string iapId;
        public string name;
        public string description;
        public string store;
        public bool consumable;
        public bool noAdsIap;
    }

    public class ItemConfigData
    {
        public string id;
        public string name;
        public string iapConfigId;
        public string category;
    }

    public class IAPConfigModel
    {
        readonly List<IAPConfigData> m_Rows = new List<IAPConfigData>();

        /// <summary>Adds a row given as JSON.</summary>
        public void AddConfig(string json) { m_Rows.Add(LitJson.JsonMapper.ToObject<IAPConfigData>(json)); }

        public IAPConfigData GetConfig(string id) { return m_Rows.FirstOrDefault(r => r.id == id); }

        public IAPConfigData GetIAP(string id) { return GetConfig(id); }

        /// <summary>The store's product id for a config id; null when there is no such row.</summary>
        public string GetIAPId(string id) { return GetConfig(id)?.iapId; }

        public string GetIAPId(IAPConfigData config) { return config?.iapId; }
    }

    public class ItemConfigModel
    {
        readonly List<ItemConfigData> m_Rows = new List<ItemConfigData>();

        /// <summary>Adds a row given as JSON.</summary>
        public void AddConfig(string json) { m_Rows.Add(LitJson.JsonMapper.ToObject<ItemConfigData>(json)); }

        public IEnumerable<ItemConfigData> GetItemsByIapConfigId(string iapConfigId) { return m_Rows.Where(r => r.iapConfigId == iapConfigId).ToList(); }
    }
}
