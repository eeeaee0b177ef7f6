/*
 * Drives the game's touch, button, menu, camera and layout components with scripted input inside a
 * freshly loaded scene and checks how they respond. Scene boots the game, loads a scene with an
 * orthographic main camera and runs a build callback that creates each test's objects. The test
 * then feeds input through Frame, Tap, Finger or the mouse setters and advances the engine with
 * Step or RunSeconds. Positions are written in world units and turned into screen pixels by Px
 * through the shared main camera, whose 1024 x 768 px view covers 13.333 x 10 units. Every test
 * also asserts that the engine recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityLib;
using Xunit;
using static Startup.Boot;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class InputUiTests
	{
		#region Scene building
		/// <summary>
		/// Main camera of the scene last built by Scene. Px converts through it, so it has to be
		/// set before any world position is turned into pixels.
		/// </summary>
		static Camera sCam;

		// Boots the game, then lets the engine load a scene holding an orthographic main camera (1 unit = 76.8 px) and what build adds.
		static void Scene(Action build)
		{
			TestGame.Boot();
			// The handler is registered before the load is requested, so the camera and the build
			// objects are created as part of loading that scene.
			TestGame.OnSceneLoaded("InputUi", () =>
			{
				sCam = Obj<Camera>("Main Camera", new Vector3(0, 0, -10));
				sCam.tag = "MainCamera";
				sCam.orthographic = true;
				build();
			});
			SceneManager.LoadScene("InputUi");
			// LoadScene takes effect on a later frame, so this step runs the load and the build
			// callback before Scene returns. Tests read the variables assigned in build straight
			// afterwards.
			Engine.Step();
		}

		static T Obj<T>(string name, Vector3 pos, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.transform.position = pos;
			// Passing worldPositionStays true keeps pos as the world position, so a child placed
			// on its parent's spot gets a zero local offset.
			if (parent != null) go.transform.SetParent(parent, true);
			return go.AddComponent<T>();
		}

		// A touch manager reading touches from the given provider through the given camera.
		static ObjectTouchManager TouchManager(InputManagerProvider provider, Camera cam = null)
		{
			// Several managers can share one provider. The priority test adds a second manager for
			// a HUD camera.
			var manager = provider.gameObject.AddComponent<ObjectTouchManager>();
			manager.InputProvider = provider;
			manager.ConsumeTouches = true;
			// The camera field is private, so it is written through Set. With no camera given, the
			// field is left untouched.
			if (cam != null) Set(manager, "touchViewCamera", cam);
			return manager;
		}

		static T Touchable<T>(string name, Vector3 pos, Transform parent = null) where T : Component
		{
			var t = Obj<T>(name, pos, parent);
			// A default BoxCollider is a unit cube scaled by the transform, so a touchable at
			// scale 1 on the origin covers x -0.5..0.5.
			t.gameObject.AddComponent<BoxCollider>();
			return t;
		}

		/// <summary>
		/// With sCam at the origin and 76.8 px per unit, world (1, -2, 0) maps to (588.8, 230.4) on
		/// the 1024 x 768 screen.
		/// </summary>
		static Vector2 Px(Vector3 world) { return sCam.WorldToScreenPoint(world); }
		static Touch T(int id, TouchPhase phase, Vector3 world) { return new Touch { fingerId = id, phase = phase, position = Px(world) }; }

		// The device's touches for one frame.
		static void Frame(params Touch[] touches) { Input.SetTouches(touches); Engine.Step(); Input.SetTouches(); }

		// A menu 6 x 2 units below the screen's centre, showing 3 items 2 units wide in a row, with its scene-set fields.
		static T Menu<T>(int items, Action<T> set = null) where T : ScrollableMenu
		{
			var go = new GameObject("Menu");
			// The object stays inactive until the end, so the menu's Awake sees the fields set
			// here and by set, as a scene file would provide them.
			go.SetActive(false);
			go.transform.position = new Vector3(0, -2, 0);
			// Scale 6 x 2 with the unit collider makes the menu cover x -3..3 and y -3..-1. The
			// menu camera viewport asserted later, (0.275, 0.2, 0.45, 0.2), is that area as screen
			// fractions: 281.6/1024 and 153.6/768.
			go.transform.localScale = new Vector3(6, 2, 1);
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			var menu = go.AddComponent<T>();
			(menu.ScrollMenuLayerName, menu.DefaultMenuItems) = ("", new List<GameObject>());
			(menu.NumHorizontalItems, menu.NumVerticalItems, menu.ItemWidth, menu.ItemHeight) = (3, 1, 2, 2);
			// The items are built under BuildingPrefabs, and the menu lays out copies of them
			// named with (Clone).
			using (Engine.BuildingPrefabs())
			{
				for (int i = 0; i < items; i++) menu.DefaultMenuItems.Add(new GameObject("Item" + i));
			}
			set?.Invoke(menu);
			go.SetActive(true);
			return menu;
		}

		// An object built as a scene file holds it: its fields set before Awake.
		static T Inactive<T>(string name, Action<T> set, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			// Passing worldPositionStays false leaves the new object at its parent's origin, with
			// an identity local transform.
			if (parent != null) go.transform.SetParent(parent, false);
			T t = go.AddComponent<T>();
			set(t);
			go.SetActive(true);
			return t;
		}

		/// <summary>
		/// Rounds a rect's x, y, width and height for comparison, so 6.66667 becomes 6.667.
		/// </summary>
		static float[] Round(Rect r, int digits = 3) { return new[] { r.x, r.y, r.width, r.height }.Select(v => (float)Math.Round(v, digits)).ToArray(); }

		// A level camera under its pivot, and the controller set up as the level scene holds them (fields set before Awake).
		static CameraController Controller(out Camera cam, bool assignCamera = true)
		{
			var pivot = new GameObject("Pivot");
			// The camera sits 2 up and 10 back from a pivot at the origin. Orbiting turns the
			// pivot, so tests read the orbit from the pivot's rotation.
			Camera levelCam = cam = Obj<Camera>("Level Camera", new Vector3(0, 2, -10), pivot.transform);
			return Inactive<CameraController>("CameraController", c =>
			{
				Set(c, "mPivot", pivot.transform);
				// Passing false leaves mCamera empty, which is the case the fallback test builds.
				if (assignCamera) Set(c, "mCamera", levelCam);
			});
		}

		// One finger on a device: Unity reports it as the mouse too.
		static void Finger(float x) { Input.SetTouches(new Touch { position = new Vector2(x, 384), phase = TouchPhase.Moved }); Input.SetMousePosition(new Vector3(x, 384, 0)); }

		/// <summary>
		/// A tap is one Began frame and one Ended frame for finger 0 at the same point.
		/// </summary>
		static void Tap(Vector3 world) { Frame(T(0, TouchPhase.Began, world)); Frame(T(0, TouchPhase.Ended, world)); }
		#endregion

		[Fact]
		public void TouchesReachTheTouchableUnderTheFingerHighestPriorityFirst()
		{
			SimpleButton world = null, hud = null, flat = null;
			ScreenTouchManager screen = null;
			InputManagerProvider provider = null;
			Scene(() =>
			{
				provider = Obj<InputManagerProvider>("Input", Vector3.zero);
				TouchManager(provider);
				// The HUD camera draws only layer 5 and has depth 1. Its manager considers only
				// what that camera draws, so the layer 5 button is reached through it.
				var hudCam = Obj<Camera>("HUD Camera", new Vector3(0, 0, -10));
				hudCam.orthographic = true;
				hudCam.depth = 1;
				hudCam.cullingMask = 1 << 5;
				TouchManager(provider, hudCam).ConsiderOnlyCameraObjects = true;
				world = Touchable<SimpleButton>("World", new Vector3(0, 0, 0));
				hud = Touchable<SimpleButton>("Hud", new Vector3(0, 0, -2));
				hud.gameObject.layer = 5;
				// At half scale and 2 units nearer the camera, the HUD button covers x
				// -0.25..0.25, over the world button's -0.5..0.5. A touch at the origin lies on
				// both, while one at x 0.4 lies only on the world button.
				hud.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				// Only a BoxCollider2D here, covering x 2.5..3.5 and y -0.5..0.5.
				flat = Obj<SimpleButton>("Flat", new Vector3(3, 0, 0));
				flat.gameObject.AddComponent<BoxCollider2D>();
				screen = Obj<ScreenTouchManager>("Screen", Vector3.zero);
				// The area is in screen fractions: the left half, below 512 px in x.
				screen.TouchableArea = new Rect(0, 0, 0.5f, 1);
			});
			int worldTaps = 0, hudTaps = 0, flatTaps = 0, screenDowns = 0, screenUps = 0;
			world.AddTapHandler(b => worldTaps++);
			hud.AddTapHandler(b => hudTaps++);
			flat.AddTapHandler(b => flatTaps++);
			screen.RegisterTouchDownListener(t => screenDowns++);
			screen.RegisterTouchUpListener(t => screenUps++);

			// The touch at x 0.4 is outside the HUD button, so only the world button goes down.
			// The move stays inside its collider, so ending there counts as its tap.
			Frame(T(0, TouchPhase.Began, new Vector3(0.4f, 0, 0)));
			Assert.Equal(ButtonState.ButtonDown, world.CurrentState);
			Frame(T(0, TouchPhase.Moved, new Vector3(0.3f, 0.2f, 0)));
			Frame(T(0, TouchPhase.Ended, new Vector3(0.3f, 0.2f, 0)));
			Assert.Equal(ButtonState.ButtonUp, world.CurrentState);
			Assert.Equal(1, worldTaps);

			// This point lies on both buttons, and the assert expects the HUD button to take the
			// tap and the world button to get none.
			Tap(Vector3.zero);
			Assert.Equal((1, 1), (worldTaps, hudTaps));

			// The 2D collider alone is enough for the tap. At 757.8 px the point is on the right
			// half, so the screen manager hears no down.
			Tap(new Vector3(3.2f, 0.3f, 0));
			Assert.Equal((1, 0), (flatTaps, screenDowns));

			// Begun at 481.3 px, inside the left half, this touch is the screen manager's first
			// down. Moving to x -2 leaves the world button, which returns to up and gets no tap at
			// the end.
			Frame(T(0, TouchPhase.Began, new Vector3(-0.4f, 0, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(-2, 0, 0)));
			Assert.Equal(ButtonState.ButtonUp, world.CurrentState);
			Frame(T(0, TouchPhase.Ended, new Vector3(-2, 0, 0)));
			// Ups are counted for all four touches ended so far, not only for the one begun in the
			// area.
			Assert.Equal((1, 1, 4), (worldTaps, screenDowns, screenUps));

			// A touch handed on to a touchable with only a 2D collider.
			Frame(T(0, TouchPhase.Began, new Vector3(1.5f, 0, 0)));
			// The touch begins over nothing. After the transfer, its end at x 3 counts as flat's
			// second tap.
			provider.InputManager.TransferTouch(0, flat);
			Frame(T(0, TouchPhase.Ended, new Vector3(3, 0, 0)));
			Assert.Equal(2, flatTaps);
			Assert.Empty(Engine.Exceptions);

			// Listeners of plain handlers: the higher priority hears first, and one removed keeps the others.
			var stash = new StashInput();
			var heard = new List<string>();
			Func<TouchData, bool> highDown = t => { heard.Add("high down"); return true; };
			stash.RegisterTouchDownListener(new Prio(0), t => { heard.Add("low down"); return true; });
			var high = new Prio(1);
			stash.RegisterTouchDownListener(high, highDown);
			stash.RegisterTouchUpListener(high, t => heard.Add("high up"));
			// Priority 1 hears the down first. The expected list has no "low down" from this
			// update, in which the high listener returned true.
			stash.UpdateInput();
			// Removing the high down listener leaves its up listener registered, so the next
			// update gives "low down" and then "high up".
			stash.RemoveTouchDownListener(high, highDown);
			stash.UpdateInput();
			Assert.Equal(new[] { "high down", "high up", "low down", "high up" }, heard);
		}

		/// <summary>
		/// A fixed priority for listener registration. The stash check shows the higher value heard
		/// first.
		/// </summary>
		class Prio : IPriorityHandler { float mP; public Prio(float p) { mP = p; } public float GetPriority() { return mP; } }

		// One touch down and up per update.
		class StashInput : UnityLib.Stash.BaseInputManager
		{
			public override void UpdateInput() { var t = new TouchData(0, Vector3.zero); DispatchTouchDownEvent(t); DispatchTouchUpEvent(t); }
		}

		[Fact]
		public void WithoutATouchScreenTheMouseDrivesTheSameTouchables()
		{
			SimpleButton button = null;
			ScreenTouchManager screen = null;
			Scene(() =>
			{
				// With touch reported unsupported, the same button and screen listeners respond to
				// the mouse.
				Input.touchSupported = false;
				var touches = TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero));
				touches.DisplayTouchMarker = true;
				// The marker is built as a prefab. The final check expects exactly one copy of it
				// in the scene.
				using (Engine.BuildingPrefabs()) touches.TouchMarker = new GameObject("Marker");
				button = Touchable<SimpleButton>("Button", Vector3.zero);
				screen = Obj<ScreenTouchManager>("Screen", Vector3.zero);
			});
			int taps = 0, drags = 0;
			button.AddTapHandler(b => taps++);
			screen.RegisterTouchDragListener(t => drags++);

			Input.SetMousePosition(Px(Vector3.zero));
			Input.SetMouseButton(0, true);
			Engine.Step();
			Assert.Equal(ButtonState.ButtonDown, button.CurrentState);
			// A move of (0.2, 0.1) units while held counts as one drag and stays on the button.
			Input.SetMousePosition(Px(new Vector3(0.2f, 0.1f, 0)));
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
			Assert.Equal((1, 1), (taps, drags));
			Engine.Step();
			// After the extra frame there is still one marker copy, not one per frame of input.
			Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Marker(Clone)");
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ButtonsAndTouchablesActOnTheirTouches()
		{
			// LastShown is static, so it is cleared before the social button is exercised.
			SocialManager.LastShown = null;
			Mesh up = null, down = null;
			Sprite pressed = null, left = null;
			SimpleMeshButton mesh = null;
			TouchableActionComponent action = null;
			SimpleButton master = null;
			Scene(() =>
			{
				TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero));
				(up, down) = (new Mesh(), new Mesh());
				(pressed, left) = (Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(null, new Rect(0, 0, 2, 2), Vector2.zero));
				mesh = Touchable<SimpleMeshButton>("Mesh", new Vector3(-3, 0, 0));
				// The filter starts on the up mesh. The button swaps it to the down mesh and back.
				mesh.gameObject.AddComponent<MeshFilter>().mesh = up;
				(mesh.UpStateMesh, mesh.DownStateMesh) = (up, down);
				mesh.gameObject.AddComponent<ShrinkObjectOnTouch>();
				mesh.gameObject.AddComponent<DoubleTapDetector>();
				Touchable<SocialButton>("Social", new Vector3(-1, 0, 0)).ButtonType = SocialType.Leaderboard;
				action = Touchable<TouchableActionComponent>("Action", new Vector3(1, 0, 0));
				action.gameObject.AddComponent<SpriteRenderer>();
				// Down shows pressed. A touch that leaves the collider and ends outside it shows
				// left.
				action.downAction = ImageAction(action, pressed);
				action.touchOutAction = ImageAction(action, left);
				master = Obj<SimpleButton>("Master", new Vector3(3, 0, 0));
				// The slave carries the collider and the master has none, so touches at x 3 reach
				// the master only through its child.
				Touchable<TouchableSlave>("Slave", new Vector3(3, 0, 0), master.transform);
				Touchable<SceneButton>("Scene", new Vector3(0, 2, 0)).TargetSceneName = "Target";
			});
			int doubleTaps = 0, masterTaps = 0;
			mesh.GetComponent<DoubleTapDetector>().AddDoubleTapHandler(b => doubleTaps++);
			master.AddTapHandler(b => masterTaps++);
			Engine.RunSeconds(0.5f);

			Frame(T(0, TouchPhase.Began, new Vector3(-3, 0, 0)));
			// On touch down the mesh is swapped and ShrinkObjectOnTouch scales the object to 0.9.
			// Both changes are undone on release.
			Assert.Same(down, mesh.GetComponent<MeshFilter>().mesh);
			Assert.Equal(0.9f, mesh.transform.localScale.x, 4);
			Frame(T(0, TouchPhase.Ended, new Vector3(-3, 0, 0)));
			Assert.Same(up, mesh.GetComponent<MeshFilter>().mesh);
			Assert.Equal(1f, mesh.transform.localScale.x, 4);
			// This tap follows the previous one at the same point, and the detector counts the
			// pair as one double tap.
			Tap(new Vector3(-3, 0, 0));
			Assert.Equal(1, doubleTaps);

			Tap(new Vector3(-1, 0, 0));
			Assert.Equal("Leaderboard", SocialManager.LastShown);

			Frame(T(0, TouchPhase.Began, new Vector3(1, 0, 0)));
			Assert.Same(pressed, action.GetComponent<SpriteRenderer>().sprite);
			// At y 2 the finger is above the action's collider, which spans y -0.5..0.5, so ending
			// there fires touchOutAction.
			Frame(T(0, TouchPhase.Moved, new Vector3(1, 2, 0)));
			Frame(T(0, TouchPhase.Ended, new Vector3(1, 2, 0)));
			Assert.Same(left, action.GetComponent<SpriteRenderer>().sprite);

			Tap(new Vector3(3, 0, 0));
			Assert.Equal(1, masterTaps);

			Tap(new Vector3(0, 2, 0));
			// The scene switch needs one more frame before the active scene reports Target.
			Engine.Step();
			Assert.Equal("Target", SceneManager.GetActiveScene().name);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Builds an action as a child of on that sets on's SpriteRenderer to sprite. on must
		/// already have a SpriteRenderer when this runs.
		/// </summary>
		static ChangeSpriteImageAction ImageAction(Component on, Sprite sprite)
		{
			var a = Obj<ChangeSpriteImageAction>("Action", Vector3.zero, on.transform);
			a.rendererToChange = on.GetComponent<SpriteRenderer>();
			a.newSprite = sprite;
			return a;
		}

		[Fact]
		public void DraggablesFollowTheFingerAndManipulatablesScaleAndRotate()
		{
			Draggable flat = null;
			SimpleDraggable body = null;
			Manipulatable photo = null;
			Scene(() =>
			{
				TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero));
				flat = Obj<Draggable>("Flat", new Vector3(-3, 1, 0));
				flat.gameObject.AddComponent<BoxCollider2D>();
				body = Touchable<SimpleDraggable>("Body", new Vector3(3, 0, 0));
				body.UsePhysics = false;
				photo = Touchable<Manipulatable>("Photo", Vector3.zero);
				photo.transform.localScale = new Vector3(2, 2, 2);
				photo.maximumScale = 3;
			});
			// The grab is 0.2 right of and 0.1 above the centre. Moving the finger to (-0.8, -0.9)
			// puts the centre at (-1, -1), so the grab offset is kept.
			Frame(T(0, TouchPhase.Began, new Vector3(-2.8f, 1.1f, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(-0.8f, -0.9f, 0)));
			Near(new Vector3(-1, -1, 0), flat.transform.position);
			Frame(T(0, TouchPhase.Ended, new Vector3(-0.8f, -0.9f, 0)));

			// The grab is 0.2 above the centre. Gravity is off while the body is held. After the
			// move to (4, 2.2) the body sits at (4, 2), and gravity comes back on at release.
			Frame(T(0, TouchPhase.Began, new Vector3(3, 0.2f, 0)));
			Assert.False(body.GetComponent<Rigidbody>().useGravity);
			Frame(T(0, TouchPhase.Moved, new Vector3(4, 2.2f, 0)));
			Near(new Vector3(4, 2, 0), body.transform.position);
			Frame(T(0, TouchPhase.Ended, new Vector3(4, 2.2f, 0)));
			Assert.True(body.GetComponent<Rigidbody>().useGravity);

			// The photo at scale 2 covers -1..1. A one-finger move of (1, 1) carries it from the
			// origin to (1, 1).
			Frame(T(0, TouchPhase.Began, new Vector3(-0.5f, 0, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(0.5f, 1, 0)));
			Near(new Vector3(1, 1, 0), photo.transform.position);
			// A second finger begins 1 unit right of the stationary first finger.
			Frame(T(0, TouchPhase.Stationary, new Vector3(0.5f, 1, 0)), T(1, TouchPhase.Began, new Vector3(1.5f, 1, 0)));
			// The second finger swings to 1 unit above the first. The pair turns 90 degrees at the
			// same distance, so the photo rotates 90 degrees without scaling and moves to the
			// pair's midpoint (0.5, 1.5).
			Frame(T(0, TouchPhase.Stationary, new Vector3(0.5f, 1, 0)), T(1, TouchPhase.Moved, new Vector3(0.5f, 2, 0)));
			Assert.Equal(90f, photo.transform.eulerAngles.z, 2);
			Near(new Vector3(0.5f, 1.5f, 0), photo.transform.position);
			// Doubling the finger distance to 2 would scale the photo from 2 to 4, but
			// maximumScale holds it at 3 on x and on z.
			Frame(T(0, TouchPhase.Stationary, new Vector3(0.5f, 1, 0)), T(1, TouchPhase.Moved, new Vector3(0.5f, 3, 0)));
			Assert.Equal(3f, photo.transform.localScale.x, 4);
			Assert.Equal(3f, photo.transform.localScale.z, 4);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ScrollableMenuBuildsAddsInsertsRemovesAndScrollsItems()
		{
			ScrollableMenu menu = null;
			Scene(() => menu = Menu<ScrollableMenu>(3, m => m.gameObject.AddComponent<ScrollableMenuPreview>()));
			Engine.RunSeconds(0.6f);
			List<GameObject> items = menu.GetMenuItems();
			// Items are laid out 2 units apart from x 0 inside the item container and moved to the
			// ScrollMenu layer.
			Assert.Equal(new[] { "Item0(Clone)", "Item1(Clone)", "Item2(Clone)" }, items.Select(i => i.name));
			Assert.Equal(new[] { 0f, 2f, 4f }, items.Select(i => i.transform.localPosition.x));
			Assert.All(items, i => Assert.Same(menu.ItemContainer.transform, i.transform.parent));
			Assert.All(items, i => Assert.Equal(LayerMask.NameToLayer("ScrollMenu"), i.layer));
			// The content sits at x 500, away from the scene. The menu camera's viewport matches
			// the menu's screen area worked out in Menu.
			Near(new Vector3(500, 0, 0), menu.ScrollableMenuContainer.transform.position);
			Assert.Equal(("ScrollMenuCamera", true), (menu.MenuCamera.name, menu.MenuCamera.orthographic));
			Assert.Equal(new[] { 0.275f, 0.2f, 0.45f, 0.2f }, Round(menu.MenuCamera.rect));

			// items is the menu's own list, so the later name checks see the edits without calling
			// GetMenuItems again.
			GameObject removed = items[1];
			menu.AddMenuItem(new GameObject("Added"));
			menu.AddMenuItemAtIndex(new GameObject("Inserted"), 3);
			// Starting from [Item0, Item1, Item2]: adding appends Added, inserting at 3 puts
			// Inserted before it, and removing Item1 leaves [Item0, Item2, Inserted, Added], laid
			// out at 0, 2, 4 and 6.
			menu.RemoveMenuItem(removed);
			Engine.RunSeconds(0.6f);
			// Unity's == null is true once the removed item has been destroyed.
			Assert.True(removed == null);
			Assert.Equal(new[] { "Item0(Clone)", "Item2(Clone)", "Inserted", "Added" }, items.Select(i => i.name));
			Assert.Equal(new[] { 0f, 2f, 4f, 6f }, items.Select(i => i.transform.localPosition.x));
			Assert.Contains("Log: Preview: ", Engine.Logs);

			// A scroll of -10 overshoots and stops at the end. The camera is at 4.75, and
			// CurrentScroll is 2 minus that, -2.75.
			menu.ScrollMenuByAmount(-10);
			Assert.Equal((4.75f, -2.75f, true, false), (menu.MenuCamera.transform.localPosition.x, menu.CurrentScroll.x, menu.IsScrolledToEnd, menu.IsScrolledToStart));
			// Scrolling back by 10 stops at the start: camera 2, scroll 0, with the items at 0, 2
			// and 4 filling the view.
			menu.ScrollMenuByAmount(10);
			Assert.Equal((2f, 0f, false, true), (menu.MenuCamera.transform.localPosition.x, menu.CurrentScroll.x, menu.IsScrolledToEnd, menu.IsScrolledToStart));
			// The animated scroll puts item 1, at x 2, in the leftmost of the three slots, so the
			// camera ends at 2 + 2 = 4.
			menu.ScrollToMenuItem(1);
			Engine.RunSeconds(1.1f);
			Assert.Equal(4f, menu.MenuCamera.transform.localPosition.x, 4);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void DragScrollableMenuScrollsWithTheFingerFlingsAfterADragAndNotAfterATap()
		{
			DragScrollableMenu menu = null;
			Scene(() =>
			{
				TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero));
				menu = Menu<DragScrollableMenu>(6, m => (m.MenuDragTolerance, m.DragItemTolerance, m.DragFling) = (0.2f, 0.5f, true));
			});
			// After moves totalling 1.2 units left, the camera has followed by 1.2, from 2 to 3.2.
			Frame(T(0, TouchPhase.Began, new Vector3(1, -2, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(0, -2, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(-0.2f, -2, 0)));
			Assert.Equal(3.2f, menu.MenuCamera.transform.localPosition.x, 3);
			Frame(T(0, TouchPhase.Moved, new Vector3(-0.7f, -2, 0)));
			Assert.Equal(3.7f, menu.MenuCamera.transform.localPosition.x, 3);
			// Releasing after the drag adds a fling of 5 here, giving camera 8.7 and CurrentScroll
			// 2 - 8.7 = -6.7.
			Frame(T(0, TouchPhase.Ended, new Vector3(-0.7f, -2, 0)));
			Assert.Equal(8.7f, menu.MenuCamera.transform.localPosition.x, 3);
			Assert.Equal(-6.7f, menu.CurrentScroll.x, 3);
			Engine.RunSeconds(0.6f);
			menu.ScrollToMenuItem(0);
			Engine.RunSeconds(1.1f);
			// A tap after scrolling back to item 0 leaves the camera at 2, so a tap starts no
			// fling.
			Tap(new Vector3(0, -2, 0));
			Assert.Equal(2f, menu.MenuCamera.transform.localPosition.x, 3);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CameraControllerOrbitsOnADragZoomsOnAPinchAndReturns()
		{
			CameraController controller = null;
			Camera cam = null;
			CameraUIInputInterface drag = null;
			ZoomControls zoom = null;
			Scene(() =>
			{
				controller = Controller(out cam);
				drag = Obj<CameraUIInputInterface>("DragArea", Vector3.zero);
				zoom = Obj<ZoomControls>("Zoom", Vector3.zero);
				Set(zoom, "zoomCamera", cam);
			});
			Transform pivot = cam.transform.parent;
			// The drag handlers receive this event, while the finger positions come from Finger.
			var pointer = new PointerEventData(EventSystem.current);
			Finger(600);
			drag.OnBeginDrag(pointer);
			Finger(500);
			// Moving the finger 100 px left turns the yaw by 100/1024 of 360 degrees, halved:
			// 17.58. The pivot's y therefore reads 342.42.
			drag.OnDrag(pointer);
			Assert.Equal(360 - 360 * 100 / 1024f * 0.5f, pivot.localEulerAngles.y, 2);
			drag.OnEndDrag(pointer);
			Input.SetTouches();
			// Once released, the pivot eases back to its starting rotation within 0.6 s.
			Engine.RunSeconds(0.6f);
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, pivot.rotation), 2);

			// Two touches 300 px apart, the second having moved 100 px outward from 600. The
			// spread grew by 100, so the field of view drops by 100 * 0.35, from 60 to 25.
			Frame(new Touch { position = new Vector2(400, 384) }, new Touch { position = new Vector2(700, 384), deltaPosition = new Vector2(100, 0) });
			Assert.Equal(60 - 100 * 0.35f, cam.fieldOfView, 3);
			Finger(600);
			drag.OnBeginDrag(pointer);
			Finger(400);
			drag.OnDrag(pointer);
			// Disabling the controller mid-drag undoes both the zoom and the orbit. After 1.1 s
			// the field of view is 60 again and the pivot is level.
			controller.DisableCameraController();
			Engine.RunSeconds(1.1f);
			Assert.Equal(60f, cam.fieldOfView, 3);
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, pivot.rotation), 2);

			// Zooming in for a second and then releasing for a second leaves the camera 2 units
			// nearer, at z -8 instead of -10.
			zoom.ZoomInOn();
			Engine.RunSeconds(1);
			zoom.ZoomInOff();
			Engine.RunSeconds(1);
			Assert.Equal(-8f, cam.transform.position.z, 3);

			cam.cullingMask = 1 << 5;
			Assert.Equal((true, false), (CameraHelper.DoesCameraDrawLayer(cam, 5), CameraHelper.DoesCameraDrawLayer(cam, 0)));
			// The main camera's world rect is its 13.333 x 10 unit view centred on the origin,
			// which is 1024 x 768 px at 76.8 px per unit.
			Assert.Equal(new[] { -6.667f, -5f, 13.333f, 10f }, Round(CameraHelper.GetCameraWorldRect(sCam)));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ResponsiveRectsFitSpritesInPixelsCmAndPercent()
		{
			ResponsiveSprite sprite = null;
			ResponsiveUIRect half = null;
			Scene(() =>
			{
				sprite = Inactive<ResponsiveSprite>("Banner", s =>
				{
					// A 100 x 50 px sprite at the default 100 px per unit is 1 x 0.5 units, which
					// is why the expected height scale below divides by 0.5.
					s.GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0, 0, 100, 50), Vector2.zero);
					var r = s.GetComponent<ResponsiveUIRect>();
					(r.x, r.y, r.width, r.height) = (Field(ResponsiveUnit.Pixels, 10), Field(ResponsiveUnit.Cm, 1), Field(ResponsiveUnit.Percent, 0.5f), Field(ResponsiveUnit.Cm, 2));
					(r.anchor, r.originAlignment, r.worldDepth) = (AnchorPosition.bottomLeft, AnchorPosition.bottomLeft, 10);
				});
				// Half is laid out inside Banner's rect: centred, half its width and its full
				// height.
				half = Inactive<ResponsiveUIRect>("Half", r =>
				{
					(r.x, r.y, r.width, r.height) = (Field(ResponsiveUnit.Percent, 0), Field(ResponsiveUnit.Percent, 0), Field(ResponsiveUnit.Percent, 0.5f), Field(ResponsiveUnit.Percent, 1));
					(r.anchor, r.originAlignment, r.worldDepth) = (AnchorPosition.center, AnchorPosition.center, 10);
				}, sprite.transform);
			});
			// px is 10 pixels in units. cm is one centimetre at 96 px per inch, 37.8 px, divided
			// by 76.8: about 0.492 units.
			float px = 10 / 76.8f, cm = 96 / 2.54f / 76.8f;
			// The banner is anchored 10 px and 1 cm from the screen's bottom-left corner (-6.6667,
			// -5), and worldDepth gives z 10.
			Near(new Vector3(-6.6667f + px, -5 + cm, 10), sprite.transform.position);
			// The width is 50% of the 13.333-unit screen, 6.6667. The height is 2 cm over the
			// sprite's 0.5 units.
			Near(new Vector3(6.6667f, 2 * cm / 0.5f, 1), sprite.transform.localScale);
			// Half is half of 6.6667 wide and centred, so it starts a quarter of the parent's
			// width, 1.6667, in from the parent's left edge.
			Assert.Equal(Round(new Rect(-6.6667f + px + 6.6667f / 4, -5 + cm, 6.6667f / 2, 2 * cm)), Round(half.getWorldRect()));
			Assert.Empty(Engine.Exceptions);
		}

		static FieldWithUnit Field(ResponsiveUnit unit, float value) { return new FieldWithUnit { unit = unit, value = value }; }

		[Fact]
		public void Scale9GridAndGridLayoutScalerLayOutTheirParts()
		{
			Scale9Grid grid = null;
			RectTransform panel = null;
			Scene(() =>
			{
				// Unit bounds make each part's scale equal to its size in units.
				var part = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
				grid = Inactive<Scale9Grid>("Frame", g =>
				{
					g.boundingRect = new Rect(0, 0, 5, 4);
					foreach (string n in new[] { "TL", "T", "TR", "L", "C", "R", "BL", "B", "BR" })
					{
						Set(g, n, Obj<MeshFilter>(n, Vector3.zero, g.transform).gameObject);
						g.transform.Find(n).GetComponent<MeshFilter>().sharedMesh = part;
					}
				});
				var layout = Inactive<GridLayoutGroup>("Grid", l => (l.constraintCount, l.spacing) = (3, new Vector2(10, 10)));
				panel = layout.GetComponent<RectTransform>();
				panel.sizeDelta = new Vector2(300, 200);
				// Five 100 px tiles in three columns with spacing 10 need 320 px, more than the
				// 300 px panel.
				for (int i = 0; i < 5; i++) Obj<LayoutElement>("Tile", Vector3.zero, panel).preferredWidth = 100;
				foreach (LayoutElement e in panel.GetComponentsInChildren<LayoutElement>()) e.preferredHeight = 50;
				layout.gameObject.AddComponent<GridLayoutScaler>();
			});
			// Each corner stays 1 x 1 at a corner of the 5 x 4 rect. The edges stretch over the
			// middle, and the centre part is 3 x 2 at (1, 1): 5 - 2 and 4 - 2 after two 1-unit
			// corners.
			Assert.Equal(new[] { "0,3,1,1", "1,3,3,1", "4,3,1,1", "0,1,1,2", "1,1,3,2", "4,1,1,2", "0,0,1,1", "1,0,3,1", "4,0,1,1" },
				grid.transform.Cast<Transform>().Select(t => string.Join(",", new[] { t.localPosition.x, t.localPosition.y, t.localScale.x, t.localScale.y })));
			// A 1 x 1 rect is too small for two 1-unit corners, so after a frame it has grown to 2
			// x 2.
			grid.boundingRect = new Rect(0, 0, 1, 1);
			Engine.Step();
			Assert.Equal(new Rect(0, 0, 2, 2), grid.boundingRect);

			GridLayoutGroup cells = panel.GetComponent<GridLayoutGroup>();
			// Cells shrink to (300 - 2 * 10) / 3 = 93.333 wide, and the height scales by the same
			// factor from 50 to 46.667. Two rows make the panel 2 * 46.667 + 10 = 103.333 high.
			Assert.Equal(new[] { 93.333f, 46.667f, 103.333f }, new[] { cells.cellSize.x, cells.cellSize.y, panel.rect.height }.Select(v => (float)Math.Round(v, 3)));
			// At 600 px the spacing doubles to 20, and the cells become (600 - 40) / 3 = 186.667
			// by 93.333. The panel height is 2 * 93.333 + 20 = 206.667.
			panel.sizeDelta = new Vector2(600, panel.sizeDelta.y);
			Engine.Step();
			Assert.Equal(new[] { 20f, 186.667f, 93.333f, 206.667f }, new[] { cells.spacing.x, cells.cellSize.x, cells.cellSize.y, panel.rect.height }.Select(v => (float)Math.Round(v, 3)));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TextsBarsShadowsAndAnimationsLookAsSet()
		{
			GameObject[] labels = new GameObject[4];
			TextMesh dancing = null;
			ProgressBarRendererController bar = null;
			ShadowController shadow = null;
			SpriteRenderer fill = null, shade = null;
			Animation anim = null;
			Scene(() =>
			{
				using (Engine.BuildingPrefabs())
				{
					foreach (Type outline in new[] { typeof(OutlinedText), typeof(OutlinedVuforiaText) })
						foreach (Color colour in new[] { Color.red, Color.blue })
						{
							var label = new GameObject("Score");
							label.AddComponent<TextMesh>().text = "12";
							Set(label.AddComponent(outline), "outlineColor", colour);
							// Each label fills the next null slot, giving the order OutlinedText
							// red, blue, then OutlinedVuforiaText red, blue. Even indices are
							// therefore red.
							labels[Array.IndexOf(labels, null)] = label;
						}
				}
				labels = labels.Select(l => Object.Instantiate(l)).ToArray();
				dancing = Obj<TextMesh>("Title", Vector3.zero);
				dancing.text = "Hi";
				dancing.gameObject.AddComponent<DancingText>();
				fill = Obj<SpriteRenderer>("Fill", Vector3.zero);
				bar = Inactive<ProgressBarRendererController>("Bar", b => Set(b, "progressBarFill", fill));
				shade = Obj<SpriteRenderer>("Shadow", Vector3.zero);
				shade.color = new Color(0, 0, 0, 0.5f);
				shadow = Inactive<ShadowController>("Robot", c => Set(c, "mShadowSpriteRenderer", shade));
				anim = Obj<Animation>("Runner", Vector3.zero);
				anim.AddClip(new AnimationClip(), "Run");
				anim.gameObject.AddComponent<AnimationSpeed>().runSpeed = 2;
			});
			foreach (GameObject label in labels)
			{
				// Each label has four child TextMesh outlines that copy its text and take the
				// outline colour on both text and material.
				TextMesh[] outlines = label.transform.Cast<Transform>().Select(t => t.GetComponent<TextMesh>()).ToArray();
				Assert.Equal(4, outlines.Length);
				Color c = Array.IndexOf(labels, label) % 2 == 0 ? Color.red : Color.blue;
				Assert.All(outlines, o => Assert.Equal(("12", c, c), (o.text, o.color, o.GetComponent<Renderer>().sharedMaterial.color)));
				label.GetComponent<TextMesh>().text = "13";
				// Text changes reach the outlines after a frame, while deactivating the label
				// clears them at once.
				Engine.Step();
				Assert.All(outlines, o => Assert.Equal("13", o.text));
				label.SetActive(false);
				Assert.All(outlines, o => Assert.Equal("", o.text));
			}

			// Each character gets its own size tag, sized 10 to 20, and the sizes change within
			// half a second.
			Assert.Matches("^<size=(1\\d|20)>H</size><size=(1\\d|20)>i</size>$", dancing.text);
			string before = dancing.text;
			Engine.RunSeconds(0.5f);
			Assert.NotEqual(before, dancing.text);

			var block = new MaterialPropertyBlock();
			// A value of 3 out of 4 sets _Cutoff to 0.75 on the fill's property block. A value of
			// 9 is held at the maximum 4, giving cutoff 1.
			bar.MaxValue = 4;
			bar.Value = 3;
			fill.GetPropertyBlock(block);
			Assert.Equal(0.75f, block.GetFloat("_Cutoff"), 4);
			bar.Value = 9;
			fill.GetPropertyBlock(block);
			Assert.Equal((4f, 1f), (bar.Value, block.GetFloat("_Cutoff")));

			// Hiding fades the alpha to 0 within 0.2 s. Showing restores the 0.5 the shade had,
			// not full opacity.
			shadow.HideShadow();
			Engine.RunSeconds(0.2f);
			Assert.Equal(0f, shade.color.a);
			shadow.ShowShadow();
			Engine.RunSeconds(0.2f);
			Assert.Equal(0.5f, shade.color.a, 4);

			Assert.Equal(2f, anim["Run"].speed);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TouchRulesSkipStrayTouchesDisabledButtonsAndMovedTapsButKeepReturningFingers()
		{
			SocialManager.LastShown = null;
			SimpleButton button = null, off = null;
			Manipulatable card = null;
			Scene(() =>
			{
				// ConsiderOnlyTouchables lets touches pass the Glass collider, which sits in front
				// of the button but is not a touchable.
				TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero)).ConsiderOnlyTouchables = true;
				button = Touchable<SimpleButton>("Button", Vector3.zero);
				Obj<BoxCollider>("Glass", new Vector3(0, 0, -3));
				off = Touchable<SimpleButton>("Off", new Vector3(2, 0, 0));
				off.touchEnabled = false;
				card = Touchable<Manipulatable>("Card", new Vector3(-2, 0, 0));
				Touchable<SocialButton>("Achievements", new Vector3(-2, 2, 0));
			});
			int taps = 0, offTaps = 0, cardTaps = 0;
			button.AddTapHandler(b => taps++);
			off.AddTapHandler(b => offTaps++);
			card.AddTapHandler(b => cardTaps++);

			// The finger leaves the button at y -1.5 and comes back at x 0.2. The button is down
			// again and taps on release.
			Frame(T(0, TouchPhase.Began, Vector3.zero));
			Frame(T(0, TouchPhase.Moved, new Vector3(0, -1.5f, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(0.2f, 0, 0)));
			Assert.Equal(ButtonState.ButtonDown, button.CurrentState);
			Frame(T(0, TouchPhase.Ended, new Vector3(0.2f, 0, 0)));
			Assert.Equal(1, taps);
			// Finger id 10 is above the limit of 9, so it is ignored with a warning and the button
			// stays up.
			Frame(T(10, TouchPhase.Began, Vector3.zero));
			Assert.Equal(ButtonState.ButtonUp, button.CurrentState);
			Assert.Contains("Warning: WARNING: Touch ID 10 is beyond maximum 9. This touch will be ignored", Engine.Logs);
			// An end for finger 3, which never began, only logs a warning.
			Frame(T(3, TouchPhase.Ended, Vector3.zero));
			Assert.Contains(Engine.Logs, l => l.StartsWith("Warning: Received a touch up for a touch not managed by this manager."));
			Tap(new Vector3(2, 0, 0));
			Assert.Equal((ButtonState.ButtonUp, 0), (off.CurrentState, offTaps));

			// The tap on the card counts. The later drag to x 4 moves the card without a second
			// tap.
			Tap(new Vector3(-2, 0, 0));
			Frame(T(0, TouchPhase.Began, new Vector3(-2, 0, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(4, 0, 0)));
			Frame(T(0, TouchPhase.Ended, new Vector3(4, 0, 0)));
			Assert.Equal(1, cardTaps);
			Near(new Vector3(4, 0, 0), card.transform.position);

			// The touch ends 2 units above its start, off the button, so nothing is shown. With
			// its type left at the default, a plain tap shows Achievements.
			Frame(T(0, TouchPhase.Began, new Vector3(-2, 2, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(-2, 4, 0)));
			Frame(T(0, TouchPhase.Ended, new Vector3(-2, 4, 0)));
			Assert.Null(SocialManager.LastShown);
			Tap(new Vector3(-2, 2, 0));
			Assert.Equal("Achievements", SocialManager.LastShown);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ScrollMenuRulesForColumnsIndicesHidingAndCrossDrags()
		{
			ScrollableMenu column = null, slant = null;
			DragScrollableMenu row = null;
			Scene(() =>
			{
				TouchManager(Obj<InputManagerProvider>("Input", Vector3.zero));
				column = Menu<ScrollableMenu>(5, m =>
				{
					(m.ScrollOrientation, m.MenuBackground) = (Orientation.Vertical, new GameObject("Background"));
					m.transform.position = new Vector3(0, 2, 0);
				});
				row = Menu<DragScrollableMenu>(6, m => (m.MenuDragTolerance, m.DragItemTolerance) = (0.2f, 0.5f));
				slant = Menu<ScrollableMenu>(0, m => (m.ScrollOrientation, m.ItemHeight, m.ItemStepOffsetVert, m.transform.position) = (Orientation.HorizontalSlant, 1, 1, new Vector3(0, -4, 0)));
			});
			Engine.RunSeconds(0.6f);
			List<GameObject> items = column.GetMenuItems();
			// Although the menu scrolls vertically, items fill rows of three, 2 units apart, with
			// each row 2 units below the last.
			Assert.Equal(new[] { "0,0", "2,0", "4,0", "0,-2", "2,-2" }, items.Select(i => i.transform.localPosition.x + "," + i.transform.localPosition.y));
			// Item 3 starts the second row. The camera moves to (2, -2) at z -50, and
			// CurrentScroll y of 2 is also the end.
			column.ScrollToMenuItem(3);
			Engine.RunSeconds(1.1f);
			Near(new Vector3(2, -2, -50), column.MenuCamera.transform.localPosition);
			Assert.Equal((0f, 2f, true), (column.CurrentScroll.x, column.CurrentScroll.y, column.IsScrolledToEnd));

			column.AddMenuItemAtIndex(new GameObject("First"), 0);
			// Index -1 appends, so First is at index 0 and Last at index 6 of the seven items.
			column.AddMenuItemAtIndex(new GameObject("Last"), -1);
			Assert.Equal(("First", "Last"), (items[0].name, items[6].name));
			Assert.Throws<Exception>(() => column.RemoveMenuItem(new GameObject("Stranger")));
			column.HideMenu();
			Assert.Equal((false, false, false), (column.gameObject.activeSelf, column.MenuCamera.enabled, column.MenuBackground.activeSelf));
			column.ShowMenu();
			Assert.Equal((true, true, true, true), (column.IsMenuShowing, column.gameObject.activeSelf, column.MenuCamera.enabled, column.MenuBackground.activeSelf));

			// The row menu at y -2 shows items 0 to 2 in slots at x -2, 0 and 2. World (0, -2)
			// lands on item 1, and y 0.5 is above the menu.
			Vector2 onSecond = Px(new Vector3(0, -2, 0)), above = Px(new Vector3(0, 0.5f, 0));
			Assert.Same(row.GetMenuItems()[1], row.GetMenuObjectAtScreenPoint(onSecond.x, onSecond.y));
			Assert.Null(row.GetMenuObjectAtScreenPoint(above.x, above.y));
			// The finger first moves 0.6 up, past DragItemTolerance 0.5, then 2 left. The camera
			// stays at 2, so the sideways move does not scroll.
			Frame(T(0, TouchPhase.Began, new Vector3(1, -2, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(1, -1.4f, 0)));
			Frame(T(0, TouchPhase.Moved, new Vector3(-1, -1.4f, 0)));
			Frame(T(0, TouchPhase.Ended, new Vector3(-1, -1.4f, 0)));
			Assert.Equal(2f, row.MenuCamera.transform.localPosition.x, 4);

			slant.ScrollToEnd();
			Engine.RunSeconds(1.1f);
			for (int i = 0; i < 4; i++) slant.AddMenuItem(new GameObject("Step" + i));
			Engine.RunSeconds(0.6f);
			// Steps climb as they go right: Step0 sits low in the left slot and Step2 higher in
			// the right slot.
			Vector2 first = Px(new Vector3(-2, -4.8f, 0)), third = Px(new Vector3(2, -3.2f, 0));
			Assert.Equal(new[] { "Step0", "Step2" }, new[] { first, third }.Select(p => slant.GetMenuObjectAtScreenPoint(p.x, p.y)?.name));
			// With steps of 2 across and 1 up, item 2 is at (4, 2). Placing it in the left slot
			// takes the camera to (6, 3), with CurrentScroll (-4, -2).
			slant.ScrollToMenuItem(2);
			Engine.RunSeconds(1.1f);
			Near(new Vector3(6, 3, -50), slant.MenuCamera.transform.localPosition);
			Near(new Vector3(-4, -2, 0), slant.CurrentScroll);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CameraRulesClampOrbitAndZoomFallBackToTheMainCameraAndIgnoreExtraFingers()
		{
			CameraController controller = null;
			Camera cam = null;
			Scene(() =>
			{
				controller = Controller(out cam);
				// A second controller with no camera field. The assert below checks the main
				// camera, sCam, for it.
				Controller(out _, false);
			});
			Transform pivot = cam.transform.parent;
			// Editor mode is on for the mouse-button checks and is turned off in finally, so a
			// failing assert cannot leave it set for later tests.
			Engine.IsEditor = true;
			try
			{
				Input.SetMouseButton(2, true);
				// Ten frames of the middle button leave both cameras at a field of view of 60.
				Engine.Step(10);
				Assert.Equal((60f, 60f), (cam.fieldOfView, sCam.fieldOfView));
				Input.SetMouseButton(2, false);
				Input.SetMouseButton(1, true);
				// Two hundred frames of the right button zoom in until the field of view stops at
				// 12.
				Engine.Step(200);
				Input.SetMouseButton(1, false);
				Assert.Equal(12f, cam.fieldOfView, 3);
				Input.SetMousePosition(new Vector3(600, 384, 0));
				controller.ControlCameraMouseDown();
				Input.SetMousePosition(new Vector3(0, 384, 0));
				controller.ControlCameraMouseHold();
				// A 600 px mouse drag would turn the pivot by 105.5 degrees, but the orbit stops
				// at 60, so the yaw reads 300.
				Assert.Equal(300f, pivot.localEulerAngles.y, 2);
				controller.ControlCameraMouseUp();
			}
			finally { Engine.IsEditor = false; }
			Engine.RunSeconds(0.6f);

			// With two fingers down, the mouse drag leaves the pivot still.
			Input.SetTouches(new Touch { position = new Vector2(600, 384) }, new Touch { position = new Vector2(700, 384) });
			controller.ControlCameraMouseDown();
			Input.SetMousePosition(new Vector3(300, 384, 0));
			controller.ControlCameraMouseHold();
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, pivot.rotation), 2);
			// After disabling, a one-finger drag of 300 px also leaves the pivot still.
			controller.DisableCameraController();
			Finger(600);
			controller.ControlCameraMouseDown();
			Finger(300);
			controller.ControlCameraMouseHold();
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, pivot.rotation), 2);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LayoutRulesAnchorKeepAspectClampBarsWarnOnBareTilesAndHoldShadowsWhilePaused()
		{
			ResponsiveUIRect corner = null, keep = null;
			ProgressBarRendererController bar = null;
			SpriteRenderer fill = null, shade = null;
			ShadowController shadow = null;
			Scene(() =>
			{
				// Anchored 10 px in from the top-right corner, a 100 x 50 px rect starts 1024 - 10
				// - 100 = 914 px from the left and 768 - 10 - 50 = 708 px from the bottom.
				corner = Obj<ResponsiveUIRect>("Corner", Vector3.zero);
				(corner.x, corner.y, corner.width, corner.height) = (Field(ResponsiveUnit.Pixels, -10), Field(ResponsiveUnit.Pixels, -10), Field(ResponsiveUnit.Pixels, 100), Field(ResponsiveUnit.Pixels, 50));
				(corner.anchor, corner.originAlignment, corner.worldDepth) = (AnchorPosition.topRight, AnchorPosition.topRight, 10);
				keep = Obj<ResponsiveUIRect>("Keep", Vector3.zero);
				keep.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0, 0, 100, 50), Vector2.zero);
				(keep.x, keep.y, keep.width, keep.height) = (Field(ResponsiveUnit.Pixels, 0), Field(ResponsiveUnit.Pixels, 0), Field(ResponsiveUnit.Pixels, 200), Field(ResponsiveUnit.Pixels, 300));
				(keep.anchor, keep.originAlignment, keep.worldDepth, keep.maintainAspectRatioHeight) = (AnchorPosition.center, AnchorPosition.center, 10, true);
				fill = Obj<SpriteRenderer>("Fill", Vector3.zero);
				bar = Inactive<ProgressBarRendererController>("Bar", b => Set(b, "progressBarFill", fill));
				shade = Obj<SpriteRenderer>("Shadow", Vector3.zero);
				shadow = Inactive<ShadowController>("Robot", c => Set(c, "mShadowSpriteRenderer", shade));
				var grid = Obj<GridLayoutGroup>("Grid", Vector3.zero);
				Obj<RectTransform>("Tile", Vector3.zero, grid.transform);
				// The only tile has no LayoutElement, which the scaler reports with a warning.
				grid.gameObject.AddComponent<GridLayoutScaler>();
			});
			Assert.Equal(Round(new Rect(-6.6667f + 914 / 76.8f, -5 + 708 / 76.8f, 100 / 76.8f, 50 / 76.8f)), Round(corner.getWorldRect()));
			Assert.Equal(Round(new Rect(-100 / 76.8f, -50 / 76.8f, 200 / 76.8f, 100 / 76.8f)), Round(keep.getWorldRect()));
			Assert.Contains("Warning: Grid tiles must have Layout Elements with preferred width and height!", Engine.Logs);

			var block = new MaterialPropertyBlock();
			// Before MaxValue is set, a value of 3 is held at 0 with cutoff 0. With a maximum of
			// 5, a value of -2 is also held at 0.
			bar.Value = 3;
			fill.GetPropertyBlock(block);
			Assert.Equal((0f, 0f), (bar.Value, block.GetFloat("_Cutoff")));
			bar.MaxValue = 5;
			bar.Value = -2;
			fill.GetPropertyBlock(block);
			Assert.Equal((0f, 0f), (bar.Value, block.GetFloat("_Cutoff")));

			// While time is paused, hiding does not fade the shadow from full alpha. Once time
			// resumes, the fade completes within 0.2 s.
			Managers.TimeManager.PauseTime();
			shadow.HideShadow();
			Engine.RunSeconds(0.2f);
			Assert.Equal(1f, shade.color.a);
			Managers.TimeManager.ResumeTime();
			Engine.RunSeconds(0.2f);
			Assert.Equal(0f, shade.color.a);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
