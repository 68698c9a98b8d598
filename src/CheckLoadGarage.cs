using UnityEngine;

public class CheckLoadGarage : MonoBehaviour
{
    public GameObject go;

    // Use this for initialization
    void Start()
    {
        // Which branch runs depends on whether a UI_Controller has already set its instance before
        // this Start.
        if (UI_Controller.instance != null) {
            Destroy(go);
        } else {
            go.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
