/*
 * One node of an upgrade tree for the current car's inner characteristics; each node sells one
 * level of one improvement type. It reads the owned level for its type from
 * GameManager.instance.carInnerCharacteristics into buylevel and counts as bought once that level
 * reaches its own. Pressing an unbought node makes it the shared menu's current node, previews its
 * figures in green against yellow figures for the owned level, shows both buy buttons with its
 * prices and checks its prerequisites. SetImprovement stores this node's level as owned and
 * reapplies the characteristics, while SetDefaultValue puts the displayed figures back to the
 * owned state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InnerImprovementsNode : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Scenes store the member by its number, so renumbering a member changes the type of every
    /// node already placed.
    /// </summary>
    public enum TypeImprovement { Trailer = 1, Protection = 2, Engine = 3, Winch = 4, Tank = 5, ModuleRepair = 6, ChargingModule = 7 }
    /// <summary>
    /// Chooses which owned-level counter, which level array and which menu row every method of this
    /// node works with.
    /// </summary>
    public TypeImprovement typeImprovement;
    public Text levelUI;
    /// <summary>
    /// Shown only while this node's level is owned; see SetToggle.
    /// </summary>
    public Toggle toggle;
    /// <summary>
    /// Read by other nodes through their dependingNodes, so it must be current before they check
    /// dependencies; it is recomputed only when this node runs GetBuyLevel or SetNode.
    /// </summary>
    public bool bought;

    /// <summary>
    /// The level this node sells, counted from 1; it indexes the type's level array as level - 1,
    /// so it must lie between 1 and that array's length.
    /// </summary>
    public int level;
    /// <summary>
    /// Prerequisites: every one of them must be bought, or CheckingDependencies shows the fade over
    /// the buy buttons.
    /// </summary>
    public InnerImprovementsNode[] dependingNodes;
    /// <summary>
    /// One menu is shared by all nodes, so each call overwrites the rows, title and buttons the
    /// previous node wrote.
    /// </summary>
    public InnerCharacteristicsMenu InnerCharacteristicsMenu;
    /// <summary>
    /// Copied with priceGold into the buy button texts by SetBuyButtons when this node is pressed
    /// while unbought.
    /// </summary>
    public int priceBucks;
    public int priceGold;

    /// <summary>
    /// Cached owned level for this node's type, 0 when nothing is owned; it stays stale until
    /// GetBuyLevel runs again.
    /// </summary>
    int buylevel;

    /// <summary>
    /// Its text becomes the menu title whenever this node fills the menu.
    /// </summary>
    public Text nameUI;

    /// <summary>
    /// SetNode runs here and again on every enable, so the node refreshes its state each time it is
    /// shown.
    /// </summary>
    void Start()
    {
        SetNode();
    }

    void OnEnable()
    {
        SetNode();

        // Every node hides both buy buttons when it becomes visible, so no prices from a
        // previously pressed node stay on screen until a node is pressed again.
        InnerCharacteristicsMenu.buyButtonBucks.gameObject.SetActive(false);
        InnerCharacteristicsMenu.buyButtonGold.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes buylevel, bought and the toggle, and lets the node for the owned level fill the
    /// menu with non-preview figures.
    /// </summary>
    void SetNode()
    {
        // Must run first, because SetToggle and the checks below read the buylevel it sets.
        GetBuyLevel();

        SetToggle();

        // Only the node whose level equals the owned level fills the menu, or every node of the
        // type when nothing is owned. With owned level 2 only the level-2 node writes; with 0 all
        // nodes write and the last one enabled wins.
        if (buylevel == level)
        {
            SetInnerCharacteristicsMenuParametr();
        }
        else
        {
            if (buylevel == 0)
            {
                SetInnerCharacteristicsMenuParametr();
            }
        }

        // Example: owned level 3 marks the nodes of levels 1 to 3 bought and those of level 4 and
        // up not bought.
        if (buylevel < level)
        {
            bought = false;
        }
        else
        {
            bought = true;
        }
    }

    /// <summary>
    /// The buy buttons follow the cached buylevel, and only an unbought node goes on to preview
    /// itself.
    /// </summary>
    public void OnPointerDown(PointerEventData e)
    {
        SetBuyButtons();

        // Runs after the buy buttons are set and before the preview, so the preview's writes come
        // last.
        InnerCharacteristicsMenu.ResetCharacteristicsMenu();

        // An owned node does nothing further, since SetBuyButtons has just hidden its buy buttons.
        if (buylevel >= level)
        {

        }
        else
        {
            // Marks this node as the one the shared menu acts on.
            InnerCharacteristicsMenu.currentInnerImprovementsNode = this;

            // Passing true draws the green preview lines and green values for this node's level.
            SetInnerCharacteristicsMenuParametr(true);

            CheckingDependencies();

            // Highlights the pressed node; SetDefaultValue and OnDisable turn the outline off, and
            // the object needs an Outline component.
            GetComponent<Outline>().enabled = true;
        }
    }

    /// <summary>
    /// Opens the shared menu, titles it and fills the row for this node's type. With
    /// needSetColorValue false it shows the owned state; with true it previews this node's level
    /// and adds green lines and green value colours. The second argument of each line call is a
    /// reference figure, usually the last entry of the level array plus any base value.
    /// </summary>
    public void SetInnerCharacteristicsMenuParametr(bool needSetColorValue = false)
    {
        InnerCharacteristicsMenu.Open();

        InnerCharacteristicsMenu.title.text = nameUI.text;

        switch (typeImprovement)
        {
            case TypeImprovement.Trailer:
                {
                    // The trailer green line is drawn even without the preview flag, and the value
                    // below always shows this node's own level.
                    InnerCharacteristicsMenu.Gryzopodem.SetGreenLine(GameManager.instance.carInnerCharacteristics.trailerLevels[level - 1], GameManager.instance.carInnerCharacteristics.trailerLevels[GameManager.instance.carInnerCharacteristics.trailerLevels.Length - 1]);
                    // Reads trailerLevels[Trailer - 1], so this case requires an owned trailer
                    // level of at least 1.
                    InnerCharacteristicsMenu.Gryzopodem.SetYellowLine(GameManager.instance.carInnerCharacteristics.trailerLevels[GameManager.instance.carInnerCharacteristics.Trailer - 1], GameManager.instance.carInnerCharacteristics.trailerLevels[GameManager.instance.carInnerCharacteristics.trailerLevels.Length - 1]);

                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Gryzopodem.SetColorValue(Color.green);

                    // Example: a level-2 node shows trailerLevels[1] followed by its unit text.
                    float valueToSet = GameManager.instance.carInnerCharacteristics.trailerLevels[level - 1];
                    InnerCharacteristicsMenu.Gryzopodem.SetValue(valueToSet.ToString() + " кг");
                    break;
                }
            case TypeImprovement.Protection:
                {
                    // Looks up the object tagged Player on each call; one must exist and carry a
                    // VehicleDamage component.
                    VehicleDamage vehicleDamage = GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>();

                    // The green preview is offset by currentHealth, while the yellow line and the
                    // value below are offset by vehicleHealth.
                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Prochnosti.SetGreenLine(GameManager.instance.carInnerCharacteristics.protectionLevels[level - 1] + vehicleDamage.currentHealth, GameManager.instance.carInnerCharacteristics.protectionLevels[GameManager.instance.carInnerCharacteristics.protectionLevels.Length - 1] + vehicleDamage.currentHealth);

                    // With no protection owned, the yellow line sits at the bare vehicleHealth.
                    if (GameManager.instance.carInnerCharacteristics.Protection == 0)
                    {
                        InnerCharacteristicsMenu.Prochnosti.SetYellowLine(vehicleDamage.vehicleHealth, GameManager.instance.carInnerCharacteristics.protectionLevels[GameManager.instance.carInnerCharacteristics.protectionLevels.Length - 1] + vehicleDamage.vehicleHealth);
                    }
                    else
                    {
                        // Protection is nonzero in this branch, so the inner condition always
                        // picks index Protection - 1.
                        InnerCharacteristicsMenu.Prochnosti.SetYellowLine(GameManager.instance.carInnerCharacteristics.protectionLevels[GameManager.instance.carInnerCharacteristics.Protection == 0 ? GameManager.instance.carInnerCharacteristics.Protection : GameManager.instance.carInnerCharacteristics.Protection - 1] + vehicleDamage.vehicleHealth, GameManager.instance.carInnerCharacteristics.protectionLevels[GameManager.instance.carInnerCharacteristics.protectionLevels.Length - 1] + vehicleDamage.vehicleHealth);
                    }

                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Prochnosti.SetColorValue(Color.green);


                    float valueToSet = 0;

                    // Example: protectionLevels {50, 100, 150}, vehicleHealth 200 and level 2 give
                    // 100 + 200 = 300; with nothing owned and no preview the value is just 200.
                    if ((GameManager.instance.carInnerCharacteristics.Protection == 0) && needSetColorValue == false)
                    {
                        valueToSet = vehicleDamage.vehicleHealth;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.protectionLevels[level - 1] + vehicleDamage.vehicleHealth;
                    }

                    InnerCharacteristicsMenu.Prochnosti.SetValue(valueToSet.ToString() + " ед.");
                    break;
                }
            case TypeImprovement.Engine:
                {
                    // Power and max speed are bonuses added to baseEngine, while fuel consumption
                    // is an absolute figure set against baseEngine.fuelConsumption.
                    if (needSetColorValue)
                    {
                        InnerCharacteristicsMenu.Power.SetGreenLine(GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power);

                        // The green fuel line uses the owned engine level, or the base figure when
                        // none is owned, rather than this node's level.
                        if (GameManager.instance.carInnerCharacteristics.Engine == 0)
                            InnerCharacteristicsMenu.RashodTopliva.SetGreenLine(GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);
                        else
                            InnerCharacteristicsMenu.RashodTopliva.SetGreenLine(GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);

                        InnerCharacteristicsMenu.MaxSpeed.SetGreenLine(GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed);
                    }

                    // With nothing owned and no preview, all three yellow lines show the base
                    // engine.
                    if ((GameManager.instance.carInnerCharacteristics.Engine == 0) && needSetColorValue == false)
                    {
                        InnerCharacteristicsMenu.Power.SetYellowLine(GameManager.instance.carInnerCharacteristics.baseEngine.power, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power);
                        InnerCharacteristicsMenu.RashodTopliva.SetYellowLine(GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);
                        InnerCharacteristicsMenu.MaxSpeed.SetYellowLine(GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed);
                    }
                    else
                    {
                        // The power and max speed yellow lines use the owned level, but the fuel
                        // yellow line uses this node's level.
                        InnerCharacteristicsMenu.Power.SetYellowLine(GameManager.instance.carInnerCharacteristics.Engine == 0 ? GameManager.instance.carInnerCharacteristics.baseEngine.power : GameManager.instance.carInnerCharacteristics.baseEngine.power + GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].power, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power);
                        InnerCharacteristicsMenu.RashodTopliva.SetYellowLine(GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);
                        InnerCharacteristicsMenu.MaxSpeed.SetYellowLine(GameManager.instance.carInnerCharacteristics.Engine == 0 ? GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed : GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed + GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].maxSpeed, GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.engineLevels.Length - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed);
                    }

                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Power.SetColorValue(Color.green);


                    // One variable carries the power, fuel and speed figures in turn.
                    float valueToSet = 0;

                    if ((GameManager.instance.carInnerCharacteristics.Engine == 0) && needSetColorValue == false)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.power;
                    }
                    else
                    {
                        // Example: baseEngine.power 100 and a level bonus of 20 give 120.
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power;
                    }

                    InnerCharacteristicsMenu.Power.SetValue(valueToSet.ToString() + " л. с");

                    if (needSetColorValue)
                        InnerCharacteristicsMenu.RashodTopliva.SetColorValue(Color.green);

                    if ((GameManager.instance.carInnerCharacteristics.Engine == 0) && needSetColorValue == false)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption;
                    }
                    else
                    {
                        // Fuel comes from the level entry alone, without adding the base figure.
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].fuelConsumption;
                    }

                    InnerCharacteristicsMenu.RashodTopliva.SetValue(valueToSet.ToString() + " л/100км");

                    if (needSetColorValue)
                        InnerCharacteristicsMenu.MaxSpeed.SetColorValue(Color.green);

                    if ((GameManager.instance.carInnerCharacteristics.Engine == 0) && needSetColorValue == false)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed;
                    }

                    InnerCharacteristicsMenu.MaxSpeed.SetValue(valueToSet.ToString() +" км/ч");
                    break;
                }
            case TypeImprovement.Winch:
                {
                    // With no winch owned, the yellow line is set to 0 against 0, and the value
                    // shows 0 unless previewing.
                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Lebedka.SetGreenLine(GameManager.instance.carInnerCharacteristics.winchLevels[level - 1], GameManager.instance.carInnerCharacteristics.winchLevels[GameManager.instance.carInnerCharacteristics.winchLevels.Length - 1]);

                    if (GameManager.instance.carInnerCharacteristics.Winch == 0)
                    {
                        InnerCharacteristicsMenu.Lebedka.SetYellowLine(0, 0);
                    }
                    else
                    {
                        InnerCharacteristicsMenu.Lebedka.SetYellowLine(GameManager.instance.carInnerCharacteristics.winchLevels[GameManager.instance.carInnerCharacteristics.Winch - 1], GameManager.instance.carInnerCharacteristics.winchLevels[GameManager.instance.carInnerCharacteristics.winchLevels.Length - 1]);
                    }

                    float valueToSet = 0;

                    if ((GameManager.instance.carInnerCharacteristics.Winch == 0) && needSetColorValue == false)
                    {
                        valueToSet = 0;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.winchLevels[level - 1];
                    }

                    InnerCharacteristicsMenu.Lebedka.SetValue(valueToSet.ToString() + " м");
                    break;
                }
            case TypeImprovement.Tank:
                {
                    // Tank figures are level bonuses added to baseTank.
                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Tank.SetGreenLine(GameManager.instance.carInnerCharacteristics.tankLevels[level - 1] + GameManager.instance.carInnerCharacteristics.baseTank, GameManager.instance.carInnerCharacteristics.tankLevels[GameManager.instance.carInnerCharacteristics.tankLevels.Length - 1] + GameManager.instance.carInnerCharacteristics.baseTank);

                    // Example: baseTank 60, tankLevels {10, 20} and Tank 1 give a yellow line at
                    // 70 against 80; with Tank 0 it sits at 60.
                    InnerCharacteristicsMenu.Tank.SetYellowLine(GameManager.instance.carInnerCharacteristics.Tank == 0 ? GameManager.instance.carInnerCharacteristics.baseTank : GameManager.instance.carInnerCharacteristics.tankLevels[GameManager.instance.carInnerCharacteristics.Tank - 1] + GameManager.instance.carInnerCharacteristics.baseTank, GameManager.instance.carInnerCharacteristics.tankLevels[GameManager.instance.carInnerCharacteristics.tankLevels.Length - 1] + GameManager.instance.carInnerCharacteristics.baseTank);


                    float valueToSet = 0;

                    if ((GameManager.instance.carInnerCharacteristics.Tank == 0) && needSetColorValue == false)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseTank;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.tankLevels[level - 1] + GameManager.instance.carInnerCharacteristics.baseTank;
                    }
                    InnerCharacteristicsMenu.Tank.SetValue(valueToSet.ToString() + " л");

                    break;
                }
            case TypeImprovement.ModuleRepair:
                {
                    // For this type the reference figure is the first entry,
                    // moduleRepairLevels[0], not the last; no value text is written.
                    if (needSetColorValue)
                    {
                        // The green line follows the owned repair level, or entry 0 when none is
                        // owned.
                        if (GameManager.instance.carInnerCharacteristics.RepairModule == 0)
                            InnerCharacteristicsMenu.Remont.SetGreenLine(GameManager.instance.carInnerCharacteristics.moduleRepairLevels[0], GameManager.instance.carInnerCharacteristics.moduleRepairLevels[0]);

                        else
                            InnerCharacteristicsMenu.Remont.SetGreenLine(GameManager.instance.carInnerCharacteristics.moduleRepairLevels[GameManager.instance.carInnerCharacteristics.RepairModule - 1], GameManager.instance.carInnerCharacteristics.moduleRepairLevels[0]);
                    }

                    if (GameManager.instance.carInnerCharacteristics.RepairModule == 0)
                    {
                        InnerCharacteristicsMenu.Remont.SetYellowLine(0, 0);
                    }
                    else
                    {
                        // Once something is owned, the yellow line uses this node's level.
                        InnerCharacteristicsMenu.Remont.SetYellowLine(GameManager.instance.carInnerCharacteristics.moduleRepairLevels[level - 1], GameManager.instance.carInnerCharacteristics.moduleRepairLevels[0]);
                    }
                    break;
                }
            case TypeImprovement.ChargingModule:
                {
                    // Same pattern as the winch: with nothing owned the yellow line is 0 and,
                    // outside the preview, so is the value.
                    if (needSetColorValue)
                        InnerCharacteristicsMenu.Zapravka.SetGreenLine(GameManager.instance.carInnerCharacteristics.chargingModuleLevels[level - 1], GameManager.instance.carInnerCharacteristics.chargingModuleLevels[GameManager.instance.carInnerCharacteristics.chargingModuleLevels.Length - 1]);

                    if (GameManager.instance.carInnerCharacteristics.ChargingModule == 0)
                    {
                        InnerCharacteristicsMenu.Zapravka.SetYellowLine(0, 0);
                    }
                    else
                    {
                        InnerCharacteristicsMenu.Zapravka.SetYellowLine(GameManager.instance.carInnerCharacteristics.chargingModuleLevels[GameManager.instance.carInnerCharacteristics.ChargingModule - 1], GameManager.instance.carInnerCharacteristics.chargingModuleLevels[GameManager.instance.carInnerCharacteristics.chargingModuleLevels.Length - 1]);
                    }

                    float valueToSet = 0;

                    if ((GameManager.instance.carInnerCharacteristics.ChargingModule == 0) && needSetColorValue == false)
                    {
                        valueToSet = 0;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.chargingModuleLevels[level - 1];
                    }

                    InnerCharacteristicsMenu.Zapravka.SetValue(valueToSet.ToString() + " л");
                    break;
                }
        }
    }

    /// <summary>
    /// Marks this node's level as owned by setting the type's counter to exactly level. It then
    /// refreshes buylevel, bought, the toggle and the buy buttons, and reapplies the
    /// characteristics. Other nodes' bought flags are not touched here; they update when those
    /// nodes next run SetNode.
    /// </summary>
    public void SetImprovement()
    {
        print("SetImprovement");
        switch (typeImprovement)
        {
            case TypeImprovement.Trailer:
                {
                    GameManager.instance.carInnerCharacteristics.Trailer = level;
                    break;
                }
            case TypeImprovement.Protection:
                {
                    GameManager.instance.carInnerCharacteristics.Protection = level;
                    break;
                }
            case TypeImprovement.Engine:
                {
                    GameManager.instance.carInnerCharacteristics.Engine = level;
                    break;
                }
            case TypeImprovement.Winch:
                {
                    GameManager.instance.carInnerCharacteristics.Winch = level;
                    break;
                }
            case TypeImprovement.Tank:
                {
                    GameManager.instance.carInnerCharacteristics.Tank = level;
                    break;
                }
            case TypeImprovement.ModuleRepair:
                {
                    GameManager.instance.carInnerCharacteristics.RepairModule = level;
                    break;
                }
            case TypeImprovement.ChargingModule:
                {
                    GameManager.instance.carInnerCharacteristics.ChargingModule = level;

                    // The charging module also stores its level's figure under a per-car key built
                    // from the car name.
                    FPlayerPrefs.SetFloat(GameManager.instance.carSpecifications.carName + "_CurrentChargingModule_", GameManager.instance.carInnerCharacteristics.chargingModuleLevels[level - 1]);

                    break;
                }
        }

        // GetBuyLevel must refresh buylevel before SetToggle and SetBuyButtons read it; after a
        // purchase this shows the toggle and hides the buy buttons.
        GetBuyLevel();
        SetToggle();
        SetBuyButtons();

        // Called only after the new level is stored in carInnerCharacteristics.
        GameManager.instance.carInnerCharacteristics.SetInnerCharacteristics();
    }

    /// <summary>
    /// Example: with owned level 2, the toggle shows on the level-1 and level-2 nodes only.
    /// </summary>
    public void SetToggle()
    {
        if (buylevel >= level)
        {
            toggle.gameObject.SetActive(true);
        }
        else
        {
            toggle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the owned level for typeImprovement into buylevel and derives bought from it; a value
    /// outside the enum leaves buylevel as it was.
    /// </summary>
    void GetBuyLevel()
    {
        switch (typeImprovement)
        {
            case TypeImprovement.Trailer:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.Trailer;
                    break;
                }
            case TypeImprovement.Protection:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.Protection;
                    break;
                }
            case TypeImprovement.Engine:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.Engine;
                    break;
                }
            case TypeImprovement.Winch:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.Winch;
                    break;
                }
            case TypeImprovement.Tank:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.Tank;
                    break;
                }
            case TypeImprovement.ModuleRepair:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.RepairModule;
                    break;
                }
            case TypeImprovement.ChargingModule:
                {
                    buylevel = GameManager.instance.carInnerCharacteristics.ChargingModule;
                    break;
                }
        }

        if (buylevel < level)
        {
            bought = false;
        }
        else
        {
            bought = true;
        }
    }

    /// <summary>
    /// Unbought nodes show both buy buttons with this node's prices, and owned nodes hide them; the
    /// decision uses the cached buylevel.
    /// </summary>
    void SetBuyButtons()
    {
        if (buylevel < level)
        {
            InnerCharacteristicsMenu.buyButtonBucks.gameObject.SetActive(true);
            InnerCharacteristicsMenu.buyButtonGold.gameObject.SetActive(true);

            InnerCharacteristicsMenu.buyButtonBucks.bucksPrice.text = priceBucks.ToString();
            InnerCharacteristicsMenu.buyButtonGold.goldPrice.text = priceGold.ToString();
        }
        else
        {
            InnerCharacteristicsMenu.buyButtonBucks.gameObject.SetActive(false);
            InnerCharacteristicsMenu.buyButtonGold.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the value texts back to the owned state after a preview and removes the highlight.
    /// Trailer, Protection and Engine read the owned level, while Winch, Tank and ChargingModule
    /// read this node's level once anything is owned.
    /// </summary>
    public void SetDefaultValue()
    {
        switch (typeImprovement)
        {
            case TypeImprovement.Trailer:
                {
                    // Requires Trailer to be at least 1, since it reads index Trailer - 1.
                    float valueToSet = GameManager.instance.carInnerCharacteristics.trailerLevels[GameManager.instance.carInnerCharacteristics.Trailer - 1];
                    InnerCharacteristicsMenu.Gryzopodem.SetValue(valueToSet.ToString() + " кг");
                    break;
                }
            case TypeImprovement.Protection:
                {
                    VehicleDamage vehicleDamage = GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>();

                    float valueToSet;

                    if (GameManager.instance.carInnerCharacteristics.Protection == 0)
                    {
                        valueToSet = vehicleDamage.vehicleHealth;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.protectionLevels[GameManager.instance.carInnerCharacteristics.Protection - 1] + vehicleDamage.vehicleHealth;
                    }

                    InnerCharacteristicsMenu.Prochnosti.SetValue(valueToSet.ToString() + " ед.");
                    break;
                }
            case TypeImprovement.Engine:
                {
                    float valueToSet;

                    if (GameManager.instance.carInnerCharacteristics.Engine == 0)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.power;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].power + GameManager.instance.carInnerCharacteristics.baseEngine.power;
                    }
                    InnerCharacteristicsMenu.Power.SetValue(valueToSet.ToString() + " л. с");

                    if (GameManager.instance.carInnerCharacteristics.Engine == 0)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].fuelConsumption;
                    }

                    InnerCharacteristicsMenu.RashodTopliva.SetValue(valueToSet.ToString() + " л/100км");

                    // Of the lines, only the engine's fuel yellow line is reset here.
                    if (GameManager.instance.carInnerCharacteristics.Engine == 0)
                    {
                        InnerCharacteristicsMenu.RashodTopliva.SetYellowLine(GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);
                    }
                    else
                    {
                        InnerCharacteristicsMenu.RashodTopliva.SetYellowLine(GameManager.instance.carInnerCharacteristics.engineLevels[level - 1].fuelConsumption, GameManager.instance.carInnerCharacteristics.baseEngine.fuelConsumption);
                    }

                    if (GameManager.instance.carInnerCharacteristics.Engine == 0)
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed;
                    }
                    else
                    {
                        valueToSet = GameManager.instance.carInnerCharacteristics.engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].maxSpeed + GameManager.instance.carInnerCharacteristics.baseEngine.maxSpeed;
                    }

                    InnerCharacteristicsMenu.MaxSpeed.SetValue(valueToSet.ToString() + " км/ч");
                    break;
                }
            case TypeImprovement.Winch:
                {
                    float valueToSet = GameManager.instance.carInnerCharacteristics.Winch == 0 ? 0 : GameManager.instance.carInnerCharacteristics.winchLevels[level - 1];
                    InnerCharacteristicsMenu.Lebedka.SetValue(valueToSet.ToString() + " м");
                    break;
                }
            case TypeImprovement.Tank:
                {
                    float valueToSet = GameManager.instance.carInnerCharacteristics.Tank == 0 ? GameManager.instance.carInnerCharacteristics.baseTank : GameManager.instance.carInnerCharacteristics.tankLevels[level - 1] + GameManager.instance.carInnerCharacteristics.baseTank;
                    InnerCharacteristicsMenu.Tank.SetValue(valueToSet.ToString() + " л");
                    break;
                }
            // Nothing is restored for the repair module.
            case TypeImprovement.ModuleRepair:
                {
                    break;
                }
            case TypeImprovement.ChargingModule:
                {
                    float valueToSet = GameManager.instance.carInnerCharacteristics.ChargingModule == 0 ? 0 : GameManager.instance.carInnerCharacteristics.chargingModuleLevels[level - 1];
                    InnerCharacteristicsMenu.Zapravka.SetValue(valueToSet.ToString() + " л");
                    break;
                }
        }

        // Needs an Outline component on this object.
        GetComponent<Outline>().enabled = false;
    }

    /// <summary>
    /// Shows fadeButtons as soon as any prerequisite is not bought, and hides it only when all are;
    /// an empty dependingNodes hides it. Each flag is that node's last computed bought value.
    /// </summary>
    public void CheckingDependencies()
    {
        foreach (InnerImprovementsNode node in dependingNodes)
        {
            if (!node.bought)
            {
                InnerCharacteristicsMenu.fadeButtons.SetActive(true);

                return;
            }
        }

        InnerCharacteristicsMenu.fadeButtons.SetActive(false);
    }

    /// <summary>
    /// Clears the highlight so that a node hidden mid-preview is not still outlined when shown
    /// again.
    /// </summary>
    void OnDisable()
    {
        GetComponent<Outline>().enabled = false;
    }
}
