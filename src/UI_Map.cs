/*
 * Keeps a scrollable, zoomable minimap in step with targets in the world and with the HUD
 * manager's list of on-screen markers. addTargetToMap turns each target into a clickable icon
 * under map and records the target and icon in two parallel lists. For selected icon types it also
 * appends a HUD entry aimed at the target's transform; the remove and reset methods undo this.
 * checkIcons is the shared sync step called after every change: it applies the per-type filter
 * array and the zoom-dependent avatar display, and copies icon visibility into HUD entries. Zoom
 * steps set pan limits that Update enforces every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UI_Map : MonoBehaviour {


    /// <summary>
    /// Set in Start. Other code, including UI_Map_Icon and setUserWaypoint, reaches the map through
    /// it.
    /// </summary>
    public static UI_Map instance;

    public bl_HudManager hud;

    /// <summary>
    /// Parent of every icon. Its localScale is the zoom level, and checkIcons reads it to decide
    /// when player avatars appear.
    /// </summary>
    public Transform map;

    public RectTransform mapContent;

    public ScrollRect scroll;

    public GameObject mapIconPrefab;

    /// <summary>
    /// Indexed by icon type, since addTargetToMap and callHelp pick icons[iconType], so the array
    /// needs an entry for every type in use.
    /// </summary>
    public Sprite[] icons;

    /// <summary>
    /// HUD textures cut from the icons array in Start, one for each type that gets a HUD marker.
    /// </summary>
    Texture2D icon_Metka;
    Texture2D icon_Gas;
    Texture2D icon_Truck;
    Texture2D icon_Repair;
    public Texture2D icon_Arrow;
    Texture2D icon_AnotherPlayer;
    Texture2D icon_STO;
    Texture2D icon_player;
    Texture2D icon_cargo;
    Texture2D icon_taxi;

    /// <summary>
    /// list_MapTarget and list_Icon grow together in addTargetToMap, one target and its icon per
    /// call.
    /// </summary>
    public List<MapTarget> list_MapTarget = new List<MapTarget>();
    public List<UI_Map_Icon> list_Icon = new List<UI_Map_Icon>();


    /// <summary>
    /// Every instantiated icon object is added here; no method shown removes entries.
    /// </summary>
    public List<GameObject> gos  = new List<GameObject>();

    void Start()
    {

        // One slot for each icon type 0–17, where 1 means shown. setFiltres writes slots and
        // checkIcons reads filter[iconType], so icon types must stay below 18.
        filter = new int[18] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1};

        instance = this;

        // Keeps the HUD manager alive across scene loads, so its Huds list outlives the scene.
        DontDestroyOnLoad(hud.gameObject);

        // isStart true leaves the ScrollRect's enabled state as set in the editor while zoomCount
        // is 0.
        setLimit(true);

        // Every scene load calls setUserWaypoint, which builds a waypoint only when none exists
        // yet.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
        // The indices match icon types; for example, icons[8] is also the map sprite for type 8,
        // so the HUD texture and the map sprite agree.
        icon_Metka = textureFromSprite(icons[8]);
        icon_STO = textureFromSprite(icons[7]);
        icon_Gas = textureFromSprite(icons[4]);
        icon_Truck = textureFromSprite(icons[5]);
        icon_Repair = textureFromSprite(icons[6]);
        icon_AnotherPlayer = textureFromSprite(icons[1]);
        icon_player = textureFromSprite(icons[0]);
        icon_cargo = textureFromSprite(icons[13]);
        icon_taxi = textureFromSprite(icons[11]);
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("OnLevelFinishedLoading " + scene.name);
        setUserWaypoint();
    }

    public MapTarget userWaypoint_target;
    public UI_Map_Icon userWaypoint_icon;

    /// <summary>
    /// Creates the single user waypoint. It is an empty object under the root carrying a type-8
    /// MapTarget, registered through addTargetToMap and then hidden until setUserWaypoint(Vector3)
    /// shows it.
    /// </summary>
    public void setUserWaypoint()
    {
        // Returns when this component or its transform is destroyed, or when a waypoint already
        // exists, so repeated scene loads reuse one marker.
        if (!this || !transform || userWaypoint_target != null)
            return;

        GameObject waypoint = new GameObject();
        waypoint.transform.parent = transform.root;



        userWaypoint_target = waypoint.AddComponent<MapTarget>();
        userWaypoint_target.iconType = 8;
        userWaypoint_target.isCanInit = false;

        userWaypoint_icon = instance.addTargetToMap(userWaypoint_target);
        userWaypoint_icon.isHide = true;

        checkIcons();
        
        bl_HudManager.instance.viewAllHud(false);
    }

    /// <summary>
    /// Moves the waypoint and flips its visibility, so a second call hides it again.
    /// setUserWaypoint() must have run first, because it is what sets userWaypoint_target and
    /// userWaypoint_icon.
    /// </summary>
    public void setUserWaypoint(Vector3 pos)
    {

        userWaypoint_target.transform.position = pos;
        userWaypoint_icon.isHide = !userWaypoint_icon.isHide;
        checkIcons();
        
        bl_HudManager.instance.viewAllHud(false);
    }

    public void setPlayer(Transform player)
    {
        hud.LocalPlayer = player;
    }

    /// <summary>
    /// Copies the target's type and player data onto a new icon and links target.icon back to it.
    /// It adds both to the lists and makes the icon clickable through a Button added at runtime
    /// that calls clickOn. The icon is returned so callers can adjust it, as setUserWaypoint does.
    /// </summary>
    public UI_Map_Icon addTargetToMap(MapTarget mapTarget)
    {

        GameObject g = Instantiate(mapIconPrefab);
        gos.Add(g);
        g.transform.parent = map;

        UI_Map_Icon icon = g.GetComponent<UI_Map_Icon>();
        icon.target = mapTarget;
        icon.iconType = mapTarget.iconType;
        icon.icon.sprite = icons[mapTarget.iconType];
        // The rect is a third of the screen in each axis and is then halved by the scale below.
        // For example, on 1920×1080 it is 640×360 at scale 0.5; the division is integer division.
        icon.icon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / 3, Screen.height / 3);

        icon.icon.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f); // размер иконки уменьшаем

        icon.icon.color = Color.white;
        icon.playerName = mapTarget.playerName;
        icon.playerID = mapTarget.playerID;
        icon.idAvatar = mapTarget.idAvatar;

        mapTarget.icon = icon;

        // Player icons (types 0 and 1) get a level text and an avatar. The avatar is activated so
        // its setup can run and is then hidden again; checkIcons shows it once the map is zoomed
        // in.
        if (icon.iconType == 0 || icon.iconType == 1)
        {
            icon.textLevel.text = "" + mapTarget.playerLevel;
            icon.avatar.gameObject.SetActive(true);

            icon.avatar.GetComponent<UI_AvatarIcon>().setup(icon.idAvatar);
            icon.avatar.gameObject.SetActive(false);

            // Random tint from getRandColor, whose seed is weighted toward the low bands.
            icon.icon.color = getRandColor();

        }

        icon.goLevel.SetActive(false);
        icon.bgLevel.SetActive(false);


        if (icon.iconType == 2)
        {
            mapTarget.icon = icon;
        }


        //Setup the onClick listener for the clickArea.
        Button clickButton = g.AddComponent<Button>();

        clickButton.targetGraphic = icon.icon;
        clickButton.onClick.AddListener(() => {
            icon.clickOn();
        }
        );


        list_Icon.Add(icon);
        list_MapTarget.Add(mapTarget);

        // Only these types get a HUD marker with an arrow aimed at the target; all other types
        // appear on the map only.
        if (icon.iconType == 0 ||
               icon.iconType == 1 ||
               icon.iconType == 8 ||
               icon.iconType == 4 ||
               icon.iconType == 5 ||
               icon.iconType == 6 ||
               icon.iconType == IconTypes.QuestStroika ||
               icon.iconType == 12 ||
               icon.iconType == 14 ||
               icon.iconType == 15
               )
        {

            bl_HudInfo hudInfo = new bl_HudInfo();
            hudInfo.iconType = icon.iconType;

            switch (icon.iconType)
            {
                case 0:
                    hudInfo.m_Icon = icon_player;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_игрок");
                    break;
                case 1:
                    hudInfo.m_Icon = icon_AnotherPlayer;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_другойИгрок");
                    break;
                case 8:
                    hudInfo.m_Icon = icon_Metka;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_метка");
                    break;
                case 4:
                    hudInfo.m_Icon = icon_Gas;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_заправить");
                    break;
                case 5:
                    hudInfo.m_Icon = icon_Truck;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_буксировать");
                    break;
                case 6:
                    hudInfo.m_Icon = icon_Repair;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_починить");
                    break;
                case IconTypes.QuestStroika:
                    hudInfo.m_Icon = icon_cargo;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_найтиГруз");
                    break;
                case 12:
                    hudInfo.m_Icon = icon_taxi;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_довезти");
                    break;
                case 14:
                    hudInfo.m_Icon = icon_cargo;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_доставитьГруз");
                    break;
                case 15:
                    hudInfo.m_Icon = icon_STO;
                    hudInfo.m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_СТО");
                    break;


            }
            hudInfo.m_Target = mapTarget.transform;
            bl_HudInfo.m_Arrow newArrow = new bl_HudInfo.m_Arrow();
            newArrow.ArrowIcon = icon_Arrow;
            newArrow.ShowArrow = true;
            hudInfo.Arrow = newArrow;

            // Player markers and type 15 start hidden on the HUD; callHelp later sets Hide for
            // these types.
            if (icon.iconType == 0 ||
                icon.iconType == 1 || icon.iconType == 15)
            {
                hudInfo.Hide = true;
            }

                
            hud.Huds.Add(hudInfo);
        }

        // Applies the filter and zoom rules to the new icon at once.
        checkIcons();

        if (icon.icon.color == Color.black)
        {
            icon.icon.color = Color.white;
        }

        icon.icon.color = new Color(icon.icon.color.r, icon.icon.color.g, icon.icon.color.b, 100);

        // Targets whose object is named Quest_BG_Case_Area get a larger, non-pulsing icon. It is
        // five times its current scale, with its image moved 250 units down and held at half
        // alpha.
        if (mapTarget.gameObject.name == "Quest_BG_Case_Area")
        {

            icon.isAnim     = false;                    // анимация на отключает 

            icon.transform.localScale = new Vector3(icon.transform.localScale.x * 5f, icon.transform.localScale.x * 5f, icon.transform.localScale.x * 5f);
            // With isCanTransparent set, UI_Map_Icon resets alpha to 0.5 every frame while not
            // pulsing.
            icon.isCanTransparent = true;

            icon.icon.transform.localPosition = new Vector3(icon.icon.transform.localPosition.x,
                icon.icon.transform.localPosition.y - 250,
                icon.icon.transform.localPosition.z);

            icon.icon.color = new Color(icon.icon.color.r, icon.icon.color.g, icon.icon.color.b, 0.5f);
            
        }

        return icon;
    }

    /// <summary>
    /// Returns a texture holding only the sprite's pixels. When the sprite rect is narrower than
    /// its texture (for example, a 64-wide sprite in a 512-wide atlas), the textureRect block is
    /// copied into a new texture; otherwise the sprite's own texture is returned. Only width is
    /// compared, and GetPixels needs the source texture to be readable.
    /// </summary>
    public static Texture2D textureFromSprite(Sprite sprite)
    {
        if (sprite.rect.width != sprite.texture.width)
        {
            Texture2D newTexture = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,
                                                         (int)sprite.textureRect.y,
                                                         (int)sprite.textureRect.width,
                                                         (int)sprite.textureRect.height);
            newTexture.SetPixels(newColors);
            newTexture.Apply();
            return newTexture;
        }
        else
            return sprite.texture;
    }


    /// <summary>
    /// Removes one target: every HUD entry aimed at its transform, its entries in both lists, the
    /// icon component and object, and the MapTarget component. If the target is not in
    /// list_MapTarget, it only logs and returns, so a repeated call does nothing.
    /// </summary>
    public void removeTargetFromMap(MapTarget mapTarget)
    {

        if (!list_MapTarget.Contains(mapTarget))
        {
            Debug.Log("эта иконка уже удалена");
            return;
        }

        Debug.Log("удаляем иконку " + mapTarget.gameObject.name);

        for (int i = 0; i < hud.Huds.Count; i++)
        {
            if (hud.Huds[i].m_Target == mapTarget.transform)
            {
                Debug.Log("скрываем иконку на экране");
                hud.Huds[i].Hide = true;


                hud.Huds.Remove(hud.Huds[i]);


            }
        }

        list_Icon.Remove(mapTarget.icon);
        list_MapTarget.Remove(mapTarget);

        Destroy(mapTarget.icon);

        Destroy(mapTarget.icon.gameObject);
        Destroy(mapTarget);
    }

    /// <summary>
    /// Removes every target and icon whose playerID equals playfabID, together with their HUD
    /// entries. Here the targets' whole GameObjects are destroyed, whereas the MapTarget overload
    /// destroys only the component.
    /// </summary>
    public void removeTargetFromMap(string playfabID)
    {
        // Backwards, so a removal does not skip the entry after it.
        for (int i = list_MapTarget.Count - 1; i >= 0; i--)
        {

            if (list_MapTarget[i].playerID == playfabID)
            {
                MapTarget mapTarget = list_MapTarget[i];

                for (int i2 = 0; i2 < hud.Huds.Count; i2++)
                {
                    if (hud.Huds[i2].m_Target == mapTarget.transform)
                    {

                        hud.Huds.Remove(hud.Huds[i2]);


                    }
                }

                list_MapTarget.Remove(list_MapTarget[i]);
                Destroy(mapTarget.gameObject);

            }
        }

        // Icons are matched separately by their own playerID, which addTargetToMap copied from the
        // target.
        for (int i = list_Icon.Count - 1; i >= 0; i--)
        {

            if (list_Icon[i].playerID == playfabID)
            {
                UI_Map_Icon icon = list_Icon[i];
                list_Icon.Remove(list_Icon[i]);
                Destroy(icon.gameObject);
            }
        }
    }

    /// <summary>
    /// Destroys the GameObjects of all icons and targets that still exist (the checks skip
    /// destroyed ones) and starts both lists empty. Only these two lists are cleared; HUD entries
    /// and gos are left as they are.
    /// </summary>
    public void reset()
    {
        for (int i = 0; i < list_Icon.Count; i++)
        {
            if (list_Icon[i])
                Destroy(list_Icon[i].gameObject);
        }

        for (int i = 0; i < list_MapTarget.Count; i++)
        {
            if (list_MapTarget[i])
                Destroy(list_MapTarget[i].gameObject);
        }

        list_Icon = new List<UI_Map_Icon>();
        list_MapTarget = new List<MapTarget>();
    }

    /// <summary>
    /// Zoom step from 0 to 6. The map scale is 1 + 0.5 × zoomCount, which gives 1 to 4.
    /// </summary>
    public int zoomCount;

    /// <summary>
    /// For example, zooming in from zoomCount 2 (scale 2) gives 3 and scale 2.5. Zooming out to 0
    /// also recentres mapContent. Either way, the pan limits and icon display are recomputed
    /// afterwards.
    /// </summary>
    public void zoom(bool isIn)
    {

        if (isIn)
        {

            // Steps only while below the maximum scale of 4; at 4 the scale is pinned there.
            if (map.localScale.x < 4)
            {

                zoomCount++;
                if (zoomCount > 6)
                {
                    zoomCount = 6;
                }

                map.localScale = new Vector3(1 + 0.5f * zoomCount, 1 + 0.5f * zoomCount, 1);

            }
            else
            {
                map.localScale = new Vector3(4f, 4f, 1f);
            }
        }
        else
        {

            if (map.localScale.x > 1)
            {
                zoomCount--;
                if (zoomCount <= 0)
                {
                    zoomCount = 0;
                    // Back at step 0, the pan offset is cleared so the whole map is centred again.
                    mapContent.localPosition = Vector3.zero;
                    map.localScale = new Vector3(1f, 1f, 1f);
                }
                map.localScale = new Vector3(1 + 0.5f * zoomCount, 1 + 0.5f * zoomCount, 1);
            }
            else
            {

                mapContent.localPosition = Vector3.zero;
                map.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        setLimit();
        checkIcons();

    }

    public float limit_x;
    public float limit_y;

    /// <summary>
    /// Sets the pan limits for the current zoom step. The table gives base values; x is doubled and
    /// y is multiplied by 1.5, so zoomCount 3 gives limit_x 500 × 2 = 1000 and limit_y 750 × 1.5 =
    /// 1125. Scrolling is on from step 1 up and off at 0, except on the first call from Start.
    /// </summary>
    void setLimit(bool isStart = false)
    {

        switch (zoomCount)
        {

            case 1:
                limit_x = 0;
                limit_y = 250;
                break;
            case 2:
                limit_x = 250;
                limit_y = 500;
                break;
            case 3:
                limit_x = 500;
                limit_y = 750;
                break;
            case 4:
                limit_x = 750;
                limit_y = 1000;
                break;
            case 5:
                limit_x = 1000;
                limit_y = 1250;
                break;
            case 6:
                limit_x = 1250;
                limit_y = 1500;
                break;

        }
        limit_x *= 2;
        limit_y *= 1.5f;

        if (zoomCount > 0)
        {

            scroll.enabled = true;
        }
        else
        {
            if (!isStart)
            {
                scroll.enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs every frame and clamps mapContent to ±limit_x and ±limit_y. Past a limit, the axis is
    /// set to that limit and scrolling on it is turned off. On the next frame the position equals
    /// the limit rather than exceeding it, so scrolling turns back on. For example, with limit_x
    /// 1000, an x of 1040 becomes 1000.
    /// </summary>
    void limit()
    {

        if (mapContent.localPosition.x > limit_x || mapContent.localPosition.x < -limit_x)
        {

            if (mapContent.localPosition.x > limit_x)
            {

                mapContent.localPosition = new Vector3(limit_x, mapContent.localPosition.y, mapContent.localPosition.z);
            }

            if (mapContent.localPosition.x < -limit_x)
            {

                mapContent.localPosition = new Vector3(-limit_x, mapContent.localPosition.y, mapContent.localPosition.z);
            }

            scroll.horizontal = false;

        }
        else
        {

            scroll.horizontal = true;

        }

        if (mapContent.localPosition.y > limit_y || mapContent.localPosition.y < -limit_y)
        {

            if (mapContent.localPosition.y > limit_y)
            {

                mapContent.localPosition = new Vector3(mapContent.localPosition.x, limit_y, mapContent.localPosition.z);

            }

            if (mapContent.localPosition.y < -limit_y)
            {

                mapContent.localPosition = new Vector3(mapContent.localPosition.x, -limit_y, mapContent.localPosition.z);
            }


            scroll.vertical = false;
        }
        else
        {
            scroll.vertical = true;
        }

    }

    void Update()
    {

        limit();
    }

    public void toPlayer()
    {
        
    }

    public int[] filter;

    /// <summary>
    /// The toggle's GameObject name must parse as an icon type index; for example, a toggle named
    /// "4" controls type 4 icons. The method updates that filter slot and isHide for every icon of
    /// the type, then resyncs.
    /// </summary>
    public void setFiltres(GameObject toggle)
    {
        // Kept for the icons of this type added later too.
        filter[int.Parse(toggle.name)] = toggle.GetComponent<Toggle>().isOn ? 1 : 0;

        for (int i = 0; i < list_Icon.Count; i++)
        {
            if (list_Icon[i].iconType == int.Parse(toggle.name))
            {

                if (toggle.GetComponent<Toggle>().isOn)
                {
                    filter[list_Icon[i].iconType] = 1;
                }
                else
                {
                    filter[list_Icon[i].iconType] = 0;
                }

                list_Icon[i].isHide = filter[list_Icon[i].iconType] == 0;
            }
        }

        checkIcons();
    }

    public void setIconHelp()
    {

    }

    /// <summary>
    /// Player icons switch to avatar plus level once the map scale exceeds 2, that is from
    /// zoomCount 3 (scale 2.5). Any type other than 8 with a filter slot of 0 is forced hidden, and
    /// each icon object is activated according to isHide. HUD entries for types 8, 4, 5 and 6 are
    /// found by their localized text and given the icon's isHide. Because matching is by text, all
    /// entries with that text end up with the value from the last icon of that type in the list.
    /// </summary>
    public void checkIcons()
    {

        for (int i = 0; i < list_Icon.Count; i++)
        {

            if (list_Icon[i].iconType == 0 ||
                list_Icon[i].iconType == 1 )
            {
                list_Icon[i].avatar.gameObject.SetActive(map.transform.localScale.x > 2);
                list_Icon[i].goLevel.SetActive(list_Icon[i].avatar.gameObject.activeSelf);
                list_Icon[i].bgLevel.SetActive(list_Icon[i].avatar.gameObject.activeSelf);


                list_Icon[i].icon.gameObject.SetActive(!list_Icon[i].avatar.gameObject.activeSelf);

            }

            // Type 8, the user waypoint, is exempt from the filter, so setUserWaypoint keeps
            // control of it. This step only ever hides; showing again is done by setFiltres.
            if (list_Icon[i].iconType != 8 && filter[list_Icon[i].iconType] == 0)
            {
                list_Icon[i].isHide = true;
            }


            if (list_Icon[i] && list_Icon[i].gameObject)
                list_Icon[i].gameObject.SetActive(!list_Icon[i].isHide);

            for (int i2 = 0; i2 < hud.Huds.Count; i2++)
            {

                if (list_Icon[i].iconType == 8 && hud.Huds[i2].m_Text == SmartLocalization.Localisation.instanceLocalisation.GetText("м_метка"))
                {
                    hud.Huds[i2].Hide = list_Icon[i].isHide;
                }

                if (list_Icon[i].iconType == 4 && hud.Huds[i2].m_Text == SmartLocalization.Localisation.instanceLocalisation.GetText("м_заправить"))
                {
                    hud.Huds[i2].Hide = list_Icon[i].isHide;
                }

                if (list_Icon[i].iconType == 5 && hud.Huds[i2].m_Text == SmartLocalization.Localisation.instanceLocalisation.GetText("м_буксировать"))
                {
                    hud.Huds[i2].Hide = list_Icon[i].isHide;
                }

                if (list_Icon[i].iconType == 6 && hud.Huds[i2].m_Text == SmartLocalization.Localisation.instanceLocalisation.GetText("м_починить"))
                {
                    hud.Huds[i2].Hide = list_Icon[i].isHide;
                }
            }
        }
    }

    /// <summary>
    /// Changes the type of the icon whose target transform is tr, then updates the HUD entries
    /// aimed at tr to match. When tr has a HelpManager, its active tow, gas and repair icons
    /// override iconType in that order, so repair wins if several are active. Types 4, 5, 6 and 15
    /// make the icon pulse; types 0 and 1 stop the pulse and hide the HUD entry; for type 15 the
    /// HUD visibility comes from isHide.
    /// </summary>
    public void callHelp(Transform tr, int iconType, bool isHide = false)
    {

        for (int i = 0; i < list_Icon.Count; i++)
        {
            if (list_Icon[i] != null && list_Icon[i].target != null && list_Icon[i].target.transform != null && list_Icon[i].target.transform == tr)
            {
                list_Icon[i].iconType = iconType;
                // iconType must be a valid index into icons.
                list_Icon[i].icon.sprite = icons[iconType];

                // for local player help icon - set local help icon
                if (tr.GetComponent<HelpManager>())
                {
                    if (tr.GetComponent<HelpManager>().towIcon.activeSelf)
                    {
                        list_Icon[i].iconType = 5;
                        list_Icon[i].icon.sprite = icons[5];
                    }

                    if (tr.GetComponent<HelpManager>().gasIcon.activeSelf)
                    {
                        list_Icon[i].iconType = 4;
                        list_Icon[i].icon.sprite = icons[4];
                    }

                    if (tr.GetComponent<HelpManager>().repairIcon.activeSelf)
                    {
                        list_Icon[i].iconType = 6;
                        list_Icon[i].icon.sprite = icons[6];
                    }

                }


                for (int i2 = 0; i2 < hud.Huds.Count; i2++)
                {

                    if (hud.Huds[i2].m_Target == tr)
                    {

                        switch (list_Icon[i].iconType)
                        {

                            case 0:

                                hud.Huds[i2].m_Icon = icon_Metka;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_игрок");
                                hud.Huds[i2].Hide = true;
                                list_Icon[i].isAnim = false;

                                break;

                            case 1:

                                hud.Huds[i2].m_Icon = icon_Metka;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_другойИгрок");
                                hud.Huds[i2].Hide = true;
                                list_Icon[i].isAnim = false;
                                break;

                            case 8:

                                hud.Huds[i2].m_Icon = icon_Metka;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_метка");
                                hud.Huds[i2].Hide = false;
                                break;

                            case 4:

                                hud.Huds[i2].m_Icon = icon_Gas;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_заправить");
                                hud.Huds[i2].Hide = false;

                                list_Icon[i].isAnim = true;

                                break;

                            case 5:

                                hud.Huds[i2].m_Icon = icon_Truck;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_буксировать");
                                hud.Huds[i2].Hide = false;
                                list_Icon[i].isAnim = true;

                                break;

                            case 6:

                                hud.Huds[i2].m_Icon = icon_Repair;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_починить");
                                hud.Huds[i2].Hide = false;
                                list_Icon[i].isAnim = true;

                                break;

                            case 15:

                                hud.Huds[i2].m_Icon = icon_STO;
                                hud.Huds[i2].m_Text = SmartLocalization.Localisation.instanceLocalisation.GetText("м_СТО");
                                hud.Huds[i2].Hide = isHide;
                                list_Icon[i].isAnim = true;

                                break;


                        }


                    }
                }
            }
        }

        checkIcons();
    }

    /// <summary>
    /// Picks a tint by bands of 100 over a seed from GetRandom(1100), which is between 0 and 1100.
    /// For example, seed 550 gives green and 110 gives blue. Seeds up to 100 and from 900 to 1000
    /// stay white, and seeds above 1000 give yellow.
    /// </summary>
    Color getRandColor()
    {

        Color color = Color.white;

        float colorSeed = UI_Map.GetRandom(1100);

        if (colorSeed > 100 && colorSeed <= 200)
        {
            color = Color.blue;
        }

        if (colorSeed > 200 && colorSeed <= 300)
        {
            color = Color.clear;
        }

        if (colorSeed > 300 && colorSeed <= 400)
        {
            color = Color.cyan;
        }

        if (colorSeed > 400 && colorSeed <= 500)
        {
            color = Color.gray;
        }

        if (colorSeed > 500 && colorSeed <= 600)
        {
            color = Color.green;
        }

        if (colorSeed > 600 && colorSeed <= 700)
        {
            color = Color.grey;
        }

        if (colorSeed > 700 && colorSeed <= 800)
        {
            color = Color.magenta;
        }

        if (colorSeed > 800 && colorSeed <= 900)
        {
            color = Color.red;
        }

        if (colorSeed > 900 && colorSeed <= 1000)
        {
            color = Color.white;
        }

        if (colorSeed > 1000)
        {
            color = Color.yellow;
        }

        return color;
    }

    /// <summary>
    /// Returns a value from 0 to range weighted toward 0, because 1 − √u has a density that falls
    /// linearly to 0 at range. For example, u 0.25 gives 0.5 × range and u 0.81 gives 0.1 × range.
    /// For range 1100, a result above 1000 needs √u &lt; 1/11, that is u &lt; 1/121.
    /// </summary>
    public static float GetRandom(float range)
    {
        return (1f - Mathf.Sqrt(UnityEngine.Random.value)) * range;
    }

    /// <summary>
    /// Collects targets whose questID is longer than one character and resolves through Quest_Data,
    /// then picks one with the same low-biased GetRandom rounded to an index. For example, with 3
    /// matches, GetRandom(2) returning 1.4 picks index 1. At least one match is needed for the
    /// indexing to succeed.
    /// </summary>
    public MapTarget getRandomQuest()
    {

        List<MapTarget> quests = new List<MapTarget>();

        for (int i = 0; i < list_MapTarget.Count; i++)
        {
            if (list_MapTarget[i] != null && list_MapTarget[i].questID != null && list_MapTarget[i].questID.Length > 1)
            {
                Quest q = Quest_Data.instance.getQuest(list_MapTarget[i].questID);
                if (q != null)
                {
                    if (list_MapTarget[i] != null)
                        quests.Add(list_MapTarget[i]);
                }
            }
        }



        return quests[Mathf.RoundToInt(GetRandom(quests.Count - 1))];

    }

}
