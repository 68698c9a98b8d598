/*
 * A disk product: clicking previews it with an empty tire name. SetProduct, if the disk is owned
 * or default, saves it as the current disk, applies it and refreshes every product's buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisksProductUI : ProductUI
{
    void Awake()
    {
        OnMouseDown = delegate
        {
            GameManager.instance.carSpecifications.SetDiskTire(nameProduct, string.Empty);
        };
    }

    public override void SetProduct()
    {
        if (ShopManager.instance.GetProduct(nameProduct) == 1 || ShopManager.instance.isDefaultProduct(nameProduct))
        {
            ShopManager.instance.SaveCurrentDiskTire(nameProduct, string.Empty);
            CheckProduct();
            UpdateProducts();
        }
    }
}
