/*
 * Trigger checkpoint for the tutorial: the first time UI_Tutorial's car enters it, it moves the
 * tutorial on one step, and it switches itself off while that car object is inactive.
 */
using UnityEngine;

public class TutorialPoint : MonoBehaviour
{

    public bool isCollisionEnter;

    void Start()
    {

    }

    void Update()
    {

        if (gameObject.activeSelf)
        {
            if (UI_Tutorial.instance && UI_Tutorial.instance.myCar && !UI_Tutorial.instance.myCar.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (isCollisionEnter) return;

        if (col.gameObject == UI_Tutorial.instance.myCar)
        {
            isCollisionEnter = true;

            UI_Tutorial.instance.nextStep();
        }
    }
}
