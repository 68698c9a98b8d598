/*
 * Loads the LoadGame scene as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class emptyScene : MonoBehaviour
{

	void Start ()
	{
	  SceneManager.LoadScene("LoadGame");
	}

	void Update ()
	{
		
	}
}
