/*
 * Drives whole levels through the player's controls. It covers level setup, editing the program by
 * tapping and dragging, playing and stopping, functions, winning and losing, height rules, the
 * slot limit, hiding the grid and reloading a level. Each test builds a level from rows of map
 * characters with TestLevel.Load, or the default layout when null is passed. An optional callback
 * adds blocks or sets private fields before play. Button states are read from sprite names such as
 * "Play", "Stop" and names with a "Highlight" suffix. Every test ends by asserting that
 * Engine.Exceptions is empty.
 */
using System.Collections.Generic;
using Commands;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class GameplayTests
	{
		/// <summary>
		/// Drops the height, so a robot and a block can be compared on the floor plane whatever
		/// their y.
		/// </summary>
		static Vector3 Ground(Component c) { return new Vector3(c.transform.position.x, 0, c.transform.position.z); }
		static void TapAll(TestLevel level, params Names[] names) { foreach (Names name in names) { level.Tap(name); } }
		/// <summary>
		/// Sprite names are the visible state here: "Play" or "Stop" on the play button, and a
		/// "Highlight" suffix on the command that is running.
		/// </summary>
		static string SpriteName(Component c) { return c.GetComponent<Image>().sprite.name; }

		[Fact]
		public void LevelSetUpRegistersAndDropsInTheBlocksSpawnsTheSelectedRobotAndRestrictsThePalette()
		{
			// With a null map the default layout is used; nine walkable cells are asserted below.
			TestLevel level = TestLevel.Load(null, l =>
			{
				// With RoboMouse off, the robot spawned is expected to use
				// PalRobotAnimatorController.
				Managers.SelectedRobot.SetIsUsingRoboMouse(false);
				// Restricting JUMP removes its palette button and its registered command, leaving
				// five registered commands.
				l.Settings.GetRestrictedCommands.mJumpCommand = true;
			});

			Assert.Equal(9, level.Grid.WalkableGridPositionList.Count);
			Assert.Equal(new List<StartBlock> { level.StartBlock }, level.Grid.StartBlocksList);
			foreach (LevelGrid.GridPosition cell in level.Grid.WalkableGridPositionList)
			{
				Assert.Equal(cell.originalRealWorldPosition, cell.gridSnapper.transform.position);
				// A cell's world position is its grid x and z plus 0.5, with y at 0.5. For
				// example, grid (1, 2) gives (1.5, 0.5, 2.5). The equality above shows each block
				// has finished dropping onto it.
				Assert.Equal(new Vector3(cell.curPosition.x + 0.5f, 0.5f, cell.curPosition.z + 0.5f), cell.originalRealWorldPosition);
			}
			Assert.NotEmpty(level.Grid.GetComponentsInChildren<ParticleSystem>());
			Near(TestLevel.Cell(0, 0), level.Robot.mCurrentPosition);
			Near(Ground(level.StartBlock), Ground(level.Robot));
			Assert.IsType<PalRobotAnimatorController>(level.Robot.PalAnimator);
			Assert.Same(level.Robot, level.GameMaster.PlayerList[0]);
			Assert.Same(level.Robot, level.Queue.TargetPlayer);
			Assert.True(level.Palette[Names.JUMP] == null);
			Assert.DoesNotContain(Names.JUMP, level.Queue.RegisteredCommandsList.ConvertAll(c => c.CommandType));
			Assert.Equal(5, level.Queue.RegisteredCommandsList.Count);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ProgrammingTapsAddDragsMoveInsertAndDeleteAndResetClears()
		{
			TestLevel level = TestLevel.Load();
			level.Tap(Names.MOVE_FORWARD);
			level.Tap(Names.TURN_LEFT);
			level.Tap(Names.TURN_RIGHT);
			Assert.Equal(new[] { Names.MOVE_FORWARD, Names.TURN_LEFT, Names.TURN_RIGHT }, level.Program);
			Assert.Equal(level.Queue.CommandsToRunList.GetRange(0, 3), level.Slots.GetRange(0, 3).ConvertAll(s => s.mRobotCommand));

			// Dropping slot 2 on gap 0 moves TURN_RIGHT to the front and shifts the other two
			// right.
			level.Drag(TestLevel.Center(level.Slots[2]), TestLevel.Center(level.BetweenSlots[0]));
			Assert.Equal(new[] { Names.TURN_RIGHT, Names.MOVE_FORWARD, Names.TURN_LEFT }, level.Program);
			// Dropping the first command on the empty slot 6 moves it to the end of the program,
			// not to slot 6.
			level.Drag(TestLevel.Center(level.Slots[0]), TestLevel.Center(level.Slots[6]));
			Assert.Equal(new[] { Names.MOVE_FORWARD, Names.TURN_LEFT, Names.TURN_RIGHT }, level.Program);
			level.Drag(TestLevel.Center(level.Palette[Names.ACTIVATE]), TestLevel.Center(level.BetweenSlots[1]));
			Assert.Equal(new[] { Names.MOVE_FORWARD, Names.ACTIVATE, Names.TURN_LEFT, Names.TURN_RIGHT }, level.Program);
			// Dragging off both panels deletes the command. The slots then close up, so slot 3 is
			// empty and the slots still match the queue.
			level.Drag(TestLevel.Center(level.Slots[2]), level.OffPanels);
			Assert.Equal(new[] { Names.MOVE_FORWARD, Names.ACTIVATE, Names.TURN_RIGHT }, level.Program);
			Assert.Equal(level.Queue.CommandsToRunList, level.Slots.GetRange(0, 3).ConvertAll(s => s.mRobotCommand));
			Assert.Null(level.Slots[3].mRobotCommand);

			level.PressReset();
			Assert.Empty(level.Program);
			Assert.All(level.Slots, s => Assert.Null(s.mRobotCommand));
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void PlayRunsForwardTurnsJumpAndActivateRefusesABlockedMoveAndStopPutsTheRobotBack()
		{
			ActivateBlock lever = null;
			// Adds an ActivateBlock at (1, 1, 2) as the lever that the last ACTIVATE command must
			// switch on.
			TestLevel level = TestLevel.Load(new[] { "S.", "..", "" }, l => lever = l.AddBlock<ActivateBlock>(1, 1, 2));
			foreach (Names name in new[] { Names.MOVE_FORWARD, Names.TURN_RIGHT, Names.MOVE_FORWARD, Names.TURN_LEFT, Names.JUMP, Names.MOVE_FORWARD, Names.ACTIVATE })
			{
				level.Tap(name);
			}
			Vector3 start = Ground(level.Robot);
			// Running the palette's ACTIVATE button directly, with no program playing, must not
			// throw.
			level.Palette[Names.ACTIVATE].PlayCommand(null);
			Engine.Step(2);
			Assert.Empty(Engine.Exceptions);
			Image memoryBlocker = level.Root.transform.Find("Canvas/MemoryPanelBlocker").GetComponent<Image>();

			level.Play();
			// While playing, the play button shows "Stop" and the memory panel blocker is shown.
			Assert.Equal("Stop", SpriteName(level.PlayButton));
			Assert.True(memoryBlocker.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 1)));
			// Pressing the button again stops the run. The robot returns to Cell(0, 0), facing
			// forward, and editing is unblocked.
			level.Play();
			Engine.RunSeconds(2);
			Near(TestLevel.Cell(0, 0), level.Robot.mCurrentPosition);
			Near(start, Ground(level.Robot));
			Near(Vector3.forward, level.Robot.transform.forward);
			Assert.Equal("Play", SpriteName(level.PlayButton));
			Assert.False(memoryBlocker.gameObject.activeSelf);

			level.PlayToEnd();
			// The full run ends one level up at Cell(1, 2, 1), which on the floor is one cell
			// across and two ahead of the start.
			Near(TestLevel.Cell(1, 2, 1), level.Robot.mCurrentPosition);
			Near(start + new Vector3(1, 0, 2), Ground(level.Robot));
			Near(Vector3.forward, level.Robot.transform.forward);
			Assert.True(lever.IsActivated);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void PlayRightAfterATapRunsTheCommandStillFlyingIntoItsSlot()
		{
			TestLevel level = TestLevel.Load();
			// A zero-length tap is followed at once by Play, while the new command is still
			// travelling to its slot; the run must still include it.
			level.TapAt(TestLevel.Center(level.Palette[Names.MOVE_FORWARD]), 0f);
			level.PlayToEnd();
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AFunctionRunsItsOwnQueueLoopsWhenItCallsItselfAndHighlightsTheRunningCommand()
		{
			TestLevel level = TestLevel.Load(new[] { "S", ".", ".", ".", "." });
			level.Drag(TestLevel.Center(level.Palette[Names.MOVE_FORWARD]), TestLevel.Center(level.FunctionSlots[0]));
			// After the drag into the function, the tapped FUNCTION is expected to join the
			// function list, so the function calls itself.
			level.Tap(Names.FUNCTION);
			level.Drag(TestLevel.Center(level.Palette[Names.FUNCTION]), TestLevel.Center(level.Slots[0]));
			Assert.Equal(new[] { Names.MOVE_FORWARD, Names.FUNCTION }, level.FunctionProgram);
			Assert.Equal(new[] { Names.FUNCTION }, level.Program);
			RobotCommand forwardInFunction = level.FunctionSlots[0].mRobotCommand;
			Assert.Equal("MOVE_FORWARD", SpriteName(forwardInFunction));

			level.Play();
			// The running command inside the function and the FUNCTION entry in the main list both
			// switch to their "Highlight" sprites.
			Assert.True(Engine.StepUntil(() => SpriteName(forwardInFunction) == "MOVE_FORWARDHighlight", 60));
			Assert.Equal("FUNCTIONHighlight", SpriteName(level.Queue.CommandsToRunList[0]));
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 4), 600));
			// The self-call keeps the function looping: after the robot reaches Cell(0, 4), the
			// program is still playing and the queue never completes.
			Engine.RunSeconds(5);
			Assert.True(level.GameMaster.IsPlayingCommands);
			Assert.False(level.Queue.IsComplete());
			Near(TestLevel.Cell(0, 4), level.Robot.mCurrentPosition);

			level.Play();
			Engine.Step(2);
			// Stopping the run puts the plain sprite back on the highlighted command.
			Assert.Equal("MOVE_FORWARD", SpriteName(forwardInFunction));
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void ReachingTheWinBlockUnlocksTheNextLevelPlaysTheVictoryAndRunsTheEndAction()
		{
			TestLevel level = TestLevel.Load(new[] { "S", ".", "W" });
			// "World1" starts at 1 and must rise to 2 once the win block is reached.
			Assert.Equal(1, PlayerPrefs.GetInt("World1"));
			level.Tap(Names.MOVE_FORWARD);
			level.Tap(Names.MOVE_FORWARD);
			level.PlayToEnd();

			Assert.True(level.GameMaster.Victory);
			Assert.Equal(2, PlayerPrefs.GetInt("World1"));
			Assert.False(level.ResetButton.enabled);
			Animator animator = level.Robot.PalAnimator.GetComponent<Animator>();
			// The victory state can be either "Victory" or "Victory2". The robot is then hidden,
			// and the next scene, Level_1_2, loads as level 2.
			Assert.True(Engine.StepUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Victory") || animator.GetCurrentAnimatorStateInfo(0).IsName("Victory2"), 30));
			Assert.True(level.Robot.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => !level.Robot.gameObject.activeSelf, 60));
			Assert.True(Engine.StepUntil(() => Managers.Scene.CurrentSceneName == "Level_1_2", 60));
			Assert.Equal(2, Managers.LevelManager.CurrentLevel);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void ARobotDestroyedStopsTheCommandsAndAProgramEndingWithoutAWinRunsTheFailureAction()
		{
			AudioClip tryAgain = null;
			TestLevel level = TestLevel.Load(new[] { "S", ".", ".", "." }, l =>
			{
				GameObject hazard = l.AddObject("Hazard", 0, 1, 2);
				hazard.AddComponent<BoxCollider>().isTrigger = true;
				// The hazard sits on the path at (0, 1, 2) and is a trigger collider that destroys
				// the robot. Its failure action plays the TryAgain clip and is set as the game
				// master's failure action.
				Startup.Boot.Set(hazard.AddComponent<PlayerDestroyerCollider>(), "mHitPlayerParticle", l.AddObject("HitParticle", 0, 1, 2).AddComponent<ParticleSystem>());
				PlayAudioClipActionHolder failure = hazard.AddComponent<PlayAudioClipActionHolder>();
				failure.ClipToPlay = tryAgain = AudioClip.CreatePlaceholder("TryAgain", 1f);
				Startup.Boot.Set(l.GameMaster, "mFailureAction", failure);
			});
			int loses = 0;
			level.GameMaster.RegisterLoseConditionListener(() => loses++);
			for (int i = 0; i < 3; i++)
			{
				level.Tap(Names.MOVE_FORWARD);
			}

			level.Play();
			Assert.True(Engine.StepUntil(() => !level.Robot.gameObject.activeSelf, 300));
			// Destroying the robot puts the game into restarting. The robot is caught at Cell(0,
			// 2) and the lose listener fires only after a delay.
			Assert.True(level.GameMaster.IsRestarting);
			Engine.RunSeconds(1.5f);
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Assert.Equal(0, loses);
			Assert.True(Engine.StepUntil(() => loses == 1, 60));
			// A loss by destruction calls the lose listener once but does not play the failure
			// clip.
			Assert.Null(Managers.AudioSource.GetAudioSource(tryAgain, true));
			Engine.RunSeconds(2);
			Assert.Equal(1, loses);
			Assert.False(level.GameMaster.IsPlayingCommands);
			Assert.True(level.Robot.gameObject.activeSelf);
			Near(TestLevel.Cell(0, 0), level.Robot.mCurrentPosition);

			level.PressReset();
			level.Tap(Names.MOVE_FORWARD);
			// A single MOVE_FORWARD ends without a win. This calls the listener a second time and
			// does play the failure clip.
			level.PlayToEnd();
			Assert.Equal(1, loses);
			Assert.True(Engine.StepUntil(() => loses == 2, 60));
			Assert.NotNull(Managers.AudioSource.GetAudioSource(tryAgain, true));
			Assert.False(level.GameMaster.IsPlayingCommands);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void AFunctionReturnsToTheMainProgramWhetherItIsEmptyOrNot()
		{
			TestLevel level = TestLevel.Load(new[] { "S", ".", "." });
			level.Tap(Names.FUNCTION);
			level.Tap(Names.MOVE_FORWARD);
			level.Tap(Names.TURN_LEFT);
			level.PlayToEnd();
			// With an empty function, the main program goes on to MOVE_FORWARD and TURN_LEFT,
			// ending at Cell(0, 1) facing left.
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Near(Vector3.left, level.Robot.transform.forward);

			// Two seconds let the finished run reset before the next edit. The second run starts
			// from Cell(0, 0) and ends at Cell(0, 2): one move in the function plus one in the
			// main program.
			Engine.RunSeconds(2);
			level.Drag(TestLevel.Center(level.Palette[Names.MOVE_FORWARD]), TestLevel.Center(level.FunctionSlots[0]));
			level.PlayToEnd();
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Near(Vector3.left, level.Robot.transform.forward);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MovesStepDownOneLevelButNeverUpAndJumpsOnlyLandOneLevelUp()
		{
			TestLevel level = TestLevel.Load(new[] { "S", "^", ".", "" });
			foreach (Names name in new[] { Names.MOVE_FORWARD, Names.JUMP, Names.JUMP, Names.MOVE_FORWARD, Names.MOVE_FORWARD })
			{
				level.Tap(name);
			}
			level.Play();
			// Five commands are queued, but the robot must pass through Cell(0, 1, 1) and finish
			// at Cell(0, 2).
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 1, 1), 120));
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 2), 300));
			Assert.True(Engine.StepUntil(() => level.Queue.IsComplete(), 300));
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheProgramHoldsAtMostItsSlotsAndTheBlockersStopEditingWhilePlaying()
		{
			TestLevel level = TestLevel.Load();
			// Playing an empty program must return the button to "Play" before editing starts.
			level.Play();
			Assert.True(Engine.StepUntil(() => SpriteName(level.PlayButton) == "Play", 120));
			// Taps one command more than there are slots; the extra tap must be dropped.
			for (int i = 0; i <= TestLevel.MainSlotCount; i++)
			{
				level.Tap(i % 2 == 0 ? Names.TURN_LEFT : Names.TURN_RIGHT);
			}
			Assert.Equal(TestLevel.MainSlotCount, level.Program.Count);
			// A drop into a full program is refused, so the front stays TURN_LEFT and the count is
			// unchanged.
			level.Drag(TestLevel.Center(level.Palette[Names.JUMP]), TestLevel.Center(level.BetweenSlots[0]));
			Assert.Equal(Names.TURN_LEFT, level.Program[0]);
			Assert.Equal(TestLevel.MainSlotCount, level.Program.Count);

			// Dropping slot 0 on the palette takes the TURN_LEFT away from the front; the test
			// expects TURN_RIGHT first and TURN_LEFT at the last index.
			level.Drag(TestLevel.Center(level.Slots[0]), TestLevel.Center(level.Palette[Names.MOVE_FORWARD]));
			Assert.Equal(Names.TURN_RIGHT, level.Program[0]);
			Assert.Equal(Names.TURN_LEFT, level.Program[TestLevel.MainSlotCount - 1]);

			// While playing, the blockers must ignore both the tap and the drag-off, so the
			// program stays full and unchanged.
			level.Play();
			level.Tap(Names.MOVE_FORWARD);
			level.Drag(TestLevel.Center(level.Slots[0]), level.OffPanels);
			Assert.Equal(TestLevel.MainSlotCount, level.Program.Count);
			Assert.DoesNotContain(Names.MOVE_FORWARD, level.Program);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void AWinNeedsTheRequiredActivateBlocksAndLevelSettingsCanWinWithoutTheWinBlock()
		{
			ActivateBlock lever = null;
			TestLevel level = TestLevel.Load(new[] { "S", "", "W" }, l =>
			{
				lever = l.AddBlock<ActivateBlock>(0, 0, 1);
				// The win block requires the lever, so reaching it without activating is not a
				// victory.
				Startup.Boot.Set(l.WinBlock, "mBlocksRequired", new List<ActivateBlock> { lever });
			});
			TapAll(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			level.PlayToEnd();
			Assert.False(level.GameMaster.Victory);
			Assert.True(Engine.StepUntil(() => SpriteName(level.PlayButton) == "Play", 60));
			Assert.False(lever.IsActivated);

			// Inserting ACTIVATE after the first move switches the lever at (0, 0, 1) on the way,
			// so the second run wins and unlocks "World1" level 2.
			level.Drag(TestLevel.Center(level.Palette[Names.ACTIVATE]), TestLevel.Center(level.BetweenSlots[1]));
			level.PlayToEnd();
			Assert.True(level.GameMaster.Victory);
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Assert.Equal(2, PlayerPrefs.GetInt("World1"));

			level = TestLevel.Load(null, l =>
			{
				lever = l.AddBlock<ActivateBlock>(0, 0, 3);
				// With the extra win condition enabled in the settings, activating the lever at
				// (0, 0, 3) wins without any win block. ACTIVATE from the start cell alone does
				// not win.
				Startup.Boot.Set(l.Settings, "mExtraWinConditionEnabled", true);
				Startup.Boot.Set(l.Settings, "mBlocksRequired", new List<ActivateBlock> { lever });
			});
			TapAll(level, Names.ACTIVATE);
			level.PlayToEnd();
			Assert.False(level.GameMaster.Victory);
			Engine.RunSeconds(2);
			level.PressReset();
			TapAll(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD, Names.MOVE_FORWARD, Names.ACTIVATE);
			level.PlayToEnd();
			Assert.True(level.GameMaster.Victory);
			Near(TestLevel.Cell(0, 3), level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void HidingTheGridStopsTheRobotAndThePlayButtonWaitsForItToShowAgain()
		{
			TestLevel level = TestLevel.Load();
			TapAll(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			level.Play();
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 1), 120));
			// Hiding the grid mid-run stops playing. Play is then ignored until the grid is shown
			// again, after which a full run reaches Cell(0, 2).
			level.Grid.gameObject.SetActive(false);
			Engine.Step(2);
			Assert.False(level.GameMaster.IsPlayingCommands);
			Assert.Equal("Play", SpriteName(level.PlayButton));
			level.Play();
			Assert.False(level.GameMaster.IsPlayingCommands);

			level.Grid.gameObject.SetActive(true);
			level.PlayToEnd();
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AReloadedLevelPlaysWithItsNewGameMaster()
		{
			TestLevel level = TestLevel.Load();
			CompubotGameMaster first = level.GameMaster;
			// The reload creates a new game master. The old one compares equal to null afterwards,
			// since Unity's null check treats a destroyed object as null.
			Managers.LevelManager.ReloadLevel();
			Assert.True(Engine.StepUntil(() => level.GameMaster != first && level.GameMaster.PlayerList.Count > 0 && level.Robot.gameObject.activeSelf, 300));
			Engine.RunSeconds(2);
			Assert.True(first == null);
			Assert.Same(level.GameMaster, CompubotGameMaster.instance);
			level.Tap(Names.MOVE_FORWARD);
			level.PlayToEnd();
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);

			// Loading level 1-1 additively on top must leave a game master in place, and it must
			// be the one CompubotGameMaster.instance reports.
			UnityEngine.SceneManagement.SceneManager.LoadScene(Startup.Boot.LevelName(1, 1), UnityEngine.SceneManagement.LoadSceneMode.Additive);
			Engine.Step(2);
			Assert.True(level.GameMaster != null);
			Assert.Same(level.GameMaster, CompubotGameMaster.instance);
		}
	}
}
