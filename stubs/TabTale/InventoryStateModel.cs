// Stand-in for the SDK's InventoryStateModel: the items the player owns and their quantities,
// kept in PlayerPrefs so they outlive a run.
using UnityEngine;

namespace TabTale
{
    public class InventoryStateModel
    {
        const string KeyPrefix = "Inventory.";

        public int GetQuantity(string itemId) { return PlayerPrefs.GetInt(KeyPrefix + itemId, 0); }

        public bool HasItem(string itemId) { return GetQuantity(itemId) > 0; }

        public void SetQuantity(string itemId, int quantity) { PlayerPrefs.SetInt(KeyPrefix + itemId, quantity); }

        public void IncreaseQuantity(string itemId, int amount) { SetQuantity(itemId, GetQuantity(itemId) + amount); }
    }
}
