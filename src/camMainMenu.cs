/*
 * Orbits a main-menu camera around a chosen car's pivot point. One-finger drags spin the pivot or
 * an interior camera, and two-finger pinches change the distance. ChoseCar must run first: it sets
 * the pivot, distance and height, and decides whether touch input is used, and Update and
 * LateUpdate return early until a pivot exists. Update turns touches into rotation, height and
 * distance changes. LateUpdate then places the camera behind the pivot with damped yaw and height
 * and aims it at the pivot.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.SceneManagement; 
using UnityEngine.EventSystems;
 
public class camMainMenu : MonoBehaviour 
{ 
public Transform playerCar; 
private Camera cam; 
private float defaultHeight; 
private float tiltAngle; 
private GameObject point;
public GameObject point1;
public GameObject point2;
private GameObject innerCam;

public float distance = 10.0f; 
public float height = 5.0f; 
public float heightOffset = 0.75f; 
public float heightDamping = 2.0f; 
public float rotationDamping = 3.0f; 
public float minimumFOV=50.0f; 
public float maximumFOV=70.0f; 
public float maximumTilt = 15.0f; 
public float perspectiveZoomSpeed = 0.1f;

public static camMainMenu instance;

bool rotCam;
bool innerCamAct;

/// <summary>
/// Turning the interior camera on disables the main camera and sends horizontal drags to the
/// interior camera instead of the orbit pivot; passing false brings the main camera back.
/// </summary>
void InnerCam(GameObject ic,bool setAct)
{
 innerCam=ic;
 innerCam.SetActive(setAct);
 cam.enabled=!setAct;
 innerCamAct=setAct;
}

/// <summary>
/// Raycasts the mouse position against all UI raycasters so touches over UI elements don't drive
/// the orbit controls.
/// </summary>
bool IsPointerOverUIObject() 
{ 
PointerEventData eventPosition = new PointerEventData(EventSystem.current); 
eventPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y); 
List<RaycastResult> results = new List<RaycastResult>(); 
EventSystem.current.RaycastAll(eventPosition, results); 
return results.Count > 0; 
}

/// <summary>
/// Car 1 gets a closer view with touch orbiting off; car 2 gets a farther view with orbiting on.
/// </summary>
public void ChoseCar(int car) {
 if(car==1) {
   point=point1;
   distance=5;
   height=1.11f;
   rotCam=false;
 }
 else 
 if(car==2) {
  point=point2;
  distance=6;
  height=1.45f;
  rotCam=true;
 } 


 playerCar=point.transform;
	 if (!playerCar) return; 
 cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
}

void Start()
{
instance=this;
   // Starts with car 1's distance and height.
   distance=5;
   height=1.11f;
}

void Update()
{
	if (!playerCar) return;
	if (!cam) cam = GetComponent<Camera>();
  if(rotCam)
  if(!IsPointerOverUIObject()) 
  {
	if(Input.touchCount>0) {
	 if(Input.GetTouch(0).phase==TouchPhase.Moved) 
	 {
	  Vector2 direction = Input.GetTouch(0).deltaPosition;
	  if(!innerCamAct)
	  {
	   point2.transform.Rotate(new Vector3(0,direction.x*25*Time.deltaTime,0));
	   // Dragging up lowers the height and dragging down raises it. This check only blocks further
	   // change past 0.3 or 4, while the clamp after the touch handling keeps the result within 1
	   // to 3.2.
	   if(height>0.3f && direction.y > 0 || height < 4f && direction.y < 0) height+=-direction.y*Time.deltaTime;
	  }
	  else
	  {
	   innerCam.transform.Rotate(new Vector3(0,direction.x*9*Time.deltaTime,0));
	  }
	 }
	}	
	if(Input.touchCount==2)
	{
	 Touch touchZero = Input.GetTouch(0);
	 Touch touchOne = Input.GetTouch(1);
	 Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
	 Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
	 float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude; 
	 float currentMagnitude = (touchZero.position - touchOne.position).magnitude;
	 // Positive when the fingers move together, so pinching in pushes the camera out, within 3.5
	 // to 6. For example, a previous gap of 200 and a current gap of 150 give 50, and at 60 fps
	 // distance grows by 50*0.1*(1/60)*8 ≈ 0.67.
	 float difference = prevMagnitude - currentMagnitude;
	 if (cam.orthographic)
	 {
	  cam.orthographicSize = Mathf.Max(cam.orthographicSize, 0.1f);
	 } 
	 else 
	 {
	  distance += difference *perspectiveZoomSpeed*Time.deltaTime*8;
	  distance = Mathf.Clamp(distance, 3.5f, 6); 
	 }
  }

  }
  // Applied every frame, whether or not there was touch input.
  if(height > 3.2f) height = 3.2f; else if(height < 1f) height = 1;
}

void LateUpdate()
{
 #region Follow
 if(!playerCar)return;
 var wantedRotationAngle = playerCar.eulerAngles.y;
 var wantedHeight = playerCar.position.y + height;
 var currentRotationAngle = transform.eulerAngles.y;
 var currentHeight = transform.position.y;

 // The damping values act as rates per second; with rotationDamping 3 at 60 fps, each frame closes
 // 5% of the remaining yaw gap.
 currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
 currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
  Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0); 
  transform.position = playerCar.position; 
  // Steps back by distance along the smoothed yaw; the next line then replaces only the height.
  transform.position -= currentRotation * Vector3.forward * distance; 
  transform.position = new Vector3 (transform.position.x, currentHeight + defaultHeight, transform.position.z); 
  transform.LookAt (new Vector3 (playerCar.position.x, playerCar.position.y + heightOffset, playerCar.position.z));

  // Keeps the pitch and yaw from LookAt and sets roll to tiltAngle, limited to ±10 degrees.
  transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(tiltAngle, -10.0f, 10.0f));
 #endregion
} 
}
