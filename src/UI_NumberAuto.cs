/*
 * Shows and changes the player's licence plate, kept in PlayerData.numberAvto as one string of six
 * plate characters, two region characters and three country characters. init splits that string
 * into the view texts and input fields. changeNumber checks the inputs, charges 1000 SC or 10 GC,
 * generates a new plate through getNumber and saves it through AccountManager, refreshing the car
 * model when the Garage scene is active. The gold price buys a patterned plate with repeated or
 * consecutive characters, the soft price a random one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SmartLocalization;

public class UI_NumberAuto : MonoBehaviour {

    public static UI_NumberAuto instance;

    public Text view_Number, view_Region, view_Country;
    public InputField change_Region, change_Country;

    /// <summary>
    /// eng is both the alphabet for generated plate letters and the set of characters validate
    /// allows in the country field.
    /// </summary>
    string eng = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    string rus = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";
    string digits = "0123456789";

    //запустится после создания всех объектов
    void Start () {
        instance = this;
    }

    void Update () {
    
    }

    public void init()
    {
        // Indexes 0 to 10 are read directly, so numberAvto must have at least 11 characters.
        view_Number.text = "" + PlayerData.numberAvto[0] + PlayerData.numberAvto[1] + PlayerData.numberAvto[2] + PlayerData.numberAvto[3] + PlayerData.numberAvto[4] + PlayerData.numberAvto[5];
        view_Region.text = "" + PlayerData.numberAvto[6] + PlayerData.numberAvto[7];
        view_Country.text = "" + PlayerData.numberAvto[8] + PlayerData.numberAvto[9] + PlayerData.numberAvto[10];

        change_Region.text = view_Region.text;
        change_Country.text = view_Country.text;

        if (SceneManager.GetActiveScene().name == "Garage")
        {
            MenuAvto_UI.instance.carUpgrade.GetComponent<NumberAuto>().setup(PlayerData.numberAvto);
        }
    }

    public void changeNumber(bool isGold)
    {
        // validate also uppercases the country field, so the later length check and getNumber see
        // the corrected text.
        if (!validate()) return;
        if (change_Region.text.Length < 2)
        {
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_полеРегион2Буквы"));

            return;
        }
        if (change_Country.text.Length < 3)
        {
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_полеСтрана3Буквы"));

            return;
        }

        // When money is short the dialog is shown with the missing amount, so 750 SC gives 250,
        // and nothing else changes.
        if (!isGold)
        {
            if (PlayerData.money < 1000)
            {
                UI_Controller.instance.openDialogMoney(1000 - PlayerData.money, "SC");
            }
            else
            {
                // The new plate is stored before the charge and before changeNumber sends it with
                // updateData.
                PlayerData.numberAvto = getNumber(isGold);
                AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("t_numberChanged"));
                AccountManager.instance.subVC(1000, "SC");
                changeNumber();
            }
        }
        else
        {
            if (PlayerData.gold < 10)
            {
                UI_Controller.instance.openDialogMoney(10 - PlayerData.gold, "GC");
            }
            else
            {
                PlayerData.numberAvto = getNumber(isGold);
                AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("t_numberChanged"));
                AccountManager.instance.subVC(10, "GC");
                changeNumber();
            }
        }
    }

    /// <summary>
    /// Persists only the plate, under the key numberAvto, and in the Garage updates the car's plate
    /// model and the menu display.
    /// </summary>
    void changeNumber()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("numberAvto", PlayerData.numberAvto);
        AccountManager.instance.updateData(data);

        if (SceneManager.GetActiveScene().name == "Garage")
        {
            MenuAvto_UI.instance.carUpgrade.GetComponent<NumberAuto>().setup(PlayerData.numberAvto);
            MenuAvto_UI.instance.updateNumberAvto();
        }
    }

    /// <summary>
    /// Both branches build the plate as a letter, three digits and two letters, show it, and return
    /// it joined with the region and country inputs, so a 2-character region and a 3-character
    /// country give the 11 characters init expects.
    /// </summary>
    public string getNumber(bool isGold)
    {

        string[] chars = new string[] { "", "", "", "", "", "", "", "", "", "", "" };

        string letters = eng;

        if (!isGold)
        {
            chars[0] = "" + letters[Mathf.RoundToInt(GetRandom(letters.Length - 1))];
            chars[1] = "" + digits[Mathf.RoundToInt(GetRandom(digits.Length - 1))];
            chars[2] = "" + digits[Mathf.RoundToInt(GetRandom(digits.Length - 1))];
            chars[3] = "" + digits[Mathf.RoundToInt(GetRandom(digits.Length - 1))];
            chars[4] = "" + letters[Mathf.RoundToInt(GetRandom(letters.Length - 1))];
            chars[5] = "" + letters[Mathf.RoundToInt(GetRandom(letters.Length - 1))];
            view_Number.text = chars[0] + chars[1] + chars[2] + chars[3] + chars[4] + chars[5];
            view_Region.text = change_Region.text;
            view_Country.text = change_Country.text;

            return view_Number.text + view_Region.text + view_Country.text;
        }
        else
        {
            // A gold plate starts from one letter, and the last two letters either continue the
            // alphabet or repeat it: index 2 gives C followed by DE as a run, or CC otherwise.
            int letterIndex = Mathf.RoundToInt(GetRandom(letters.Length - 1));
            chars[0] = "" + letters[letterIndex];

            // GetRandom(100) > 50 needs Random.value below 0.25, so each of these coin flips comes
            // out true about a quarter of the time.
            bool isLetterRun = GetRandom(100) > 50;
            // A run is only possible when two letters follow letterIndex, so X, Y or Z always fall
            // back to repeats.
            if (isLetterRun && letterIndex + 2 <= letters.Length - 1)
            {
                chars[4] = "" + letters[letterIndex + 1];
                chars[5] = "" + letters[letterIndex + 2];
            }
            else
            {
                chars[4] = chars[0];
                chars[5] = chars[0];
            }

            // Range 7 keeps digitIndex at 0 to 7, so digitIndex + 2 never passes 9 and the run
            // check below always allows a run.
            int digitIndex = Mathf.RoundToInt(GetRandom(digits.Length - 3));
            string digit = "" + digits[digitIndex];

            bool isLeadingZeros = GetRandom(100) > 50;
            // Leading zeros give 00d, such as 007; otherwise the digits are a run such as 345 or a
            // triple such as 333.
            if (isLeadingZeros)
            {
                chars[1] = "0";
                chars[2] = "0";
                chars[3] = digit;
            }
            else
            {
                bool isDigitRun = GetRandom(100) > 50;
                if (isDigitRun && digitIndex + 2 <= digits.Length - 1)
                {
                    chars[1] = "" + digits[digitIndex];
                    chars[2] = "" + digits[digitIndex + 1];
                    chars[3] = "" + digits[digitIndex + 2];
                }
                else
                {
                    chars[1] = digit;
                    chars[2] = chars[1];
                    chars[3] = chars[1];
                }
            }

            view_Number.text = chars[0] + chars[1] + chars[2] + chars[3] + chars[4] + chars[5];
            view_Region.text = change_Region.text;
            view_Country.text = change_Country.text;

            return view_Number.text + view_Region.text + view_Country.text;
        }
    }

    /// <summary>
    /// Returns a value from 0 to range skewed toward 0: with u = Random.value the result is (1 -
    /// sqrt u) * range, which falls in the lower half three times out of four. For range 25, u =
    /// 0.16 gives 0.6 * 25 = 15, index 15, the letter P.
    /// </summary>
    float GetRandom(float range)
    {
        return (1f - Mathf.Sqrt(Random.value)) * range;
    }

    /// <summary>
    /// Gives UI events a void entry point and discards validate's result.
    /// </summary>
    public void validateRun()
    {
        validate();
    }

    /// <summary>
    /// Uppercases the country field one character at a time and rejects it at the first character
    /// not in eng, leaving the field unchanged. Only a fully Latin entry is written back, so usa
    /// becomes USA. An empty or shorter result then fails the three-character check.
    /// </summary>
    public bool validate()
    {
        string countryNew = "";

        //анг символы строки страны
        for (int i = 0; i < change_Country.text.Length; i++)
        {
            countryNew += change_Country.text[i].ToString().ToUpper();//в верхний принудительно

            bool isBreak = true;
            for (int i2 = 0; i2 < eng.Length; i2++)
            {
                if (countryNew[countryNew.Length - 1] == eng[i2])
                {
                    isBreak = false;
                }
            }
            if (isBreak)
            {
                AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_полеСтранаТолькоАнг"));

                return false;
            }
        }

        change_Country.text = countryNew;
        if (change_Country.text.Length < 3)
        {
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_полеСтрана3Буквы"));

            return false;
        }

        return true;
    }
}
