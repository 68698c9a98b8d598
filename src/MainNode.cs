/*
 * Shows the current car's name in a text field on start and each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainNode : MonoBehaviour
{
    public Text nameCar;

    void Start()
    {
        nameCar.text = GameManager.instance.carSpecifications.carName;
    }

    void OnEnable()
    {
        nameCar.text = GameManager.instance.carSpecifications.carName;
    }
}
