/*
 * Builds and refreshes a scrollable list of friends and of the other players in the current Photon
 * room. While the window is active and the player is logged in, Update calls
 * AccountManager.getFriends every 20 seconds. updateFriendList either rebuilds the rows and sends
 * a Photon FindFriends request, which closes a rebuild gate, or, while the gate is closed, only
 * marks rows online through updateFix. OnUpdatedFriendList rebuilds every row from the room
 * players and the Photon friend statuses. The static room and isConnectToFriend fields hold the
 * chosen room while UI_Controller joins a friend.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using System;

public class FriendsWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static FriendsWindow instance;

    public RectTransform scroll;
    public GameObject prefabFriendItem;
    public Transform friendItemParent;
    public List<GameObject> friendListGO;
    public List<FriendsItem> friendList;
    public GameObject noPlayers;

    /// <summary>
    /// While true, updateFriendList rebuilds the rows. It is cleared after FindFriends is sent and
    /// set again when the timer runs out.
    /// </summary>
    private bool isCanUpdateFriends = true;
        
    /// <summary>
    /// Counts down in Update. When it reaches zero or less it is reset to 20 and the gate reopens.
    /// </summary>
    public float timer_isCanUpdateFriends = 20.0f;

    public static bool isConnectToFriend;

    public static string room = string.Empty;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if(gameObject.activeSelf && PlayerData.isLogin)
        {
            // The timer is reset before getFriends is called, so the next poll is 20 seconds away
            // whatever that call does; at 0.02 s per frame this is about 1000 frames.
            if(timer_isCanUpdateFriends <= 0.0f)
            {
                isCanUpdateFriends = true;
                timer_isCanUpdateFriends = 20.0f;

                AccountManager.instance.getFriends();
            }
            else
            {
                timer_isCanUpdateFriends -= Time.deltaTime;
            }
        }
    }

    public void addToFriend(string playfabID)
    {
        AccountManager.instance.addFriend(playfabID);
    }

    public void connectToFriend(string room_)
    {
        // The player is already in the requested room, so there is nothing to join and the static
        // fields keep their earlier values.
        if (PhotonNetwork.room != null && PhotonNetwork.room.Name == room_)
            return;

        // Both statics are set before UI_Controller.jointToFriend is called, and room holds the
        // target room name.
        isConnectToFriend = true;

        room = room_;

        UI_Controller.instance.jointToFriend();
    }

    void closeDialog()
    {
        UI_Controller.instance.openDialog("CloseAll", string.Empty);
    }

    public void removeFriend()
    {

    }

    /// <summary>
    /// Compares every row with every pending ID in friends_temp, e.g. 15 comparisons for 5 rows and
    /// 3 IDs; each row that matches is set to state 2 and redrawn, and the other rows keep their
    /// state. The pending list is replaced with an empty one even when nothing matched.
    /// </summary>
    public void updateFix()
    {
        Debug.Log("PlayerData.friends_temp.Count: " + PlayerData.friends_temp.Count + " friendList.Count: " + friendList.Count);

        if (PlayerData.friends_temp.Count > 0)
        {
            for (int i = 0; i < friendListGO.Count; i++)
            {
                for (int ii = 0; ii < PlayerData.friends_temp.Count; ii++)
                {
                    Debug.Log("PlayerData.friends_temp[ii]: " + PlayerData.friends_temp[ii] + " friendList[i].playfabID: " + friendListGO[i].GetComponent<FriendsItem>().playfabID);

                    if (friendListGO[i].GetComponent<FriendsItem>().playfabID == PlayerData.friends_temp[ii])
                    {
                        friendListGO[i].GetComponent<FriendsItem>().state = 2;
                        friendListGO[i].GetComponent<FriendsItem>().init();
                    }
                }
            }
        }

        PlayerData.friends_temp = new List<string>();
    }

    public void updateFriendList()
    {
        // While the gate is closed the rows are not rebuilt: updateFix switches only rows whose ID
        // is in friends_temp to online, and clears the list.
        if (!isCanUpdateFriends)
        {
            updateFix();

            return;
        }

        // The old rows are destroyed and the list replaced, so no old references are reused when
        // the new rows are added.
        for (int i = 0; i < friendListGO.Count; i++)
        {
            Destroy(friendListGO[i]);
        }

        friendListGO = new List<GameObject>();

        // If no one else is in the room and there are no friends, the placeholder is shown,
        // dialogs are closed and nothing is built.
        if (PhotonNetwork.otherPlayers.Length == 0)
        {
            if (PlayerData.friends.Count == 0)
            {
                Debug.Log("нет друзей");
                noPlayers.SetActive(true);
                
                UI_Controller.instance.openDialog("CloseAll", string.Empty);

                return;
            }
            else
            {
                noPlayers.SetActive(false);
            }
        }
        else
        {
            noPlayers.SetActive(false);
        }

        List<string> friendsPlayfabId = new List<string>();
        
        // FindFriends is sent only when friends exist. Closing the gate here sends later calls
        // through updateFix until the timer reopens it.
        if (PlayerData.friends.Count > 0)
        {
            for (int f = 0; f < PlayerData.friends.Count; f++)
            {
                friendsPlayfabId.Add(PlayerData.friends[f].FriendPlayFabId);
            }
            
            PhotonNetwork.FindFriends(friendsPlayfabId.ToArray());

            isCanUpdateFriends = false;
        }

        for (int o = 0; o < PhotonNetwork.otherPlayers.Length; o++)
        {
            // A room player's NickName is compared with the friends' PlayFab IDs. A player with no
            // match gets a row in state 0 with an add button.
            if (!friendsPlayfabId.Contains(PhotonNetwork.otherPlayers[o].NickName))
            {
                GameObject tempGO = Instantiate(prefabFriendItem);
                friendListGO.Add(tempGO);
                tempGO.transform.SetParent(friendItemParent);
                tempGO.transform.localScale = Vector3.one;

                FriendsItem fi = tempGO.GetComponent<FriendsItem>();

                fi.friendName.text = PhotonNetwork.otherPlayers[o].CustomProperties["DisplayName"].ToString();
                
                fi.state = 0;

                // Kept in a local for each pass of the loop, which the click handler captures, so
                // each button adds its own player.
                string playfabIDTemp = PhotonNetwork.otherPlayers[o].CustomProperties["PlayfabID"].ToString();

                fi.playfabID = playfabIDTemp;

                fi.btnAdd.onClick.AddListener(() => addToFriend(playfabIDTemp));

                fi.init();
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole list: first the room players who are not friends, as in updateFriendList,
    /// then one row for each PlayerData friend, with its state taken from PhotonNetwork.Friends.
    /// </summary>
    public void OnUpdatedFriendList()
    {
        for (int i = 0; i < friendListGO.Count; i++)
        {
            Destroy(friendListGO[i]);
        }

        friendListGO = new List<GameObject>();

        if (PhotonNetwork.otherPlayers.Length == 0)
        {
            if (PlayerData.friends.Count == 0)
            {
                Debug.Log("нет друзей");
                noPlayers.SetActive(true);

                UI_Controller.instance.openDialog("CloseAll", string.Empty);

                return;
            }
            else
            {
                noPlayers.SetActive(false);
            }
        }

        List<string> friendsPlayfabId = new List<string>();

        for (int i = 0; i < PlayerData.friends.Count; i++)
        {
            friendsPlayfabId.Add(PlayerData.friends[i].FriendPlayFabId);
        }

        for (int o = 0; o < PhotonNetwork.otherPlayers.Length; o++)
        {
            if (!friendsPlayfabId.Contains(PhotonNetwork.otherPlayers[o].NickName))
            {
                GameObject tempGO = Instantiate(prefabFriendItem);
                friendListGO.Add(tempGO);
                tempGO.transform.SetParent(friendItemParent);
                tempGO.transform.localScale = Vector3.one;

                FriendsItem fi = tempGO.GetComponent<FriendsItem>();

                fi.friendName.text = PhotonNetwork.otherPlayers[o].CustomProperties["DisplayName"].ToString();

                Debug.LogError("не наш друг: " + PhotonNetwork.otherPlayers[o].CustomProperties["DisplayName"].ToString());

                fi.state = 0;
                
                string playfabIDTemp = PhotonNetwork.otherPlayers[o].CustomProperties["PlayfabID"].ToString();

                fi.playfabID = playfabIDTemp;

                fi.btnAdd.onClick.AddListener(() => addToFriend(playfabIDTemp));

                fi.init();
            }
        }

        // Without Photon friend results, no friend rows are built, and the dialog close and
        // placeholder update below are skipped.
        if (PhotonNetwork.Friends == null)
            return;

        List<FriendInfo> photonFriendsTemp = PhotonNetwork.Friends;

        for (int i = 0; i < PlayerData.friends.Count; i++)
        {
            GameObject tempGO = Instantiate(prefabFriendItem);
            friendListGO.Add(tempGO);
            tempGO.transform.SetParent(friendItemParent);
            tempGO.transform.localScale = Vector3.one;

            FriendsItem fi = tempGO.GetComponent<FriendsItem>();

            fi.friendName.text = PlayerData.friends[i].TitleDisplayName;

            fi.playfabID = PlayerData.friends[i].FriendPlayFabId;

            // A matching entry sets state 1 for offline, 2 for online, or 3 for in a room, and
            // binds the connect button to that room; e.g. online in room "A" gives state 3, and a
            // click calls connectToFriend("A"). A friend with no entry keeps the prefab's state.
            for (int f = 0; f < photonFriendsTemp.Count; f++)
            {
                if (photonFriendsTemp[f].Name == PlayerData.friends[i].FriendPlayFabId)
                {
                    if (photonFriendsTemp[f].IsOnline == true)
                    {
                        fi.state = 2;

                        if (photonFriendsTemp[f].IsInRoom == true)
                        {
                            fi.state = 3;

                            string roomTemp = photonFriendsTemp[f].Room;

                            fi.btnConnect.onClick.AddListener(() => connectToFriend(roomTemp));
                        }
                    }
                    else
                    {
                        fi.state = 1;
                    }
                }
            }

            fi.init();
        }

        UI_Controller.instance.openDialog("CloseAll", string.Empty);

        // The placeholder is shown only when both the friend list and the other players in the
        // room are empty.
        noPlayers.SetActive(PlayerData.friends.Count == 0 && PhotonNetwork.otherPlayers.Length == 0);
    }
}
