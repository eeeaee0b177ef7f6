/*
 * Builds a small level in code, as a level scene would hold it, and plays it through its UI as a
 * player would. Load boots the game and registers Build to run whenever that level's scene loads.
 * It then asks the level manager for the level and steps frames until the robot is spawned and
 * active. Build lays blocks out from a character map, and BuildUi wires the palette commands, the
 * main and function memory panels with their queues and button generators, the play and reset
 * buttons and the blockers. The public fields are refilled on each Build, and the Playing helpers
 * hit-test screen points through EventSystem.current and send pointer events up the hierarchy.
 */
using System;
using System.Collections.Generic;
using Commands;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Boot = Startup.Boot;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	// A small level as a level scene holds it: the grid with its blocks, the game master, level settings, and the UI
	// (palette in an instruction panel, main and function memory panels with slots, play and reset buttons, blockers).
	// Load boots the game and loads it as the game does (background scene, then the level as overlay), and the
	// helpers drive it as a player would: taps and drags hit-tested by the EventSystem, the play button.
	public class TestLevel
	{
		/// <summary>
		/// Slot counts of the two panels; each one sizes the slot row, the width of the button
		/// layout and the generator's mMaxNumCommands.
		/// </summary>
		public const int MainSlotCount = 8, FunctionSlotCount = 4;
		// Map rows by z (map[z][x]): 'S' start block (robot faces +z), '.' walkable, 'W' win, '^' walkable one level up.
		public static readonly string[] DefaultMap = { "S..", "...", "..W" };
		/// <summary>
		/// Left-to-right order of the palette buttons: entry i is centred at x = 60 + 90·i, so
		/// MOVE_FORWARD sits at 60 and FUNCTION at 510. TURN_LEFT and TURN_RIGHT both become a
		/// CommandTurn, and only TURN_LEFT has turnLeft set true.
		/// </summary>
		static readonly Names[] PaletteOrder = { Names.MOVE_FORWARD, Names.TURN_LEFT, Names.TURN_RIGHT, Names.JUMP, Names.ACTIVATE, Names.FUNCTION };

		/// <summary>
		/// Parent of everything Build makes; it stays inactive until addObjects has run.
		/// </summary>
		public GameObject Root;
		public LevelGrid Grid;
		public CompubotGameMaster GameMaster;
		public LevelSettings Settings;
		public CommandQueue Queue;
		public ControlCommand PlayButton;
		public Button ResetButton;
		public StartBlock StartBlock;
		public WinBlock WinBlock;
		/// <summary>
		/// Keyed by the names in PaletteOrder, so Tap or Function with any other name throws
		/// KeyNotFoundException.
		/// </summary>
		public readonly Dictionary<Names, RobotCommand> Palette = new Dictionary<Names, RobotCommand>();
		/// <summary>
		/// Main panel: eight slots and nine between-slots (one before each slot plus one after the
		/// last). Function panel: four slots and no between-slots.
		/// </summary>
		public readonly List<MemorySlot> Slots = new List<MemorySlot>(), BetweenSlots = new List<MemorySlot>(), FunctionSlots = new List<MemorySlot>();
		/// <summary>
		/// Made in Build before any block; AddBlock hands it to each StartBlock, so
		/// AddBlock&lt;StartBlock&gt; works only after Build has created it.
		/// </summary>
		GameObject mPlayerPrefab;

		/// <summary>
		/// Read through StartBlock each time, so it follows whatever robot the start block holds
		/// now.
		/// </summary>
		public CompubotPlayer Robot { get { return StartBlock.PlayerObject; } }
		public CommandFunction Function { get { return (CommandFunction)Palette[Names.FUNCTION]; } }
		/// <summary>
		/// A new list of the main queue's command types in run order, which tests can compare with
		/// Assert.Equal.
		/// </summary>
		public List<Names> Program { get { return Queue.CommandsToRunList.ConvertAll(c => c.CommandType); } }
		public List<Names> FunctionProgram { get { return Function.MyCommandQueue.CommandsToRunList.ConvertAll(c => c.CommandType); } }
		/// <summary>
		/// Gives the cell corner with y as height; blocks and objects are placed at the centre,
		/// +0.5 on each axis.
		/// </summary>
		public static Vector3 Cell(int x, int z, int y = 0) { return new Vector3(x, y, z); }

		// Builds the level each time the game loads its scene (a reload builds it afresh).
		// addObjects runs while the level is still being built (before any Awake): add blocks and objects, set fields.
		public static TestLevel Load(string[] map = null, Action<TestLevel> addObjects = null, int section = 1, int number = 1)
		{
			TestLevel level = new TestLevel();
			// Boot uses a fresh temporary data folder, so each Load starts without saved progress.
			TestGame.Boot();
			// Registered before LoadLevel so the first load is caught. The handler stays
			// subscribed, so every later load of this scene rebuilds into the same TestLevel.
			TestGame.OnSceneLoaded(Boot.LevelName(section, number), () => level.Build(map ?? DefaultMap, addObjects));
			Managers.LevelManager.LoadLevel(section, number);
			// GameMaster stays null until the scene has loaded and Build has run. The wait allows
			// up to 300 frames for a registered player and an active robot.
			Assert.True(Engine.StepUntil(() => level.GameMaster != null && level.GameMaster.PlayerList.Count > 0 && level.Robot.gameObject.activeSelf, 300));
			// Two more seconds of game time pass before the test acts.
			Engine.RunSeconds(2f);
			return level;
		}

		#region Building
		void Build(string[] map, Action<TestLevel> addObjects)
		{
			// Without clearing, a reload would append to the old lists and the slot indices would
			// point at destroyed objects.
			Palette.Clear();
			Slots.Clear();
			BetweenSlots.Clear();
			FunctionSlots.Clear();
			// The player and its explosion particle system are made while Engine.BuildingPrefabs
			// is in effect, to serve as prefabs rather than scene objects.
			using (Engine.BuildingPrefabs())
			{
				mPlayerPrefab = new GameObject("Player") { tag = "Player" };
				mPlayerPrefab.AddComponent<BoxCollider>();
				mPlayerPrefab.AddComponent<Rigidbody>().useGravity = false;
				CompubotPlayer player = mPlayerPrefab.AddComponent<CompubotPlayer>();
				Boot.Set(player, "mDestroyedParticlePrefab", new GameObject("RobotExplosion").AddComponent<ParticleSystem>());
			}
			Root = new GameObject("Level");
			// Inactive while it is assembled, so no Awake runs before Boot.Set and addObjects have
			// filled the fields. Activating Root at the end wakes all of it together.
			Root.SetActive(false);
			Grid = Child(Root.transform, "LevelGrid").AddComponent<LevelGrid>();
			GameMaster = Child(Root.transform, "GameMaster").AddComponent<CompubotGameMaster>();
			Settings = Child(Root.transform, "LevelSettings").AddComponent<LevelSettings>();
			Boot.Set(GameMaster, "mEndAction", Child(GameMaster.transform, "EndAction").AddComponent<LoadNextLevelAction>());
			// Rows run along z and characters along x: DefaultMap's 'W' at map[2][2] puts the win
			// block at x = 2, z = 2. Any other character leaves the cell empty.
			for (int z = 0; z < map.Length; z++)
			{
				for (int x = 0; x < map[z].Length; x++)
				{
					char c = map[z][x];
					// A second 'S' or 'W' overwrites the field, so only the last one in scan order
					// is kept.
					if (c == 'S') { StartBlock = AddBlock<StartBlock>(x, 0, z); }
					else if (c == 'W') { WinBlock = AddBlock<WinBlock>(x, 0, z); }
					else if (c == '.' || c == '^') { AddBlock<LevelBlock>(x, c == '^' ? 1 : 0, z); }
				}
			}
			// The UI comes before addObjects, so callbacks can already find Canvas, Palette, the
			// queues and the slots.
			BuildUi();
			if (addObjects != null)
			{
				addObjects(this);
			}
			Root.SetActive(true);
		}

		/// <summary>
		/// Puts a block component on a new grid child centred in cell (x, y, z);
		/// AddBlock&lt;LevelBlock&gt;(1, 1, 2) lands at (1.5, 1.5, 2.5). Every block gets a child
		/// named Mesh, and a StartBlock also gets the player prefab.
		/// </summary>
		public T AddBlock<T>(int x, int y, int z) where T : LevelBlock
		{
			GameObject block = Child(Grid.transform, typeof(T).Name + " " + x + "," + y + "," + z);
			block.transform.position = new Vector3(x + 0.5f, y + 0.5f, z + 0.5f);
			T levelBlock = block.AddComponent<T>();
			Boot.Set(levelBlock, "mMeshObject", Child(block.transform, "Mesh"));
			if (levelBlock is StartBlock)
			{
				Boot.Set(levelBlock, "mPlayerPrefab", mPlayerPrefab);
			}
			return levelBlock;
		}

		// An object at the centre of a grid cell (y = 1 is the cell a robot stands in on a ground block), under the grid.
		public GameObject AddObject(string name, int x, int y, int z)
		{
			GameObject go = Child(Grid.transform, name);
			go.transform.position = new Vector3(x + 0.5f, y + 0.5f, z + 0.5f);
			return go;
		}

		void BuildUi()
		{
			// Positions below are set as screen points. TapAt and Drag take the same values as the
			// points they hit-test.
			Transform canvas = Child(Root.transform, "Canvas").AddComponent<RectTransform>();
			canvas.gameObject.AddComponent<Canvas>();
			// Centred at (512, 60), so it spans x 0–1024 and y 0–120; the instruction blocker
			// below has exactly this rect.
			GameObject instructions = Ui(canvas, "InstructionPanel", 512, 60, 1024, 120);
			instructions.AddComponent<InstructionPanel>();
			// Main panel at y = 700 with between-slots and function number 0; function panel at y
			// = 580 with number 1 and no between-slots.
			MemoryPanel mainPanel = Panel(canvas, "MainMemoryPanel", 700, MainSlotCount, 0, Slots, BetweenSlots);
			MemoryPanel functionPanel = Panel(canvas, "FunctionMemoryPanel", 580, FunctionSlotCount, 1, FunctionSlots, null);

			for (int i = 0; i < PaletteOrder.Length; i++)
			{
				Names name = PaletteOrder[i];
				GameObject go = Ui(instructions.transform, name.ToString(), 60 + i * 90, 60, 80, 80);
				// Picks the component type by name. The cast gives the conditional one type, and
				// every name not matched, both turns here, gets a CommandTurn.
				RobotCommand command = name == Names.MOVE_FORWARD ? go.AddComponent<CommandForward>() : name == Names.JUMP ? go.AddComponent<CommandJump>()
					: name == Names.ACTIVATE ? go.AddComponent<CommandActivate>() : name == Names.FUNCTION ? go.AddComponent<CommandFunction>() : (RobotCommand)go.AddComponent<CommandTurn>();
				if (name == Names.TURN_LEFT)
				{
					Boot.Set(command, "turnLeft", true);
				}
				// The highlight sprite is named after the command plus "Highlight", which is how
				// the tutorial tests tell that a button is highlighted.
				Boot.Set(command, "mOriginalSprite", NewSprite(name.ToString()));
				Boot.Set(command, "mHighlightSprite", NewSprite(name + "Highlight"));
				go.AddComponent<CommandInputHandler>();
				Palette[name] = command;
			}
			// The function command holds its own queue and the panel generator of its memory slots.
			GameObject function = Function.gameObject;
			// The function button carries its own queue, tied to the function panel, with
			// mRegisteredThisQueue set false; the main queue below keeps its default.
			CommandQueue functionQueue = function.AddComponent<CommandQueue>();
			Boot.Set(functionQueue, "mRegisteredThisQueue", false);
			Boot.Set(functionQueue, "mMemoryPanel", functionPanel);
			Boot.Set(Function, "mMyCommandQueue", functionQueue);
			CommandListButtonGenerator functionGenerator = Generator(function, functionQueue, functionPanel, FunctionSlots, null, FunctionSlotCount);

			// The main queue lists every palette command as registered, and it is the only queue
			// in the game master's list.
			Queue = Child(Root.transform, "CommandQueue").AddComponent<CommandQueue>();
			Boot.Set(Queue, "mMemoryPanel", mainPanel);
			Boot.Set(Queue, "mRegisteredCommandsList", new List<RobotCommand>(Palette.Values));
			// This generator is also handed to the input master as its current one.
			CommandListButtonGenerator mainGenerator = Generator(Queue.gameObject, Queue, mainPanel, Slots, BetweenSlots, MainSlotCount);
			Boot.Set(GameMaster, "mCommandQueueList", new List<CommandQueue> { Queue });

			GameObject play = Ui(canvas, "PlayButton", 960, 300, 80, 80);
			PlayButton = play.AddComponent<ControlCommand>();
			// The buttons call GameMaster directly: play at (960, 300), reset at (960, 200).
			play.AddComponent<Button>().onClick.AddListener(GameMaster.PressCommandButton);
			ResetButton = Ui(canvas, "ResetButton", 960, 200, 80, 80).AddComponent<Button>();
			ResetButton.onClick.AddListener(GameMaster.RestartCommands);
			Boot.Set(GameMaster, "mControlCommands", PlayButton);
			Boot.Set(PlayButton, "mStartSprite", NewSprite("Play"));
			Boot.Set(PlayButton, "mStopSprite", NewSprite("Stop"));

			Transform priority = Child(canvas, "CommandPriority").AddComponent<RectTransform>();
			// Both blockers come after the panels, so as later siblings they lie above them and
			// are hit first by TopHit wherever they are active.
			Boot.Set(PlayButton, "mMemoryPanelBlocker", Ui(canvas, "MemoryPanelBlocker", 512, 640, 1024, 240).GetComponent<Image>());
			Boot.Set(PlayButton, "mInstructionPanelBlocker", Ui(canvas, "InstructionPanelBlocker", 512, 60, 1024, 120).GetComponent<Image>());
			CommandInputHandlerMaster master = canvas.gameObject.AddComponent<CommandInputHandlerMaster>();
			Boot.Set(master, "mMainCanvas", canvas.GetComponent<Canvas>());
			Boot.Set(master, "mCurCommandListButtonGenerator", mainGenerator);
			Boot.Set(master, "mMemoryPanelList", new List<MemoryPanel> { mainPanel, functionPanel });
			Boot.Set(master, "mCommandPriorityTransform", priority);
			CompubotUI ui = canvas.gameObject.AddComponent<CompubotUI>();
			Boot.Set(ui, "mPlayButton", PlayButton);
			// Play and reset are the buttons the UI disables on victory.
			Boot.Set(ui, "mButtonsToDisableOnVictory", new List<Button> { play.GetComponent<Button>(), ResetButton });
		}

		// A memory panel: a row of slots, the between-slots in their gaps, and the layout group the program's buttons sit in.
		MemoryPanel Panel(Transform canvas, string name, float y, int count, int functionNumber, List<MemorySlot> slots, List<MemorySlot> betweenSlots)
		{
			// Full width and 100 high, centred on y.
			GameObject panel = Ui(canvas, name, 512, y, 1024, 100);
			Transform slotRow = Child(panel.transform, "Slots").AddComponent<RectTransform>();
			Transform betweenRow = Child(panel.transform, "BetweenSlots").AddComponent<RectTransform>();
			for (int i = 0; i < count; i++)
			{
				// Slot i is centred at SlotX(i), so eight slots run from x 200 to 690, all at the
				// panel's height.
				MemorySlot slot = Ui(slotRow, "Slot" + i, SlotX(i), y, 60, 60).AddComponent<MemorySlot>();
				Boot.Set(slot, "mFunctionNumber", functionNumber);
				slots.Add(slot);
			}
			// Between-slot i sits 35 left of slot i, halfway into the 10-wide gap after the
			// previous slot. i runs up to count, so the last one is at SlotX(8) − 35 = 725, after
			// the last slot. A null list skips the loop.
			for (int i = 0; betweenSlots != null && i <= count; i++)
			{
				MemorySlot slot = Ui(betweenRow, "BetweenSlot" + i, SlotX(i) - 35, y, 8, 60).AddComponent<MemorySlot>();
				Boot.Set(slot, "mIsInBetweenSlot", true);
				betweenSlots.Add(slot);
			}
			GameObject buttons = Child(panel.transform, "Buttons");
			GridLayoutGroup layout = buttons.AddComponent<GridLayoutGroup>();
			layout.cellSize = new Vector2(60, 60);
			layout.spacing = new Vector2(10, 0);
			layout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
			layout.constraintCount = 1;
			((RectTransform)buttons.transform).sizeDelta = new Vector2(70 * count - 10, 60);
			// Left edge of slot 0 (200 − 30 = 170) plus half the width, so the buttons line up
			// over the slots: 170 + 275 = 445 for eight, the midpoint of slot centres 200 and 690.
			buttons.transform.position = new Vector3(SlotX(0) - 30 + (70 * count - 10) / 2f, y, 0);
			MemoryPanel memoryPanel = panel.AddComponent<MemoryPanel>();
			Boot.Set(memoryPanel, "mGridLayout", buttons.transform);
			return memoryPanel;
		}

		/// <summary>
		/// Links a queue and its button generator both ways. The generator's parent is the panel's
		/// Buttons child, so Panel must have run first, and a null between-slot list becomes an
		/// empty one.
		/// </summary>
		static CommandListButtonGenerator Generator(GameObject go, CommandQueue queue, MemoryPanel panel, List<MemorySlot> slots, List<MemorySlot> betweenSlots, int max)
		{
			CommandListButtonGenerator generator = go.AddComponent<CommandListButtonGenerator>();
			Boot.Set(generator, "mCommandQueue", queue);
			Boot.Set(generator, "mMemorySlotList", slots);
			Boot.Set(generator, "mMemorySlotBetweenList", betweenSlots ?? new List<MemorySlot>());
			Boot.Set(generator, "mParentObject", panel.transform.Find("Buttons").gameObject);
			Boot.Set(generator, "mMaxNumCommands", max);
			Boot.Set(queue, "mCommandListButtonGenerator", generator);
			return generator;
		}

		/// <summary>
		/// Centre x of slot i: 200, 270, 340 …
		/// </summary>
		static float SlotX(int i) { return 200 + 70 * i; }

		/// <summary>
		/// The Image gives the raycaster something to hit and brings the RectTransform that the
		/// cast below needs. Size and position centre the element on (x, y).
		/// </summary>
		static GameObject Ui(Transform parent, string name, float x, float y, float width, float height)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Image>();
			((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
			go.transform.position = new Vector3(x, y, 0);
			return go;
		}

		static Sprite NewSprite(string name)
		{
			// No texture; the tests read only its name.
			Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			sprite.name = name;
			return sprite;
		}
		#endregion

		#region Playing
		/// <summary>
		/// Uses the element's position as its screen point, matching how Ui placed it.
		/// </summary>
		public static Vector2 Center(Component ui) { return ui.transform.position; }
		/// <summary>
		/// A point on no panel or button: y 350 lies between the play button (260–340) and the
		/// function panel (530–630), and x 400 is left of both buttons.
		/// </summary>
		public Vector2 OffPanels { get { return new Vector2(400, 350); } }

		public void Tap(Names command) { TapAt(Center(Palette[command])); }
		public void Play() { TapAt(Center(PlayButton)); }
		public void PressReset() { TapAt(Center(ResetButton)); }

		// A press and release at a screen point: the EventSystem's topmost hit gets the pointer events.
		public void TapAt(Vector2 position, float waitSeconds = 0.5f)
		{
			PointerEventData data = Pointer(position);
			// The target is fixed at press time, so up and click go to the same object even if the
			// press changed what is on top.
			GameObject target = TopHit(position);
			Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			Engine.Step();
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			// Half a second of game time by default passes before the next action.
			Engine.RunSeconds(waitSeconds);
		}

		// Presses at one point, drags to another (mouse position as the handlers read it) and releases there.
		public void Drag(Vector2 from, Vector2 to)
		{
			PointerEventData data = Pointer(from);
			GameObject target = TopHit(from);
			// The mouse position is set together with the event data at each point.
			Input.SetMousePosition(from);
			Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
			// Four steps, at 25, 50, 75 and 100 percent of the way, so the last OnDrag reports
			// exactly `to`.
			for (int i = 1; i <= 4; i++)
			{
				Engine.Step();
				data.position = Vector2.Lerp(from, to, i / 4f);
				Input.SetMousePosition(data.position);
				Send<IDragHandler>(target, h => h.OnDrag(data));
			}
			// Release, click and end-drag all go to the press-time target, in this order.
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
			Engine.RunSeconds(0.5f);
		}

		// Plays the program and steps until every queue has run to its end or the level is won.
		public void PlayToEnd(int maxFrames = 3000)
		{
			Play();
			// Asserts that the main queue completes or the level is won within maxFrames; only
			// Queue is checked, not the function queue.
			Assert.True(Engine.StepUntil(() => Queue.IsComplete() || GameMaster.Victory, maxFrames));
		}

		static PointerEventData Pointer(Vector2 position)
		{
			return new PointerEventData(EventSystem.current) { position = position, pressPosition = position };
		}

		static GameObject TopHit(Vector2 position)
		{
			List<RaycastResult> results = new List<RaycastResult>();
			// EventSystem.RaycastAll returns hits sorted topmost first. With no hit the result is
			// null, and Send then does nothing.
			EventSystem.current.RaycastAll(Pointer(position), results);
			return results.Count > 0 ? results[0].gameObject : null;
		}

		// As the EventSystem does: the first object up from the hit that has handlers of that kind gets the event.
		static void Send<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
		{
			// Walks from the hit object up through its parents; a null target ends the loop at
			// once.
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
			{
				List<T> handlers = new List<T>();
				foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
				{
					// Components that are disabled or on inactive objects are skipped.
					if (behaviour is T && behaviour.isActiveAndEnabled)
					{
						handlers.Add(behaviour as T);
					}
				}
				// Every matching component on the first object that has any gets the event; none
				// further up does.
				if (handlers.Count > 0)
				{
					handlers.ForEach(send);
					return;
				}
			}
		}
		#endregion
	}
}
