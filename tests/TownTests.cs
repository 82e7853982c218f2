// One test a job of ../shared/JOBS.md, then the rules those jobs rest on; each drives the example's
// own scene through its typed commands, as a user does.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;
using State = CameraController.CameraState;

public class TownTests {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh town. The engine state
	/// is static, so this Build's Engine.Reset also clears whatever the last test left.
	/// </summary>
	Town town = Town.Build();
	CameraController Controller => town.controller;
	Camera View => town.camera.GetComponent<Camera>();
	Transform Level(int level) => town.house1.transform.FindChild("lvl_" + level);
	bool Shown(int level) => Level(level).gameObject.activeSelf;
	static Color Colour(Component part) => part.renderer.materials[0].color;

	/// <summary>
	/// Runs each ;-separated command in order and ignores whether Run reports a quit.
	/// </summary>
	void Do(string commands) {
		foreach (var command in commands.Split(';')) town.Run(command);
	}

	/// <summary>
	/// A click takes three frames because Input.BeginFrame compares held with the last frame. The
	/// first frame moves the pointer, so the press frame sees no mouse delta; the second frame
	/// gives the press and the third the release.
	/// </summary>
	void Click(int x, int y) => Do($"mouse {x} {y};frames 1;down;frames 1;up;frames 1");

	void FlyToHouse() {
		// From the sky view at 1024x768, the ray through (282, 507) meets house1's box near x -19,
		// z 12; the 200 frames give the flight time to finish.
		Click(282, 507);
		Do("frames 200");
	}

	void WalkRoad() {
		// The ray through the centre column at y 344 reaches the road near the origin.
		Click(512, 344);
		Do("frames 200");
	}

	/// <summary>
	/// Captures the console so that lines printed by Debug.Log or by the engine's exception logging
	/// can be matched.
	/// </summary>
	static StringWriter Log() {
		var log = new StringWriter();
		Console.SetOut(log);
		return log;
	}

	[Fact]
	public void StartPutsTheCameraInTheSkyWithTheEffectsOnOnlyAtQualityTwo() {
		Do("frames 1");
		Assert.Equal(State.InSky, Controller.camState);
		Assert.Equal(Controller.cameraStartTransform.position, town.camera.transform.position);
		Assert.False(town.camera.GetComponent<Vignetting>().enabled);
		town = Town.Build();
		// Build resets the static quality level to 0, so level 2 is set on the fresh town before
		// its first frame.
		Do("quality 2;frames 1");
		Assert.True(town.camera.GetComponent<Vignetting>().enabled && town.camera.GetComponent<ContrastEnhance>().enabled);
	}

	[Fact]
	public void PointingAtAHouseBlinksItGreenAndAtTheRoadShowsTheTarget() {
		var road = Colour(town.road.transform);
		Do("mouse 282 507;frames 2");
		Assert.Equal("house1", Controller.focusedHouse.name);
		Assert.True(Colour(Level(1)).g > Colour(Level(1)).r + 0.4f);
		Assert.Equal(new[] { "Select house or point on the road" }, GUI.labels);
		Do("mouse 512 344;frames 2");
		Assert.True(town.target.activeSelf);
		Assert.Equal(Controller.roadClickPoint, town.target.transform.position);
		Assert.NotEqual(road, Colour(town.road.transform));
	}

	[Fact]
	public void MovingOffAHouseOrTheRoadGivesBackTheOldColours() {
		Color house = Colour(Level(1)), road = Colour(town.road.transform);
		Do("mouse 282 507;frames 2;mouse 512 344;frames 2");
		Assert.Equal(house, Colour(Level(1)));
		Do("mouse 282 507;frames 2");
		Assert.Equal(road, Colour(town.road.transform));
		// At y 700 the ray from the sky view passes beyond the houses, near z 35, and meets
		// neither a house nor the road.
		Do("mouse 512 700;frames 2");
		Assert.Equal(house, Colour(Level(1)));
		Do("mouse 512 344;frames 2;mouse 512 700;frames 2");
		Assert.Equal(road, Colour(town.road.transform));
		Assert.False(town.target.activeSelf);
		// (742, 507) mirrors (282, 507) about the centre column, so it points at house2 at x 20.
		Do("mouse 282 507;frames 2;mouse 742 507;frames 2");
		Assert.Equal(("house2", house), (Controller.focusedHouse.name, Colour(Level(1))));
	}

