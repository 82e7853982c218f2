/*
 * Drives one Unity camera through three views: an overhead sky view where hovering picks a house
 * or a road point, an orbit around a chosen house, and a first-person walk from a clicked road
 * point. Update reads input and branches on camState and camMove. FixedUpdate runs the hover
 * raycast while in the sky view, and OnGUI draws a panel for each state whose buttons change the
 * same state fields. Hovered objects blink by overwriting their material colours, so those colours
 * are saved into the oldFocused arrays when focus is gained and written back when it moves. Every
 * transition eases position, angles, field of view, near clip and fog each frame until the camera
 * is close enough, then sets camMove to NotMoving, which hands control to the orbit or to the
 * first-person controller.
 */
using UnityEngine;

/// <summary>
/// Start calls GetComponent for Vignetting and ContrastEnhance on this same object, so both
/// components must be attached alongside this script.
/// </summary>
public class CameraController : MonoBehaviour {
	
	/// <summary>
	/// Second layer of state inside a CameraState: MoveToObject means a fly-in is running,
	/// NotMoving means the camera has arrived, and FirstPerson means the camera follows
	/// firstPersonController.
	/// </summary>
	public enum CameraMove { NotMoving, MoveToObject, MoveToStartPosition, RotateAroundObject, FirstPerson }
	/// <summary>
	/// Start sets InSky, and both the Space key and the back button return to it.
	/// </summary>
	public enum CameraState { Idle, FirstPerson, FocusedOnHouse, InSky }
	
	public Vector3 mouseOldPos;
	public float fovInSky = 0.0f;
	public float fovInGround = 0.0f;
	public bool showFPS = true;
	public Transform target;
	public LayerMask selectionMask;
	public LayerMask lvlSelMask;
	
	public GUISkin guiSkin;
	/// <summary>
	/// OnGUI reads indices up to 21, so the array assigned in the Inspector must hold at least 22
	/// textures.
	/// </summary>
	public Texture2D[] guiTextures = new Texture2D[5];
	
	public Texture2D crBy;
	
	/// <summary>
	/// Index 0 is drawn at the cursor over a hovered house and index 1 over a hovered road.
	/// </summary>
	public Texture2D[] mouseGUI;
	public Transform focusedHouse = null;
	public Transform focusedRoad = null;
	public Transform focusedLvl = null;
	/// <summary>
	/// Saved colours of the focused house, indexed [child index, material index]. This caps a house
	/// at 3 child transforms with up to 20 materials each.
	/// </summary>
	public Color[,] oldFocusedObjColors = new Color[3, 20];
	/// <summary>
	/// Saved per-material colours of a level, indexed by material, up to 20.
	/// </summary>
	public Color[] oldFocusedLvlColors = new Color[20];
	/// <summary>
	/// Saved per-material colours of the hovered road, so a road renderer may have at most 20
	/// materials.
	/// </summary>
	public Color[] oldFocusedRoadColors = new Color[20];
	public Color oldRoadColor;
	public Transform firstPersonController;
	/// <summary>
	/// Vector3.zero means that no road point is hovered. CheckFocus sets it to the raycast hit on a
	/// road and clears it in every other case.
	/// </summary>
	public Vector3 roadClickPoint = Vector3.zero;
	
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	public float maxRotAngle = 10.0f;
	public float distance = 10.0f;
	
	public Transform focusedSecondHouse;
	public bool moveFromHouseToHouse = false;
	/// <summary>
	/// Stage of MoveCameraFromHouseToObj: 1 pulls the camera back toward camStartPos, and 2 flies
	/// it to the next target.
	/// </summary>
	public int camSt = 0;
	public Vector3 tempPos, cameraStartPosition;
	
	public Transform cameraStartTransform, camMoveObj;
	public float camMoveSpeed = 2.0f;
	public float cameraDistance;
	
	/// <summary>
	/// Scratch colour, rebuilt by each blink method before it is written to materials.
	/// </summary>
	Color blinkColor;
	/// <summary>
	/// One sine phase shared by every blink method. It grows by 5 per second, so a pulse lasts
	/// about 2π/5 ≈ 1.26 s.
	/// </summary>
	float blinkTime;
	public bool isMugannia = false;
	
	bool isGUIOn;
	Camera cam;
	bool camCanMove;
	public CameraState camState;
	public CameraMove camMove;
	public Transform camStartPos;
	
	/// <summary>
	/// Mouse position when the left button was pressed during the orbit. A release at exactly this
	/// position counts as a click on a level, and any other release counts as a drag.
	/// </summary>
	Vector3 mClickTemp;
	/// <summary>
	/// Orbit angles that input changes directly. The cur angles ease toward them each frame, and X
	/// holds yaw while Y holds pitch.
	/// </summary>
	public float wantedRotationAngleX = 0.0f;
	public float wantedRotationAngleY = 0.0f;
	
	public float curRotationAngleX = 0.0f;
	public float curRotationAngleY = 0.0f;
	
	
	public Vector3 mPos;
	public float rotX = 0;
	public float rozizd = 0.0f;
	public bool isRozizd = false;
	public bool upRozizd = false;
	public bool isLvlsMovedUp = false;
	/// <summary>
	/// Level group used by the blink and click handling: 1 is the ground level and 2 the upper
	/// levels. Both lvl_2 and lvl_3 map to 2.
	/// </summary>
	int tempLvl;
	/// <summary>
	/// Cleared while the left button is held and set again on release, so levels do not blink
	/// during a drag.
	/// </summary>
	bool canLvlBlink;
	
	/// <summary>
	/// Fraction from 0 to 1 of the straight path from the start point to the target, used in the
	/// final phase of a fly-in.
	/// </summary>
	private float movingTimer = 0;
	
	private Vector3 camTempPos;
	private bool startMoved = false;
	
	/// <summary>
	/// Window size captured at Start and restored by FullScreen when it leaves full-screen mode.
	/// </summary>
	public Vector2 startResolution;
	
	// Use this for initialization
	void Start () {
		cam = Camera.main;
		cam.transform.position = camStartPos.position;
		
		// The camera begins at cameraStartTransform. camStartPos is used later as the sky-view
		// target for returning and for distance ratios.
		cam.transform.position = cameraStartTransform.position;
		cam.transform.eulerAngles = cameraStartTransform.eulerAngles;
		
		camState = CameraState.InSky;
		
		// Stored before any resolution change so that windowed mode can be restored later.
		startResolution = new Vector2(Screen.width, Screen.height);
		
		// The two post effects are enabled only at quality level 2. At other levels they keep
		// whatever state the scene gave them.
		if(QualitySettings.GetQualityLevel() == 2) {
			GetComponent<Vignetting>().enabled = true;
			GetComponent<ContrastEnhance>().enabled = true;
		}
	}
	
