/*
 * Builds and runs the shop screen. Awake loads each item's saved status and fills in defaults for
 * a missing save or for items added to the descriptors since. It then creates one ShopItem per
 * descriptor entry and shows the upgrade tab. ShopItem clicks report back through
 * UpdateShopItemStatus, which updates the status arrays, demotes any other worn hat and saves, and
 * RefreshItems then redraws. Other code reads upgrade tiers through GetUpgradeStatus and uses
 * CanAffordAnything to drive the AffordableItemIndicator badges, which are refreshed when the shop
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake; ShopItem, UpgradeManager and AffordableItemIndicator reach the shop through
    /// it, so this Awake must run before they use it.
    /// </summary>
    public static ShopManager                       Instance;

    public GameObject                               UpgradeItemPrefab;
    public GameObject                               CustomiseItemPrefab;
    public GameObject                               ScrollContentObj;
    public GameObject                               Popup;
    public ShopItemDescriptor                       UpgradeDescriptions;
    public ShopItemDescriptor                       CustomiseDescriptions;
    /// <summary>
    /// Badges whose RefreshState is called from RefreshShopIndicators when the shop is disabled.
    /// </summary>
    public List<AffordableItemIndicator>            ShopIndicators;

    List<ShopItem>                                  mUpgradeItems = new List<ShopItem>();
    List<ShopItem>                                  mCustomiseItems = new List<ShopItem>();
    /// <summary>
    /// Saved status per item and the object passed to SaveLoadManager; each ShopItem holds its own
    /// copy of its status, which UpdateShopItemStatus keeps in step for hats.
    /// </summary>
    ShopData                                        mItemStates;
    Mask                                            mContentMask;
    ShopItem.Category                               mCurFilter;
    /// <summary>
    /// Set from the worn item in Awake, and otherwise only through SetCurrentHat.
    /// </summary>
    GameObject                                      mCurrentHat;

    [System.Serializable]
    class ShopData
    {
        /// <summary>
        /// Indexed the same way as the descriptor Stock lists. If a Stock list grows after a save,
        /// the saved array grows with it when loaded.
        /// </summary>
        public ShopItem.Status[] UpgradeCurStatus;
        public ShopItem.Status[] CustomisationsCurStatus;
    }

    void Awake()
    {
        Instance = this;

        mContentMask = GetComponentInChildren<Mask>();

        // Fetch saved item states
        if (SaveLoadManager.Instance)
        {
            // The loaded object is cast here; if the result is null, a fresh all-None ShopData is
            // built below.
            mItemStates = (ShopData)SaveLoadManager.Instance.LoadShopStatus();
        }
        else
        {
            Debug.LogError("No Save Manager present");
        }

        // Create new shop data (idx matches with order of items in the descriptors)
        if (mItemStates == null)
        {
            // Both arrays are sized to the current Stock counts so every index lines up with a
            // descriptor entry.
            mItemStates = new ShopData();
            mItemStates.UpgradeCurStatus = new ShopItem.Status[UpgradeDescriptions.Stock.Count];
            mItemStates.CustomisationsCurStatus = new ShopItem.Status[CustomiseDescriptions.Stock.Count];

            // Initialise item states
            for (int i = 0; i < UpgradeDescriptions.Stock.Count; i++)
            {
                mItemStates.UpgradeCurStatus[i] = ShopItem.Status.None;
            }

            for (int i = 0; i < CustomiseDescriptions.Stock.Count; i++)
            {
                mItemStates.CustomisationsCurStatus[i] = ShopItem.Status.None;
            }
        }

        // Items added to the stock since the save start unbought
        for (int i = mItemStates.UpgradeCurStatus.Length; i < UpgradeDescriptions.Stock.Count; i++)
        {
            // Grows by one slot per new item: a save with 4 statuses and 6 stock entries resizes
            // to 5 and then 6, both None. A longer saved array is left as it is.
            System.Array.Resize(ref mItemStates.UpgradeCurStatus, i + 1);
            mItemStates.UpgradeCurStatus[i] = ShopItem.Status.None;
        }

        for (int i = mItemStates.CustomisationsCurStatus.Length; i < CustomiseDescriptions.Stock.Count; i++)
        {
            System.Array.Resize(ref mItemStates.CustomisationsCurStatus, i + 1);
            mItemStates.CustomisationsCurStatus[i] = ShopItem.Status.None;
        }

        // The popup starts hidden until a purchase fails for lack of currency.
        Popup.SetActive(false);

        // Upgrades
        ShopItem item;
        ShopItemDescriptor.Item newItem;

        for (int i = 0; i < UpgradeDescriptions.Stock.Count; i++)
        {
            item = Instantiate(UpgradeItemPrefab).GetComponent<ShopItem>();
            // Stock[i] returns a copy of the struct, so writing the saved status into it does not
            // change the descriptor asset.
            newItem = UpgradeDescriptions.Stock[i];
            newItem.CurStatus = mItemStates.UpgradeCurStatus[i];
            item.Initialise(i, newItem);
            mUpgradeItems.Add(item);
            // Items are parked under the manager's own transform, and SetShopFilter below moves
            // the shown category into the scroll content; scale is reset because SetParent keeps
            // world scale by default.
            item.gameObject.transform.SetParent(this.transform);
            item.transform.localScale = Vector3.one;
        }

        // Customisations
        for (int i = 0; i < CustomiseDescriptions.Stock.Count; i++)
        {
            item = Instantiate(CustomiseItemPrefab).GetComponent<ShopItem>();
            newItem = CustomiseDescriptions.Stock[i];
            newItem.CurStatus = mItemStates.CustomisationsCurStatus[i];
            item.Initialise(i, newItem);
            mCustomiseItems.Add(item);
            item.gameObject.transform.SetParent(this.transform);
            item.transform.localScale = Vector3.one;

            // set the current hat
            if (newItem.CurStatus == ShopItem.Status.Wearing)
            {
                // If several saved hats are Wearing, the last one in Stock order is kept.
                mCurrentHat = newItem.PhysicalPrefab;
            }
        }

        // The shop opens on the upgrade tab.
        SetShopFilter((int)ShopItem.Category.Upgrade);
    }

    void OnDisable()
    {
        // Closing the shop rechecks the badges, because purchases may have changed what is
        // affordable.
        RefreshShopIndicators();
    }

    /// <summary>
    /// Takes an int so a UI button can bind to it; any value other than Upgrade (0) shows
    /// customisations.
    /// </summary>
    public void SetShopFilter(int f)
    {
        // set current filter
        mCurFilter = (ShopItem.Category)f;

        bool showUpgrade;
        bool showCustomise;

        if (mCurFilter == ShopItem.Category.Upgrade)
        {
            showUpgrade = true;
            showCustomise = false;
        }
        else
        {
            showCustomise = true;
            showUpgrade = false;
        }

        // deactivate upgrade items
        for (int i = 0; i < mUpgradeItems.Count; i++)
        {
            // Hidden items are moved out of the scroll content, so it holds only the shown
            // category.
            if (!showUpgrade)
            {
                mUpgradeItems[i].transform.SetParent(this.transform);
            }
            else
            {
                mUpgradeItems[i].transform.SetParent(ScrollContentObj.transform);
                mUpgradeItems[i].gameObject.transform.localScale = Vector3.one;
            }

            mUpgradeItems[i].gameObject.SetActive(showUpgrade);
        }

        // deactivate customisations
        for (int i = 0; i < mCustomiseItems.Count; i++)
        {
            if (!showCustomise)
            {
                mCustomiseItems[i].transform.SetParent(this.transform);
            }
            else
            {
                mCustomiseItems[i].transform.SetParent(ScrollContentObj.transform);
                mCustomiseItems[i].gameObject.transform.localScale = Vector3.one;
            }

            mCustomiseItems[i].gameObject.SetActive(showCustomise);
        }

        // mask refresh
        mContentMask.enabled = false;
        mContentMask.enabled = true;
    }

    /// <summary>
    /// Records status s for item idx of category c and always saves the whole state. Setting a hat
    /// to Wearing demotes any other worn hat to Owned in both the array and its ShopItem, then
    /// redraws every hat; the calling ShopItem has already set its own status.
    /// </summary>
    public void UpdateShopItemStatus(ShopItem.Category c, int idx, ShopItem.Status s)
    {
        switch (c)
        {
            case ShopItem.Category.Upgrade:
                mItemStates.UpgradeCurStatus[idx] = s;
                break;

            case ShopItem.Category.Customise:
                mItemStates.CustomisationsCurStatus[idx] = s;
                if (s == ShopItem.Status.Wearing)
                {
                    for (int i = 0; i < mCustomiseItems.Count; i++)
                    {
                        if (i != idx)
                        {
                            if (mItemStates.CustomisationsCurStatus[i] == ShopItem.Status.Wearing)
                            {
                                mItemStates.CustomisationsCurStatus[i] = ShopItem.Status.Owned;
                                mCustomiseItems[i].StatusChange(ShopItem.Status.Owned);
                            }
                        }

                        // Refreshes every hat, including idx itself.
                        mCustomiseItems[i].RefreshItemStatus();
                    }
                }
                break;
        }

        SaveLoadManager.Instance.SaveShopStatus(mItemStates);
    }

    // wrapper
    public void RefreshItems()
    {
        for (int i = 0; i < mUpgradeItems.Count; i++)
        {
            mUpgradeItems[i].RefreshItemStatus();
        }

        for (int i = 0; i < mCustomiseItems.Count; i++)
        {
            mCustomiseItems[i].RefreshItemStatus();
        }
    }

    public void ShowPopup()
    {
        Popup.SetActive(true);
    }

    /// <summary>
    /// Returns true at the first item whose cost the balance covers, skipping -1 costs (maxed
    /// upgrades, owned hats). Example: with 120 currency and costs 200, -1 and 100, it returns true
    /// at the third item; with no items it returns false.
    /// </summary>
    public bool CanAffordAnything()
    {
        float totalCurrency = StatsManager.Instance.FromTotalsArray(StatsManager.StatType.Currency);
        float itemCost;
        for (int i = 0; i < mUpgradeItems.Count; i++)
        {
            itemCost = mUpgradeItems[i].ItemCost();
            if (itemCost != -1)
            {
                if (totalCurrency >= itemCost)
                {
                    return true;
                }
            }
        }

        for (int i = 0; i < mCustomiseItems.Count; i++)
        {
            itemCost = mCustomiseItems[i].ItemCost();
            if (itemCost != -1)
            {
                if (totalCurrency >= itemCost)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// UpgradeManager passes its UpgradeItems values as i, so their order must match the order of
    /// UpgradeDescriptions.Stock.
    /// </summary>
    public ShopItem.Status GetUpgradeStatus(int i)
    {
        return mItemStates.UpgradeCurStatus[i];
    }

    public GameObject GetCurrentHat()
    {
        return mCurrentHat;
    }

    public void SetCurrentHat(GameObject go)
    {
        mCurrentHat = go;
    }

    public void RefreshShopIndicators()
    {
        for (int i = 0; i < ShopIndicators.Count; i++)
        {
            ShopIndicators[i].RefreshState();
        }
    }
}
