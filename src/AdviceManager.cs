/*
 * Shows one-time hints tied to target objects and counts each target's activations in PlayerPrefs
 * under the key advice plus the object's name. Start attaches an AdviceTarget to each target that
 * lacks one, so enabling that target counts by itself. TargetActivate and TargetActivateOff let
 * callers count and hide hints explicitly, and they use the same key.
 */
using UnityEngine;

public class AdviceManager : MonoBehaviour
{
    public static AdviceManager instance;
    public Advice[] advices;
    void Start()
    {
        instance = this;
        
        foreach (Advice entry in advices)
        {
            if (entry.target.GetComponent<AdviceTarget>() == null)
            {
                // The added target gets this hint and its count, which it checks on each enable.
                AdviceTarget target = entry.target.AddComponent<AdviceTarget>();
                target.needActivate = entry.countEnable;
                target.adv = entry.advice;
            }
        }
    }

    public void TargetActivate(GameObject _target)
    {
        Debug.LogError("РАБОТАЕТ " + gameObject.name + " "+ _target.name);
        int count = PlayerPrefs.GetInt("advice"+ _target.name, 0);
        count += 1;
        PlayerPrefs.SetInt("advice" + _target.name, count);
        foreach (Advice entry in advices)
        {
            // The test is equality, not >=, so a hint shows on exactly that activation and not on
            // later ones: countEnable 3 shows it on the third. The hint is destroyed ten seconds
            // later.
            if (entry.target == _target && count == entry.countEnable)
            {
                entry.advice.SetActive(true);
                Destroy(entry.advice,10f);
            }
        }
        PlayerPrefs.Save();
    }
    public void TargetActivateOff(GameObject _target)
    {
       
        int count = PlayerPrefs.GetInt("advice" + _target.name, 0);
        foreach (Advice entry in advices)
        {
            if (entry.target == _target && count == entry.countEnable)
            {
                if (entry.advice)
                {
                    entry.advice.SetActive(false);
                }
            }
        }
    }
}
