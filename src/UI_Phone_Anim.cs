/*
 * Animates an in-game phone icon while a call is ringing and opens the phone when it is clicked.
 * While isAnim is set, Update swings the object about its z axis between -maxAngle and maxAngle at
 * speed degrees per second and pulses an orange background between transparent and opaque. click
 * picks which phone panel to show from that same flag and then calls stop.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_Phone_Anim : MonoBehaviour
{

    public bool isAnim;
    public bool isRevers;
    public float maxAngle;
    public float speed;
    public float angle;
    public GameObject phoneGO;
    public GameObject btns;
    public GameObject quests;
    public GameObject speedQuest;
    public Image bg_orange;
    public float alpha;
    bool isAlphaRevers;

    void Start()
    {

    }

    void Update()
    {
        if (isAnim)
        {
            //phone
            if (!isRevers)
            {
                // The angle can pass maxAngle by one frame's step before the direction flips;
                // speed 90 at 0.02 s per frame moves 1.8 degrees a step.
                if (angle < maxAngle)
                {
                    angle += Time.deltaTime * speed;
                    transform.localRotation = Quaternion.Euler(0, 0, angle);
                }
                else
                {
                    isRevers = true;
                }
            }
            else
            {
                if (angle > -maxAngle)
                {
                    angle -= Time.deltaTime * speed;
                    transform.localRotation = Quaternion.Euler(0, 0, angle);
                }
                else
                {
                    isRevers = false;
                }
            }

            //bg
            if (!isAlphaRevers)
            {
                // Alpha rises and falls by 1 per second, so a full pulse takes about two seconds.
                if (alpha < 1)
                {
                    alpha += Time.deltaTime;
                }
                else
                {
                    isAlphaRevers = true;
                }
            }
            else
            {
                if (alpha > 0)
                {
                    alpha -= Time.deltaTime;
                }
                else
                {
                    isAlphaRevers = false;
                }
            }
            bg_orange.color = new Color(1, 0.5f, 0, alpha);
        }
        else
        {
            // Once stopped, the background is cleared a single time; stop leaves alpha as it was,
            // so a new ring resumes the pulse from that value.
            if (bg_orange.color.a > 0)
            {
                bg_orange.color = new Color(1, 0.5f, 0, 0);
            }
        }
    }

    public void click()
    {
        phoneGO.SetActive(true);

        // isAnim is read before stop clears it: a click while ringing opens the speed quest with a
        // random caller, and any other click opens the normal buttons.
        if (isAnim)
        {
            btns.SetActive(false);
            quests.SetActive(false);
            speedQuest.SetActive(true);
            UI_Phone_Message.instance.setRandomQuest();
        }
        else
        {
            btns.SetActive(true);
            quests.SetActive(false);
            speedQuest.SetActive(false);
        }

        stop();
    }

    public void stop()
    {
        Debug.LogError("stop phone anim");
        isAnim = false;
        angle = 0;
        transform.localRotation = Quaternion.identity;
    }
}
