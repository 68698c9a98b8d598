/*
 * Builds the scrollable list of horns or phrases, chosen by soundType, from SoundData and plays
 * their clips through one shared AudioSource. updateItems destroys the previous item objects, then
 * insertToScrollList creates a prefab for each entry whose state is above zero. Each item's main
 * button gets a buy, install or uninstall listener chosen by that state, and its play button
 * previews the clip. playHorn loops the current clip, and isPress_Horn blocks a restart until
 * stopSound clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Sound : MonoBehaviour {
    public RectTransform scroll;
    public GameObject prefab_Horn;
    public GameObject prefab_Phrase;
    public Transform soundItemParent;
    public AudioSource audioSource;
    /// <summary>
    /// Holds every item created by insertToScrollList, so the next updateItems call can destroy all
    /// of them.
    /// </summary>
    public List<GameObject> listItemsGO;

    public SoundData.SoundType soundType;

    void Start() {
        // Keeps the audio source alive across scene loads, so the same source keeps playing sounds
        // after the scene changes.
        DontDestroyOnLoad(audioSource);
    }

    // Используется для проигрывания гудка через длительное нажатие на иконку гудка
    bool isPress_Horn = false;

    void Update() {
    }

    public void updateItems(bool isResetPos = false) {
        for (int q = 0; q < listItemsGO.Count; q++) {
            Destroy(listItemsGO[q]);
        }
        // Starts a new list because the old one still holds references to objects that were just
        // destroyed.
        listItemsGO = new List<GameObject>();

        switch (soundType) {
            case SoundData.SoundType.Horns:
                insertToScrollList(SoundData.instance.horns, prefab_Horn);
                break;
            case SoundData.SoundType.Phrases:
                // Phrases pass true because their install state depends on the phrase setup slot
                // that is currently selected.
                insertToScrollList(SoundData.instance.phrases, prefab_Phrase, true);
                break;
        }
        if (isResetPos) {
            initScroll();
        }
    }

    /// <summary>
    /// States: 0 is skipped, 1 means buy, 2 means install and 3 means uninstall. For horns the
    /// stored state is used as it is.
    /// </summary>
    void insertToScrollList(List<Horn> listItems, GameObject soundItemPrefab, bool isNeedGetStateBySlot = false) {
        for (int i = 0; i < listItems.Count; i++) {
            int currentState = listItems[i].state;

            if (currentState > 0) {
                GameObject item = Instantiate(soundItemPrefab);
                listItemsGO.Add(item);
                item.transform.SetParent(soundItemParent);
                item.transform.localScale = Vector3.one;
                UI_SoundItem sound = item.GetComponent<UI_SoundItem>();
                sound.init(listItems[i], soundType);
                Button btn = item.GetComponent<Button>();

                // For example, a phrase stored as 3 whose id is not in the current slot becomes 2,
                // so clicking it installs it into that slot.
                if (isNeedGetStateBySlot && currentState > 1) {
                    if (UI_SetupPhrase.instance.slotsIds[UI_SetupPhrase.instance.slot_current] == listItems[i].id) {
                        currentState = 3;
                    } else {
                        currentState = 2;
                    }
                }

                switch (currentState) {
                    case 1:
                        // The lambda captures sound, so the id is read from sound.info when the
                        // click happens.
                        btn.onClick.AddListener(() => { SoundData.instance.buySound(sound.info.id, soundType, this); }); // let it prepared for buy
                        break;
                    case 2:
                        btn.onClick.AddListener(() => { SoundData.instance.installSound(sound.info.id, soundType, this); }); // let it prepared for install
                        break;
                    case 3:
                        btn.onClick.AddListener(() => { SoundData.instance.deInstallSound(sound.info.id, soundType, this); }); // let it prepared for uninstall
                        break;
                }
                sound.btnPlay.onClick.AddListener(() => { playSoundTest(sound.info.id); });
            }
        }
    }

    public void playSoundTest(string idSound) {
        audioSource.loop = false;
        audioSource.clip = SoundData.instance.getClip(idSound, soundType);
        audioSource.Play();
    }

    public void playHorn() {
        // While the flag is set, repeated pointer-down calls return at once, so the looping clip
        // does not restart.
        if (!isPress_Horn) {
            isPress_Horn = true;
        } else {
            return;
        }
        audioSource.loop = true;
        audioSource.clip = SoundData.instance.getCurrentClip(soundType);
        audioSource.Play();
    }

    public void stopSound() {
        isPress_Horn = false;
        audioSource.Stop();
    }

    void initScroll() {
        switch (soundType) {
            case SoundData.SoundType.Horns:
                // Each horn item is 400 units wide. With 5 items the width is 2000 and x becomes
                // 1000, half the width. The phrase list is never resized.
                scroll.sizeDelta = new Vector2(listItemsGO.Count * 400, scroll.sizeDelta.y);
                scroll.localPosition = new Vector3(scroll.sizeDelta.x / 2, scroll.localPosition.y, scroll.localPosition.z);
                break;
        }
    }

}
