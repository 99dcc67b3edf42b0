/*
 * Shows the contents of a purchasable bundle and runs its store purchase. Init looks the bundle up
 * in the static database and destroys rows built for an earlier bundle. It then clones the hidden
 * itempattern row once for each currency, custom item, weapon and vehicle the bundle holds, and
 * starts a one-second timer refresh. The store price comes from the IAP singleton, either at once
 * on enable or after its init event. OnBuy_Click subscribes OnCompeteBuy and starts the purchase.
 * On a successful bundle response the handler requests equip changes for the bundle's weapons,
 * stores hat, parachute and vehicle choices in local storage and refreshes the preview, then hides
 * the dialog whatever the outcome.
 */
using System;
using System.Collections.Generic;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class BundleDlg : MonoBehaviour
{
    /// <summary>
    /// Template row cloned for each bundle entry; Start hides it so only the clones are seen.
    /// </summary>
    public bundledlg_item itempattern;
    public Transform content;
    public Sprite hardMoney;
    public Sprite softMoney;

    public Text name;
    public Text timer;

    public Text price;

    private int m_bundleID;
    private DateTime m_end;
    /// <summary>
    /// Record of the bundle last passed to Init; OnEnable, OnInitComplete and OnBuy_Click read its
    /// store id from it.
    /// </summary>
    private bundles m_bundleData;
    private UI.SelectCharacterScreen m_root;
    bool m_lockBuyBtn = false;
    /// <summary>
    /// Rows cloned by the current Init; the next Init destroys them first so entries from a
    /// previous bundle do not pile up.
    /// </summary>
    List<GameObject> m_gos = new List<GameObject>();

    void Start()
    {
        itempattern.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Utils.IAP.Instance.onOperationComplete -= OnCompeteBuy;
        Utils.IAP.Instance.onInitComplite -= OnInitComplete;
    }

    void OnEnable()
    {
        // The screen is looked up once and cached; OnCompeteBuy and the equip reply in
        // AddWeaponToSlot use it to refresh the vehicle preview.
        if (m_root == null)
        {
            m_root = FindObjectOfType<UI.SelectCharacterScreen>();
        }

        if (Utils.IAP.Instance.Inited)
        {
            price.text = Utils.IAP.Instance.GetPrice(m_bundleData.store_id.Value);
        }
        else
        {
            // The price is filled in once store initialization finishes; removing before adding
            // keeps one handler after repeated enables.
            Utils.IAP.Instance.onInitComplite -= OnInitComplete;
            Utils.IAP.Instance.onInitComplite += OnInitComplete;
        }
    }

    /// <summary>
    /// Store init callback; when initialization fails the price text is left as it was.
    /// </summary>
    void OnInitComplete(bool sucess)
    {
        if (sucess)
        {
            price.text = Utils.IAP.Instance.GetPrice(m_bundleData.store_id.Value);
        }
    }

    public void Init(int bundleID, DateTime endtime)
    {
        m_bundleID = bundleID;

        if (m_gos.Count > 0)
        {
            foreach (var go in m_gos)
            {
                Object.Destroy(go);
            }
            m_gos.Clear();
        }

        // With an unknown id the old rows are already destroyed, but nothing else changes and the
        // dialog is not shown.
        if (StaticDb.Instance.bundles.ContainsKey(bundleID))
        {
            m_bundleData = StaticDb.Instance.bundles[bundleID];

            name.text = m_bundleData.name.Value;
            m_end = endtime;

            bundledlg_item p;

            // First timer text uses the hours, minutes and seconds parts of the remaining time,
            // e.g. 1 h 5 min 3 s left gives "01h 05m 03s"; SecUpdate replaces it with the Time2Str
            // format 0.1 s later.
            TimeSpan delta = m_end.Subtract(DateTime.Now);
            timer.text =
            $"{delta.Hours.ToString("D2")}h {delta.Minutes.ToString("D2")}m {delta.Seconds.ToString("D2")}s";

            // Currency rows reuse the item row layout: the amount goes into the price text, and
            // the price icon, count label and strike-through are hidden.
            if (m_bundleData.hard_money.Value > 0)
            {
                p = Instantiate(itempattern, content);
                p.name.text = "Diamonds";
                p.count.gameObject.SetActive(false);
                p.IconPrice.SetActive(false);
                p.textPrice.text = m_bundleData.hard_money.Value.ToString();
                p.image.sprite = hardMoney;
                p.strikePrice.SetActive(false);
                p.gameObject.SetActive(true);
                m_gos.Add(p.gameObject);
            }

            if (m_bundleData.soft_money.Value > 0)
            {
                p = Instantiate(itempattern, content);
                p.name.text = "Gold";
                p.IconPrice.SetActive(false);
                p.count.gameObject.SetActive(false);
                p.textPrice.text = m_bundleData.soft_money.Value.ToString();
                p.image.sprite = softMoney;
                p.strikePrice.SetActive(false);
                p.gameObject.SetActive(true);
                m_gos.Add(p.gameObject);
            }

            // Each helper skips ids of zero or less, so empty bundle slots add no row.
            InstantiateCustomItem(m_bundleData.customitem_id1.Value);
            InstantiateCustomItem(m_bundleData.customitem_id2.Value);
            InstantiateCustomItem(m_bundleData.customitem_id3.Value);

            InstantiateWeaponItem(m_bundleData.weapon_id1.Value);
            InstantiateWeaponItem(m_bundleData.weapon_id2.Value);
            InstantiateWeaponItem(m_bundleData.weapon_id3.Value);

            // The fourth weapon slot carries its own count, which is shown as "xN" and multiplied
            // into the price.
            InstantiateWeaponItem(m_bundleData.weapon_id4.Value, m_bundleData.weapon_id4_count.Value);

            InstantiateVehicleItem(m_bundleData.vehicle_id1.Value);
            InstantiateVehicleItem(m_bundleData.vehicle_id2.Value);
            InstantiateVehicleItem(m_bundleData.vehicle_id3.Value);

            // If the object was inactive, activating it runs OnEnable, which reads the store price
            // for the bundle just loaded.
            gameObject.SetActive(true);
            // SecUpdate is found by name through InvokeRepeating and runs every second after 0.1
            // s, so renaming the method stops the timer without a compile error.
            InvokeRepeating("SecUpdate", .1f, 1f);
        }
    }

    /// <summary>
    /// Adds a row for a custom item. The hard-currency icon shows when is_hard_price is positive
    /// and the soft one otherwise, and the image is hidden when the factory returns no sprite.
    /// </summary>
    private void InstantiateCustomItem(int customItemID)
    {
        if (customItemID > 0)
        {
            if (StaticDb.Instance.custom_item.ContainsKey(customItemID))
            {
                bundledlg_item p = Instantiate<bundledlg_item>(itempattern, content);
                p.count.gameObject.SetActive(false);
                p.name.text = StaticDb.Instance.custom_item[customItemID].name.Value;
                p.imgHardPrice.SetActive(StaticDb.Instance.custom_item[customItemID].is_hard_price.Value > 0);
                p.imgSoftPrice.SetActive(StaticDb.Instance.custom_item[customItemID].is_hard_price.Value <= 0);
                p.textPrice.text = StaticDb.Instance.custom_item[customItemID].price.Value.ToString();
                p.image.sprite = LevelObjects.Factory.Instance.GetCustomItemSprite(customItemID);
                if (p.image.sprite == null)
                {
                    p.image.gameObject.SetActive(false);
                }
                p.gameObject.SetActive(true);
                m_gos.Add(p.gameObject);
            }
            else
            {
                Debug.Log("Custom Item [" + customItemID + "] not found!");
            }
        }
    }

    /// <summary>
    /// The count multiplies the unit price: a weapon priced 50 with count 3 shows "x3" and 150,
    /// while count 1 hides the count label.
    /// </summary>
    private void InstantiateWeaponItem(int weaponItemID, int count = 1)
    {
        if (weaponItemID > 0)
        {
            if (StaticDb.Instance.weapon.ContainsKey(weaponItemID))
            {
                bundledlg_item p = Instantiate<bundledlg_item>(itempattern, content);
                p.name.text = StaticDb.Instance.weapon[weaponItemID].name.Value;
                if (count > 1)
                {
                    p.count.text = "x" + count;
                }
                else
                {
                    p.count.gameObject.SetActive(false);
                }

                p.imgHardPrice.SetActive(StaticDb.Instance.weapon[weaponItemID].is_hard_price.Value > 0);
                p.imgSoftPrice.SetActive(StaticDb.Instance.weapon[weaponItemID].is_hard_price.Value <= 0);
                p.textPrice.text = (StaticDb.Instance.weapon[weaponItemID].price.Value * count).ToString();
                p.image.sprite = LevelObjects.Factory.Instance.GetWeaponSprite(weaponItemID);
                p.gameObject.SetActive(true);
                m_gos.Add(p.gameObject);
            }
            else
            {
                Debug.Log("Weapon Item [" + weaponItemID + "] not found!");
            }
        }
    }

    /// <summary>
    /// Vehicle rows get an empty name, so only the image and price identify them.
    /// </summary>
    private void InstantiateVehicleItem(int vehicleItemID)
    {
        if (vehicleItemID > 0)
        {
            if (StaticDb.Instance.vehicle.ContainsKey(vehicleItemID))
            {
                bundledlg_item p = Instantiate<bundledlg_item>(itempattern, content);
                p.name.text = string.Empty;
                p.count.gameObject.SetActive(false);
                p.imgHardPrice.SetActive(StaticDb.Instance.vehicle[vehicleItemID].is_hard_price.Value > 0);
                p.imgSoftPrice.SetActive(StaticDb.Instance.vehicle[vehicleItemID].is_hard_price.Value <= 0);
                p.textPrice.text = StaticDb.Instance.vehicle[vehicleItemID].price.Value.ToString();
                p.image.sprite = LevelObjects.Factory.Instance.GetVehicleSprite(vehicleItemID);
                p.gameObject.SetActive(true);
                m_gos.Add(p.gameObject);
            }
            else
            {
                Debug.Log("Vehicle Item [" + vehicleItemID + "] not found!");
            }
        }
    }

    public void BtnClose_Click()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The (int) cast truncates toward zero, so 2.9 s remaining is formatted as 2 s.
    /// </summary>
    void SecUpdate()
    {
        TimeSpan delta = m_end.Subtract(DateTime.Now);
        timer.text = "Time left: " + Core.Game.Time2Str((int) delta.TotalSeconds);
    }

    /// <summary>
    /// Removing before adding keeps a single subscription when Buy is pressed repeatedly;
    /// OnCompeteBuy also unsubscribes itself on the first completion.
    /// </summary>
    public void OnBuy_Click()
    {
        Utils.IAP.Instance.onOperationComplete -= OnCompeteBuy;
        Utils.IAP.Instance.onOperationComplete += OnCompeteBuy;
        Utils.IAP.Instance.TryBuy(m_bundleData.store_id.Value);
    }

    /// <summary>
    /// Finds the first inventory item whose weapon_id matches and asks the server to put it into
    /// the equip slot. When no item matches, nothing is sent, and the reply refreshes the vehicle
    /// preview.
    /// </summary>
    private void AddWeaponToSlot(int weaponId)
    {
        if (weaponId < 0)
        {
            return;
        }

        int itemId = -1;

        foreach (item o in Rc.Instance.Items)
        {
            // Items without a weapon id are skipped, so IsNull has to be checked before Value is
            // read.
            if (o.weapon_id.IsNull)
            {
                continue;
            }

            if (o.weapon_id.Value == weaponId)
            {
                itemId = o.id.Value;
                break;
            }
        }

        if (itemId < 0)
        {
            return;
        }         

        Cl2Rc_TryChangeEquipSlot.SendRequest(Reseption.RcClient.Instance.Rc,
            string.Empty, itemId, (h, ret) =>
                {
                    m_root.ChangePreviewTank(m_root.SelectedVehicle);
                });
         }

    /// <summary>
    /// Handles every store completion; non-bundle operations and failed purchases skip the updates
    /// but still close the dialog.
    /// </summary>
    void OnCompeteBuy(IOperationHandler handler)
    {
        Utils.IAP.Instance.onOperationComplete -= OnCompeteBuy;
        // The cast yields null for other operation types, which then go straight to hiding the
        // dialog.
        Cl2Rc_TryBuyBundle.Handler h = handler as Cl2Rc_TryBuyBundle.Handler;

        if (h != null)
        {
            if (h.Response.m_bSuccess)
            {
                bundles bundle = StaticDb.Instance.bundles[h.Response.m_bundleID];

                bool hatChanged = false;
                bool chuteChanged = false;

                AddWeaponToSlot(bundle.weapon_id1.Value);
                AddWeaponToSlot(bundle.weapon_id2.Value);
                AddWeaponToSlot(bundle.weapon_id3.Value);
                AddWeaponToSlot(bundle.weapon_id4.Value);

                // The first custom item with type above zero becomes the hat and the first with
                // type zero or below becomes the parachute; later items of a kind already set are
                // ignored. Hat, hat, parachute stores item 1 as the hat and item 3 as the
                // parachute.
                if (bundle.customitem_id1.Value > 0)
                {
                    if (StaticDb.Instance.custom_item[bundle.customitem_id1.Value].type.Value > 0)
                    {
                        Core.LocalStorage.Instance.m_hatId = bundle.customitem_id1.Value;
                        hatChanged = true;
                    }
                    else
                    {
                        Core.LocalStorage.Instance.m_parachuteId = bundle.customitem_id1.Value;
                        chuteChanged = true;
                    }
                }

                if (bundle.customitem_id2.Value > 0)
                {
                    if (StaticDb.Instance.custom_item[bundle.customitem_id2.Value].type.Value > 0)
                    {
                        if (!hatChanged)
                        {
                            Core.LocalStorage.Instance.m_hatId = bundle.customitem_id2.Value;
                            hatChanged = true;
                        }
                    }
                    else if (!chuteChanged)
                    {
                        Core.LocalStorage.Instance.m_parachuteId = bundle.customitem_id2.Value;
                        chuteChanged = true;
                    }
                }

                if (bundle.customitem_id3.Value > 0)
                {
                    if (StaticDb.Instance.custom_item[bundle.customitem_id3.Value].type.Value > 0)
                    {
                        if (!hatChanged)
                        {
                            Core.LocalStorage.Instance.m_hatId = bundle.customitem_id3.Value;
                            hatChanged = true;
                        }
                    }
                    else if (!chuteChanged)
                    {
                        Core.LocalStorage.Instance.m_parachuteId = bundle.customitem_id3.Value;
                        chuteChanged = true;
                    }
                }

                // Only the first positive vehicle id, in slot order, becomes the selected vehicle.
                if (bundle.vehicle_id1.Value > 0)
                {
                    Core.LocalStorage.Instance.m_selectedMech = bundle.vehicle_id1.Value;
                }
                else if (bundle.vehicle_id2.Value > 0)
                {
                    Core.LocalStorage.Instance.m_selectedMech = bundle.vehicle_id2.Value;
                }
                else if (bundle.vehicle_id3.Value > 0)
                {
                    Core.LocalStorage.Instance.m_selectedMech = bundle.vehicle_id3.Value;
                }
                // Saving once after all fields are set writes the hat, parachute and vehicle
                // choices together.
                Core.LocalStorage.Instance.Save();

                // The preview is refreshed at once; each equip request sent above refreshes it
                // again when its reply arrives.
                m_root.ChangePreviewTank(m_root.SelectedVehicle);
            }
        }

        gameObject.SetActive(false);
    }
}
