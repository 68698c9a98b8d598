/*
 * Turns a click on the map image into a user waypoint. The click is converted to a local point in
 * the map's rectangle, and its x and y become world x and z. A downward raycast from height 1500
 * then finds the ground height before the point goes to UI_Map.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapController :  MonoBehaviour, IPointerClickHandler {

	MapTarget metka;

	void Start () {
	
	}
	
	void Update () {
	
	}
	public void OnPointerClick(PointerEventData eventData)
	{
		if (metka != null)
		{
			UI_Map.instance.removeTargetFromMap (metka);
		} else {

			Vector2 pos;  
			
			RectTransformUtility.ScreenPointToLocalPointInRectangle (gameObject.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out pos);

			Vector3 point = new Vector3(pos.x, 1500, pos.y);
			Debug.Log("поставили пользовательскую метку");
			RaycastHit hit;
			// If the ray hits nothing, the waypoint keeps y = 1500.
			if (Physics.Raycast(point, Vector3.down * 5000, out hit)){
				Debug.Log("позиция метки по y - "+hit.point.y);
				point = new Vector3(pos.x, hit.point.y, pos.y);
				
			}
			UI_Map.instance.setUserWaypoint (point);
		}
	}
}
