/// <summary>
/// Map icon types of MapTarget.iconType that are named in code.
/// </summary>
public static class IconTypes
{
    // The map icon of the cases of the shared BG quests; Quest_BG_Controller removes icons of this type.
    public const int QuestStroika = 10;
}
