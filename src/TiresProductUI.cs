/*
 * A tire product: clicking previews it with an empty disk name. SetProduct, if the tire is owned
 * or default, saves it as the current tire, applies it and refreshes every product's buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiresProductUI : ProductUI
{
    void Awake()
    {
        OnMouseDown = delegate
        {
            GameManager.instance.carSpecifications.SetDiskTire(string.Empty, nameProduct);
        };
    }

    public override void SetProduct()
    {
        if (ShopManager.instance.GetProduct(nameProduct) == 1 || ShopManager.instance.isDefaultProduct(nameProduct))
        {
            ShopManager.instance.SaveCurrentDiskTire(string.Empty, nameProduct);
            CheckProduct();
            UpdateProducts();
        }
    }
}
