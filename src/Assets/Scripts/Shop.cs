/*
 * Runs the shop screen. On Start it registers itself as the current shop, builds an entry for each
 * available configured item, fills the store prices of the real-money gold packages and logs an
 * analytics event. An item costs either its configured gold price or a cash price derived from the
 * player's turn. The two cash-reward items scale with overall income, and these formulas are
 * repeated in RefreshItems, ShowItemDetails and BuyItem, so they must change together.
 * ShowItemDetails stores the chosen item and button position, and BuyItem buys that item. Update
 * rechecks the discount and offer timers about once per second.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Analytics;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Closes the shop through KillShop when its clicks are blocked, or closes the offer while it
    /// is shown.
    /// </summary>
    public CloseClick blockInput;
    public ShopItem[] shopConfig;
    public GameObject container;
    public GameObject shopItemPrefab;
    public Sprite[] itemSprites;
    public Text showGold;
    public Text showBooster;
    public Text showCash;
    public Text showCMD;
    public Text[] priceTags;
    public Text[] goldPackages;
    public GameObject[] saleBanners;
    public Text discountTimer;
    public GameObject iconPrefab;
    public GameObject[] iconTargets;
    public Sprite[] iconSprites;
    public GameObject itemDetails;
    public Text detailsTitle;
    public Text detailsDesc;
    public Text detailsPrice;
    public Image detailsImg;
    public GameObject[] detailCostImgs;
    public Button buyBtn;
    public GameObject offerPopup;
    public GameObject shopPanel;
    public Text timeLeft;

    /// <summary>
    /// Only one callback is kept; registering again replaces it. It runs after a successful BuyItem
    /// and after every BuyGold call.
    /// </summary>
    private RefreshCallback toCall;
    /// <summary>
    /// Entries built by RefreshItems; they are destroyed and rebuilt on every refresh.
    /// </summary>
    private List<GameObject> createdItems;
    private DataManager dm;
    /// <summary>
    /// True while the sale banners and bonus gold amounts are shown, so CheckDiscountEvent switches
    /// the display only when the state changes.
    /// </summary>
    public bool discount;

    /// <summary>
    /// Set by ShowItemDetails; BuyItem buys this item and reopens its details with it.
    /// </summary>
    private int saveItemID;
    private Vector3 saveBtnPosi;
    /// <summary>
    /// Counts down to the next timer check; starting at 0.1 runs the first check almost
    /// immediately.
    /// </summary>
    private float delay = 0.1f;

    #region LifeCycle methods

    // Use this for initialization
    void Start ()
    {
        GlobalVars.currentShop = this;

        // Clicks caught by the input blocker close the whole shop.
        blockInput.BlockClicks(KillShop);
        dm = GlobalVars.dm;
        createdItems = new List<GameObject>();

        ScriptableObject.CreateInstance<SoundPlayer>().Init("open", true);
        RefreshResources();
        RefreshItems();

        // A Player object is present in the map scene. Map zoom is disabled while the shop is open
        // and enabled again in KillShop.
        if (GameObject.Find("Player") != null)
        {
            Camera.main.GetComponent<ZoomMap>().enabl = false;
        }

        // Store prices for the five gold packages; the sixth tag repeats the 500-gold price, the
        // package AcceptOffer buys.
        priceTags[0].text = GlobalVars.iap.GetPrice("80gold");
        priceTags[1].text = GlobalVars.iap.GetPrice("500gold");
        priceTags[2].text = GlobalVars.iap.GetPrice("1200gold");
        priceTags[3].text = GlobalVars.iap.GetPrice("2500gold");
        priceTags[4].text = GlobalVars.iap.GetPrice("6500gold");
        priceTags[5].text = priceTags[1].text;

        string eventname = "shopOpened";
        Dictionary<string, object> dictionary = new Dictionary<string, object>() { { "playerXP", dm.data.playerD.xp } };
        Analytics.CustomEvent(eventname, dictionary);
    }

    void CheckDiscountEvent()
    {
        // A zero timestamp skips the check, leaving the current display as it is.
        if (GlobalVars.hq.paymentTimestamp != 0)
        {
            // Ticks are 100 ns, so dividing by 1000 and then 10000 gives whole seconds; e.g.
            // 36,000,000,000 ticks ahead gives 3600.
            int diff = Mathf.RoundToInt(((GlobalVars.hq.paymentTimestamp - DateTime.Now.Ticks) / 1000 / 10000));
            if (diff > 0)
            {
                // The discounted amounts are the base amounts times 1.25, e.g. 80 becomes 100 and
                // 6500 becomes 8125.
                if (!discount)
                {
                    foreach (var banner in saleBanners)
                    {
                        banner.SetActive(true);
                    }

                    goldPackages[0].text = "+100";
                    goldPackages[1].text = "+625";
                    goldPackages[2].text = "+1500";
                    goldPackages[3].text = "+3125";
                    goldPackages[4].text = "+8125";
                }
                discount = true;
                // The countdown text is refreshed on every check while the discount lasts.
                discountTimer.text = Loca.GetString("shop.discount") + " " + Utility.FormatSeconds(diff);
            }
            else
            {
                // Once the discount has expired, the banners and base amounts are restored a
                // single time, on the transition.
                if (discount)
                {
                    discount = false;
                    discountTimer.text = String.Empty;
                    foreach (var banner in saleBanners)
                    {
                        banner.SetActive(false);
                    }

                    goldPackages[0].text = "+80";
                    goldPackages[1].text = "+500";
                    goldPackages[2].text = "+1200";
                    goldPackages[3].text = "+2500";
                    goldPackages[4].text = "+6500";
                }
            }
        }
    }

    #endregion

    public void RegisterCallback(RefreshCallback call)
    {
        toCall = call;
    }

    public void ShowOffer()
    {
        // While the offer is open, blocker clicks call CloseOffer instead of KillShop.
        blockInput.ClearCallbacks();
        blockInput.BlockClicks(CloseOffer);
        offerPopup.SetActive(true);
        shopPanel.SetActive(false);
    }

    public void RefreshResources()
    {
        showGold.text = dm.data.playerD.gold.ToString("N0");
        showBooster.text = dm.data.cardD.boosters.ToString("N0");
        showCash.text = dm.data.playerD.cash.ToString("N0");
        showCMD.text = dm.data.playerD.cmdPoints.ToString("N0");
    }

    public void KillShop()
    {
        if (GameObject.Find("Player") != null)
        {
            Camera.main.GetComponent<ZoomMap>().enabl = true;
        }
        
        GlobalVars.currentShop = null;        
        Destroy(gameObject);
    }

    public void RefreshItems()
    {
        // Entries are rebuilt rather than updated, so prices, colors and bought states always
        // reflect the current data.
        foreach (GameObject item in createdItems)
        {
            Destroy(item);
        }
        createdItems.Clear();

        foreach (var item in shopConfig)
        {
            if (item.available)
            {
                GameObject entry = GameObject.Instantiate(shopItemPrefab);
                createdItems.Add(entry);
                entry.transform.SetParent(container.transform, false);

                entry.GetComponent<BuyItem>().RegisterShop(this, item.itemID);

                // In each entry, text [0] is the name and text [1] is the price.
                entry.GetComponentsInChildren<Text>()[0].text = Loca.GetString(item.itemNameKey);
                entry.GetComponent<Image>().sprite = itemSprites[item.itemID];

                // Cash price: 16.4 × turn^1.88 + 100, rounded down to a multiple of 500 with 500
                // as the minimum, and doubled in scenario 3. E.g. turn 10 gives about 1344, which
                // becomes 1000 (2000 in scenario 3).
                if (item.incPercPrice > 0)
                {
                    int itemPrice = Mathf.RoundToInt(16.4f * Mathf.Pow(dm.data.playerD.turn, 1.88f) + 100f);
                    itemPrice = Mathf.Max(itemPrice / 500, 1);
                    itemPrice *= 500;

                    if (dm.data.playerD.currentScenario == 3)
                    {
                        itemPrice *= 2;
                    }

                    entry.GetComponentsInChildren<Text>()[1].text = itemPrice.ToString("N0") + "$";
                    if (itemPrice > dm.data.playerD.cash)
                    {
                        entry.GetComponentsInChildren<Text>()[1].color = Color.red;
                    }
                }

                // Item 3 gives three times overall income, rounded down to a multiple of 500 with
                // a floor of 300; e.g. income 1000 gives 3000, income 100 gives 300.
                if (item.itemID == 3)
                {
                    int itemProfit = Mathf.RoundToInt(3f * dm.data.playerD.overallIncome);
                    itemProfit /= 500;
                    itemProfit *= 500;
                    itemProfit = Mathf.Max(itemProfit, 300);

                    entry.GetComponentsInChildren<Text>()[0].text = Loca.GetString(item.itemNameKey, itemProfit.ToString("N0"));
                }

                // Item 4 gives 15.1 times income, rounded down to a multiple of 500 with at least
                // one 500, plus 1000; e.g. income 1000 gives 16,000, income 10 gives 1,500.
                if (item.itemID == 4)
                {
                    int itemProfit = Mathf.RoundToInt(15.1f * dm.data.playerD.overallIncome);
                    itemProfit = Mathf.Max(itemProfit / 500, 1);
                    itemProfit = itemProfit * 500 + 1000;

                    entry.GetComponentsInChildren<Text>()[0].text = Loca.GetString(item.itemNameKey, itemProfit.ToString("N0"));
                }

                if (item.goldPrice > 0)
                {
                    entry.GetComponentsInChildren<Text>()[1].text = item.goldPrice.ToString("N0") + " " + Loca.GetString("general.gold");
                }
                // A negative gold price is shown as its absolute value and is never colored red
                // below.
                if (item.goldPrice < 0)
                {
                    entry.GetComponentsInChildren<Text>()[1].text = (-item.goldPrice).ToString("N0") + " " + Loca.GetString("general.gold");
                }
                if (item.goldPrice > dm.data.playerD.gold)
                {
                    entry.GetComponentsInChildren<Text>()[1].color = Color.red;
                }

                // Item ID minus 7 is the scenario number that BuyItem unlocks, e.g. item 8 maps to
                // scenario 1; owned scenarios are shown as bought in green.
                if (item.itemID != 0 && dm.data.playerD.scenarioUnlocked != null && dm.data.playerD.scenarioUnlocked.Contains(item.itemID - 7) && item.itemID != 7)
                {
                    entry.GetComponentsInChildren<Text>()[1].color = new Color(0.6f, 1, 0.6f);
                    entry.GetComponentsInChildren<Text>()[1].text = Loca.GetString("shop.bought");
                }
            }
        }
    }

    public void ShowItemDetails(int itemID, Vector3 btnPosition)
    {
        // Re-enabled first, because the checks below may disable it for an unaffordable or already
        // owned item.
        buyBtn.interactable = true;
        saveItemID = itemID;
        saveBtnPosi = btnPosition;
        
        itemDetails.SetActive(true);

        ShopItem curItem = GetItemByID(itemID);

        if (itemID == 3)
        {
            int itemProfit = Mathf.RoundToInt(3f * dm.data.playerD.overallIncome);
            itemProfit /= 500;
            itemProfit *= 500;
            itemProfit = Mathf.Max(itemProfit, 300);

            detailsTitle.text = Loca.GetString(curItem.itemNameKey, itemProfit.ToString("N0"));
        }
        else if (itemID == 4)
        {
            int itemProfit = Mathf.RoundToInt(15.1f * dm.data.playerD.overallIncome);
            itemProfit = Mathf.Max(itemProfit / 500, 1);
            itemProfit = itemProfit * 500 + 1000;

            detailsTitle.text = Loca.GetString(curItem.itemNameKey, itemProfit.ToString("N0"));
        }
        else
        {
            detailsTitle.text = Loca.GetString(curItem.itemNameKey);
        }

        detailsDesc.text = Loca.GetString(curItem.itemDescKey);
        // Replaced by the computed cash price when the item has no positive gold price.
        detailsPrice.text = curItem.goldPrice.ToString("N0");
        detailsImg.sprite = itemSprites[curItem.itemID];

        // A positive gold price selects the gold icon; every other item is shown as a cash item
        // with the turn-based price.
        if (curItem.goldPrice > 0)
        {
            detailCostImgs[0].SetActive(true);
            detailCostImgs[1].SetActive(false);

            if (curItem.goldPrice > dm.data.playerD.gold)
            {
                buyBtn.interactable = false;
            }

            // A scenario already unlocked cannot be bought again; item 7 is exempt since it maps
            // to scenario 0.
            if (dm.data.playerD.scenarioUnlocked.Contains(curItem.itemID - 7) && curItem.itemID != 7)
            {
                buyBtn.interactable = false;
            }
        }
        else
        {
            detailCostImgs[0].SetActive(false);
            detailCostImgs[1].SetActive(true);

            int itemPrice = Mathf.RoundToInt(16.4f * Mathf.Pow(dm.data.playerD.turn, 1.88f) + 100f);
            itemPrice = Mathf.Max(itemPrice / 500, 1);
            itemPrice *= 500;

            if (dm.data.playerD.currentScenario == 3)
            {
                itemPrice *= 2;
            }

            detailsPrice.text = itemPrice.ToString("N0");

            if (itemPrice > dm.data.playerD.cash)
            {
                buyBtn.interactable = false;
            }
        }
    }

    public void HideDetails()
    {
        itemDetails.SetActive(false);
    }

    public void BuyItem()
    {
        // Acts on the item last opened with ShowItemDetails.
        int itemID = saveItemID;
        Vector3 buyPosition = saveBtnPosi;        

        bool purchase = false;
        Transform target = null;
        // By default one icon flies to the target.
        Sprite icon = iconSprites[0];
        int iconCount = 1;
        bool bigAnim = false;

        // Indexed by position in the array, so an item's position in shopConfig must equal its
        // itemID.
        ShopItem curItem = shopConfig[itemID];
        string identifier = "unknown";
        
        // Cash purchase: it recomputes the displayed turn-based price and charges only when the
        // player has enough cash; only item 0 grants anything, one command point.
        if (curItem.incPercPrice > 0)
        {
            int itemPrice = Mathf.RoundToInt(16.4f * Mathf.Pow(dm.data.playerD.turn, 1.88f) + 100f);
            itemPrice = Mathf.Max(itemPrice / 500, 1);
            itemPrice *= 500;
            if (dm.data.playerD.currentScenario == 3)
            {
                itemPrice *= 2;
            }

            if (dm.data.playerD.cash >= itemPrice)
            {
                dm.data.playerD.cash -= itemPrice;

                if (curItem.itemID == 0)
                {
                    // Without a Player object, gold and command points are changed in the saved
                    // data directly; otherwise the change goes through the player component. The
                    // gold branch below follows the same rule.
                    if (GameObject.Find("Player") == null)
                    {
                        dm.data.playerD.cmdPoints += 1;
                    }
                    else
                    {
                        GlobalVars.pl.ChangeCmdPoints(1);
                    }
                }

                identifier = "cmd1_cash";
                purchase = true;
                target = iconTargets[1].transform;
                icon = iconSprites[0];
                StartCoroutine(GlobalVars.com.LogShopItemBought(itemID));
            }
        }

        // Gold purchase: it charges goldPrice first, then applies the reward chosen by item ID.
        // Items 3 and 4 use the same income formulas that the list shows.
        if (curItem.goldPrice > 0)
        {
            if (dm.data.playerD.gold >= curItem.goldPrice)
            {
                StartCoroutine(GlobalVars.com.LogShopItemBought(itemID));
                if (GameObject.Find("Player") == null)
                {
                    dm.data.playerD.gold -= curItem.goldPrice;
                }
                else
                {
                    GlobalVars.pl.ChangeGold(-curItem.goldPrice);
                }

                if (curItem.itemID == 1)
                {
                    if (GameObject.Find("Player") == null)
                    {
                        dm.data.playerD.cmdPoints += 3;
                    }
                    else
                    {
                        GlobalVars.pl.ChangeCmdPoints(3);
                    }

                    target = iconTargets[1].transform;
                    iconCount = 3;
                    icon = iconSprites[0];
                    identifier = "cmd3_gold";
                }
                if (curItem.itemID == 2)
                {
                    if (GameObject.Find("Player") == null)
                    {
                        dm.data.playerD.cmdPoints += 20;
                    }
                    else
                    {
                        GlobalVars.pl.ChangeCmdPoints(20);
                    }
                    target = iconTargets[1].transform;
                    icon = iconSprites[0];
                    iconCount = 20;
                    identifier = "cmd20_gold";
                }
                if (curItem.itemID == 3)
                {
                    int itemProfit = Mathf.RoundToInt(3f * dm.data.playerD.overallIncome);
                    itemProfit /= 500;
                    itemProfit *= 500;
                    itemProfit = Mathf.Max(itemProfit, 300);

                    dm.data.playerD.cash += itemProfit;
                    target = iconTargets[0].transform;
                    icon = iconSprites[2];
                    iconCount = 5;
                    identifier = "cashsmall_gold";
                }
                if (curItem.itemID == 4)
                {
                    int itemProfit = Mathf.RoundToInt(15.1f * dm.data.playerD.overallIncome);
                    itemProfit = Mathf.Max(itemProfit / 500, 1);
                    itemProfit = itemProfit * 500 + 1000;

                    dm.data.playerD.cash += itemProfit;
                    target = iconTargets[0].transform;
                    icon = iconSprites[2];
                    iconCount = 20;
                    identifier = "cashbig_gold";
                }
                if (curItem.itemID == 5)
                {
                    dm.data.cardD.boosters++;
                    target = iconTargets[2].transform;
                    icon = iconSprites[4];
                    identifier = "booster1_gold";
                }
                if (curItem.itemID == 6)
                {
                    dm.data.cardD.boosters += 10;
                    target = iconTargets[2].transform;
                    icon = iconSprites[4];
                    iconCount = 10;
                    bigAnim = true;
                    identifier = "booster10_gold";
                }
                if (curItem.itemID == 7)
                {
                    dm.data.cardD.boosters += 30;
                    target = iconTargets[2].transform;
                    icon = iconSprites[4];
                    iconCount = 30;
                    bigAnim = true;
                    identifier = "booster30_gold";
                }        
                // Items 8 to 10 unlock scenarios 1 to 3 and set no fly-in target.
                if (curItem.itemID == 8)
                {
                    dm.data.playerD.scenarioUnlocked.Add(1);
                    identifier = "scen8_gold";
                }
                if (curItem.itemID == 9)
                {
                    dm.data.playerD.scenarioUnlocked.Add(2);
                    identifier = "scen9_gold";
                }
                if (curItem.itemID == 10)
                {
                    dm.data.playerD.scenarioUnlocked.Add(3);
                    identifier = "scen10_gold";
                }

                purchase = true;
            }
        }

        if (purchase)
        {
            // Reopening the details updates affordability and the bought state of the same item.
            ShowItemDetails(saveItemID, saveBtnPosi);
            //send item purchased event

            string eventname = "shop_item";
            Dictionary<string, object> dictionary = new Dictionary<string, object>() { {"identifier", identifier } };
            Analytics.CustomEvent(eventname, dictionary);

            ScriptableObject.CreateInstance<SoundPlayer>().Init("success", true);

            // Icons start staggered so the whole burst begins within about 0.6 s whatever the
            // count; e.g. with 20 icons each adds 0.025 to 0.03 s.
            if (shopConfig[saveItemID].hasAnimation)
            {
                float delay = 0f;
                for (int i = 0; i < iconCount; i++)
                {
                    GameObject newIcon = GameObject.Instantiate(iconPrefab);
                    newIcon.GetComponent<ShopIcon>().Init(target.position, delay, bigAnim);
                    newIcon.GetComponent<Image>().sprite = icon;
                    newIcon.transform.SetParent(transform, false);
                    newIcon.transform.position = buyPosition;
                    delay += UnityEngine.Random.Range(0.5f / iconCount, 0.6f / iconCount);
                }
            }
        }

        // The callback runs only when something was bought.
        if (purchase && toCall != null)
        {
            toCall.Invoke();
        }

        // The shop refreshes even when nothing was bought.
        RefreshResources();
        RefreshItems();
    }

    public void AcceptOffer()
    {
        // Buys the 500-gold package and closes the shop at once.
        BuyGold("500gold");
        KillShop();
    }

    public void BuyGold(string receivedProductID)
    {
        // The callback and both refreshes run as soon as BuyConsumable returns.
        GlobalVars.iap.BuyConsumable(this, receivedProductID);

        if (toCall != null)
        {
            toCall.Invoke();
        }
        RefreshItems();
        RefreshResources();
    }

    public void CloseOffer()
    {
        offerPopup.SetActive(false);
        shopPanel.SetActive(true);
    }

    #region private methods

    /// <summary>
    /// Scans every item; if IDs repeat, the last match wins, and a missing ID returns null.
    /// </summary>
    private ShopItem GetItemByID(int itemID)
    {
        ShopItem item = null;

        foreach (ShopItem current in shopConfig)
        {
            if (current.itemID == itemID)
            {
                item = current;
            }
        }

        return item;
    }

    #endregion

    // Update is called once per frame
    void Update ()
    {
        delay -= Time.deltaTime;
        if (delay <= 0)
        {
            // Adding one second keeps a steady once-per-second rhythm even when a frame
            // overshoots.
            delay += 1;
            CheckDiscountEvent();

            if (offerPopup.activeSelf)
            {
                // The offer end time is converted from ticks to seconds, the same way as the
                // discount timer.
                int diff = Mathf.RoundToInt(((dm.data.playerD.shopOfferTimestamp - DateTime.Now.Ticks) / 1000 / 10000));
                timeLeft.text = Loca.GetString("shop.offer.time") + " " + Utility.FormatSeconds(diff);
            }
        }        
    }

    #region general classes

    public delegate void RefreshCallback();

    #endregion
}

/// <summary>
/// Serializable so the items can be set up in the shopConfig array.
/// </summary>
[Serializable]
public class ShopItem
{
    public int itemID;
    public string itemNameKey;
    public string itemDescKey;
    /// <summary>
    /// Only a positive value is charged in gold; otherwise the details view treats the item as a
    /// cash item.
    /// </summary>
    public int goldPrice;
    /// <summary>
    /// Only its sign is used: above zero, BuyItem charges the turn-based cash price.
    /// </summary>
    public float incPercPrice;
    public bool hasAnimation;
    /// <summary>
    /// Unavailable items get no entry in the list.
    /// </summary>
    public bool available;
}
