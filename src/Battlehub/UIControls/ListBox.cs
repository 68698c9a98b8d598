/*
 * Declares ListBox as an ItemsControl subclass that adds no members of its own.
 */
using Battlehub.UIControls.MenuControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Battlehub.UIControls
{
    public class ListBox : ItemsControl
    {

    }
}
