/*
 * Plays the case-opening sequence and credits its rewards. Open spends one case through
 * CasesController, keeps the Case, shows the closed container with rewards hidden and sets
 * animState to 1. Update then steps a state machine: 1 shakes the container for animDuration
 * seconds, 2 swaps to the open container and credits the rewards, 3 fades the rewards in while
 * shrinking them to normal scale, and 4 idles. Crediting also starts a timer that hides the window
 * timeToCloseWindow seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaseWindow : MonoBehaviour
{
	public GameObject window;
	public GameObject containerClose,containerOpen;
	public Transform containerTransform;
	public Image[] image_reward;
	public Text[] text_reward;

	public float animDuration = 5f;
	public float animPower = 5f;

	private int animState;

	private float elapsed;
	private float percentComplete;
	private Vector3 originalPos;

	private Case myContainer;
	private Vector3 scaleCurr;
	private float alphaCurr;
	private bool isTimerToClose;
	private float timerToClose;
	public float timeToCloseWindow;

	void Start ()
	{
		originalPos = containerClose.transform.position;
		percentComplete = 1f;
		window.SetActive (false);
	}

	void Update ()
	{
		switch (animState) {
		case 1:
			animShake_Process ();
			break;
		case 2:
			animOpen ();
			break;
		case 3:
			animReward_Process ();
			break;
		}

		if (isTimerToClose) {
			if (timerToClose < timeToCloseWindow) {
				timerToClose += Time.deltaTime;
			} else {
				timerToClose = 0;
				isTimerToClose = false;
				window.SetActive (false);
			}
		}
	}

	void animReward_Process(){
		// Scale drops and alpha rises by deltaTime each frame, so scale 2 to 1 and alpha 0 to 1
		// both take about one second.
		if (scaleCurr.x <= 1f) {
			scaleCurr = Vector3.one;
			alphaCurr = 1f;
			animState = 4;
		} else {
			scaleCurr.x -= Time.deltaTime;
			scaleCurr.y -= Time.deltaTime;
			scaleCurr.z -= Time.deltaTime;
			alphaCurr += Time.deltaTime;
		}
		// Loops over image_reward's length, so text_reward must be at least as long.
		for (int a = 0; a < image_reward.Length; a++) {
			image_reward [a].GetComponent<CanvasRenderer> ().SetAlpha (alphaCurr);
			image_reward [a].transform.localScale = scaleCurr;
			text_reward [a].GetComponent<CanvasRenderer> ().SetAlpha (alphaCurr);
			text_reward [a].transform.localScale = scaleCurr;
		}
	}

	public void Open(Case container){
		CasesController.instance.changeNumCase (1, false);
		myContainer = container;
		containerClose.SetActive (true);
		containerOpen.SetActive (false);
		window.SetActive (true);
		setRewards (false);
		animStart ();
	}

	void animStart ()
	{
		// Rest position is captured only after a finished shake, so a restart mid-shake does not
		// take a displaced position as rest.
		if (percentComplete == 1) {
			originalPos = containerTransform.localPosition;
		}

		elapsed = 0f;
		animState = 1;
	}

	void animShake_Process(){
		if (elapsed < animDuration) {
			elapsed += Time.deltaTime;
			//complete the %
			percentComplete = elapsed / animDuration;
			percentComplete = Mathf.Clamp(percentComplete,0,1f);

			// Offset fades linearly: with animPower 5, halfway through it is at most 2.5 units,
			// and on the last frame it is zero, so the container settles back.
			Vector3 randAnimVec = Random.insideUnitSphere * animPower * (1f - percentComplete);
			containerTransform.localPosition = originalPos + randAnimVec;
		} else {
			animState = 2;
		}
	}

	void animOpen(){
		containerClose.SetActive (false);
		containerOpen.SetActive (true);
		scaleCurr = Vector3.one * 2f;
		alphaCurr = 0f;
		animReward_Process ();
		animState = 3;
		setRewards (true);

		isTimerToClose = true;
	}

	void setRewards(bool isView){
		for (int a = 0; a < image_reward.Length; a++) {
			image_reward [a].gameObject.SetActive (isView);
			text_reward [a].gameObject.SetActive (isView);
			if (myContainer != null) {
				text_reward [a].text = "" + myContainer.content[a];
			}
		}
		if (isView) {
			// content[0] is added as cases, content[1] and content[2] as the GC and SC currencies
			// when positive.
			CasesController.instance.changeNumCase (myContainer.content [0], true);
			if (myContainer.content [1] > 0) {
				AccountManager.instance.addVC (myContainer.content [1], "GC");
			}
			if (myContainer.content [2] > 0) {
				AccountManager.instance.addVC (myContainer.content [2], "SC");
			}
		}
	}
}
