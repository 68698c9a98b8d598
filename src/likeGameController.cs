/*
 * Shows a feedback panel that asks whether the player likes the game, then either offers rating or
 * collects reasons for disliking it. Each answer is logged to Google Analytics when an instance
 * exists. Start subscribes to scene loads and counts loads of the Garage scene. The prompt is
 * considered only while that count equals one and the player is logged in. PlayerPrefs keys record
 * that the like question was shown and whether the player chose to rate later.
 */
using UnityEngine; 
using UnityEngine.SceneManagement;
using UnityEngine.UI; 

public class likeGameController : MonoBehaviour 
{ 
public GameObject panel; 
public GameObject like; 
public GameObject rate; 
public GameObject thanks; 
public GameObject whyNotLike;

public Toggle gr;
public Toggle slow;
public Toggle hard;
public Toggle undst;

void Start()
{
  SceneManager.sceneLoaded += OnSceneLoaded;
}

public int count;

void OnSceneLoaded(Scene scene, LoadSceneMode mode)
{
	
 if(scene.name=="Garage")
 {
  count++;
 }

 // After the first Garage load, count stays at 1 until the next Garage load, so other scenes
 // loaded in between also pass this check.
 if(count==1)
 if(PlayerData.isLogin)  {
 // The like question shows once, since likeGame becomes 1 when it appears. After that, the rate
 // dialog returns only when rateGame is 2.
 if(PlayerPrefs.GetInt("likeGame",0)==0)  
 {
  if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogScreen("rate"); 
  panel.SetActive(true);
  like.SetActive(true);
  PlayerPrefs.SetInt("likeGame",1);
  PlayerPrefs.Save();
 }
 else
 if(PlayerPrefs.GetInt("rateGame",0)==2)
 {
  if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogScreen("rate"); 
  panel.SetActive(true);
  rate.SetActive(true);
 }
 else panel.SetActive(false); 
}

 }

 public void LikeGameAnswer(bool answer)  
 { 
  like.SetActive(false); 
  if(answer) 
  { 
   rate.SetActive(true); 
   if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogEvent("like","likeQ","likeA",1); 
  } 
  else 
  { 
   whyNotLike.SetActive(true); 
   if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogEvent("like","likeQ","likeNotA",1); 
  } 
 }

 /// <summary>
 /// 1 opens the store page; 2 means later and stores rateGame as 2 so the rate prompt can return; 0
 /// declines. The panel closes in every case.
 /// </summary>
 public void RateAnswer(int answer) 
 {
 panel.SetActive(false); 
 if(answer==1) 
 { 
   if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogEvent("like","rateQ","rateA",1); 

   Application.OpenURL("market://details?id=com.example.cargame");
 } 

 if(answer==2) 
 { 
  PlayerPrefs.SetInt("rateGame",2); 
  PlayerPrefs.Save(); 
  if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogEvent("like","rateQ","rateLateA",1);
 }
 if(answer==0)  
 { 
  if(GoogleAnalyticsV3.instance) GoogleAnalyticsV3.instance.LogEvent("like","rateQ","rateNotA",1); 
 }
 }

/// <summary>
/// Logs one event for each checked reason, then swaps the reasons view for the thank-you view.
/// </summary>
public void Send()
{
 if(GoogleAnalyticsV3.instance) 
 {
	if(gr.isOn) GoogleAnalyticsV3.instance.LogEvent("like","notLike","graphics",1); 
	if(slow.isOn)  GoogleAnalyticsV3.instance.LogEvent("like","notLike","slow",1);
 	if(hard.isOn) GoogleAnalyticsV3.instance.LogEvent("like","notLike","hard",1);
 	if(undst.isOn) GoogleAnalyticsV3.instance.LogEvent("like","notLike","undestends",1);
 } 	
 whyNotLike.SetActive(false);
 thanks.SetActive(true);
}

 }