	// Update is called once per frame
	void Update () {		
		// GetKey rather than GetKeyDown, so this reset runs on every frame the key is held, and
		// MoveToStartPosition keeps getting reasserted.
		if(Input.GetKey(KeyCode.Space)) {
			camState = CameraState.InSky;			
			camMove = CameraMove.MoveToStartPosition;		
			firstPersonController.gameObject.SetActive(false);
			if(focusedHouse != null) {
				// Colours are restored before focusedHouse is cleared, because the restore reads
				// focusedHouse.
				ChangeHouseToOldMaterialColors();				
				focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
				focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
				focusedHouse = null;
				moveFromHouseToHouse = false;
			}
		}
		
		// Any press first puts back the saved house colours, so a blink colour is not left on the
		// materials when the state changes below.
		if(Input.GetMouseButtonDown(0) && focusedHouse != null) {
			ChangeHouseToOldMaterialColors();			
		}
		
		if(Input.GetMouseButton(0)) {
			canLvlBlink = false;
		}
		
		// Sky view: FixedUpdate's CheckFocus keeps focusedHouse, focusedRoad and roadClickPoint
		// current, and this branch acts on them.
		if(camState == CameraState.InSky) {
			// in the sky, the camera can pick objects
			Screen.showCursor = true;
			
			if(camMove == CameraMove.MoveToStartPosition) {
				MoveCameraToStartPos();
			}
			
			if(focusedHouse != null) {
				BlinkHouse();				
			} 
			
			if(focusedRoad != null) {
				BlinkRoad();
			}			
			
			// CheckFocus clears roadClickPoint when it focuses a house and clears focusedHouse
			// when it hits a road, so usually only one of the two branches below runs.
			if(Input.GetMouseButtonDown(0)) {
				target.gameObject.SetActive(false);
				mouseOldPos = Input.mousePosition;
				if(focusedHouse != null) { // house are selected
					// The house's CameraPosition child is the fly-in target. Its pose also seeds
					// the orbit angles once the camera arrives.
					camMoveObj = focusedHouse.FindChild("CameraPosition");
					camState = CameraState.FocusedOnHouse;				
					camMove = CameraMove.MoveToObject;
					ChangeHouseToOldMaterialColors();
				} 
				
				if(roadClickPoint != Vector3.zero) {					
					camState = CameraState.FirstPerson;
					camMove = CameraMove.MoveToObject;
					// The controller is placed 1 unit above the clicked road point, and it stays
					// inactive until the fly-in ends.
					firstPersonController.position = new Vector3(roadClickPoint.x, roadClickPoint.y + 1, roadClickPoint.z);
					if(focusedHouse != null) {
						ChangeHouseToOldMaterialColors();
					}
					if(focusedRoad != null) {
						ChangeRoadToOldMaterialColors();
					}
				}
			}
		} else if(camState == CameraState.FocusedOnHouse) {
			// moveFromHouseToHouse selects the two-stage path through camStartPos; otherwise the
			// direct fly-in is used.
			if(camMove == CameraMove.MoveToObject) {
				if(moveFromHouseToHouse) {
					MoveCameraFromHouseToObj(cam.transform, camMoveObj);
				} else {
					MoveCameraToObj(camMoveObj);
				}
				
			}
			
			// Orbiting, level picking and level clicks run only after the fly-in has set
			// NotMoving.
			if(camMove == CameraMove.NotMoving) {
				DoRozizd();
				RotateAroundHouse();
				CheckFocusLvl();
				if(focusedLvl != null && canLvlBlink)
				BlinkLvl();
				
				// Counts only a release at the same pixel as the press, so ending a rotation drag
				// does not toggle levels.
				if(Input.GetMouseButtonUp(0) && focusedLvl != null && mClickTemp == Input.mousePosition) { // house is focused
					isRozizd = false;
					upRozizd = true;
					// Clicking the ground level cycles through the tier sets in LvlsToStartPos.
					// Clicking either upper level peels off the topmost visible level through
					// MoveLvl2.
					if(focusedLvl.name == "lvl_1") {
						isRozizd = true;
						tempLvl = 1;	
						LvlsToStartPos();
					} else if(focusedLvl.name == "lvl_2") {
						tempLvl = 2;
						MoveLvl2();
						
					} else if(focusedLvl.name == "lvl_3") {
						tempLvl = 2;
						MoveLvl2();
					}
				}
			}
		} else if(camState == CameraState.FirstPerson) {			
			Screen.showCursor = false;
			if(camMove == CameraMove.MoveToObject) {
				// Resets the progress fraction and the start point of the fly-in when startMoved
				// is set.
				if(startMoved) {
					camTempPos = transform.position;
					movingTimer = 0;
					startMoved = false;
				}
				MoveCameraToObj(firstPersonController);
			}
			// On arrival the walker is enabled and the mode switches in the same frame, so the
			// follow block below already runs this frame.
			if(camMove == CameraMove.NotMoving) {
				firstPersonController.gameObject.SetActive(true);
				camMove = CameraMove.FirstPerson;
			}
			
			if(camMove == CameraMove.FirstPerson) {
				// Pitch follows Mouse Y and is clamped to -30..50 degrees, while yaw and roll come
				// from the controller. The camera sits 1.1 units above the controller's pivot.
				rotX -= Input.GetAxis("Mouse Y") * 1.0f;
				if(rotX > 50) {
					rotX = 50;
				}
				if(rotX < -30) {
					rotX = -30;
				}
				cam.transform.position = new Vector3(firstPersonController.position.x, firstPersonController.position.y + 1.1f, firstPersonController.position.z);
				cam.transform.eulerAngles = new Vector3(rotX, firstPersonController.eulerAngles.y, firstPersonController.eulerAngles.z);
			}
		}
		
		// Placed last so that a release re-enables level blinking only after this frame's level
		// logic has run.
		if(Input.GetMouseButtonUp(0)) {
			canLvlBlink = true;
		}
	}
	
