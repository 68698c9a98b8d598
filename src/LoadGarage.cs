/*
 * Applies debug flags, then loads either the tutorial or the Garage scene asynchronously while
 * feeding the load progress into the loading screen's bar.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;

public class LoadGarage : MonoBehaviour {
	AdviceOfLoading advice;
	public bool delPrefs=false;
	public bool isTest=false;
	public bool isWeapon=false;
	public void Start () {
		if (delPrefs) {
			PlayerPrefs.DeleteAll ();
		}
		if (isTest) {
			PlayerData.currVersion="test";
		}
		PlayerData.isWeapon=isWeapon;
		// The flag is stored as a string and defaults to "true", so a first run goes to the
		// tutorial.
		PlayerData.isTutorial=bool.Parse (PlayerPrefs.GetString ("isTutorial", "true"));
		advice = FindObjectOfType<AdviceOfLoading> ();
		advice.isCanAnim=false;
		if (!PlayerData.isTutorial) {
			StartCoroutine(LoadSceneAsyncByName ("Garage",OnLoadLevelProgressUpdate));
		}
		else{
			StartCoroutine(LoadSceneAsyncByName ("tutorial",OnLoadLevelProgressUpdate));
		}
	}
	static public IEnumerator LoadSceneAsyncByName(string nextLevel,ProgressDelegate progressDelegate){
		AsyncOperation async = SceneManager.LoadSceneAsync (nextLevel);
		while (!async.isDone) {
			progressDelegate(async.progress);
			// Unity holds async loads near 0.9 until activation is allowed, so activation is
			// released once progress passes 0.8.
			async.allowSceneActivation=(async.progress > 0.8);
			yield return null;
		}
	}
	void OnLoadLevelProgressUpdate(float progress)
	{
		advice.progressBar.fillAmount = progress;
		Debug.Log ("async.progress: "+progress);

	}
}
