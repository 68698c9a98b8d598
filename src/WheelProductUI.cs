/*
 * A wheel set product that pairs a disk with a tire: its name, "Wheel1" to "Wheel11", selects the
 * pair "disk_N" and "koleso_N". Clicking only previews the pair on the car. Equipping, once owned
 * or default, saves tire and disk as current and records the set name as the current wheel. It
 * then refreshes every product on screen, so disk and tire products matching the pair also show as
 * equipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelProductUI : ProductUI
{
    void Awake()
    {
        OnMouseDown = delegate
        {
            // Names are matched exactly, so "Wheel10" and "Wheel11" never fall into the "Wheel1"
            // case; any other name does nothing on click.
            switch (nameProduct)
            {
                case "Wheel1":
                    // disk_1 goes to the disk slot and koleso_1 to the tire slot, the order
                    // SetDiskTire takes.
                    GameManager.instance.carSpecifications.SetDiskTire("disk_1", "koleso_1");
                    break;
                case "Wheel2":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_2", "koleso_2");
                    break;
                case "Wheel3":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_3", "koleso_3");
                    break;
                case "Wheel4":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_4", "koleso_4");
                    break;
                case "Wheel5":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_5", "koleso_5");
                    break;
                case "Wheel6":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_6", "koleso_6");
                    break;
                case "Wheel7":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_7", "koleso_7");
                    break;
                case "Wheel8":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_8", "koleso_8");
                    break;
                case "Wheel9":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_9", "koleso_9");
                    break;
                case "Wheel10":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_10", "koleso_10");
                    break;
                case "Wheel11":
                    GameManager.instance.carSpecifications.SetDiskTire("disk_11", "koleso_11");
                    break;
            }
        };
    }

    public override void SetProduct()
    {
        // isDefaultProduct compares the name with the car's default wheel set as well as its
        // default disk, tire and color.
        if (ShopManager.instance.GetProduct(nameProduct) == 1 || ShopManager.instance.isDefaultProduct(nameProduct))
        {
            // Each case makes two saves, and each save re-applies the full pair from storage.
            switch (nameProduct)
            {
                case "Wheel1":
                    // Example for Wheel1: the first call saves koleso_1 and applies it with the
                    // previously saved disk; the second saves disk_1 and applies disk_1 with
                    // koleso_1.
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_1");
                    ShopManager.instance.SaveCurrentDiskTire("disk_1", string.Empty);
                    break;
                case "Wheel2":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_2");
                    ShopManager.instance.SaveCurrentDiskTire("disk_2", string.Empty);
                    break;
                case "Wheel3":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_3");
                    ShopManager.instance.SaveCurrentDiskTire("disk_3", string.Empty);
                    break;
                case "Wheel4":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_4");
                    ShopManager.instance.SaveCurrentDiskTire("disk_4", string.Empty);
                    break;
                case "Wheel5":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_5");
                    ShopManager.instance.SaveCurrentDiskTire("disk_5", string.Empty);
                    break;
                case "Wheel6":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_6");
                    ShopManager.instance.SaveCurrentDiskTire("disk_6", string.Empty);
                    break;
                case "Wheel7":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_7");
                    ShopManager.instance.SaveCurrentDiskTire("disk_7", string.Empty);
                    break;
                case "Wheel8":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_8");
                    ShopManager.instance.SaveCurrentDiskTire("disk_8", string.Empty);
                    break;
                case "Wheel9":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_9");
                    ShopManager.instance.SaveCurrentDiskTire("disk_9", string.Empty);
                    break;
                case "Wheel10":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_10");
                    ShopManager.instance.SaveCurrentDiskTire("disk_10", string.Empty);
                    break;
                case "Wheel11":
                    ShopManager.instance.SaveCurrentDiskTire(string.Empty, "koleso_11");
                    ShopManager.instance.SaveCurrentDiskTire("disk_11", string.Empty);
                    break;
            }
            // Saved for every name that passed the check, even one with no matching case;
            // isCurrentProduct then finds it through GetCurrentWheel.
            ShopManager.instance.SaveCurrentWheelTruck(nameProduct);
            CheckProduct();
            // Refreshing all products lets the previous wheel set and the matching disk and tire
            // products update their buttons.
            UpdateProducts();
        }
    }
}
