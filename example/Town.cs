// The host's part, which the Unity engine plays in a real build: it builds the town scene in
// code, runs the engine stand-in's frames and takes typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the scene's objects so that the commands and the status line can reach them after Build;
/// controller is the CameraController added to the camera in Build.
/// </summary>
public sealed class Town {
	public GameObject camera, target, player, house1, house2, road, door, lightmaps;
	public CameraController controller;

	/// <summary>
	/// Engine.Reset comes first because every new GameObject adds itself to the engine's static
	/// object list. Without it, a second Build, as the tests do, would leave the previous scene's
	/// objects running beside the new one.
	/// </summary>
	public static Town Build(string bundleUrl = null) {
		Engine.Reset();
		var town = new Town();
		var top = new GameObject("camStartPos").transform;
		top.position = new Vector3(0, 120, -80);
		top.eulerAngles = new Vector3(55, 0, 0);
		town.target = new GameObject("target");
		// The target and the player start inactive, so the engine sends them no messages and the
		// player's collider takes part in no ray cast or trigger until something switches them on.
		town.target.SetActive(false);

		town.player = new GameObject("player");
		town.player.AddComponent<CharacterController>();
		town.player.AddComponent<NavMeshAgent>();
		town.player.AddComponent<MoveSpeed>();
		town.player.SetActive(false);

		town.house1 = House("house1", new Vector3(-20, 3, 15));
		town.house2 = House("house2", new Vector3(20, 3, 15));
		// Layer 9 marks the road and layer 8 the house floors (set in House); the controller's
		// masks below pick them out by these numbers. The box is 120 long along x and 8 deep along
		// z, centred on the origin.
		town.road = new GameObject("road") { layer = 9 };
		town.road.AddComponent<BoxCollider>().size = new Vector3(120, 0.2f, 8);
		town.road.AddComponent<Renderer>().materials = new[] { new Material { color = new Color(0.5f, 0.5f, 0.5f), mainTexture = Blank("asphalt") } };
		town.door = new GameObject("door");
		town.door.transform.position = new Vector3(45, 2, 0);
		// The radius gives the door a trigger box 2 wide around (45, 2, 0). A player at (45, 1.1,
		// 0) overlaps it, since their heights differ by 0.9 and the boxes reach 1 + 1 up and down.
		town.door.AddComponent<DoorAutoOpen>().GetComponent<SphereCollider>().radius = 1;

		town.camera = new GameObject("Main Camera");
		var camera = town.camera.AddComponent<Camera>();
		camera.fieldOfView = 25;
		camera.nearClipPlane = 20;
		var controller = town.controller = town.camera.AddComponent<CameraController>();
		// Both effects start switched off; the first-frame test expects them on only at quality
		// level 2.
		town.camera.AddComponent<Vignetting>().enabled = false;
		town.camera.AddComponent<ContrastEnhance>().enabled = false;
		// Both fields get the same transform, the sky view at (0, 120, -80) pitched down 55
		// degrees.
		controller.cameraStartTransform = controller.camStartPos = top;
		controller.target = town.target.transform;
		controller.firstPersonController = town.player.transform;
		// Shift binds tighter than |, so this is 256 | 512 = 768, which selects layers 8 and 9
		// (the floors and the road); lvlSelMask keeps only the floors.
		controller.selectionMask = 1 << 8 | 1 << 9;
		controller.lvlSelMask = 1 << 8;
		controller.guiSkin = new GUISkin();
		controller.guiTextures = Enumerable.Range(0, 22).Select(i => Blank("gui" + i)).ToArray();
		controller.mouseGUI = new[] { Blank("houseCursor"), Blank("roadCursor") };
		controller.crBy = Blank("crBy");

		// 35 entries, indices 0 to 34, each with a far and a near texture named by its index; a
		// build with a bundle URL gives this array to the changer to work on.
		LightmapSettings.lightmaps = Enumerable.Range(0, 35).Select(i => new LightmapData { lightmapFar = Blank("LightmapFar-" + i), lightmapNear = Blank("LightmapNear-" + i) }).ToArray();
		// Only a bundle URL creates the lightmaps object, which Status checks for null before
		// reporting the changer's fields.
		if (bundleUrl != null) {
			town.lightmaps = new GameObject("lightmaps");
			var changer = town.lightmaps.AddComponent<LightmapChanger>();
			changer.BundleURL = bundleUrl;
			changer.version = 1;
			changer.mat = new Material();
		}
		return town;
	}

	// three stacked floors, then the camera's place beside and above, looking at the house's centre
	static GameObject House(string name, Vector3 centre) {
		var house = new GameObject(name);
		house.transform.position = centre;
		for (int i = 1; i <= 3; i++) {
			// Local heights 2i - 4 give -2, 0 and 2. With boxes 2 high, the floors stack without
			// gaps, so house1 at y 3 has floors spanning y 0 to 6.
			var level = Child(house, "lvl_" + i, new Vector3(0, 2 * i - 4, 0));
			level.layer = 8;
			level.AddComponent<BoxCollider>().size = new Vector3(8, 2, 8);
			// Green falls by 0.2 a floor: 0.7, 0.5 and 0.3 for floors 1 to 3.
			level.AddComponent<Renderer>().materials = new[] { new Material { color = new Color(0.9f, 0.9f - 0.2f * i, 0.5f) } };
		}
		// Turning (0, 0, -20) by 30 degrees about x gives about (0, 10, -17.3), 20 units back from
		// the centre along a view pitched down 30 degrees; the same angles are then set as its
		// rotation.
		Child(house, "CameraPosition", Quaternion.Euler(30, 0, 0) * new Vector3(0, 0, -20)).transform.eulerAngles = new Vector3(30, 0, 0);
		return house;
	}

