/*
 * Builds the hero list table. Row 0 is a weapon cell, the next IAPCellCount rows are shop cells
 * for premium characters, and the remaining rows use the default hero cell. While enabled, it
 * subscribes to hero, currency, store and bundle events and refreshes the cells fully or only
 * their progress state. CheckPremiumCharacters rebuilds a sorted list of premium shop ids whose
 * bundle has started and is reported ended and that have no purchase record. It then sets
 * IAPCellCount from that list and reloads the table. GetCellForRowInTableView copies the list into
 * the static array it indexes for shop rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class HeroesTableView : TableViewBase
{
    /// <summary>
    /// Static, so every instance shares it and the row count reads it; only CheckPremiumCharacters
    /// assigns it.
    /// </summary>
    public static int IAPCellCount = 0;
    [SerializeField]
    protected GameTableViewCell weaponCell;
    [SerializeField]
    protected GameTableViewCell shopCell;

    private List<int> customCellIdList;
    /// <summary>
    /// Snapshot of customCellIdList taken while building cells; shop rows index it by row minus
    /// WeaponCellCount.
    /// </summary>
    public static int[] customCellIdArray;

    #region Sprites
    public const int WeaponCellCount = 1;
    private static SpriteReference sprites;
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/HeroTableView");
            }
            return sprites;
        }
    }

    public static Sprite LockSkillSprite
    {
        get
        {
            return Sprites.GetSpriteByName("s_skillicon_lock");
        }
    }
    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        ActionController.OnHeroPurchased += OnHeroPurchased;
        ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
        ActionController.OnHeroDead += OnHeroLifeChanged;
        ActionController.OnHeroRevived += OnHeroLifeChanged;
        ActionController.OnStorePurchased += OnStorePurchased;
        BundleController.Instance.BundleComplete += OnBundleCompleted;

        // Created once per instance and kept across enable cycles; CheckPremiumCharacters clears
        // and refills it.
        if (customCellIdList == null)
        {
            customCellIdList = new List<int>();
        }

        // CheckPremiumCharacters runs after the premium refresh and ends with ReloadData, so the
        // row count picks up the new IAPCellCount.
        UpdatePremiumInformations();
        CheckPremiumCharacters();
        EventManager.StartListening("GestureEffectUpdate", GestureEffectUpdate);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActionController.OnHeroPurchased -= OnHeroPurchased;
        ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
        ActionController.OnHeroDead -= OnHeroLifeChanged;
        ActionController.OnHeroRevived -= OnHeroLifeChanged;
        ActionController.OnStorePurchased -= OnStorePurchased;
        BundleController.Instance.BundleComplete -= OnBundleCompleted;
        EventManager.StopListening("GestureEffectUpdate", GestureEffectUpdate);
    }

    protected virtual void GestureEffectUpdate(object message)
    {
        Debug.Log((string)message);
        UpdateInformations();
    }

    /// <summary>
    /// A hero dying or reviving changes both the static texts and the progress-dependent state, so
    /// both refreshes run.
    /// </summary>
    protected void OnHeroLifeChanged(int heroId)
    {
        UpdateInformations();
        UpdateProgressiveInformations();
    }

    protected void OnMainCurrencyIncreased(double amount)
    {
        UpdateProgressiveInformations();
    }

    protected void OnHeroPurchased(int heroId)
    {
        UpdateInformations();
    }

    #region TableView
    public override int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        // The trailing 1 is the weapon row. For example, 30 heroes and 2 premium ids give 33 rows:
        // row 0 weapon, rows 1 and 2 shop, and rows 3 to 32 heroes.
        return GameSetting.MaxHeroCount + IAPCellCount + 1;
    }

    public override Tacticsoft.TableViewCell GetCellForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
        // The static array is replaced only when the list has entries; with an empty list it keeps
        // its last contents.
        if (customCellIdList.Count > 0)
        {
            customCellIdArray = null;
            customCellIdArray = customCellIdList.ToArray();
        }

        GameTableViewCell cell;

        // The cell type follows the row ranges. With IAPCellCount 2, row 0 is the weapon, rows 1
        // and 2 are shop cells, and row 3 onward are hero cells.
        if (row < WeaponCellCount)
        {
            cell = CreateCell(tableView, weaponCell.reuseIdentifier, weaponCell);
        }
        else if (row < IAPCellCount + WeaponCellCount)
        {
            cell = CreateCell(tableView, shopCell.reuseIdentifier, shopCell);
        }
        else
        {
            cell = CreateCell(tableView, tableViewCell.reuseIdentifier, tableViewCell);
        }

        // A shop cell gets its id before UpdateInformations so it shows that product. Row 1 reads
        // customCellIdArray[0].
        if (row >= WeaponCellCount && row < IAPCellCount + WeaponCellCount)
        {
            (cell as ShopCell).SetId(customCellIdArray[row - WeaponCellCount]);
            cell.UpdateInformations();
        }

        cell.SetRowNumber(row);
        return cell;
    }

    private GameTableViewCell CreateCell(Tacticsoft.TableView tableView, string id, GameTableViewCell cellPrefab)
    {
        // Takes a pooled cell by its reuse identifier and instantiates the prefab only when none
        // of that type is available.
        var cell = tableView.GetReusableCell(id) as GameTableViewCell;
        if (cell == null)
        {
            cell = Instantiate(cellPrefab);
        }

        return cell;
    }
    #endregion

    protected void UpdatePremiumInformations()
    {
        // The cast skips weapon and shop cells, so only HeroCell instances get the premium
        // refresh.
        foreach (var cell in tableViewScript.GetAllCell())
        {
            var heroCell = cell as HeroCell;
            if (heroCell != null)
            {
                heroCell.UpdatePremiumInformations();
            }
        }
    }

    private void CheckPremiumCharacters()
    {
        customCellIdList.Clear();

        foreach (var heroId in DataCenter.PremiumCharacterShopIdList)
        {
            if (DataCenter.BundleVsShopItemDic.ContainsKey(heroId))
            {
                int bundleId = DataCenter.BundleVsShopItemDic[heroId];
                // A premium character qualifies only when its bundle has started in the save and
                // the bundle controller reports the bundle ended.
                if (GameSave.GetBundleStart(bundleId) && BundleController.Instance.CheckBundleEnd(bundleId))
                {
                    // The Contains check keeps repeated shop ids out, and the purchase record
                    // check drops ids already bought. Sorting after each add keeps shop rows in
                    // ascending id order.
                    if (!customCellIdList.Contains(heroId) && GameSave.GetPurchaseRecord(heroId) <= 0)
                    {
                        customCellIdList.Add(heroId);
                        customCellIdList.Sort();
                    }
                }
            }
        }

        // The row count follows the list size, and ReloadData rebuilds the cells with that count.
        IAPCellCount = customCellIdList.Count;
        tableViewScript.ReloadData();
    }

    /// <summary>
    /// Adds an id under the same duplicate and purchase rules, but it does not change IAPCellCount
    /// or reload the table.
    /// </summary>
    public void AddPremiumCharacters(int id)
    {
        if (!customCellIdList.Contains(id) && GameSave.GetPurchaseRecord(id) <= 0)
        {
            customCellIdList.Add(id);
            customCellIdList.Sort();
        }
    }

    private void OnBundleCompleted(int id)
    {
        CheckPremiumCharacters();
    }

    private void OnStorePurchased(int id)
    {
        // Purchases of items outside the premium list leave the shop rows unchanged, so only
        // premium ids trigger a recheck.
        if (DataCenter.PremiumCharacterShopIdList.Contains(id))
        {
            CheckPremiumCharacters();
        }
    }
}
