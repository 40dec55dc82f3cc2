/*
 * Drives one shop button: it shows an item's title, icon, cost and status, and turns a click into
 * a purchase, equip or upgrade step. ShopManager creates each instance, calls Initialise with the
 * item's index and a copy of its descriptor entry, and later keeps that copy's status in step
 * through StatusChange and RefreshItemStatus. A click spends currency through StatsManager,
 * advances the status and reports Play achievements. It then hands the new status to ShopManager
 * to record and save, and asks ShopManager to redraw every item. CurrentCost returns -1 when
 * nothing is left to buy, and ShopManager.CanAffordAnything skips that value.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour 
{
    // SHOP FLOW
    // Can buy anything at any time if it's affordable
    // Prices increase with upgrades

    public enum Status
    {
        /// <summary>
        /// The two groups share numbers: Owned equals Upgrade_01 and Wearing equals Upgrade_02, so
        /// a value's meaning depends on the item's Category. None (-1) means not bought in either
        /// group.
        /// </summary>
        None        = -1,
                    // PURCHASE AGAIN TO ADVANCE
        Upgrade_01  = 0,
        Upgrade_02  = 1,
        Upgrade_03  = 2,
        /// <summary>
        /// Used only as a bound in CurrentCost; purchases stop at Upgrade_03, so a stored status
        /// does not reach this value through a click.
        /// </summary>
        Upgrade_Max = 3,

                    // Customise_Status
        Owned       = 0,
        Wearing     = 1,
    }

    public enum Category
    {
        Upgrade     = 0,
        Customise   = 1,
        Max         = 2,
    }

    public TextMeshProUGUI  Title;
    public Image            Icon;
    public TextMeshProUGUI  Cost;
    public List<GameObject> UpgradeLevels;
    public Color            OwnedColor;
    public Color            EquippedColor;

    private PlayController  mPlay;
    /// <summary>
    /// A struct copy of the descriptor entry, so changing CurStatus here leaves the
    /// ScriptableObject asset untouched, while its Cost list is still the asset's list.
    /// </summary>
    private ShopItemDescriptor.Item mItem;
    private Button          mButton;
    private Image           mButtonBacking;
    private Image           mPriceBacking;
    private StatsManager    mSm;
    private Color           mNormalColor;
    private Color           mPriceColor;
    /// <summary>
    /// Position of this item in its descriptor Stock list, and so in ShopManager's saved status
    /// array for its category.
    /// </summary>
    private int             mItemIdx;
    private List<GameObject>mUpgradeLights = new List<GameObject>();

    void Awake()
    {
        // Each UpgradeLevels entry's first child is its light; all start off, and
        // RefreshItemStatus turns on one per tier bought.
        for (int i = 0; i < UpgradeLevels.Count; i++)
        {
            mUpgradeLights.Add(UpgradeLevels[i].transform.GetChild(0).GetComponent<Image>().gameObject);
            mUpgradeLights[i].SetActive(false);
        }

        mButton = GetComponent<Button>();
        mButtonBacking = GetComponent<Image>();
        // Original colours are cached so RefreshItemStatus can switch back from the owned and
        // equipped colours.
        mNormalColor = mButtonBacking.color;
        // The price backing is the Image on the Cost text's parent object.
        mPriceBacking = Cost.transform.parent.GetComponent<Image>();
        mPriceColor = mPriceBacking.color;

        mSm = StatsManager.Instance;

        mButton.onClick.AddListener(HandleButton);
    }

	void Start () 
    {
        // The click handlers use mPlay, so this must have run before the first click.
        mPlay = SocialManager.Instance.Play();
	}

    void OnEnable()
    {
        // If StatsManager.Instance was not yet set when Awake ran, this tries again each time the
        // item is enabled.
        if (mSm == null)
        {
            mSm = StatsManager.Instance;
        }
    }

    void HandleButton()
    {
        if (mItem.Cat == ShopItem.Category.Customise)
        {
            HandleCustomisationItemPurchas();
        }
        else
        {
            HandleUpgradeItemPurchas();
        }

        // Redraws every item, not just this one, because equipping a hat changes other hats'
        // status.
        ShopManager.Instance.RefreshItems();
    }

    void HandleCustomisationItemPurchas()
    {
        // Set when the hat ends up worn, either after buying it or because it was already owned; a
        // hat already worn does nothing.
        bool purchaseCompleted = false;

        // CUSTOMISATION - CHECK INITIAL STATUS TO ASCERTAIN WHAT TO CHECK FOR PURCHAS OR UPGRADE
        if (mItem.CurStatus == ShopItem.Status.Wearing)
        {

        }
        else    // NOT WORN - EQUIP IF OWNED, OTHERWISE CHECK FOR PURCHAS
        {
            if (mItem.CurStatus == ShopItem.Status.Owned)
            {
                // ALREADY OWNED, JUST WEAR IT
                purchaseCompleted = true;
            }
            else 
            {
                if (mSm.FromTotalsArray(StatsManager.StatType.Currency) >= CurrentCost())
                {
                    // Example: with 500 currency and Cost[0] of 300, the balance drops to 200 and
                    // the hat becomes Owned here, then Wearing below.
                    mSm.ModifyTotalsArray(StatsManager.StatType.Currency, -(int)CurrentCost());
                    SFXManager.Instance.Play(FXType.Cash, 1, Camera.main.gameObject);
                    mItem.CurStatus = ShopItem.Status.Owned;
                    purchaseCompleted = true;

                    // PLAY ACHIEVEMENT FOR HUNDRED PERCENT
                    if (mPlay.IsConnected())
                    {
                        if (!mPlay.AchievementComplete(PlayController.Achievements.AllHats))
                        {
                            // Adds a fixed progress step only on a new purchase, not when
                            // re-equipping an owned hat.
                            mPlay.AchievementUpdateProgress(PlayController.Achievements.AllHats, 16.6667f);
                        }
                    }
                }
                else
                {
                    // Not enough currency: nothing changes and the shop popup opens.
                    ShopManager.Instance.ShowPopup();
                }
            }
        }

        // Runs both for a new purchase and for equipping an owned hat, so both count toward the
        // Upgrade achievement.
        if (purchaseCompleted)  // FINISHES HERE
        {
            // PLAY ACHIEVEMENT (IF NOT UNLOCKED) FOR BUYING ANYTHING
            if (mPlay.IsConnected())
            {
                if (!mPlay.AchievementComplete(PlayController.Achievements.Upgrade))
                {
                    mPlay.AchievementUpdateProgress(PlayController.Achievements.Upgrade, 100);
                }
            }

            // Worn state is set here, after any purchase, so the status saved below is Wearing.
            mItem.CurStatus = ShopItem.Status.Wearing;
            Player.Instance.AddHat(mItem.PhysicalPrefab);
            // ShopManager records and saves Wearing and demotes any other worn hat to Owned.
            ShopManager.Instance.UpdateShopItemStatus(mItem.Cat, mItemIdx, mItem.CurStatus);
        }
    }

    void HandleUpgradeItemPurchas()
    {
        bool purchaseCompleted = false;

        // Final upgrade has been bought
        if (mItem.CurStatus == ShopItem.Status.Upgrade_03)
        {

        }
        else // can afford, purchase it
        {
            // CHECk FOR AVAILABLE FUNDS
            if (mSm.FromTotalsArray(StatsManager.StatType.Currency) >= CurrentCost())
            {
                purchaseCompleted = true;
                // CurrentCost is read before the status advances, so the charge is the price of
                // the tier being bought.
                mSm.ModifyTotalsArray(StatsManager.StatType.Currency, -(int)CurrentCost());
                // Steps one tier up, e.g. None (-1) to Upgrade_01 (0), or Upgrade_02 (1) to
                // Upgrade_03 (2).
                mItem.CurStatus = (ShopItem.Status)((int)mItem.CurStatus + 1);

                SFXManager.Instance.Play(FXType.Cash, 1, Camera.main.gameObject);

                // PLAY ACHIEVEMENT FOR HUNDRED PERCENT
                if (mPlay.IsConnected())
                {
                    if (!mPlay.AchievementComplete(PlayController.Achievements.FullUpgrade))
                    {
                        // Adds a fixed progress step for each tier bought.
                        mPlay.AchievementUpdateProgress(PlayController.Achievements.FullUpgrade, 5.55556f);
                    }
                }
            }
            else
            {
                ShopManager.Instance.ShowPopup();
            }
        }

        if (purchaseCompleted)
        {
            // PLAY ACHIEVEMENT (IF NOT UNLOCKED) FOR BUYING ANYTHING
            if (mPlay.IsConnected())
            {
                if (!mPlay.AchievementComplete(PlayController.Achievements.Upgrade))
                {
                    mPlay.AchievementUpdateProgress(PlayController.Achievements.Upgrade, 100);
                }
            }

            ShopManager.Instance.UpdateShopItemStatus(mItem.Cat, mItemIdx, mItem.CurStatus);
        }
    }

    /// <summary>
    /// Upgrades charge Cost[status + 1], the next tier's price: None gives Cost[0], Upgrade_01
    /// gives Cost[1], Upgrade_02 gives Cost[2], so Cost needs three entries; at Upgrade_03 the sum
    /// 3 is not below Upgrade_Max and it returns -1. Customisations charge Cost[0] while None and
    /// -1 once owned or worn.
    /// </summary>
    float CurrentCost()
    {
        int lookupIdx;
        float cost;

        if (mItem.Cat == ShopItem.Category.Upgrade)
        {
            if (((int)mItem.CurStatus + 1) < (int)Status.Upgrade_Max)
            {
                lookupIdx = (int)mItem.CurStatus + 1;
                cost = mItem.Cost[lookupIdx];
            }
            else 
            {
                lookupIdx = 2;
                cost = -1;
            }
        }
        else
        {
            if ((int)mItem.CurStatus < 0)
            {
                cost = mItem.Cost[0];
            }
            else
            {
                cost = -1;
            }
        }

        return cost;
    }

	/// <summary>
	/// Uses the backings cached in Awake; Unity runs Awake inside Instantiate for an active prefab,
	/// and ShopManager calls this right after Instantiate.
	/// </summary>
	public void Initialise(int idx, ShopItemDescriptor.Item item)
    {
        mItemIdx = idx;
        mItem = item;
        Title.text = LanguageManager.Get(item.Title);
        Icon.sprite = item.Icon;
        // The "0000" format pads to four digits, so a cost of 75 shows as 0075; RefreshItemStatus
        // may then replace this text.
        Cost.text = CurrentCost().ToString("0000");

        RefreshItemStatus();
    }

    public void RefreshItemStatus()
    {
        // customisations
        if (mItem.Cat == Category.Customise)
        {
            // Worn and owned hats both show the owned label and owned price colour; only the worn
            // one also gets EquippedColor on the button.
            switch (mItem.CurStatus)
            {
                case Status.Wearing:
                    {
                        Cost.text = LanguageManager.Get("S_OWN");
                        mButtonBacking.color = EquippedColor;
                        mPriceBacking.color = OwnedColor;
                    }
                    break;

                case Status.Owned:
                    {
                        Cost.text = LanguageManager.Get("S_OWN");
                        mButtonBacking.color = mNormalColor;
                        mPriceBacking.color = OwnedColor;
                    }
                    break;

                // None: shows the price with the normal colours.
                default:
                    {
                        Cost.text = CurrentCost().ToString("0000");
                        mButtonBacking.color = mNormalColor;
                        mPriceBacking.color = mPriceColor;
                    }
                    break;
            }
        }

        // upgrade
        if (mItem.Cat == Category.Upgrade)
        {
            Cost.text = CurrentCost().ToString("0000");

            // Lights one per tier bought: None lights none, Upgrade_02 (1) lights two, Upgrade_03
            // lights three, so UpgradeLevels needs at least three entries.
            for (int i = 0; i < ((int)mItem.CurStatus + 1); i++)
            {
                mUpgradeLights[i].SetActive(true);
            }

            // At the last tier the -1 cost text is replaced by the max label.
            if (mItem.CurStatus == ShopItem.Status.Upgrade_03)
            {
                Cost.text = LanguageManager.Get("S_MAX");
                mPriceBacking.color = OwnedColor;
            }
        }
    }

    /// <summary>
    /// Only sets the stored status; ShopManager calls RefreshItemStatus afterwards to redraw.
    /// </summary>
    public void StatusChange(ShopItem.Status s)
    {
        mItem.CurStatus = s;
    }

    /// <summary>
    /// Public view of CurrentCost, including its -1 when nothing is left to buy.
    /// </summary>
    public float ItemCost()
    {
        return CurrentCost();
    }
}