	/// <summary>
	/// Same green pulse as BlinkHouse, applied to focusedSecondHouse: red and blue swing 0.1 to 0.3
	/// and green 0.7 to 0.9.
	/// </summary>
	void BlinkSecondHouse() {
		blinkTime += Time.deltaTime * 5;
		float rr = 0.2f + Mathf.Sin(blinkTime) * 0.1f;
		float gg = 0.8f + Mathf.Sin(blinkTime) * 0.1f;
		float bb = 0.2f + Mathf.Sin(blinkTime) * 0.1f;
		blinkColor = new Color(rr, gg, bb);		
		
		for(int i = 0; i < focusedSecondHouse.childCount; i++) {
			Transform objInfo = focusedSecondHouse.GetChild(i);
			if(objInfo.renderer != null) {
				for(int j = 0; j < objInfo.renderer.materials.Length; j++) {
					objInfo.renderer.materials[j].color = blinkColor;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Overwrites every material of every child that has a renderer with one pulsing green. The
	/// real colours survive only in oldFocusedObjColors, which SaveHouseOldMaterialColors must have
	/// filled for this house.
	/// </summary>
	void BlinkHouse() {
		blinkTime += Time.deltaTime * 5;
		float r = 0.2f + Mathf.Sin(blinkTime) * 0.1f;
		float g = 0.8f + Mathf.Sin(blinkTime) * 0.1f;
		float b = 0.2f + Mathf.Sin(blinkTime) * 0.1f;
		blinkColor = new Color(r, g, b);
				
		for(int i = 0; i < focusedHouse.childCount; i++) {
			Transform objInfo = focusedHouse.GetChild(i);
			if(objInfo.renderer != null) {
				for(int j = 0; j < objInfo.renderer.materials.Length; j++) {
					objInfo.renderer.materials[j].color = blinkColor;
				}
			}
			
		}
	
	}
	
	/// <summary>
	/// Brightens one level group of the focused house around its saved colour: each channel is
	/// saved + 0.3 ± 0.1. For example, a saved red of 0.5 pulses between 0.7 and 0.9. The parent
	/// check keeps a level from another house from being treated as part of this one.
	/// </summary>
	void BlinkLvl() {
		// kitaip negerai meluoja
		if(focusedHouse == focusedLvl.parent) {	
			// tempLvl is re-derived from the hovered level only while the mouse is away from the
			// press position.
			if(Input.mousePosition != mClickTemp && focusedLvl != null) {
				if(focusedLvl.name == "lvl_1") {
					tempLvl = 1;
				} else if(focusedLvl.name == "lvl_2") {					
					tempLvl = 2;
				} else if(focusedLvl.name == "lvl_3") {					
					tempLvl = 2;
				}
			}
			// Group 2 covers children from index 1 upward, so child 0 is taken to be the ground
			// level.
			if(tempLvl == 2) {
				blinkTime += Time.deltaTime * 5;	
				// nuo 1 indekso, nes 0 tai pagrindas			
				for(int i = 1; i < focusedHouse.childCount; i++) {
					Transform objInfo = focusedHouse.GetChild(i);
					if(objInfo.renderer != null) {
						for(int j = 0; j < objInfo.renderer.materials.Length; j++) {
							if(objInfo.renderer.materials[j].mainTexture == null) {
								float r2 = 0.3f + oldFocusedObjColors[i, j].r + Mathf.Sin(blinkTime) * 0.1f;
								float g2 = 0.3f + oldFocusedObjColors[i, j].g + Mathf.Sin(blinkTime) * 0.1f;
								float b2 = 0.3f + oldFocusedObjColors[i, j].b + Mathf.Sin(blinkTime) * 0.1f;							
								blinkColor = new Color(r2, g2, b2);
								objInfo.renderer.materials[j].color = blinkColor; 
							} else {
								float r2 = 0.3f + oldFocusedObjColors[i, j].r + Mathf.Sin(blinkTime) * 0.1f;
								float g2 = 0.3f + oldFocusedObjColors[i, j].g + Mathf.Sin(blinkTime) * 0.1f;
								float b2 = 0.3f + oldFocusedObjColors[i, j].b + Mathf.Sin(blinkTime) * 0.1f;							
								blinkColor = new Color(r2, g2, b2);	
								objInfo.renderer.materials[j].color = blinkColor; 
							}	
						}
					}
				}
			}
			// Group 1 covers child 0 only.
			if(tempLvl == 1) {
				blinkTime += Time.deltaTime * 5;
				// nuo 0 indekso
				for(int i = 0; i < 1; i++) {
					Transform objInfo = focusedHouse.GetChild(i);
					if(objInfo.renderer != null) {
						for(int j = 0; j < objInfo.renderer.materials.Length; j++) {
							if(objInfo.renderer.materials[j].mainTexture == null) {
								float r2 = 0.3f + oldFocusedObjColors[i, j].r + Mathf.Sin(blinkTime) * 0.1f;
								float g2 = 0.3f + oldFocusedObjColors[i, j].g + Mathf.Sin(blinkTime) * 0.1f;
								float b2 = 0.3f + oldFocusedObjColors[i, j].b + Mathf.Sin(blinkTime) * 0.1f;							
								blinkColor = new Color(r2, g2, b2);
								objInfo.renderer.materials[j].color = blinkColor; 
							} else {
								float r2 = 0.3f + oldFocusedObjColors[i, j].r + Mathf.Sin(blinkTime) * 0.1f;
								float g2 = 0.3f + oldFocusedObjColors[i, j].g + Mathf.Sin(blinkTime) * 0.1f;
								float b2 = 0.3f + oldFocusedObjColors[i, j].b + Mathf.Sin(blinkTime) * 0.1f;							
								blinkColor = new Color(r2, g2, b2);
								objInfo.renderer.materials[j].color = blinkColor; 
							}					
						}
					}
				}
			}
		}
	
	}
	
	/// <summary>
	/// Works on textured materials only and reads back the colour it wrote, so repeated calls
	/// converge. Ignoring the sine, a channel of x becomes 0.3 + x/2, so 1.0 goes to 0.8, then 0.7,
	/// then 0.65, and settles near 0.6.
	/// </summary>
	void BlinkLvl2() {
		blinkTime += Time.deltaTime * 5;	
		
		if(focusedLvl.renderer != null && tempLvl == 1) {
			for(int j = 0; j < focusedLvl.renderer.materials.Length; j++) {				
				
				if(focusedLvl.renderer.materials[j].mainTexture == null) {
					continue;
				}
				
				float r2 = 0.3f + focusedLvl.renderer.materials[j].color.r/2 + Mathf.Sin(blinkTime) * 0.05f;
				float g2 = 0.3f + focusedLvl.renderer.materials[j].color.g/2 + Mathf.Sin(blinkTime) * 0.05f;
				float b2 = 0.3f + focusedLvl.renderer.materials[j].color.b/2 + Mathf.Sin(blinkTime) * 0.05f;							
				blinkColor = new Color(r2, g2, b2);
				focusedLvl.renderer.materials[j].color = blinkColor; 
				
			}
		}
	}
	
	/// <summary>
	/// Gentler pulse than the houses: red and blue swing 0.39 to 0.41 and green 0.67 to 0.73. It is
	/// applied only to textured materials of the road, and untextured ones keep their colour.
	/// </summary>
	void BlinkRoad() {
		blinkTime += Time.deltaTime * 5;
		float r = 0.4f + Mathf.Sin(blinkTime) * 0.01f;
		float g = 0.7f + Mathf.Sin(blinkTime) * 0.03f;
		float b = 0.4f + Mathf.Sin(blinkTime) * 0.01f;
		blinkColor = new Color(r, g, b);		
		
		if(focusedRoad.renderer != null) {
			for(int j = 0; j < focusedRoad.renderer.materials.Length; j++) {
				if(focusedRoad.renderer.materials[j].mainTexture == null) {
					continue;
				}						
				blinkColor = new Color(r, g, b);
				focusedRoad.renderer.materials[j].color = blinkColor; 
			}
		}
	
	}
	
	/// <summary>
	/// The hover raycast runs at the physics rate and only in the sky view. In other states the
	/// sky-view focus fields keep their last values.
	/// </summary>
	void FixedUpdate() {
		if(camState == CameraState.InSky) {
			CheckFocus();
		}
	}
		
	void ChangeToFirstPerson() {
		if(camMove == CameraMove.NotMoving) {
			camState = CameraState.FirstPerson;
		}
	}
	
	void OnGUI () {
		// full screen button
		GUI.skin.button.normal.background = guiTextures[20];
		GUI.skin.button.hover.background = guiTextures[21];
		GUI.skin.button.active.background = guiTextures[21];
		
		if(GUI.Button(new Rect(5, 5, 50, 50), string.Empty)) {
				
			FullScreen();			
			
		}
		
		// Checked inside OnGUI, which can run several times per frame, so quitting happens on the
		// first call that sees the key held.
		if(Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}
		
		
		
		
		// initial GUI		
		GUI.skin = guiSkin;		
		
		// Bottom margin in pixels. Panels are positioned from Screen.height and centred on
		// Screen.width / 2; at a width of 1280 the 702-wide panel starts at x = 289.
		int bottom = 10;
		
		if(camState == CameraState.InSky) {
		
			// blue background		
			GUI.Box(new Rect(Screen.width / 2 - 351, Screen.height - 83 - bottom, 702, 83), guiTextures[0]);
		
			GUI.skin.label.normal.textColor = Color.black;
			GUI.skin.label.fontSize = 13;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
			GUI.Label (new Rect(Screen.width / 2 - 275, Screen.height - 67 - bottom, 220, 50), "Select house or point on the road");
		
			// eagle
			GUI.Box(new Rect(Screen.width / 2 - 30, Screen.height - 75 - bottom, 90, 68), guiTextures[1]);
		
			GUI.Box(new Rect(Screen.width / 2 + 75, Screen.height - 43 - bottom, 98, 27), guiTextures[3]);
		
			// colors
			GUI.Box(new Rect(Screen.width / 2 + 190, Screen.height - 72 - bottom, 36, 57), guiTextures[6]);
		
			// buttons
			GUI.Box(new Rect(Screen.width / 2 + 245, Screen.height - 71 - bottom, 83, 56), guiTextures[8]);
			
			// GUI coordinates have y growing downward while Input.mousePosition has y growing
			// upward, hence Screen.height - mousePosition.y. The icon sits just above the pointer.
			if(focusedHouse != null) {
				GUI.Box(new Rect(Input.mousePosition.x - 18, Screen.height - Input.mousePosition.y - 33 - bottom, 40, 33), mouseGUI[0]);
			} else if(focusedRoad != null) {
				GUI.Box(new Rect(Input.mousePosition.x - 12, Screen.height - Input.mousePosition.y - 50 - bottom, 31, 49), mouseGUI[1]);
			}
			
			
		} else if(camState == CameraState.FocusedOnHouse) {
			GUI.Box(new Rect(Screen.width / 2 - 351, Screen.height - 83 - bottom, 702, 83), guiTextures[0]);
		
			GUI.skin.label.normal.textColor = Color.black;
			GUI.skin.label.fontSize = 13;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
			GUI.Label (new Rect(Screen.width / 2 - 275, Screen.height - 75 - bottom, 230, 70), "Left click and move mouse to rotate. Click on the roof to view the house layout or use the switch from the right. Spacebar returns to the top view.");
					
			// eagle
			GUI.Box(new Rect(Screen.width / 2 - 30, Screen.height - 75 - bottom, 90, 68), guiTextures[2]);
						
			// colors
			GUI.Box(new Rect(Screen.width / 2 + 190, Screen.height - 72 - bottom, 36, 57), guiTextures[7]);		
			
			// buttons
			GUI.Box(new Rect(Screen.width / 2 + 245, Screen.height - 71 - bottom, 83, 56), guiTextures[19]);
			
			GUI.skin.button.normal.textColor = Color.black;
			GUI.skin.button.hover.textColor = Color.blue;
			GUI.skin.button.fontSize = 11;
			
			// show all store tiers
			if(!focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf || !focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
				GUI.skin.button.normal.background = guiTextures[16];
				GUI.skin.button.hover.background = guiTextures[17];	
			
				if(GUI.Button(new Rect(Screen.width / 2 + 247, Screen.height - 69 - bottom, 79, 17), string.Empty)) {
					focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
					focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
				}
			}
			// show only 3 tiers, not 4
			if(focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf || !focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
				GUI.skin.button.normal.background = guiTextures[13];
				GUI.skin.button.hover.background = guiTextures[14];
					
				if(GUI.Button(new Rect(Screen.width / 2 + 247, Screen.height - 52 - bottom, 79, 18), string.Empty)) {
					
					if(focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf || !focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
						focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(false);
						focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
					} else if(!focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf) {
						
						focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(false);
					}
					
				}				
			} else {
				GUI.skin.button.normal.background = null;
				GUI.skin.button.hover.background = null;
					
				if(GUI.Button(new Rect(Screen.width / 2 + 247, Screen.height - 52 - bottom, 79, 18), string.Empty)) {
					
					if(focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf && !focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf) {
						focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
					}
					
				}
			}
			
			// show only ground floor
			if(focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
				GUI.skin.button.normal.background = guiTextures[10];
				GUI.skin.button.hover.background = guiTextures[11];
			
				if(GUI.Button(new Rect(Screen.width / 2 + 247, Screen.height - 34 - bottom, 79, 17), string.Empty)) {
					focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(false);
					focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(false);
				}	
			} else {
				GUI.skin.button.normal.background = null;
				GUI.skin.button.hover.background = null;
					
				if(GUI.Button(new Rect(Screen.width / 2 + 247, Screen.height - 34 - bottom, 79, 17), string.Empty)) {
					focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
					focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
				}
			}
			
			GUI.skin.button.normal.background = guiTextures[4];
			GUI.skin.button.hover.background = guiTextures[5];	
		
			// Back button: re-enables both levels, drops the house focus, hides the walker and
			// starts the return to camStartPos.
			if(GUI.Button(new Rect(Screen.width / 2 + 75, Screen.height - 43 - bottom, 98, 27), string.Empty)) {
				if(focusedHouse != null) {
					focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
					focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
					focusedHouse = null;
				}	
				camState = CameraState.InSky;
				
				camMove = CameraMove.MoveToStartPosition;
			
				firstPersonController.gameObject.SetActive(false);
				isLvlsMovedUp = false;
			}	
		
			
			
		} else if(camState == CameraState.FirstPerson) {
			// blue background		
			GUI.Box(new Rect(Screen.width / 2 - 351, Screen.height - 83 - bottom, 702, 83), guiTextures[0]);
		
			GUI.skin.label.normal.textColor = Color.black;
			GUI.skin.label.fontSize = 13;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
			GUI.Label (new Rect(Screen.width / 2 - 275, Screen.height - 75 - bottom, 230, 70), "Spacebar returns to the top view.");
					
			// eagle
			GUI.Box(new Rect(Screen.width / 2 - 30, Screen.height - 75 - bottom, 90, 68), guiTextures[2]);
						
			// colors
			GUI.Box(new Rect(Screen.width / 2 + 190, Screen.height - 72 - bottom, 36, 57), guiTextures[7]);		
			
			// buttons
			GUI.Box(new Rect(Screen.width / 2 + 245, Screen.height - 71 - bottom, 83, 56), guiTextures[8]);	
			GUI.skin.button.normal.background = guiTextures[4];
			GUI.skin.button.hover.background = guiTextures[5];	
		
			if(GUI.Button(new Rect(Screen.width / 2 + 75, Screen.height - 43 - bottom, 98, 27), string.Empty)) {
				if(focusedHouse != null) {
					focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
					focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
					focusedHouse = null;
				}	
				camState = CameraState.InSky;
				
				camMove = CameraMove.MoveToStartPosition;
			
				firstPersonController.gameObject.SetActive(false);
				isLvlsMovedUp = false;
			}	
		}
		
		 
		
		// Clearing the box background draws crBy without a frame, 208 pixels in from the right
		// edge.
		GUI.skin.box.normal.background = null;		
		GUI.Box(new Rect(Screen.width - 208, 5, 203, 41), crBy);
		
	}
	
	/// <summary>
	/// Each call removes the topmost visible upper level: lvl_3 first, then lvl_2 on the next call.
	/// </summary>
	void MoveLvl2() {
		// kitaip negerai meluoja
		if(focusedHouse == focusedLvl.parent) {
			if(focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf) {
				focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(false);
				
			} else if(!focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf) {
				
				focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Eases lvl_3's local height toward 20 by a fraction of deltaTime * speed per call, so it
	/// approaches 20 without reaching it. Local x and z are reset to 0.
	/// </summary>
	void MoveLvl3() {
		float speed = 1.0f;
		float endPos = 20;
		var obj = focusedHouse.FindChild("lvl_3").transform;
		var posY = Mathf.Lerp(obj.localPosition.y, endPos, Time.deltaTime * speed);
		obj.localPosition = new Vector3(0, posY, 0);
	}
	
	void MoveLvlsToStart() {
	}
	
	void FocusHouseClickRozizd() {
	}
	
	void DoRozizd() {
	}
	
	/// <summary>
	/// Cycles the visible tiers on each ground-level click: with lvl_2 hidden, both upper levels
	/// come back; with all shown, lvl_3 hides; with only lvl_2 shown, lvl_2 hides. From all shown,
	/// the cycle goes 3 tiers, 2, 1, then back to 3.
	/// </summary>
	void LvlsToStartPos() {
		if(focusedHouse == focusedLvl.parent) {
			if(!focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
				focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(true);
				focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(true);
			} else if(focusedHouse.FindChild("lvl_3").transform.gameObject.activeSelf) {
				focusedHouse.FindChild("lvl_3").transform.gameObject.SetActive(false);
			} else if(focusedHouse.FindChild("lvl_2").transform.gameObject.activeSelf) {
				focusedHouse.FindChild("lvl_2").transform.gameObject.SetActive(false);
			}	
		}
	}
	
	/// <summary>
	/// Raycasts from the pointer against lvlSelMask to update focusedLvl. Changing or losing the
	/// hovered level restores the house colours, so blink colours from the previous level do not
	/// stay.
	/// </summary>
	void CheckFocusLvl() {
		// check which object we are pointing within the scene
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, lvlSelMask)) {
			Transform obj = hit.collider.GetComponent<Transform>();
			
			if(obj != null) {
				// if none object is focused yet 
				if(focusedLvl == null) {
					// house was not focused before
					if(focusedLvl != obj) {
						
						focusedLvl = obj;
						
						
					}
				} else if(focusedLvl != obj) {
					// if other object was focused before
					ChangeHouseToOldMaterialColors();
					focusedLvl = obj;
								
				}
				
				
				
			} else {
				// unfocus object
				if(focusedLvl != null) {
					ChangeHouseToOldMaterialColors();
					focusedLvl = null;
					
				}
			}			
		} else {
			// unfocus object
			if(focusedLvl != null) {
				ChangeHouseToOldMaterialColors();
				focusedLvl = null;
				
			}
		}
		
		
	}
	
	/// <summary>
	/// Raycasts from the pointer against selectionMask. A collider named "road" focuses the road
	/// and places the target marker at the hit point. Any other collider focuses its parent as the
	/// house, and a miss unfocuses everything.
	/// </summary>
	void CheckFocus() {
		// check which object we are pointing within the scene
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, selectionMask)) {
			Transform obj = hit.collider.GetComponent<Transform>();
			if(obj != null) {
				if(obj.name != "road") { // not road
					target.gameObject.SetActive(false);
					if(focusedRoad != null) {
						ChangeRoadToOldMaterialColors();
						focusedRoad = null;
					}				
					
					// if this house is not focused yet
					if(focusedHouse != obj.parent) {
						// give the house focused before its colours back
						if(focusedHouse != null) {
							ChangeHouseToOldMaterialColors();
						}
						focusedHouse = obj.parent;						
						isMugannia = true;												
						// Saving happens after focusedHouse is set, because the save reads
						// focusedHouse, and before BlinkHouse can change any colour.
						SaveHouseOldMaterialColors();
						roadClickPoint = Vector3.zero;
					}
					
				} else if(obj.name == "road") {
					if(focusedHouse != null) {
						ChangeHouseToOldMaterialColors();
						focusedHouse = null;
						isMugannia = false;						
					} 
					
					
					// The same guard as for houses: colours are saved only when a different road
					// becomes focused.
					if(focusedRoad != obj) {
						if(focusedRoad != null) {
							ChangeRoadToOldMaterialColors();
						}
						focusedRoad = obj;
						SaveRoadOldMaterialColors();
					}
					// The marker follows the exact hit point on every physics step while the road
					// is hovered.
					target.position = hit.point;
					target.gameObject.SetActive(true);
					focusedRoad = obj;
					roadClickPoint = hit.point;
					
				} else {
					if(focusedRoad != null) {
						ChangeRoadToOldMaterialColors();
						focusedRoad = null;
					}
					if(focusedHouse != null) {
						ChangeHouseToOldMaterialColors();
						focusedHouse = null;
						isMugannia = false;
					}
					roadClickPoint = Vector3.zero;
				}
			}
		} else {
			// unfocus all objects
			if(focusedRoad != null) {
				ChangeRoadToOldMaterialColors();
				focusedRoad = null;
			}
			if(focusedHouse != null) {
				ChangeHouseToOldMaterialColors();
				focusedHouse = null;
			}
			roadClickPoint = Vector3.zero;
			isMugannia = false;
			target.gameObject.SetActive(false);
		}
	}
	
	// unused
	void CheckFocusSecondHouse() {
		// check which object we are pointing within the scene
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, selectionMask)) {
			Transform obj = hit.collider.GetComponent<Transform>();
			if(obj != null) {
				if(obj.name != "road") { // not road
					// if none object is focused yet 
					if(focusedSecondHouse == null) {
						// house was not focused before
						if(obj.parent != focusedHouse) {
							focusedSecondHouse = obj.parent;						
							isMugannia = true;												
						}
					}
					
				} else {
					if(focusedSecondHouse != null) {
						focusedSecondHouse = null;
						isMugannia = false;						
					} 
				}
			}
		} else {
			// unfocus all objects
			if(focusedSecondHouse != null) {
				focusedSecondHouse = null;
			}
			isMugannia = false;
		}
	}
	
	/// <summary>
	/// Writes saved colours back by [child, material]. The values are correct only if
	/// SaveHouseOldMaterialColors last ran for the same focusedHouse. renderer.materials gives
	/// per-renderer instances, so other objects that share a material are not touched.
	/// </summary>
	void ChangeHouseToOldMaterialColors() {
		for(var i = 0; i < focusedHouse.childCount; i++) {
			var objInfo = focusedHouse.GetChild(i);
			if(objInfo.renderer != null) {
				for(var j = 0; j < objInfo.renderer.materials.Length; j++) {
					objInfo.renderer.materials[j].color = oldFocusedObjColors[i, j];
				}
			}
			
		}
	}
	/// <summary>
	/// Must run before any blink on the current house, because the blink methods overwrite the
	/// colours being read here.
	/// </summary>
	void SaveHouseOldMaterialColors() {
		for(var i = 0; i < focusedHouse.childCount; i++) {
			Transform objInfo = focusedHouse.GetChild(i);
			if(objInfo.renderer != null) {
				for(var j = 0; j < objInfo.renderer.materials.Length; j++) {
					oldFocusedObjColors[i, j] = objInfo.renderer.materials[j].color;
				}
			}
			
		}
	}
	
	void ChangeLvlToOldMaterialColors() {
			if(focusedLvl.renderer != null) {
				for(var j = 0; j < focusedLvl.renderer.materials.Length; j++) {
					focusedLvl.renderer.materials[j].color = oldFocusedLvlColors[j];
				}
			}	
	}
	
	void ChangeRoadToOldMaterialColors() {
			if(focusedRoad.renderer != null) {
				for(var j = 0; j < focusedRoad.renderer.materials.Length; j++) {
					focusedRoad.renderer.materials[j].color = oldFocusedRoadColors[j];
				}
			}
	}
	
	void SaveLvlOldMaterialColors() {
			if(focusedLvl.renderer != null) {
				for(var j = 0; j < focusedLvl.renderer.materials.Length; j++) {
					oldFocusedLvlColors[j] = focusedLvl.renderer.materials[j].color;
				}
			}
	}
	
	void SaveRoadOldMaterialColors() {
			if(focusedRoad.renderer != null) {
				for(var j = 0; j < focusedRoad.renderer.materials.Length; j++) {
					oldFocusedRoadColors[j] = focusedRoad.renderer.materials[j].color;
				}
			}
	}
	
	/// <summary>
	/// Flies the camera to obj in two phases. Far away, each frame closes a deltaTime *
	/// camMoveSpeed share of the remaining gap; at 60 fps with speed 2, that is about 3.3% per
	/// frame. Within one eighth of the camStartPos-to-obj distance, it switches to the straight
	/// path described below.
	/// </summary>
	void MoveCameraToObj(Transform obj) {
		if(Vector3.Distance(transform.position, obj.position) > Vector3.Distance(camStartPos.position, obj.position)/8.0f) {
			
			var posX = Mathf.Lerp(cam.transform.position.x, obj.transform.position.x, Time.deltaTime * camMoveSpeed);
			var posY = Mathf.Lerp(cam.transform.position.y, obj.transform.position.y, Time.deltaTime * camMoveSpeed);
			var posZ = Mathf.Lerp(cam.transform.position.z, obj.transform.position.z, Time.deltaTime * camMoveSpeed);
			cam.transform.position = new Vector3(posX, posY, posZ);
			
			var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, obj.eulerAngles.x, Time.deltaTime * camMoveSpeed);
			var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, obj.eulerAngles.y, Time.deltaTime * camMoveSpeed);
			var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, obj.eulerAngles.z, Time.deltaTime * camMoveSpeed);
			cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
			
