/*
 * Panel that shows a car's stats for one upgrade and sells that upgrade for Bucks or Gold.
 * currentInnerImprovementsNode is hidden in the inspector and must be set before a buy button is
 * pressed. Both handlers take the price from GameManager and then run BuyImprovement. With too
 * little money nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class InnerCharacteristicsMenu : MonoBehaviour
{
    public Text title;
    public CharacteristicsMenuParameter Power;
    public CharacteristicsMenuParameter RashodTopliva;
    public CharacteristicsMenuParameter MaxSpeed;
    public CharacteristicsMenuParameter Gryzopodem;
    public CharacteristicsMenuParameter Prochnosti;
    public CharacteristicsMenuParameter Zapravka;
    public CharacteristicsMenuParameter Tank;
    public CharacteristicsMenuParameter Lebedka;
    public CharacteristicsMenuParameter Remont;

    public BuyButton buyButtonBucks;
    public BuyButton buyButtonGold;
    [HideInInspector]
    public InnerImprovementsNode currentInnerImprovementsNode;

    public GameObject fadeButtons;

    void Start()
    {
        // Assigned with =, so this handler replaces any earlier one on the button instead of
        // adding to it.
        buyButtonBucks.buy = delegate ()
        {
            if(GameManager.instance.Bucks >= currentInnerImprovementsNode.priceBucks)
            {
                GameManager.instance.Bucks -= currentInnerImprovementsNode.priceBucks;
                BuyImprovement();
            }
        };

        buyButtonGold.buy = delegate ()
        {
            if (GameManager.instance.Gold >= currentInnerImprovementsNode.priceGold)
            {
                GameManager.instance.Gold -= currentInnerImprovementsNode.priceGold;
                BuyImprovement();
            }
        };
    }

    /// <summary>
    /// The upgrade is applied first, then the money labels are refreshed, then the node's stats are
    /// written, and last every bar and node is reset to defaults.
    /// </summary>
    void BuyImprovement()
    {
        currentInnerImprovementsNode.SetImprovement();
        FindObjectOfType<InitMainMenu>().UpdateMoneyUI();
        currentInnerImprovementsNode.SetInnerCharacteristicsMenuParametr(false);
        ResetCharacteristicsMenu();
    }

    public void SetPrice(int priceBucks, int priceGold)
    {
        buyButtonBucks.bucksPrice.text = priceBucks.ToString();
        buyButtonGold.goldPrice.text = priceGold.ToString();
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void SetGryzopodem(string value)
    {
        Gryzopodem.SetColorValue(Color.green);
    }

    public void ResetCharacteristicsMenu()
    {
        Power.Reset();
        RashodTopliva.Reset();
        MaxSpeed.Reset();
        Gryzopodem.Reset();
        Prochnosti.Reset();
        Zapravka.Reset();
        Tank.Reset();
        Lebedka.Reset();
        Remont.Reset();
        // FindObjectsOfType only returns active objects, so nodes on inactive objects keep their
        // values.
        InnerImprovementsNode[] nodes = FindObjectsOfType<InnerImprovementsNode>();
        foreach(InnerImprovementsNode node in nodes)
        {
            node.SetDefaultValue();
        }
    }
}
