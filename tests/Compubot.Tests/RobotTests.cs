/*
 * Tests for saving and loading robots, replacing robot parts, the workbench and selection scenes,
 * QR scanning, the photo gallery and camera screenshots. Each test boots the game with
 * TestGame.Boot and builds any scene it needs by hand: an OnSceneLoaded callback creates an
 * inactive root, wires the components' fields by name, then activates it. The test then steps the
 * engine and checks files, HUD state and the parts the shown robot wears. Restart boots again on
 * the same persistent data folder, so assertions made after it check what was persisted and not
 * what was held in memory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;
using ZXing.Common;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class RobotTests
	{
		/// <summary>
		/// Robot texts are a name followed by part codes split by '|': a letter (A arm, L leg, B
		/// body, H head) and two digits. Pal therefore shows as "Head_4 Body_3 Arm_4 Leg_3" in
		/// Worn.
		/// </summary>
		const string Pal = "Pal|A04|L03|B03|H04";
		const string Zed = "Zed|A02|L02|B02|H02";

		#region Robot files and parts
		[Fact]
		public void RobotFilesAreSavedAsLinesReadBackAfterARestartAndDeletedWithTheirIcon()
		{
			TestGame.Boot();
			// The second argument true makes Pal the current robot, which GetCurrentRobotData
			// returns after the restart.
			Assert.True(Managers.RobotFileLoader.SaveRobotFile(Pal, true));
			Assert.True(Managers.RobotFileLoader.SaveRobotFile(Zed, false, true));
			// A 1-pixel-wide icon named after the robot, so deleting Zed must also remove this
			// file.
			Icon("Zed.png", 1);

			Restart();
			// The file holds one line per robot, in the order they were saved.
			Assert.Equal(new[] { Pal, Zed }, File.ReadAllLines(RobotsFile()));
			Assert.Equal(Zed, Managers.RobotFileLoader.GetRobotData("Zed"));
			Assert.Equal(Pal, Managers.RobotFileLoader.GetCurrentRobotData());
			Managers.RobotFileLoader.DeleteRobot("Zed");
			Assert.False(File.Exists(Path.Combine(FileIOConstants.GetRobotIconsFolderPath(), "Zed.png")));

			Restart();
			Assert.True(Managers.RobotFileLoader.CheckIfRobotExists("Pal"));
			Assert.False(Managers.RobotFileLoader.CheckIfRobotExists("Zed"));
			Assert.Null(Managers.RobotFileLoader.GetRobotData("Zed"));
		}

		[Fact]
		public void RobotFilesRefuseATextWithoutANameAndKeepADuplicateNameApart()
		{
			TestGame.Boot();
			// A text without a '|'-separated name is refused, and nothing is written.
			Assert.False(Managers.RobotFileLoader.SaveRobotFile("A04L03"));
			Managers.RobotFileLoader.SaveRobotFile(Pal);
			Managers.RobotFileLoader.SaveRobotFile("Pal|A01|L01|B01|H01", false, true);
			Managers.RobotFileLoader.SaveRobotFile("Pal|A02|L02|B02|H02", false, true);
			// A malformed line is appended with Zed right after it; after the restart Zed is
			// expected to be missing.
			File.AppendAllText(RobotsFile(), "broken line\n" + Zed + "\n");

			Restart();
			Assert.Equal(Pal, Managers.RobotFileLoader.GetRobotData("Pal"));
			// A clashing name gets a '0' appended per clash, "Pal0" and then "Pal00", while the
			// stored text keeps "Pal" as its name.
			Assert.Equal("Pal|A01|L01|B01|H01", Managers.RobotFileLoader.GetRobotData("Pal0"));
			Assert.Equal("Pal|A02|L02|B02|H02", Managers.RobotFileLoader.GetRobotData("Pal00"));
			Assert.False(Managers.RobotFileLoader.CheckIfRobotExists("Zed"));
		}

		[Fact]
		public void RobotPartReplacerRefusesMalformedTextsAndUnknownPartsAndFallsBackToTheDefaultParts()
		{
			TestGame.Boot();
			RobotPartReplacer robot = Robot(null);
			// In order: null, no separator, empty name, a one-digit code, part number 05, unknown
			// letter X, and trailing characters after a code. A single part such as "Pal|H01" is
			// enough to be valid.
			foreach (string text in new[] { null, "Hello", "|A04", "Pal|A4|L03", "Pal|A05", "Pal|X04", "Pal|A04|L03|B03|H04x" })
			{
				Assert.False(robot.IsValidTextFormat(text), text);
			}
			Assert.True(robot.IsValidTextFormat("Pal|H01"));

			robot.ReplacePartsFromText(Pal, true);
			// The arm's current object is kept so the test can check that replacing the arm
			// destroys it.
			GameObject arm = robot.transform.Find("Arm").GetComponent<PalPart>().LinkedObject;
			// With a partial text only the named part changes; head, body and leg keep Pal's
			// parts.
			robot.ReplacePartsFromText("Pal|A02", false);
			// Destroyed objects go only after a step, and == is used because a destroyed Unity
			// object only compares equal to null through Unity's operator.
			Engine.Step();
			Assert.True(arm == null);
			Assert.Equal("Head_4 Body_3 Arm_2 Leg_3", Worn(robot));
			// An out-of-range code is refused, and every part stays as it was.
			robot.ReplacePartsFromText("Pal|A09", false);
			Assert.Equal("Head_4 Body_3 Arm_2 Leg_3", Worn(robot));
			// No robot was saved in this test, so the current robot falls back to part 1 of each
			// kind.
			robot.ReplacePartsCurrentRobot(true);
			Assert.Equal("Head_1 Body_1 Arm_1 Leg_1", Worn(robot));
		}
		#endregion

		#region Selection and workbench
		[Fact]
		public void TheSelectionListShowsSavedRobotsWithIconsAndSelectsAndDeletesOne()
		{
			TestGame.Boot();
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			Managers.RobotFileLoader.SaveRobotFile(Zed, false, true);
			Icon("Zed.png", 3);
			Workbench bench = LoadWorkbench();

			RobotSelectorButton[] buttons = Buttons(bench);
			// Buttons appear in file order, one per saved robot.
			Assert.Equal(new[] { "Pal", "Zed" }, buttons.Select(b => b.mRobotName));
			// Pal has no icon file, so its image stays disabled; Zed's icon is told apart by its
			// width of 3.
			Assert.False(buttons[0].GetComponentInChildren<Image>().enabled);
			Assert.Equal(3, buttons[1].GetComponentInChildren<Image>().sprite.texture.width);

			buttons[1].SelectRobot();
			buttons[0].SelectRobot();
			Engine.RunSeconds(1);
			// After these two selections the test expects Zed's parts on the bench, RoboMouse
			// switched off in PlayerPrefs, and Zed as the robot DeleteRobot removes.
			Assert.Equal("Head_2 Body_2 Arm_2 Leg_2", Worn(bench.Robot));
			Assert.Equal(0, PlayerPrefs.GetInt("UsingRoboMouse"));

			bench.Selection.ShowDeleteRobotHUD(true);
			Assert.True(bench.DeleteHud.activeSelf);
			bench.Selection.DeleteRobot();
			Engine.Step(3);
			Assert.Equal(new[] { "Pal" }, Buttons(bench).Select(b => b.mRobotName));
			Assert.Equal(new[] { Pal }, File.ReadAllLines(RobotsFile()));
			Assert.False(File.Exists(Path.Combine(FileIOConstants.GetRobotIconsFolderPath(), "Zed.png")));
			// Deleting also reports the deleted name in the HUD's GenericText.
			Assert.Equal("Robot: Zed has been deleted", Managers.HUD.transform.Find("GenericText").GetComponent<Text>().text);
		}

		[Fact]
		public void TheWorkbenchSwitchesBetweenCreationWithDefaultPartsAndSelectionOfTheCurrentRobot()
		{
			TestGame.Boot();
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			Workbench bench = LoadWorkbench();

			// Creation mode shows the creation HUD and the robot, hides RoboMouse, puts default
			// parts (all 1) on the robot and switches RoboMouse off.
			bench.Bench.SwitchToCreation();
			Engine.RunSeconds(2.5f);
			Assert.True(bench.CreationHud.activeSelf);
			Assert.False(bench.SelectionHud.activeSelf);
			Assert.True(bench.Robot.gameObject.activeSelf);
			Assert.False(bench.Mouse.activeSelf);
			Assert.Equal("Head_1 Body_1 Arm_1 Leg_1", Worn(bench.Robot));
			Assert.False(Managers.SelectedRobot.IsUsingRoboMouse);

			// Zed is saved while the bench is open, so switching back to selection must rebuild
			// the list and show the current robot, Pal.
			Managers.RobotFileLoader.SaveRobotFile(Zed, false, true);
			bench.Bench.SwitchToSelection();
			Engine.RunSeconds(2.5f);
			Assert.False(bench.CreationHud.activeSelf);
			Assert.True(bench.SelectionHud.activeSelf);
			Assert.Equal("Head_4 Body_3 Arm_4 Leg_3", Worn(bench.Robot));
			Assert.Equal(new[] { "Pal", "Zed" }, Buttons(bench).Select(b => b.mRobotName));
		}

		[Fact]
		public void UsingRoboMouseStartsOnIsKeptAcrossARestartAndBlocksDeletingARobot()
		{
			TestGame.Boot();
			// A fresh boot starts with RoboMouse on and stores it as 1 in PlayerPrefs.
			Assert.True(Managers.SelectedRobot.IsUsingRoboMouse);
			Assert.Equal(1, PlayerPrefs.GetInt("UsingRoboMouse"));
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			SelectCharacterAction action = new GameObject("SelectCharacter").AddComponent<SelectCharacterAction>();
			// Choosing PAL switches RoboMouse off, and the restart shows that the choice was
			// persisted.
			action.SelectPALRobot();
			Restart();
			Assert.False(Managers.SelectedRobot.IsUsingRoboMouse);

			Workbench bench = LoadWorkbench();
			// While RoboMouse is shown, selecting a robot keeps the robot hidden and RoboMouse on.
			bench.Selection.ShowRoboMouse();
			Buttons(bench)[0].SelectRobot();
			Engine.RunSeconds(1);
			Assert.True(bench.Mouse.activeSelf);
			Assert.False(bench.Robot.gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("UsingRoboMouse"));
			bench.Selection.ShowDeleteRobotHUD(true);
			// Deletion is refused while RoboMouse is in use: the HUD closes and Pal is still
			// saved.
			bench.Selection.DeleteRobot();
			Engine.Step(3);
			Assert.False(bench.DeleteHud.activeSelf);
			Assert.True(Managers.RobotFileLoader.CheckIfRobotExists("Pal"));

			new GameObject("SelectCharacter").AddComponent<SelectCharacterAction>().SelectRoboMouse();
			Restart();
			Assert.True(Managers.SelectedRobot.IsUsingRoboMouse);
		}

		[Fact]
		public void TheRobotSelectionSceneShowsTheCurrentRobotAndAppliesASelectionAtOnce()
		{
			TestGame.Boot();
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			Managers.RobotFileLoader.SaveRobotFile(Zed, false, true);
			Managers.SelectedRobot.SetIsUsingRoboMouse(false);
			RobotPartReplacer robot = null;
			GameObject mouse = null;
			CompubotRobotListGenerator list = null;
			// The callback runs when the scene loads. The root stays inactive until every field is
			// set.
			TestGame.OnSceneLoaded("RobotSelection", () =>
			{
				GameObject root = Root("RobotSelectionScene");
				robot = Robot(root.transform);
				mouse = Child(root, "RoboMouse");
				list = RobotList(root);
				RobotSelectionScene scene = root.AddComponent<RobotSelectionScene>();
				Set(scene, "mRobotListGenerator", list);
				Set(scene, "mCurrentCharacter", robot);
				Set(scene, "mRoboMouse", mouse);
				root.SetActive(true);
			});
			Managers.Scene.LoadScene("RobotSelection");
			Engine.Step(3);
			Assert.Equal("Head_4 Body_3 Arm_4 Leg_3", Worn(robot));
			Assert.False(mouse.activeSelf);

			// The selection applies at once, with no engine step, and also makes Zed the current
			// robot.
			list.GetComponentsInChildren<RobotSelectorButton>()[1].SelectRobot();
			Assert.Equal("Head_2 Body_2 Arm_2 Leg_2", Worn(robot));
			Assert.Equal("Zed", Managers.RobotFileLoader.CurrentRobotName);
		}
		#endregion

		#region QR scan
		[Fact]
		public void AScannedQRCodeOfARobotIsShownAndSavedBesideTheSavedRobotsWithItsIcon()
		{
			TestGame.Boot();
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			QRScan scanner = LoadScanner();

			// Feeds the device camera a frame with this QR code; decoding is given up to 30 steps
			// to show the save pop-up.
			Frame("Qbot|A02|L01|B03|H04");
			Assert.True(Engine.StepUntil(() => scanner.SavePopUp.activeSelf, 30));
			Assert.True(scanner.Robot.gameObject.activeSelf);
			// The scanned parts are applied to the shown robot: A02 gives Arm_2 and L01 gives
			// Leg_1.
			Assert.Equal("Head_4 Body_3 Arm_2 Leg_1", Worn(scanner.Robot));

			// Saving writes the robot's icon as Qbot.png beside the robot line.
			scanner.Scanner.SaveRobot(true);
			Engine.Step(2);
			Assert.True(File.Exists(Path.Combine(FileIOConstants.GetRobotIconsFolderPath(), "Qbot.png")));
			Restart();
			// Keys keep the file order, with the scanned robot after the ones already saved.
			Assert.Equal(new[] { "Pal", "Qbot" }, Managers.RobotFileLoader.SavedRobotDictionary.Keys);
		}

		[Fact]
		public void AQRCodeOfOtherTextIsRefusedAndKeyBScansTheTestRobotUnderAFreeName()
		{
			TestGame.Boot();
			Managers.RobotFileLoader.SaveRobotFile(Pal, true);
			Managers.RobotFileLoader.SaveRobotFile("TestRobot|A01|L01|B01|H01", false, true);
			QRScan scanner = LoadScanner();

			Frame("Hello|world");
			// The refusal message includes the scanned text. No pop-up opens, and the robot keeps
			// the current robot's parts.
			Assert.True(Engine.StepUntil(() => scanner.Text.text != "", 30));
			Assert.Equal("QR Code was not in a valid format: Hello|world", scanner.Text.text);
			Engine.Step(2);
			Assert.False(scanner.SavePopUp.activeSelf);
			Assert.Equal("Head_4 Body_3 Arm_4 Leg_3", Worn(scanner.Robot));

			// A blank 2x2 frame removes the QR code from the camera, so only key B can produce a
			// scan.
			WebCamTexture.SetDeviceFrame(new Color32[4], 2, 2);
			Input.TapKey(KeyCode.B);
			Engine.Step(3);
			// While the refusal message stands, key B has no effect until Reset.
			Assert.Equal("QR Code was not in a valid format: Hello|world", scanner.Text.text);
			scanner.Scanner.Reset();
			Input.TapKey(KeyCode.B);
			Assert.True(Engine.StepUntil(() => scanner.SavePopUp.activeSelf, 10));
			// The B scan yields a robot named TestRobot, and because that name is already saved it
			// is stored as TestRobot0.
			Assert.Equal("TestRobot|A04|L03|B03|H04", scanner.Text.text);
			scanner.Scanner.SaveRobot(true);
			Engine.Step(2);
			Assert.Equal(new[] { Pal, "TestRobot|A01|L01|B01|H01", "TestRobot0|A04|L03|B03|H04" }, File.ReadAllLines(RobotsFile()));
		}
		#endregion

		#region Photos
		[Fact]
		public void TheGalleryShowsTheIconsInTurnWrappingAroundAndDeletesThem()
		{
			TestGame.Boot();
			// Icon widths 1, 2 and 3 identify which file is shown; notes.txt is not a PNG and must
			// be skipped and left in place.
			Icon("a.png", 1);
			Icon("b.png", 2);
			Icon("c.png", 3);
			File.WriteAllText(Path.Combine(FileIOConstants.GetRobotIconsFolderPath(), "notes.txt"), "not a photo");
			Image image = null, empty = null;
			Gallery shown = null;
			TestGame.OnSceneLoaded("Gallery", () =>
			{
				GameObject root = Root("Gallery");
				image = Child(root, "Photo").AddComponent<Image>();
				empty = Child(root, "NoImages").AddComponent<Image>();
				shown = root.AddComponent<Gallery>();
				Set(shown, "currentImage", image);
				Set(shown, "noImagesBG", empty);
				root.SetActive(true);
			});
			Managers.Scene.LoadScene("Gallery");
			Engine.Step(2);
			Assert.False(empty.gameObject.activeSelf);

			int first = image.sprite.texture.width;
			shown.NextButton();
			int second = image.sprite.texture.width;
			shown.NextButton();
			int third = image.sprite.texture.width;
			// Only that each icon is shown once in three steps is checked, not their order.
			Assert.Equal(new[] { 1, 2, 3 }, new[] { first, second, third }.OrderBy(w => w));
			shown.NextButton();
			Assert.Equal(first, image.sprite.texture.width);
			// Next from the third icon wraps to the first, and Prev from the first wraps to the
			// third.
			shown.PrevButton();
			Assert.Equal(third, image.sprite.texture.width);

			// Deleting the third wraps forward to the first, deleting the first shows the second,
			// and deleting the last shows the no-images background.
			shown.DeleteButton();
			Assert.Equal(first, image.sprite.texture.width);
			shown.DeleteButton();
			Assert.Equal(second, image.sprite.texture.width);
			shown.DeleteButton();
			Assert.True(empty.gameObject.activeSelf);
			Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(FileIOConstants.GetRobotIconsFolderPath()).Select(Path.GetFileName));
		}

		[Fact]
		public void CameraScreenshotWritesAPngOfTheAskedSizeAndCallsBack()
		{
			TestGame.Boot();
			Camera camera = new GameObject("PhotoCamera").AddComponent<Camera>();
			string path = Path.Combine(Application.persistentDataPath, "shots", "robot.png");
			Texture2D taken = null;
			// The target folder "shots" is created here by the screenshot call, which writes a
			// 64x48 PNG and passes the texture to the callback.
			UnityLib.CameraScreenshot.TakeScreenshot(camera, path, 64, 48, texture => taken = texture);
			Engine.Step();

			Texture2D loaded = new Texture2D(2, 2);
			Assert.True(loaded.LoadImage(File.ReadAllBytes(path)));
			Assert.Equal(new[] { 64, 48 }, new[] { loaded.width, loaded.height });
			Assert.Equal(64, taken.width);
			Engine.Step();
			// By the next step the helper object named CameraScreenshot has been removed.
			Assert.Null(GameObject.Find("CameraScreenshot"));
		}
		#endregion

		#region Scene building
		/// <summary>
		/// Handles to the pieces LoadWorkbench builds, so tests can drive the managers and check
		/// what each one shows.
		/// </summary>
		class Workbench
		{
			public RobotWorkbenchManager Bench;
			public RobotSelectionManager Selection;
			public CompubotRobotListGenerator List;
			public RobotPartReplacer Robot;
			public GameObject Mouse, DeleteHud, CreationHud, SelectionHud;
		}

		/// <summary>
		/// Handles to the scanner scene: the scanner component, the robot it shows, the save pop-up
		/// and the text it writes messages to.
		/// </summary>
		class QRScan
		{
			public RobotQRCodeScanner Scanner;
			public RobotPartReplacer Robot;
			public GameObject SavePopUp;
			public Text Text;
		}

		// The robot workbench of the main menu: the shown robot, RoboMouse, the robot list and the managers that switch them.
		static Workbench LoadWorkbench()
		{
			Workbench w = new Workbench();
			TestGame.OnSceneLoaded("RobotWorkbench", () =>
			{
				GameObject root = Root("Workbench");
				w.Robot = Robot(root.transform);
				w.Mouse = Child(root, "RoboMouse");
				w.DeleteHud = Child(root, "DeleteRobotHUD");
				w.CreationHud = Child(root, "CreationHUD");
				w.SelectionHud = Child(root, "SelectionHUD");
				w.List = RobotList(root);
				// The selection manager and the creation manager share the same shown robot, so
				// both modes change what Worn reports.
				w.Selection = Child(root, "RobotSelection").AddComponent<RobotSelectionManager>();
				Set(w.Selection, "mRobotListGenerator", w.List);
				Set(w.Selection, "mCurrentCharacter", w.Robot);
				Set(w.Selection, "mRoboMouse", w.Mouse);
				Set(w.Selection, "mDeleteRobotHUD", w.DeleteHud);
				RobotCreationManager creation = Child(root, "RobotCreation").AddComponent<RobotCreationManager>();
				Set(creation, "mRobotPartReplacer", w.Robot);
				w.Bench = root.AddComponent<RobotWorkbenchManager>();
				Set(w.Bench, "mRobotCreationManager", creation);
				Set(w.Bench, "mRobotSelectionManager", w.Selection);
				Set(w.Bench, "mCreationHUD", w.CreationHud.transform);
				Set(w.Bench, "mSelectionHUD", w.SelectionHud.transform);
				root.SetActive(true);
			});
			Managers.Scene.LoadScene("RobotWorkbench");
			// Three steps let the loaded scene's components start before the test uses them.
			Engine.Step(3);
			return w;
		}

		static CompubotRobotListGenerator RobotList(GameObject root)
		{
			RobotSelectorButton button;
			// The button is built as a prefab and handed to the list, which then makes one button
			// per saved robot under its own transform; Buttons reads them back from there.
			using (Engine.BuildingPrefabs())
			{
				button = new GameObject("RobotButton").AddComponent<RobotSelectorButton>();
				Set(button, "mButtonText", Child(button.gameObject, "Name").AddComponent<Text>());
				Set(button, "mRobotImage", Child(button.gameObject, "Icon").AddComponent<Image>());
			}
			CompubotRobotListGenerator list = Child(root, "RobotList").AddComponent<CompubotRobotListGenerator>();
			Set(list, "robotButtonPrefab", button);
			Set(list, "parentObject", list.transform);
			return list;
		}

		// The QR scanner of the main menu: device camera, decoder, the robot it shows, its pop-up, texts and cameras.
		static QRScan LoadScanner()
		{
			QRScan s = new QRScan();
			TestGame.OnSceneLoaded("QRScan", () =>
			{
				GameObject root = Root("QRObject");
				DeviceCameraController device = Child(root, "DeviceCamera").AddComponent<DeviceCameraController>();
				QRController qr = device.gameObject.AddComponent<QRController>();
				qr.deviceCameraController = device;
				s.Robot = Robot(root.transform);
				s.SavePopUp = Child(root, "SavePopUp");
				// The pop-up starts hidden, so a test can wait for it to open as the sign of a
				// valid scan.
				s.SavePopUp.SetActive(false);
				s.Text = Child(root, "Text").AddComponent<Text>();
				s.Scanner = root.AddComponent<RobotQRCodeScanner>();
				s.Scanner.qrController = qr;
				s.Scanner.deviceCameraController = device;
				s.Scanner.testText = s.Text;
				Set(s.Scanner, "scanImage", Child(root, "ScanImage").AddComponent<Image>());
				Set(s.Scanner, "robotSpawnPosition", s.Robot.transform);
				Set(s.Scanner, "robotPartReplacer", s.Robot);
				Set(s.Scanner, "savePopUp", s.SavePopUp);
				Set(s.Scanner, "resetButton", Child(root, "ResetButton").AddComponent<Button>());
				// Each camera field is given a child object of the same name.
				foreach (string camera in new[] { "qrCamera", "photoCamera", "robotCamera" })
				{
					Set(s.Scanner, camera, Child(root, camera).AddComponent<Camera>());
				}
				root.SetActive(true);
			});
			Managers.Scene.LoadScene("QRScan");
			Engine.Step(3);
			return s;
		}

		// The shown robot: a PalPart per part kind, named by the part's base name.
		static RobotPartReplacer Robot(Transform parent)
		{
			RobotPartReplacer robot = new GameObject("PAL").AddComponent<RobotPartReplacer>();
			// With a null parent the robot stays at the scene root, as in the file and part tests.
			robot.transform.SetParent(parent, false);
			foreach (string part in new[] { "Head", "Body", "Arm", "Leg" })
			{
				// Children are created in the order Head, Body, Arm, Leg, which is the order Worn
				// lists them.
				Child(robot.gameObject, part).AddComponent<PalPart>();
			}
			return robot;
		}

		static string Worn(RobotPartReplacer robot)
		{
			// Includes inactive parts, writes "-" for a part with no object, and strips "(Clone)"
			// so an instantiated "Head_4(Clone)" reads as "Head_4".
			return string.Join(" ", robot.GetComponentsInChildren<PalPart>(true).Select(p => p.LinkedObject == null ? "-" : p.LinkedObject.name.Replace("(Clone)", "")));
		}

		static RobotSelectorButton[] Buttons(Workbench bench)
		{
			return bench.List.GetComponentsInChildren<RobotSelectorButton>();
		}

		// A camera frame holding a QR code of the text (rows bottom-up, as Unity's).
		static void Frame(string text)
		{
			// Encodes the text as a 150x150 QR matrix, where a set module becomes a black pixel.
			BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 150, 150);
			Color32[] pixels = new Color32[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
			{
				for (int x = 0; x < matrix.Width; x++)
				{
					byte v = matrix[x, y] ? (byte)0 : (byte)255;
					// Flips rows into Unity's bottom-up order: with a height of 150, matrix row 0
					// goes to buffer row 149.
					pixels[(matrix.Height - 1 - y) * matrix.Width + x] = new Color32(v, v, v, 255);
				}
			}
			WebCamTexture.SetDeviceFrame(pixels, matrix.Width, matrix.Height);
		}

		static void Icon(string fileName, int width)
		{
			Directory.CreateDirectory(FileIOConstants.GetRobotIconsFolderPath());
			// A blank PNG whose width is its only mark, so the tests can tell files apart by
			// texture width.
			File.WriteAllBytes(Path.Combine(FileIOConstants.GetRobotIconsFolderPath(), fileName), new Texture2D(width, 1).EncodeToPNG());
		}

		static string RobotsFile()
		{
			return Path.Combine(FileIOConstants.GetRobotsFolderPath(), "Robots.txt");
		}

		// Boots the game again on the same persistent data folder, as a new start of the app.
		static void Restart()
		{
			Managers managers = Startup.Boot.Start(Application.persistentDataPath);
			// Waits up to 10 steps for the managers to initialize, then steps twice more so
			// started objects settle.
			Assert.True(Engine.StepUntil(() => managers.IsInitialized, 10));
			Engine.Step(2);
		}

		// A scene root built inactive, so its objects wake once their fields are set, as a loaded scene's do.
		static GameObject Root(string name)
		{
			GameObject root = new GameObject(name);
			root.SetActive(false);
			return root;
		}

		static void Set(object target, string field, object value)
		{
			// Sets the named field on the target through the boot helper, so tests can fill
			// serialized fields by name.
			Startup.Boot.Set(target, field, value);
		}
		#endregion
	}
}
