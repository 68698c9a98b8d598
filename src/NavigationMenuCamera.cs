/*
 * Camera menu whose two private handlers only forward to the base OpenMenu and Back.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationMenuCamera : NavigationMenu
{
    public Transform[] carCameraPos;
    public Transform cameraPos;
    public Transform backCameraPos;

    private void ChangeCameraPos()
    {
        OpenMenu();
    }

    private void CameraBack()
    {
        Back();
    }
}
