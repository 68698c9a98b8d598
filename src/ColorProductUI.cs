/*
 * A color swatch product named after its image color's byte channels, such as "255 0 0 255", the
 * same format ShopManager uses for current and default colors. Clicking only previews, while
 * SetProduct also saves and refreshes all product buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorProductUI : ProductUI
{
    private Color32 color;
    public Image colorImg;

    void Awake()
    {
        color = colorImg.color;

        nameProduct = color.r + " " + color.g + " " + color.b + " " + color.a;

        OnMouseDown = delegate
        {
            GameManager.instance.carSpecifications.SetColor(GameManager.instance.carSpecifications.LoadColor(nameProduct));
        };
    }

    public override void SetProduct()
    {
        if (ShopManager.instance.GetProduct(nameProduct) == 1 || ShopManager.instance.isDefaultProduct(nameProduct))
        {
            GameManager.instance.carSpecifications.SetColor(GameManager.instance.carSpecifications.LoadColor(nameProduct));
            ShopManager.instance.SaveCurrentColor(color);
            CheckProduct();
            UpdateProducts();
        }
    }
}
