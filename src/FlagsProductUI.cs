/*
 * A flag product for one side of the car, kept as a separate product per side.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagsProductUI : ProductUI
{
    public bool isRightFlag;

    void Awake()
    {
        // The side prefix makes one flag two products, e.g. "Star" becomes "RightFlag_Star" or
        // "LeftFlag_Star", each bought and saved on its own.
        if (isRightFlag)
            nameProduct = "RightFlag_" + nameProduct;
        else
            nameProduct = "LeftFlag_" + nameProduct;

        OnMouseDown = delegate
        {
            if (isRightFlag)
                GameManager.instance.carSpecifications.SetRightFlags(nameProduct);
            else
                GameManager.instance.carSpecifications.SetLeftFlags(nameProduct);
        };
    }

    public override void SetProduct()
    {
        // Only a bought flag can be set; no default check applies here.
        if (ShopManager.instance.GetProduct(nameProduct) == 1)
        {
            if (isRightFlag)
            {
                // The empty name leaves the other side's saved flag as it is.
                ShopManager.instance.SaveCurrentFlag(nameProduct, string.Empty);
                GameManager.instance.carSpecifications.SetRightFlags(nameProduct);
            }
            else
            {
                ShopManager.instance.SaveCurrentFlag(string.Empty, nameProduct);
                GameManager.instance.carSpecifications.SetLeftFlags(nameProduct);
            }
            CheckProduct();
            UpdateProducts();
        }
    }
}
