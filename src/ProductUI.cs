/*
 * Shared base for shop items: it shows price and currency, buys with Gold or Bucks, and toggles
 * buy and set buttons from ShopManager's owned, default and current state. Subclasses supply
 * SetProduct, which equips the item and then refreshes every product on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ProductUI : MenuSUVs
{
    /// <summary>
    /// Key suffix for ownership in ShopManager, also compared with the current and default names.
    /// </summary>
    public string nameProduct = string.Empty;
    public int priceForGold;
    public int priceForBucks;
    public bool forGold;

    public Text priceText;

    public GameObject iconBucks;
    public GameObject iconGold;

    public GameObject buyButton;
    public GameObject setButton;

    public abstract void SetProduct();

    // Use this for initialization
    void Start()
    {
        CheckProduct();
        if (forGold)
        {
            iconBucks.SetActive(false);
            iconGold.SetActive(true);

            priceText.text = priceForGold.ToString();
        }
        else
        {
            iconBucks.SetActive(true);
            iconGold.SetActive(false);

            priceText.text = priceForBucks.ToString();
        }
    }

    public void BuyProduct()
    {
        if (forGold)
        {
            // Without enough of the chosen currency, nothing is spent or saved.
            if (GameManager.instance.Gold >= priceForGold)
            {
                GameManager.instance.Gold -= priceForGold;
                // Saving ownership before SetProduct lets its owned check pass, so a purchase also
                // equips the item.
                ShopManager.instance.SaveProduct(nameProduct);
                CheckProduct();
                SetProduct();
            }
        }
        else
        {
            if (GameManager.instance.Bucks >= priceForBucks)
            {
                GameManager.instance.Bucks -= priceForBucks;
                ShopManager.instance.SaveProduct(nameProduct);
                CheckProduct();
                SetProduct();
            }
        }
        // Runs whether or not the purchase went through.
        FindObjectOfType<InitMainMenu>().UpdateMoneyUI();
    }

    protected void CheckProduct()
    {
        // Three states: equipped shows neither button, owned or default shows set, otherwise buy.
        if (ShopManager.instance.isCurrentProduct(nameProduct))
        {
            buyButton.SetActive(false);
            setButton.SetActive(false);
        }
        else
        {
            if (ShopManager.instance.isDefaultProduct(nameProduct) || ShopManager.instance.GetProduct(nameProduct) == 1)
            {
                buyButton.SetActive(false);
                setButton.SetActive(true);
            }
            else
            {
                buyButton.SetActive(true);
                setButton.SetActive(false);
            }
        }
    }

    protected void UpdateProducts()
    {
        // Rechecks every loaded product, so the previously equipped one gets its set button back.
        ProductUI[] products = FindObjectsOfType<ProductUI>();
        if (products != null && products.Length > 0)
        {
            foreach (ProductUI product in products)
            {
                product.CheckProduct();
            }
        }
    }
}
