/*
 * Turns upgrade tiers bought in the shop into gameplay values. Each getter reads one tier from
 * ShopManager.GetUpgradeStatus, using an UpgradeItems value as the index into the upgrade stock,
 * and writes the matching value to its ref parameter. Every case of every switch assigns, so the
 * caller's incoming value is always replaced. None, and any status not listed, falls to the
 * default, unbought value.
 */
using UnityEngine;

public class UpgradeManager : MonoBehaviour 
{
    /// <summary>
    /// Values are indices into UpgradeDescriptions.Stock, so this order must match the asset's
    /// order.
    /// </summary>
    public enum UpgradeItems
    {
        RubberBones = 0,
        OiledUp = 1,
        BoostRecharge = 2,
        SmallDinoFood = 3,
        MedDinoFood = 4,
        RareDinoFood = 5
    }

    /// <summary>
    /// Set in Awake; ShopManager.Instance must also exist before any getter runs.
    /// </summary>
    public static UpgradeManager    Instance;

	void Awake () 
    {
        Instance = this;
	}

    /// <summary>
    /// Example: OiledUp at Upgrade_02 with RubberBones unbought gives friction 0.5 and bounciness
    /// 0.1; higher tiers lower friction toward 0.1 and raise bounciness toward 1.0.
    /// </summary>
    public void GetPlayerPhysicsModifications(ref float bounciness, ref float friction)
    {
        ShopItem.Status oiledUp = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.OiledUp);
        ShopItem.Status rubberBones = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.RubberBones);

        switch (oiledUp)
        {
            case ShopItem.Status.Upgrade_01:
                friction = 0.8f;
                break;

            case ShopItem.Status.Upgrade_02:
                friction = 0.5f;
                break;

            case ShopItem.Status.Upgrade_03:
                friction = 0.1f;
                break;

            default:
                friction = 1.0f;
                break;
        }

        switch (rubberBones)
        {
            case ShopItem.Status.Upgrade_01:
                bounciness = 0.4f;
                break;

            case ShopItem.Status.Upgrade_02:
                bounciness = 0.7f;
                break;

            case ShopItem.Status.Upgrade_03:
                bounciness = 1.0f;
                break;

            default:
                bounciness = 0.1f;
                break;
        }
    }

    /// <summary>
    /// amt rises with the tier, from 0 when unbought to 0.0015 at Upgrade_03.
    /// </summary>
    public void GetBoostAmount(ref float amt)
    {
        ShopItem.Status boostRecharge = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.BoostRecharge);
        switch (boostRecharge)
        {
            case ShopItem.Status.Upgrade_01:
                amt = 0.00025f;
                break;

            case ShopItem.Status.Upgrade_02:
                amt = 0.001f;
                break;

            case ShopItem.Status.Upgrade_03:
                amt = 0.0015f;
                break;

            default:
                amt = 0.0f;
                break;
        }
    }

    /// <summary>
    /// Each tier adds one: the default is 3 and Upgrade_03 gives 6.
    /// </summary>
    public void GetSmallDinoAmount(ref int amt)
    {
        ShopItem.Status small = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.SmallDinoFood);
        switch (small)
        {
            case ShopItem.Status.Upgrade_01:
                amt = 4;
                break;

            case ShopItem.Status.Upgrade_02:
                amt = 5;
                break;

            case ShopItem.Status.Upgrade_03:
                amt = 6;
                break;

            default:
                amt = 3;
                break;
        }
    }

    /// <summary>
    /// Ranges from 1 unbought to 4 at Upgrade_03, one more per tier.
    /// </summary>
    public void GetMedDinoAmount(ref int amt)
    {
        ShopItem.Status med = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.MedDinoFood);
        switch (med)
        {
            case ShopItem.Status.Upgrade_01:
                amt = 2;
                break;

            case ShopItem.Status.Upgrade_02:
                amt = 3;
                break;

            case ShopItem.Status.Upgrade_03:
                amt = 4;
                break;

            default:
                amt = 1;
                break;
        }
    }

    /// <summary>
    /// Ranges from 0 unbought to 3 at Upgrade_03, so the unbought value is zero.
    /// </summary>
    public void GetRareDinoAmount(ref int amt)
    {
        ShopItem.Status rare = ShopManager.Instance.GetUpgradeStatus((int)UpgradeItems.RareDinoFood);
        switch (rare)
        {
            case ShopItem.Status.Upgrade_01:
                amt = 1;
                break;

            case ShopItem.Status.Upgrade_02:
                amt = 2;
                break;

            case ShopItem.Status.Upgrade_03:
                amt = 3;
                break;

            default:
                amt = 0;
                break;
        }
    }
}