			// Blends toward ground-view settings: a field of view of 75, a near clip of 0.2 and
			// light fog of 0.003. The sky settings in MoveCameraToStartPos are 25, 20 and almost
			// no fog.
			cam.fieldOfView = Mathf.LerpAngle(cam.fieldOfView, 75.0f, Time.deltaTime * camMoveSpeed);
			cam.nearClipPlane = Mathf.LerpAngle(cam.nearClipPlane, 0.2f, Time.deltaTime * camMoveSpeed);


			RenderSettings.fogDensity = Mathf.LerpAngle(RenderSettings.fogDensity, 0.003f, Time.deltaTime * camMoveSpeed);
		} else {
			// Progress is the share of the start-to-target distance already covered, plus
			// deltaTime / 5 per frame. For example, a camera 72 units from the start on an 80-unit
			// path gets 0.9 + 0.0033, and the position is then placed on the straight line at that
			// fraction.
			movingTimer = Vector3.Distance(transform.position, camStartPos.position)/Vector3.Distance(camStartPos.position, obj.position) + Time.deltaTime/5.0f;
			
			var posX = Mathf.Lerp(camStartPos.transform.position.x, obj.transform.position.x, movingTimer);
			var posY = Mathf.Lerp(camStartPos.transform.position.y, obj.transform.position.y, movingTimer);
			var posZ = Mathf.Lerp(camStartPos.transform.position.z, obj.transform.position.z, movingTimer);
			cam.transform.position = new Vector3(posX, posY, posZ);
			
			var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, obj.eulerAngles.x, Time.deltaTime * camMoveSpeed);
			var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, obj.eulerAngles.y, Time.deltaTime * camMoveSpeed);
			var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, obj.eulerAngles.z, Time.deltaTime * camMoveSpeed);
			cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
			
			// Arrival means within 0.1 units. For a house, the orbit angles are seeded first, so
			// RotateAroundHouse starts from the arrived pose.
			if(Vector3.Distance(cam.transform.position, obj.position) < 0.1f) {
				if(camState == CameraState.FocusedOnHouse) {
					InitRotAroundHouse();
				}
				camMove = CameraMove.NotMoving;
			}
			
			
			
			cam.fieldOfView = Mathf.LerpAngle(cam.fieldOfView, 75.0f, Time.deltaTime * camMoveSpeed);
			cam.nearClipPlane = 0.2f;
			
			RenderSettings.fogDensity = Mathf.LerpAngle(RenderSettings.fogDensity, 0.003f, Time.deltaTime * camMoveSpeed);
		}
	}
	/// <summary>
	/// Returns to camStartPos and the sky-view settings. Beyond 100 units it uses the base speed,
	/// and closer in it uses three times that speed, so the approach does not crawl. It stops once
	/// the camera is within 0.01 units.
	/// </summary>
	void MoveCameraToStartPos() {
		if(Vector3.Distance(cam.transform.position, camStartPos.position) > 100) {
			
			var posX = Mathf.Lerp(cam.transform.position.x, camStartPos.position.x, Time.deltaTime * camMoveSpeed);
			var posY = Mathf.Lerp(cam.transform.position.y, camStartPos.position.y, Time.deltaTime * camMoveSpeed);
			var posZ = Mathf.Lerp(cam.transform.position.z, camStartPos.position.z, Time.deltaTime * camMoveSpeed);
			cam.transform.position = new Vector3(posX, posY, posZ);
			
			var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, camStartPos.eulerAngles.x, Time.deltaTime * camMoveSpeed);
			var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, camStartPos.eulerAngles.y, Time.deltaTime * camMoveSpeed);
			var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, camStartPos.eulerAngles.z, Time.deltaTime * camMoveSpeed);
			cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
			
			cam.fieldOfView = Mathf.LerpAngle(cam.fieldOfView, 25.0f, Time.deltaTime * camMoveSpeed);
			cam.nearClipPlane = Mathf.LerpAngle(cam.nearClipPlane, 20.0f, Time.deltaTime * camMoveSpeed);			
			RenderSettings.fogDensity = Mathf.LerpAngle(RenderSettings.fogDensity, 0.0000001f, Time.deltaTime * camMoveSpeed);
		} else {
			float biggerSpeed = 3.0f;
			var posX = Mathf.Lerp(cam.transform.position.x, camStartPos.position.x, Time.deltaTime * camMoveSpeed * biggerSpeed);
			var posY = Mathf.Lerp(cam.transform.position.y, camStartPos.position.y, Time.deltaTime * camMoveSpeed * biggerSpeed);
			var posZ = Mathf.Lerp(cam.transform.position.z, camStartPos.position.z, Time.deltaTime * camMoveSpeed * biggerSpeed);
			cam.transform.position = new Vector3(posX, posY, posZ);
			
			var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, camStartPos.eulerAngles.x, Time.deltaTime * camMoveSpeed * biggerSpeed);
			var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, camStartPos.eulerAngles.y, Time.deltaTime * camMoveSpeed * biggerSpeed);
			var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, camStartPos.eulerAngles.z, Time.deltaTime * camMoveSpeed * biggerSpeed);
			cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
			
			cam.fieldOfView = Mathf.LerpAngle(cam.fieldOfView, 25.0f, Time.deltaTime * camMoveSpeed * biggerSpeed);
			cam.nearClipPlane = Mathf.LerpAngle(cam.nearClipPlane, 20.0f, Time.deltaTime * camMoveSpeed * biggerSpeed);			
			RenderSettings.fogDensity = Mathf.LerpAngle(RenderSettings.fogDensity, 0.0000001f, Time.deltaTime * camMoveSpeed * biggerSpeed);
		}
		
		// The stop check runs after either branch in the same call, so camMove can become
		// NotMoving in the frame the camera arrives.
		if(Vector3.Distance(cam.transform.position, camStartPos.position) < 0.01f) {
			
			camMove = CameraMove.NotMoving;
		}
	}
	
	/// <summary>
	/// Two-stage move through the sky. Stage 1 eases toward camStartPos until the camera is within
	/// the focusedSecondHouse-to-camStartPos distance divided by 1.5, and tempPos records where
	/// that happened. Stage 2 then eases to objTo and finishes like MoveCameraToObj.
	/// </summary>
	void MoveCameraFromHouseToObj(Transform houseFrom, Transform objTo) {
		if(camSt == 1) {
			if(Vector3.Distance(transform.position, camStartPos.position) > Vector3.Distance(focusedSecondHouse.position, camStartPos.position)/1.5f) {
					
				var posX = Mathf.Lerp(cam.transform.position.x, camStartPos.transform.position.x, Time.deltaTime * camMoveSpeed);
				var posY = Mathf.Lerp(cam.transform.position.y, camStartPos.transform.position.y, Time.deltaTime * camMoveSpeed);
				var posZ = Mathf.Lerp(cam.transform.position.z, camStartPos.transform.position.z, Time.deltaTime * camMoveSpeed);
				cam.transform.position = new Vector3(posX, posY, posZ);
			
				var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, camStartPos.eulerAngles.x, Time.deltaTime * camMoveSpeed);
				var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, camStartPos.eulerAngles.y, Time.deltaTime * camMoveSpeed);
				var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, camStartPos.eulerAngles.z, Time.deltaTime * camMoveSpeed);
				cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
			} else {
				camSt = 2;
				// tempPos fixes the start of stage 2, so its one-eighth threshold is measured from
				// where the pull-back ended.
				tempPos = transform.position;
			}
		} else if(camSt == 2) {
				if(Vector3.Distance(transform.position, objTo.position) > Vector3.Distance(tempPos, objTo.position)/8.0f) {
					var posX = Mathf.Lerp(cam.transform.position.x, objTo.transform.position.x, Time.deltaTime * camMoveSpeed);
					var posY = Mathf.Lerp(cam.transform.position.y, objTo.transform.position.y, Time.deltaTime * camMoveSpeed);
					var posZ = Mathf.Lerp(cam.transform.position.z, objTo.transform.position.z, Time.deltaTime * camMoveSpeed);
					cam.transform.position = new Vector3(posX, posY, posZ);
			
					var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, objTo.eulerAngles.x, Time.deltaTime * camMoveSpeed);
					var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, objTo.eulerAngles.y, Time.deltaTime * camMoveSpeed);
					var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, objTo.eulerAngles.z, Time.deltaTime * camMoveSpeed);
					cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
				} else {
					movingTimer = Vector3.Distance(transform.position, camStartPos.position)/Vector3.Distance(tempPos, objTo.position) + Time.deltaTime/8.0f;
				
					var posX = Mathf.Lerp(cam.transform.position.x, objTo.transform.position.x, movingTimer);
					var posY = Mathf.Lerp(cam.transform.position.y, objTo.transform.position.y, movingTimer);
					var posZ = Mathf.Lerp(cam.transform.position.z, objTo.transform.position.z, movingTimer);
					cam.transform.position = new Vector3(posX, posY, posZ);
				
					var angX = Mathf.LerpAngle(cam.transform.eulerAngles.x, objTo.eulerAngles.x, Time.deltaTime * camMoveSpeed);
					var angY = Mathf.LerpAngle(cam.transform.eulerAngles.y, objTo.eulerAngles.y, Time.deltaTime * camMoveSpeed);
					var angZ = Mathf.LerpAngle(cam.transform.eulerAngles.z, objTo.eulerAngles.z, Time.deltaTime * camMoveSpeed);
					cam.transform.eulerAngles = new Vector3(angX, angY, angZ);
					
					// Arrival also clears moveFromHouseToHouse, so the next fly-in uses
					// MoveCameraToObj.
					if(Vector3.Distance(cam.transform.position, objTo.position) < 0.1f) {
						if(camState == CameraState.FocusedOnHouse) {
							InitRotAroundHouse();
						}
						camMove = CameraMove.NotMoving;
						moveFromHouseToHouse = false;
					}
					
					
					
					cam.fieldOfView = Mathf.LerpAngle(cam.fieldOfView, 75.0f, Time.deltaTime * camMoveSpeed);
					cam.nearClipPlane = 0.2f;
					
					RenderSettings.fogDensity = Mathf.LerpAngle(RenderSettings.fogDensity, 0.003f, Time.deltaTime * camMoveSpeed);
				}
		}
	}
	
	/// <summary>
	/// Orbits this object about world up through vect, at deltaAngleY degrees per second.
	/// </summary>
	void RotateAroundSelectedObj(Vector3 vect, float deltaAngleY, float deltaAngleX) {
		
		transform.RotateAround(vect, Vector3.up, deltaAngleY * Time.deltaTime);
			 	
	}
	
	/// <summary>
	/// Seeds both wanted and current angles from CameraPosition, with y as yaw and x as pitch, so
	/// the orbit starts exactly where the fly-in ended. The orbit radius is the current distance to
	/// the house pivot.
	/// </summary>
	void InitRotAroundHouse() {
		camMoveObj = focusedHouse.FindChild("CameraPosition");
		wantedRotationAngleX = camMoveObj.eulerAngles.y;
				
		wantedRotationAngleY = camMoveObj.eulerAngles.x;
		
		curRotationAngleX = camMoveObj.eulerAngles.y;
		curRotationAngleY = camMoveObj.eulerAngles.x;
		
		distance = Vector3.Distance(transform.position, focusedHouse.position);
		
	}
	
	/// <summary>
	/// Orbit controls: the scroll wheel zooms with the radius clamped to 15..30, A/D and W/S change
	/// yaw and pitch at 100 degrees per second, and dragging rotates. The camera is placed at the
	/// house pivot plus rotation * (0, 0, -distance), so it always faces the pivot; at yaw 0, pitch
	/// 0 and distance 20 it sits 20 units along -z from the house.
	/// </summary>
	void RotateAroundHouse() {
		
		distance -= Input.GetAxis("Mouse ScrollWheel") * 5.0f;
		if(distance > 30.0f) {
			distance = 30.0f;
		}
		if(distance < 15.0f) {
			distance = 15.0f;
		}
		
		float speed = 100;
		
		if(Input.GetKey(KeyCode.A)) {
			wantedRotationAngleX += Time.deltaTime * speed;
		}
		if(Input.GetKey(KeyCode.D)) {
			wantedRotationAngleX -= Time.deltaTime * speed;
		}
		if(Input.GetKey(KeyCode.W)) {
			wantedRotationAngleY += Time.deltaTime * speed;
		}
		if(Input.GetKey(KeyCode.S)) {
			wantedRotationAngleY -= Time.deltaTime * speed;
		}
				
		if(Input.GetMouseButtonDown(0)) {
				mClickTemp = Input.mousePosition;							
		}
										
			
		if(Input.GetMouseButton(0)) {
			
			// Chooses the factor for the Mouse X drag. With the default xSpeed of 250, both
			// directions use the 200 factor, so a Mouse X of 1 adds 4 degrees of wanted yaw.
			if(Input.GetAxis("Mouse X") * xSpeed * 0.02f > Input.GetAxis("Mouse X") * 200.0f * 0.02f) {
				wantedRotationAngleX += Input.GetAxis("Mouse X") * 200.0f * 0.02f;
			} else if(Input.GetAxis("Mouse X") * xSpeed * 0.02f < Input.GetAxis("Mouse X") * -200.0f * 0.02f) {
				wantedRotationAngleX += Input.GetAxis("Mouse X") * 200.0f * 0.02f;
			} else {
				wantedRotationAngleX += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
				
			}
			// Subtracting Mouse Y means that dragging up lowers the pitch.
			wantedRotationAngleY -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
			
			if(mPos != Input.mousePosition) {
				mPos = Input.mousePosition;
			}
		}
		
		// Yaw eases at twice the rate of pitch, so horizontal turns settle faster than vertical
		// ones.
		curRotationAngleX = Mathf.LerpAngle(curRotationAngleX, wantedRotationAngleX, Time.deltaTime * 2);
			curRotationAngleY = Mathf.LerpAngle(curRotationAngleY, wantedRotationAngleY, Time.deltaTime);
			
		
		if(maxRotAngle > wantedRotationAngleX) {
			maxRotAngle = wantedRotationAngleX;
		}
		// Both pitch values are clamped, which keeps the input from piling up beyond the limits,
		// -20..80 degrees by default, where it would later have to be unwound.
		curRotationAngleY = ClampAngle(curRotationAngleY, yMinLimit, yMaxLimit);
			wantedRotationAngleY = ClampAngle(wantedRotationAngleY, yMinLimit, yMaxLimit);		
		
		Quaternion rotation = Quaternion.Euler(curRotationAngleY, curRotationAngleX, 0);
		Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + focusedHouse.position;
		transform.rotation = rotation;
		transform.position = position;
		
	}
	
	/// <summary>
	/// Wraps the angle once by 360 if it lies outside ±360, then clamps it. For example, 370
	/// becomes 10 and stays 10 within -20..80, while 100 clamps to 80.
	/// </summary>
	float ClampAngle(float angle, float min, float max) {
	if (angle < -360)
		angle += 360;
	if (angle > 360)
		angle -= 360;
	return Mathf.Clamp(angle, min, max);
}
	
	/// <summary>
	/// Toggles full screen. Leaving it restores the start resolution in a window. Entering it uses
	/// the last entry of Screen.resolutions, which Unity lists from lowest to highest.
	/// </summary>
	public void FullScreen() {
		if(Screen.fullScreen) {			
			Screen.SetResolution((int)startResolution.x, (int)startResolution.y, false);
		} else {
			Resolution[] resolutions = Screen.resolutions;
			Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, true);
		}
	}
	
		
}
