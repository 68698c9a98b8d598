/*
 * Animates a loading screen. On enable it resets the progress bar and picks a random car picture
 * and a localized tip, then fills the bar each frame until hide() forces it full and hands the
 * fade to UI_Controller.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
public class AdviceOfLoading : MonoBehaviour
{
    public Text tx_advice;
    public Sprite[] cars;
    public Image img;
    public Image progressBar;
    public int coutAdvice;
    public float speedLoading;
    public bool isCanHide;
    public bool isCanAnim;

    bool hasAdvice;
    float timer = 10f;

    void OnEnable()
    {

        progressBar.fillAmount = 0;
        // Random.Range with ints excludes the upper bound, so indices 1 to Length-1 are picked and
        // index 0 is not.
        img.sprite = cars[Random.Range(1, cars.Length)];
        NewAdvice();
        isCanAnim = true;
    }
        
    void Update() {
        if (!hasAdvice) {
            NewAdvice();
        }
        // timer starts at 10, so the first tip change comes after about five seconds and later
        // ones about every fifteen.
        if (timer > 15) {
            NewAdvice();
            timer = 0;
        }
        timer += Time.deltaTime;

        if (isCanAnim) {
            if (progressBar.fillAmount < 1) {
                isCanHide = false;
                progressBar.fillAmount += speedLoading * Time.deltaTime;
              
            }
        }
    }

    public void hide() {
        progressBar.fillAmount = 1;
        UI_Controller.instance.alpha = 0;
        isCanHide = true;
        isCanAnim = false;
        UI_Controller.instance.isTimerAlpha = true;
    }

    void NewAdvice()
    {
        if (Localisation.instanceLocalisation)
        {
            hasAdvice = true;
          // Tip keys run from adviceLoading1 to adviceLoading10, because the upper bound 11 is
          // excluded.
          tx_advice.text = Localisation.instanceLocalisation.GetText("adviceLoading" + Random.Range(1, 11));
        }
    }

}
