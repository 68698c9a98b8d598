using UnityEngine;

public class LoaderLevel : MenuSUVs {

	
	// Use this for initialization
	void Start () {

		// Clicking this menu item loads the city scene by its name.
		OnMouseDown = ()=>{ UnityEngine.SceneManagement.SceneManager.LoadScene ("RCC City Mobile UI");};
		
	}
	

}
