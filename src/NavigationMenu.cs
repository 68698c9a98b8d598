/*
 * A menu entry that, when pressed, shows openMenu, hides the menu it sits in and points the shared
 * title and back button at itself; Back reverses the swap.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationMenu : MenuSUVs
{
    /// <summary>
    /// Both = 0 shows the entry for any car; the other values are compared by number with the car's
    /// type.
    /// </summary>
    public enum TypeCar { Passenger = 1, Truck, Both = 0}

    public GameObject openMenu;
    [HideInInspector]
    public GameObject backMenu;
    public string titleMenu;
    public TypeCar typeCar;

	void Start () {
        // Defaults to the parent object; NodeNavigationMenu also sets it whenever its page is
        // enabled.
        if(!backMenu)
        {
            backMenu = transform.parent.gameObject;
        }

        OnMouseDown += OpenMenu;
	}

    public void OpenMenu()
    {
        GameObject.FindGameObjectWithTag("TitleMenu").GetComponent<Text>().text = titleMenu;
        GameObject.FindGameObjectWithTag("BackButton").GetComponent<BackButton>().navigationMenu = this;

        if (openMenu.GetComponent<NodeNavigationMenu>())
        {
            openMenu.GetComponent<NodeNavigationMenu>().backMenu = this;
        }

        openMenu.SetActive(true);
        backMenu.SetActive(false);
    }

    public void Back()
    {
        openMenu.SetActive(false);
        backMenu.SetActive(true);
    }
}
