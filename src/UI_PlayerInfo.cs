/*
 * Plain record of a player's profile fields, every one stored as a string.
 */
using UnityEngine;

public class UI_PlayerInfo  {
    public string playfabID;
    public string playerName;
    public string playerAvatar;
    public string playerLevel;
    public string playerWins;
    public string playerDefeats;
    public string playerTime;
    public string playerFuel;
}
