// Stand-in for Battlehub UIControls' ItemsControl: the base of the game's ListBox, which uses none
// of its members.
using UnityEngine;

namespace Battlehub.UIControls
{
    public class ItemsControl : MonoBehaviour
    {
    }
}
