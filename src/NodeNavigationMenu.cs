/*
 * A menu page that, each time it is enabled, sets the shared title and points the back button at
 * the entry that opened it. It also shows only the child entries that match the current car's
 * type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NodeNavigationMenu : MonoBehaviour {

    [HideInInspector]
    public NavigationMenu backMenu;
    public string titleMenu;
    public GameObject otherMenu;
    public bool isRootNode;
    [HideInInspector]
    public List<NavigationMenu> allChildrenNavigationMenu;

	void OnEnable () {
        // Requires objects tagged BackButton and TitleMenu in the scene.
        BackButton backButton = GameObject.FindGameObjectWithTag("BackButton").GetComponent<BackButton>();
        GameObject.FindGameObjectWithTag("TitleMenu").GetComponent<Text>().text = titleMenu;
        backButton.navigationMenu = backMenu; 
        backButton.rootNode = this;
        

        // Children are collected once. GetComponentsInChildren skips inactive objects by default,
        // and the cached list keeps the entries this page hides so they can be shown again.
        if(allChildrenNavigationMenu.Count == 0)
        {
            allChildrenNavigationMenu = new List<NavigationMenu>(GetComponentsInChildren<NavigationMenu>());
        }

        foreach (var childNavigationMenu in allChildrenNavigationMenu)
        {
            childNavigationMenu.backMenu = gameObject;

            if (childNavigationMenu.typeCar != NavigationMenu.TypeCar.Both)
            {
                // Compared by number, so the car's type values must match NavigationMenu.TypeCar;
                // entries marked Both keep their current active state.
                if((int)GameManager.instance.carSpecifications.typeCar != ((int)childNavigationMenu.typeCar))
                {
                    childNavigationMenu.gameObject.SetActive(false);
                }
                else
                {
                    childNavigationMenu.gameObject.SetActive(true);
                }
            }
        }
	}

    public void GoToOtherMenu()
    {
        // This node closes first, so the other node's OnEnable sees what closing it set up.
        gameObject.SetActive(false);
        otherMenu.SetActive(true);
    }
}
