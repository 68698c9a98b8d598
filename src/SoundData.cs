/*
 * Builds the in-memory lists of horns, phrases and avatars from the catalog and inventory held in
 * PlayerData, and handles buying, equipping and unequipping them. addHornsAndPhrasesFromDB must
 * run after PlayerData's catalog, inventory and current selections are loaded. It replaces all
 * three lists and pushes phrase slots and the avatar to the UI singletons. The lookups scan those
 * lists by id or by state. buySound, installSound and deInstallSound change an entry, forward the
 * change through AccountManager and refresh the UI_Sound window they were given. In every entry,
 * state 1 means not owned, 2 means in the inventory and 3 means currently selected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data record shared by horns and phrases; price is in the currency named by VC, and state follows
/// the 1/2/3 scheme.
/// </summary>
public class Horn
{
    public string id;
    public string nameDisplay;
    public AudioClip audioClip;
    public string VC;
    public int price;
    public int state;
}

public class CatalogItemCustomData
{
    public string clip;
}

public class SoundData : MonoBehaviour
{
    public enum SoundType
    {
        Horns,
        Phrases
    }

    /// <summary>
    /// Assigned only in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static SoundData instance;

    public AudioClip[] clips_Horn;
    public AudioClip[] clips_Phrase;

    public List<Horn> horns = new List<Horn>(0);
    public List<Horn> phrases = new List<Horn>(0);
    public List<Avatar> avatars = new List<Avatar>(0);

    /// <summary>
    /// Holds the UI_Sound window passed to the most recent buySound, installSound or deInstallSound
    /// call.
    /// </summary>
    public UI_Sound window_forUpdate;

    /// <summary>
    /// Sets the singleton and starts with empty lists; nothing is filled until
    /// addHornsAndPhrasesFromDB runs.
    /// </summary>
    void Start()
    {
        instance = this;
        horns = new List<Horn>();
        phrases = new List<Horn>();
        avatars = new List<Avatar>();
    }

    public void addHornsAndPhrasesFromDB()
    {
        horns = new List<Horn>();
        phrases = new List<Horn>();
        avatars = new List<Avatar>();
        
        // Each catalog item is tested against the three ItemClass values "Horn", "Phrase" and
        // "Avatar"; items of any other class are skipped.
        for (int i = 0; i < PlayerData.catalogItems.Count; i++)
        {
            if (PlayerData.catalogItems[i].ItemClass == "Horn")
            {
                Horn newHorn = new Horn();

                newHorn.audioClip = PlayerData.catalogItems[i].audioClip;
                newHorn.id = PlayerData.catalogItems[i].ItemId;
                newHorn.nameDisplay = PlayerData.catalogItems[i].DisplayName;
                // If an item has both SC and GC prices, the GC block below runs second and
                // overwrites both fields. With neither, price stays 0 and VC stays null. int.Parse
                // throws if the price's string form is not an integer.
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("SC"))
                {
                    newHorn.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["SC"].ToString());
                    newHorn.VC = "SC";
                }
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("GC"))
                {
                    newHorn.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["GC"].ToString());
                    newHorn.VC = "GC";
                }
                newHorn.state = 1;

                // State starts at 1 and becomes 2 if any non-null inventory entry has the same
                // ItemId. Several matches give the same result.
                for (int k = 0; k < PlayerData.inventory.Count; k++)
                {
                    if (PlayerData.inventory[k] != null && PlayerData.inventory[k].ItemId == PlayerData.catalogItems[i].ItemId)
                        newHorn.state = 2;
                }

                // The currently equipped horn id sets state 3, whether or not that horn was found
                // in the inventory.
                if (newHorn.id == PlayerData.horn_current)
                    newHorn.state = 3;

                horns.Add(newHorn);

            }

            if (PlayerData.catalogItems[i].ItemClass == "Phrase")
            {
                Horn newPhrase = new Horn();

                // The "ru" language uses the item's audioClip; every other language uses
                // audioClip_EN.
                if (SmartLocalization.Localisation.instanceLocalisation.lang == "ru")
                {
                    newPhrase.audioClip = PlayerData.catalogItems[i].audioClip;
                }
                else
                {
                    newPhrase.audioClip = PlayerData.catalogItems[i].audioClip_EN;
                }
                newPhrase.id = PlayerData.catalogItems[i].ItemId;
                // Unlike horns, a phrase name is passed through GetText, so DisplayName acts as a
                // localisation key here.
                newPhrase.nameDisplay = SmartLocalization.Localisation.instanceLocalisation.GetText(PlayerData.catalogItems[i].DisplayName);
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("SC"))
                {
                    newPhrase.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["SC"].ToString());
                    newPhrase.VC = "SC";
                }
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("GC"))
                {
                    newPhrase.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["GC"].ToString());
                    newPhrase.VC = "GC";
                }
                newPhrase.state = 1;

                for (int k = 0; k < PlayerData.inventory.Count; k++)
                {
                    if (PlayerData.inventory[k] != null && PlayerData.inventory[k].ItemId == PlayerData.catalogItems[i].ItemId)
                        newPhrase.state = 2;
                }

                // A phrase id can appear in several entries of phrases_current. Each matching
                // index k calls installSlot(id, k), so a phrase held in two slots is installed
                // into both.
                for (int k = 0; k < PlayerData.phrases_current.Length; k++)
                {
                    if (newPhrase.id == PlayerData.phrases_current[k])
                    {
                        newPhrase.state = 3;
                        UI_SetupPhrase.instance.installSlot(newPhrase.id, k);
                    }
                }

                phrases.Add(newPhrase);
            }
            if (PlayerData.catalogItems[i].ItemClass == "Avatar")
            {
                Avatar newAvatar = new Avatar();

                newAvatar.img = PlayerData.catalogItems[i].img;
                newAvatar.id = PlayerData.catalogItems[i].ItemId;
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("SC"))
                {
                    newAvatar.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["SC"].ToString());
                    newAvatar.VC = "SC";
                }
                if (PlayerData.catalogItems[i].VirtualCurrencyPrices.ContainsKey("GC"))
                {
                    newAvatar.price = int.Parse(PlayerData.catalogItems[i].VirtualCurrencyPrices["GC"].ToString());
                    newAvatar.VC = "GC";
                }
                newAvatar.state = 1;

                for (int k = 0; k < PlayerData.inventory.Count; k++)
                {
                    if (PlayerData.inventory[k] != null && PlayerData.inventory[k].ItemId == PlayerData.catalogItems[i].ItemId)
                        newAvatar.state = 2;
                }

                if (newAvatar.id == PlayerData.avatar)
                    newAvatar.state = 3;

                avatars.Add(newAvatar);
            }
        }

        // Runs once after every catalog item has been processed, so the UI sees the rebuilt lists.
        UI_Controller.instance.avatar.setup(PlayerData.avatar);

        // isUpd is set before updateSlots, the same order installSound and deInstallSound use
        // before touching slots.
        UI_SetupPhrase.instance.isUpd = true;
        UI_SetupPhrase.instance.updateSlots();

    }

    void AddNewHorn()
    {
        horns.Add(new Horn());
    }

    void RemoveHorn(int index)
    {
        horns.RemoveAt(index);
    }

    /// <summary>
    /// If no entry of this type has state 3, getSoundCurrent returns a blank Horn and this returns
    /// null.
    /// </summary>
    public AudioClip getCurrentClip(SoundType soundType)
    {
        return getSoundCurrent(soundType).audioClip;
    }
    public AudioClip getClip(string idSound, SoundType soundType)
    {
        return getSound(idSound, soundType).audioClip;
    }

    /// <summary>
    /// Linear scan that keeps the last entry whose id matches. It returns the list's own object, so
    /// callers that change it change the list. With no match, the result is a new Horn with null id
    /// and clip, price 0 and state 0.
    /// </summary>
    public Horn getSound(string idSound, SoundType soundType)
    {
        Horn horn = new Horn();

        if (soundType == SoundType.Horns)
        {
            for (int i = 0; i < horns.Count; i++)
            {
                if (horns[i].id == idSound)
                {
                    horn = horns[i];
                }
            }
        }
        if (soundType == SoundType.Phrases)
        {
            for (int i = 0; i < phrases.Count; i++)
            {
                if (phrases[i].id == idSound)
                {
                    horn = phrases[i];
                }
            }
        }

        return horn;
    }

    /// <summary>
    /// Same last-match scan as getSound, over avatars. A newly constructed Avatar comes back when
    /// no id matches.
    /// </summary>
    public Avatar getAvatar(string idAvatar)
    {
        Avatar avatar = new Avatar();
        
            for (int i = 0; i < avatars.Count; i++)
            {
                if (avatars[i].id == idAvatar)
                {
                    avatar = avatars[i];
                }
            }
        

        return avatar;
    }

    /// <summary>
    /// Returns the last entry with state 3. Several phrases can hold state 3 at once, so for
    /// phrases this is only one of them.
    /// </summary>
    public Horn getSoundCurrent(SoundType soundType)
    {
        Horn horn = new Horn();

        if (soundType == SoundType.Horns)
        {
            for (int i = 0; i < horns.Count; i++)
            {
                if (horns[i].state == 3)
                {
                    horn = horns[i];
                }
            }
        }
        if (soundType == SoundType.Phrases)
        {
            for (int i = 0; i < phrases.Count; i++)
            {
                if (phrases[i].state == 3)
                {
                    horn = phrases[i];
                }
            }
        }

        return horn;
    }

    /// <summary>
    /// Sends the entry's id, currency code and price to purchaseItem and leaves its state as it is.
    /// The analytics event is logged only when a GoogleAnalyticsV3 instance exists.
    /// </summary>
    public void buySound(string idSound, SoundType soundType, UI_Sound window)
    {
        window_forUpdate = window;

        Horn horn = getSound(idSound, soundType);
        AccountManager.instance.purchaseItem(horn.id, horn.VC, horn.price, true);

        if (GoogleAnalyticsV3.instance)
        {
            if (soundType == SoundType.Horns)
                GoogleAnalyticsV3.instance.LogEvent("garage", "buy", "horn", 1);
            if (soundType == SoundType.Phrases)
                GoogleAnalyticsV3.instance.LogEvent("garage", "buy", "phrase", 1);
        }
    }

    /// <summary>
    /// For horns, every selected horn is cleared first so only this one ends with state 3. Its id
    /// is then saved through updateData and in PlayerData.horn_current. Phrases keep their other
    /// selections: the phrase goes to installSlot with index -1, and navigation is reset to
    /// MainMenu before Setup_Phrase opens.
    /// </summary>
    public void installSound(string idSound, SoundType soundType, UI_Sound window)
    {
        window_forUpdate = window;

        if (soundType == SoundType.Horns) deInstallAllSound(soundType);

        Horn horn = getSound(idSound, soundType);
        horn.state = 3;

        if (soundType == SoundType.Horns)
        {
            Dictionary<string, string> Data = new Dictionary<string, string>();
            Data["horn_current"] = horn.id;
            AccountManager.instance.updateData(Data);
            PlayerData.horn_current = horn.id;
        }

        if (soundType == SoundType.Phrases)
        {
            UI_SetupPhrase.instance.isUpd = true;
            UI_SetupPhrase.instance.installSlot(horn.id, -1);

            UI_Controller.instance.windowsPath = new List<string> { "MainMenu" };
            UI_Controller.instance.openWindow("Setup_Phrase");
        }

        window.updateItems(false);
    }

    public void deInstallSound(string idSound, SoundType soundType, UI_Sound window)
    {
        window_forUpdate = window;

        Horn horn = getSound(idSound, soundType);
        horn.state = 2;
        // The assignment inside the initializer sets PlayerData.horn_current to "0" and also sends
        // that same value as horn_current.
        if (soundType == SoundType.Horns) AccountManager.instance.updateData(new Dictionary<string, string> { { "horn_current", PlayerData.horn_current = "0" } });

        if (soundType == SoundType.Phrases)
        {
            UI_SetupPhrase.instance.isUpd = true;
            UI_SetupPhrase.instance.deinstallSlot();
        }

        window.updateItems(false);
    }

    /// <summary>
    /// Demotes every state 3 entry of the given type to 2; entries with state 1 or 2 are left as
    /// they are.
    /// </summary>
    public void deInstallAllSound(SoundType soundType)
    {
        if (soundType == SoundType.Horns)
        {
            for (int i = 0; i < horns.Count; i++)
            {
                if (horns[i].state == 3)
                {
                    horns[i].state = 2;
                }
            }
        }
        if (soundType == SoundType.Phrases)
        {
            for (int i = 0; i < phrases.Count; i++)
            {
                if (phrases[i].state == 3)
                {
                    phrases[i].state = 2;
                }
            }
        }
    }
}
