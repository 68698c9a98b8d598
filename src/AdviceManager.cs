using UnityEngine;

public class AdviceManager : MonoBehaviour
{
    public static AdviceManager instance;
    public Advice[] advices;
    void Start()
    {
        instance = this;
        
        // Every target needs an AdviceTarget; it is added here if missing.
        foreach (Advice i in advices)
        {
            if (i.target.GetComponent<AdviceTarget>() == null)
            {
                // The added target gets this hint and its count, which it checks on each enable.
                AdviceTarget target = i.target.AddComponent<AdviceTarget>();
                target.needActivate = i.countEnable;
                target.adv = i.advice;
            }
        }
    }

    public void TargetActivate(GameObject _target)
    {
        Debug.LogError("РАБОТАЕТ " + gameObject.name + " "+ _target.name);
        // Uses the same PlayerPrefs key as AdviceTarget, so both share one counter per object
        // name.
        int _step = PlayerPrefs.GetInt("advice"+ _target.gameObject.name, 0);
        _step += 1;
        PlayerPrefs.SetInt("advice" + _target.gameObject.name, _step);
        foreach (Advice i in advices)
        {
            // Shows only on the exact count, so later activations do not repeat it.
            if (i.target == _target && _step == i.countEnable)
            {
                i.advice.SetActive(true);
                // The hint object is destroyed after ten seconds.
                Destroy(i.advice.gameObject,10f);
            }
        }
        PlayerPrefs.Save();
    }
    public void TargetActivateOff(GameObject _target)
    {
       
        int _step = PlayerPrefs.GetInt("advice" + _target.gameObject.name, 0);
        foreach (Advice i in advices)
        {
            if (i.target == _target && _step == i.countEnable)
            {
                if (i.advice)
                {
                    i.advice.SetActive(false);
                }
            }
        }
    }
}
