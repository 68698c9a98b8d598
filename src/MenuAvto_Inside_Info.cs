/*
 * A stats panel that slides between two local positions and compares a candidate item with what
 * the current car has installed. Start collapses and hides it; setAnim picks a target, and Update
 * eases toward it each frame until within 0.05 units. openInfo reads the car's installed engine,
 * tank, body, trailer and winch items and passes each stat to setVal. setVal writes the value, a
 * percent change and a colour into each slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvto_Inside_Info : MonoBehaviour
{

    public static MenuAvto_Inside_Info instance;

    public MenuAvto_Inside_Slider slider_power;
    public MenuAvto_Inside_Slider slider_speed;
    public MenuAvto_Inside_Slider slider_fuel;
    public MenuAvto_Inside_Slider slider_fuelConsum;
    public MenuAvto_Inside_Slider slider_strength;
    public MenuAvto_Inside_Slider slider_repair;

    public MenuAvto_Inside_Slider slider_carry;
    public MenuAvto_Inside_Slider slider_winch;

    public Vector3 pos_new;
    private bool isAnim;
    private bool toExpand;

    /// <summary>
    /// Local-space targets for the expanded and collapsed panel; both share the same height.
    /// </summary>
    private Vector3 pos_expand = new Vector3(960f, -60f, 0f);
    private Vector3 pos_collapse = new Vector3(1670f, -60f, 0f);
    public float speed = 3f;

    void Start()
    {
        instance = this;
        this.transform.localPosition = this.pos_collapse;
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        if (isAnim)
        {
            if (Vector3.Distance(this.transform.localPosition, pos_new) > 0.05f)
            {
                // Each frame moves a fraction deltaTime × speed of the remaining distance, e.g.
                // about 5% at speed 3 and 60 fps, so motion slows as it nears the target.
                this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, pos_new, Time.deltaTime * speed);
            }
            else
                isAnim = false;
        }
    }

    public void setAnim(bool toExpand_)
    {
        this.toExpand = toExpand_;
        if (toExpand)
            pos_new = this.pos_expand;
        else
            pos_new = this.pos_collapse;

        this.isAnim = true;
    }

    /// <summary>
    /// Reports the last requested direction, even while the slide is still running.
    /// </summary>
    public bool isExpand()
    {
        return this.toExpand;
    }

    //Slider
    public void openInfo(CatalogLocal.CatalogLocalItem data_new, CatalogLocal.CatalogLocalItem data_prev)
    {
        // Slot 10 (engine) supplies power, speed and fuel consumption; slot 11 supplies fuel, slot
        // 12 strength, slot 13 carry and slot 14 winch.
        CarData carData = PlayerData.getCurrentCar();
        CarCharDefault.CarCharDefault_Item carDef = CarCharDefault.instance.getCarDataDefault(carData.carCharacter[0]);

        setVal(this.slider_power, PlayerData.getItem(carData.carCharacter[10]).power, carDef.power, data_prev.power, data_new.power, carDef.power_max, "л.с.");
        setVal(this.slider_speed, PlayerData.getItem(carData.carCharacter[10]).speed, carDef.speed, data_prev.speed, data_new.speed, carDef.speed_max, "км/ч");
        setVal(this.slider_fuel, PlayerData.getItem(carData.carCharacter[11]).fuel, carDef.fuel, data_prev.fuel, data_new.fuel, carDef.fuel_max, "ед.");
        setVal(this.slider_fuelConsum, PlayerData.getItem(carData.carCharacter[10]).fuelConsum, carDef.fuelConsum, data_prev.fuelConsum, data_new.fuelConsum, carDef.fuelConsum_max, "л/100км.");
        setVal(this.slider_strength, PlayerData.getItem(carData.carCharacter[12]).strength, carDef.strength, data_prev.strength, data_new.strength, carDef.strength_max, "ед.");
        setVal(this.slider_carry, PlayerData.getItem(carData.carCharacter[13]).carry, carDef.carry, data_prev.carry, data_new.carry, carDef.carry_max, "кг.");
        setVal(this.slider_winch, PlayerData.getItem(carData.carCharacter[14]).winch, carDef.winch, data_prev.winch, data_new.winch, carDef.winch_max, "м.");
    }

    /// <summary>
    /// Treats zero multipliers as 1. The shown value is the rounded default × new multiplier. The
    /// percent change compares current against new, and only when the previous item's value is
    /// nonzero. For example, default 100, current 1.2 and new 1.5 show 150 and +25%.
    /// </summary>
    private void setVal(MenuAvto_Inside_Slider slider, float val_curr, float val_Def, float val_prev, float val_new, float val_max, string unit)
    {
        if (val_curr == 0f)
            val_curr = 1f;
        if (val_new == 0f)
            val_new = 1f;

        int val_value = Mathf.RoundToInt(val_Def * val_new);

        float val_comp = 0f;
        if (val_prev != 0f)
            val_comp = getComp(val_Def * val_curr, val_Def * val_new);

        // Slider fill is the current absolute value over the maximum, e.g. 1.2 × 100 / 200 gives
        // 0.6.
        val_curr = val_curr * val_Def / val_max;
        val_max = val_max / val_Def;
        float  val_defaultInSlider = val_Def / val_max;

        // For fuel consumption the colours are inverted: a rise shows red, and a fall shows green
        // with an explicit minus sign. For other stats a negative change prints its own sign.
        if (val_comp > 0)
        {
            slider.txt_value.color = Color.green;
            if (slider == slider_fuelConsum)
                slider.txt_value.color = Color.red;

            slider.txt_value.text = string.Empty + val_value + " " + unit + " +" + Mathf.RoundToInt(val_comp) + "%";
        }
        else if (val_comp == 0)
        {
            slider.txt_value.color = Color.white;
            slider.txt_value.text = string.Empty + val_value + " " + unit;

        }
        else
        {
            slider.txt_value.color = Color.red;
            if (slider == slider_fuelConsum)
            {
                val_comp *= -1f;
                slider.txt_value.color = Color.green;
                slider.txt_value.text = string.Empty + val_value + " " + unit + " -" + Mathf.RoundToInt(val_comp) + "%";
            }
            else
                slider.txt_value.text = string.Empty + val_value + " " + unit + " " + Mathf.RoundToInt(val_comp) + "%";
        }

        // Passes the normalized current fill, the signed percent change and whether this is the
        // fuel consumption slider.
        slider.setup(val_curr, val_comp, slider == slider_fuelConsum);
    }

    /// <summary>
    /// Percent change from the first argument to the second, e.g. 120 to 150 gives 25.
    /// </summary>
    private float getComp(float val_prev, float val_new)
    {
        return ((val_new - val_prev) / (val_prev / 100f));
    }
}