	[Fact]
	public void ClickingAHouseFliesToItAndDraggingTurnsRoundIt() {
		FlyToHouse();
		Assert.Equal((State.FocusedOnHouse, CameraController.CameraMove.NotMoving), (Controller.camState, Controller.camMove));
		Assert.True(Vector3.Distance(town.house1.transform.FindChild("CameraPosition").position, town.camera.transform.position) < 0.5f);
		Assert.True(View.fieldOfView > 70);
		Assert.Equal(0.003, RenderSettings.fogDensity, 3);
		Assert.StartsWith("Left click and move mouse to rotate.", GUI.labels.Single());
		// Moving 100 pixels right gives the Mouse X axis 10 for one frame (100 × 0.1) and 0
		// afterwards, while the button stays held.
		Do("down;frames 1;mouse 382 507;frames 50;up;frames 1");
		Assert.InRange(town.camera.transform.eulerAngles.y, 20, 60);
	}

	[Fact]
	public void TheOrbitKeepsItsZoomAndPitchLimits() {
		FlyToHouse();
		// The wheel amount reaches the scripts as the Mouse ScrollWheel axis in the next frame
		// only; 15 and 30 are the limits the orbit distance stays within.
		Do("scroll 10;frames 1");
		Assert.Equal(15, Controller.distance);
		Do("scroll -10;frames 1");
		Assert.Equal(30, Controller.distance);
		Do("press W;frames 100;release W");
		Assert.Equal(80, Controller.wantedRotationAngleY);
		Do("press S;frames 200;release S");
		Assert.Equal(-20, Controller.wantedRotationAngleY);
	}

	[Fact]
	public void ClickingTheFloorsPeelsThemAndTheGroundFloorShowsThemAgain() {
		FlyToHouse();
		var ground = Colour(Level(1));
		Do("mouse 512 277;frames 2");
		Assert.NotEqual(ground, Colour(Level(1)));
		Click(512, 400);
		Assert.False(Shown(3));
		Click(512, 323);
		Assert.False(Shown(2));
		Click(512, 277);
		Assert.True(Shown(2) && Shown(3));
	}

	[Fact]
	public void TheGroundFloorHidesTheTopShownFloorButNotOnAMovedClick() {
		FlyToHouse();
		// The pointer moves one pixel between down and up, which the test expects not to count as
		// a floor click.
		Do("mouse 512 277;frames 1;down;frames 1;mouse 513 277;frames 1;up;frames 1");
		Assert.True(Shown(3));
		Click(512, 277);
		Assert.False(Shown(3));
		Click(512, 277);
		Assert.False(Shown(2));
	}

	[Fact]
	public void TheFloorButtonsAndTheBackButton() {
		FlyToHouse();
		Click(792, 35);
		Assert.False(Shown(2) || Shown(3));
		Click(792, 70);
		Assert.True(Shown(2) && Shown(3));
		Click(792, 53);
		Assert.True(Shown(2) && !Shown(3));
		Click(632, 40);
		Assert.Equal((State.InSky, CameraController.CameraMove.MoveToStartPosition), (Controller.camState, Controller.camMove));
		Assert.True(Shown(3));
	}

	[Fact]
	public void ClickingTheRoadWalksItInFirstPerson() {
		WalkRoad();
		var player = town.player.transform.position;
		Assert.Equal(State.FirstPerson, Controller.camState);
		Assert.True(town.player.activeSelf);
		Assert.Equal(Controller.roadClickPoint + Vector3.up, player);
		Assert.Equal(new Vector3(player.x, player.y + 1.1f, player.z), town.camera.transform.position);
		Assert.False(Screen.showCursor);
		Assert.Equal(new[] { "Spacebar returns to the top view." }, GUI.labels);
	}

	[Fact]
	public void FirstPersonPitchStaysWithinItsLimits() {
		WalkRoad();
		// After WalkRoad the pointer is at y 344, so y 1000 moves it 656 pixels: Mouse Y is 65.6
		// in one frame, far past the lower pitch limit. Then y 0 moves it 1000 pixels the other
		// way, past the upper limit.
		Do("mouse 512 1000;frames 1");
		Assert.Equal(-30, Controller.rotX);
		Do("mouse 512 0;frames 1");
		Assert.Equal(50, Controller.rotX);
	}

	[Fact]
	public void SpaceFliesBackToTheTopViewAndGivesTheHouseBack() {
		FlyToHouse();
		var second = Colour(Level(2));
		Click(512, 400);
		Do("frames 2");
		Assert.NotEqual(second, Colour(Level(2)));
		// Space is held for a single frame, and 150 frames follow for the flight back.
		Do("press Space;frames 1;release Space;frames 150");
		Assert.Equal((State.InSky, CameraController.CameraMove.NotMoving), (Controller.camState, Controller.camMove));
		Assert.True(Vector3.Distance(Controller.camStartPos.position, town.camera.transform.position) < 0.01f);
		Assert.Equal((25, 20), (Math.Round(View.fieldOfView), Math.Round(View.nearClipPlane)));
		Assert.True(Shown(3));
		Assert.Equal(second, Colour(Level(2)));
		Assert.False(town.player.activeSelf);
	}