	static GameObject Child(GameObject parent, string name, Vector3 at) {
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = at;
		return child;
	}

	// a blank placeholder for missing art
	static Texture2D Blank(string name) => new Texture2D(1, 1) { name = name };

	// one command; false once the application has quit
	public bool Run(string line) {
		// A null separator array splits on any whitespace, and dropping empty entries lets words
		// be separated by several spaces.
		var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing and keep the loop going.
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		try {
			switch (words[0]) {
				case "mouse": Input.SetPointer(float.Parse(words[1]), float.Parse(words[2])); break;
				// Input calls only record the state. Scripts see it from the next frame, when
				// Input.BeginFrame turns a change of held into a press or a release.
				case "down": case "up": Input.SetButton(words[0] == "down"); break;
				case "press": case "release": Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[0] == "press"); break;
				case "scroll": Input.Scroll(float.Parse(words[1])); break;
				case "quality": QualitySettings.SetQualityLevel(int.Parse(words[1])); break;
				case "move":
					// Only these seven objects can be moved, by name; an unknown name makes First
					// throw, which the catch below reports.
					new[] { camera, target, player, house1, house2, road, door }.First(o => o.name == words[1]).transform.position =
						new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]));
					break;
				case "frames":
					// The loop stops early once a script calls Application.Quit. Then "quit" is
					// printed instead of the status, and false ends Main's read loop.
					for (int n = int.Parse(words[1]); n > 0 && !Application.hasQuit; n--) Engine.Frame();
					if (Application.hasQuit) {
						Console.WriteLine("quit");
						return false;
					}
					Console.WriteLine(Status());
					break;
				default: Console.WriteLine("unknown command: " + line); break;
			}
		} catch (SystemException e) {
			Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
		}
		return true;
	}

	public string Status() {
		var c = controller;
		var view = camera.GetComponent<Camera>();
		string OnOff(bool on) => on ? "on" : "off";
		// Lists the floor numbers still shown, such as "1,2,3", or "1" after the two upper floors
		// are hidden.
		string Shown(GameObject house) => string.Join(",", Enumerable.Range(1, 3).Where(i => house.transform.FindChild("lvl_" + i).gameObject.activeSelf));
		string status = $"frame={Engine.frameCount} camState={c.camState} camMove={c.camMove} cam={camera.transform.position} angles={camera.transform.eulerAngles}"
			+ $" fov={view.fieldOfView:0.##} near={view.nearClipPlane:0.##} fog={RenderSettings.fogDensity:0.####}"
			+ $" focusedHouse={c.focusedHouse?.name} focusedLvl={c.focusedLvl?.name} roadClickPoint={c.roadClickPoint} target={OnOff(target.activeSelf)}"
			+ $" house1={Shown(house1)} house2={Shown(house2)} house1.lvl_1={house1.transform.GetChild(0).renderer.materials[0].color} road={road.GetComponent<Renderer>().materials[0].color}"
			+ $" player={OnOff(player.activeSelf)} player.position={player.transform.position} speed={player.GetComponent<NavMeshAgent>().speed}"
			+ $" door={door.transform.eulerAngles.y:0.#} screen={Screen.width}x{Screen.height} {(Screen.fullScreen ? "fullscreen" : "window")}"
			+ $" cursor={(Screen.showCursor ? "shown" : "hidden")} vignetting={OnOff(camera.GetComponent<Vignetting>().enabled)} contrast={OnOff(camera.GetComponent<ContrastEnhance>().enabled)}";
		if (lightmaps != null) {
			var changer = lightmaps.GetComponent<LightmapChanger>();
			status += $" status={changer.status} st=\"{changer.st}\" mat={changer.mat.mainTexture?.name} bundles={AssetBundle.loaded}"
				+ $" lightmaps={LightmapSettings.lightmaps.Length} far={LightmapSettings.lightmaps.Count(l => l.lightmapFar != null)} near={LightmapSettings.lightmaps.Count(l => l.lightmapNear != null)}";
		}
		// GUI.labels holds the texts of the last frame run, since each frame clears it first.
		return status + " gui=\"" + string.Join(" | ", GUI.labels) + "\"";
	}

	static void Main(string[] args) {
		// Invariant culture makes float.Parse take "1.5" and the status print dots, whatever the
		// system locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var town = Build(args.Length > 0 ? args[0] : null);
		string line;
		// Reading stops at the end of input or when Run reports that the application has quit.
		while ((line = Console.ReadLine()) != null && town.Run(line)) { }
	}
}
