/*
 * Counts each enable of its object in PlayerPrefs and shows the hint on exactly the
 * needActivate-th one; OnDisable hides the hint only if that same enable showed it.
 */
using UnityEngine;

public class AdviceTarget : MonoBehaviour
{
    public int count;
    public int needActivate;
    public GameObject adv;
    void OnEnable()
    {
        count = PlayerPrefs.GetInt("advice" + gameObject.name, 0);
        count += 1;
        PlayerPrefs.SetInt("advice" + gameObject.name, count);
        if (count == needActivate)
        {
            if (adv) { adv.SetActive(true); Destroy(adv,10f); }
        }
        PlayerPrefs.Save();
    }
    
    void OnDisable()
    {
        if (count == needActivate)
        {
            if (adv)
            {
                adv.SetActive(false);
            }
        }
    }

}