	[Fact]
	public void TheFullScreenButtonSwitchesToTheLargestResolutionAndBack() {
		// GUI.Button counts y from the top, so y 738 at height 768 and y 1050 at height 1080 are
		// both 30 pixels from the top, where the same button stays after the resolution changes.
		Click(30, 738);
		Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
		Click(30, 1050);
		Assert.Equal((1024, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
	}

	[Fact]
	public void EscapeQuits() {
		// The key is held from the next frame on, so the frame that Run starts sees it and quits,
		// and Run returns false.
		Do("press Escape");
		Assert.False(town.Run("frames 1"));
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void TheDoorOpensWhileThePlayerIsInItsTriggerAndClosesAfter() {
		var log = Log();
		WalkRoad();
		// At (45, 1.1, 0) the player's collider, half-height 1, overlaps the door's radius-1
		// trigger at (45, 2, 0). At x 0 the player is 45 away, so the trigger is left.
		Do("move player 45 1.1 0;frames 60");
		Assert.Equal(269, town.door.transform.eulerAngles.y, 0);
		Do("move player 0 1.1 0;frames 60");
		Assert.Equal(355, town.door.transform.eulerAngles.y, 0);
		Assert.Matches("(?s)open Door.*close Door", log.ToString());
	}

	[Fact]
	public void LeftShiftMakesThePlayerRun() {
		WalkRoad();
		var agent = town.player.GetComponent<NavMeshAgent>();
		Do("press LeftShift;frames 1");
		Assert.Equal(10, agent.speed);
		Do("release LeftShift;frames 1");
		Assert.Equal(5, agent.speed);
	}

	[Fact]
	public void TheLightmapsBecomeTheBundlesSameNamedTextures() {
		string[] Names(string kind, int from, int to) => Enumerable.Range(from, to - from).Select(i => kind + i).ToArray();
		// Names(kind, from, to) covers from to to - 1, so the bundle holds far 0 to 32 and 34 and
		// near 0 to 32 and 34. That is 23 + 1 + 29 + 1 + 10 + 4 = 68 entries and none for index
		// 33, whose far lightmap the test expects to stay null.
		var names = Names("LightmapFar-", 0, 23).Append("LightmapFar-34").Concat(Names("LightmapNear-", 0, 29)).Append("LightmapNear-34")
			.Concat(Names("LightmapFar-", 23, 33)).Concat(Names("LightmapNear-", 29, 33));
		var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
		using (var zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
			foreach (var name in names) {
				using var png = zip.CreateEntry(name + ".png").Open();
				// 24 bytes, exactly the header length the bundle reads from each entry for the
				// texture size.
				png.Write(new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 2 });
			}
		}
		// AbsoluteUri turns the temporary path into a file: URL, which the download reads straight
		// from disk.
		town = Town.Build(new Uri(path).AbsoluteUri);
		Do("frames 2");
		var changer = town.lightmaps.GetComponent<LightmapChanger>();
		var lightmaps = LightmapSettings.lightmaps;
		Assert.Equal((66, "68 1 LightmapFar-34 LightmapFar-34", "LightmapNear-1"), (changer.status, changer.st, changer.mat.mainTexture.name));
		Assert.Equal("LightmapFar-32 LightmapNear-32 LightmapNear-34 4x2", $"{lightmaps[32].lightmapFar.name} {lightmaps[32].lightmapNear.name} {lightmaps[34].lightmapNear.name} {lightmaps[0].lightmapFar.width}x{lightmaps[0].lightmapFar.height}");
		Assert.Null(lightmaps[33].lightmapFar);
		// 0 means the bundle was unloaded again after its textures were taken.
		Assert.Equal(0, AssetBundle.loaded);
	}

	[Fact]
	public void AFailedDownloadIsLoggedAndChangesNothing() {
		var log = Log();
		// The file does not exist, so the download records an error instead of data.
		town = Town.Build("file:///nonexistent/bundle.zip");
		var lightmaps = LightmapSettings.lightmaps;
		Do("frames 2");
		Assert.Contains("Exception: WWW download had an error:", log.ToString());
		// Same reference: the lightmap array was not replaced.
		Assert.Same(lightmaps, LightmapSettings.lightmaps);
		Assert.Null(town.lightmaps.GetComponent<LightmapChanger>().mat.mainTexture);
	}
}
