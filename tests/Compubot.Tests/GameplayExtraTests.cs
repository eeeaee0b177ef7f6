/*
 * Checks gameplay extras: the speed buttons, pause and resume, an enemy robot with its own command
 * list, the debug keys, and timed HUD messages. Each level is built with TestLevel.Load. Its setup
 * callback adds the extra components and fills their private fields with Boot.Set, so the level
 * starts with them in place. The tests then tap commands, step the Engine frame by frame and
 * assert positions with Near. Each test ends by asserting that Engine.Exceptions is empty.
 */
using System.Collections.Generic;
using Commands;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Boot = Startup.Boot;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class GameplayExtraTests
	{
		// Plays the program through the play button's handler and counts the frames until it has run to its end.
		static int FramesToRun(TestLevel level, Vector3 end)
		{
			level.GameMaster.PressCommandButton();
			int frames = 0;
			// The 1000-frame cap keeps a queue that never completes from hanging the test; the
			// Near check that follows then fails instead.
			for (; !level.Queue.IsComplete() && frames < 1000; frames++)
			{
				Engine.Step();
			}
			Near(end, level.Robot.mCurrentPosition);
			// Two more seconds let the run wind down, so IsPlayingCommands is false and the next
			// call starts a fresh run from the start cell.
			Engine.RunSeconds(2);
			Assert.False(level.GameMaster.IsPlayingCommands);
			return frames;
		}

		[Fact]
		public void FasterSpeedsReachTheSameCellInFewerFramesAndAPauseHoldsTheRobotStill()
		{
			CompubotTimeMaster speed = null;
			List<GameObject> speedImages = new List<GameObject>();
			BaseActionHolder pause = null, resume = null;
			// One column of three cells, so the two MOVE_FORWARD taps below end at Cell(0, 2) at
			// every speed.
			TestLevel level = TestLevel.Load(new[] { "S", ".", "." }, l =>
			{
				GameObject speedButtons = Child(l.Root, "SpeedButtons");
				speed = speedButtons.AddComponent<CompubotTimeMaster>();
				foreach (string image in new[] { "m1XSpeedOnImage", "m2XSpeedOnImage", "m3XSpeedOnImage" })
				{
					speedImages.Add(Child(speedButtons, image));
					// The field on the speed component has the same name as its child object, so
					// the images the test watches are the ones the component switches.
					Boot.Set(speed, image, speedImages[speedImages.Count - 1].AddComponent<Image>());
				}
				pause = Child(l.Root, "PauseButton").AddComponent<PauseGameAction>();
				resume = Child(l.Root, "ResumeButton").AddComponent<ResumeGameAction>();
			});
			level.Tap(Names.MOVE_FORWARD);
			level.Tap(Names.MOVE_FORWARD);
			Vector3 end = TestLevel.Cell(0, 2);
			// Only the 1X image is on before any speed button is used.
			Assert.Equal(new[] { true, false, false }, speedImages.ConvertAll(i => i.activeSelf));

			int normal = FramesToRun(level, end);
			speed.TurnOn2XSpeed();
			Assert.Equal(new[] { false, true, false }, speedImages.ConvertAll(i => i.activeSelf));
			int fast = FramesToRun(level, end);
			speed.TurnOn3XSpeed();
			Assert.Equal(new[] { false, false, true }, speedImages.ConvertAll(i => i.activeSelf));
			int fastest = FramesToRun(level, end);
			// Each faster speed must need fewer than half the frames of the one below it. For
			// example, with normal = 120, fast must be under 60, and fastest must then be under
			// fast / 2.
			Assert.True(fast * 2 < normal && fastest * 2 < fast, normal + ", " + fast + ", " + fastest + " frames");

			speed.TurnOn1XSpeed();
			level.GameMaster.PressCommandButton();
			Engine.Step(10);
			// Pausing twice and then resuming once must still bring the time ratio back to 1, as
			// asserted after the resume.
			pause.ExecuteAction();
			pause.ExecuteAction();
			Vector3 held = level.Robot.transform.position;
			// Three seconds pass while paused: the robot must not move and the queue must stay
			// incomplete.
			Engine.RunSeconds(3);
			Assert.Equal(held, level.Robot.transform.position);
			Assert.False(level.Queue.IsComplete());
			resume.ExecuteAction();
			Assert.Equal(1f, Managers.TimeManager.GetTimeRatio());
			Assert.True(Engine.StepUntil(() => level.Queue.IsComplete(), 100));
			Near(end, level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnEnemyRobotRunsItsOwnListInLockStepAndNeitherRobotTakesACellBothHeadFor()
		{
			CompubotPlayer enemy = null;
			// The player starts at Cell(0, 0) and the enemy object is placed at Cell(2, 0), as
			// checked after loading.
			TestLevel level = TestLevel.Load(new[] { "S..", "...", "..." }, l =>
			{
				GameObject enemyObject = l.AddObject("EnemyRobot", 2, 0, 0);
				enemy = (Child(enemyObject, "Robot")).AddComponent<CompubotPlayer>();
				enemy.gameObject.AddComponent<SnapToGrid>();
				GameObject queueObject = Child(enemyObject, "Commands");
				EnemyRobot enemyRobot = enemyObject.AddComponent<EnemyRobot>();
				Boot.Set(enemyRobot, "mRobot", enemy);
				Boot.Set(enemyRobot, "mCommandQueue", queueObject.AddComponent<CommandQueue>());
				EnemyRobotController controller = queueObject.AddComponent<EnemyRobotController>();
				Boot.Set(controller, "mEnemyRobot", enemyRobot);
				// Both routes head for Cell(1, 1). The player goes forward to (0, 1), turns right
				// and tries (1, 1). The enemy goes forward to (2, 1), turns left and tries (1, 1).
				// The asserts below expect both robots to stop short of that cell.
				Boot.Set(controller, "mCommandList", new List<Names> { Names.MOVE_FORWARD, Names.TURN_LEFT, Names.MOVE_FORWARD });
			});
			// Index 1 shows the enemy is registered after the player in the shared player list.
			Assert.Same(enemy, level.GameMaster.PlayerList[1]);
			Near(TestLevel.Cell(2, 0), enemy.mCurrentPosition);
			foreach (Names command in new[] { Names.MOVE_FORWARD, Names.TURN_RIGHT, Names.MOVE_FORWARD })
			{
				level.Tap(command);
			}

			level.Play();
			// The enemy's first move must finish while the player's program runs, which shows both
			// lists advance together.
			Assert.True(Engine.StepUntil(() => enemy.mCurrentPosition == TestLevel.Cell(2, 1), 60));
			Assert.True(Engine.StepUntil(() => level.Queue.IsComplete(), 200));
			Near(Vector3.left, enemy.transform.forward);
			Near(TestLevel.Cell(2, 1), enemy.mCurrentPosition);
			Near(Vector3.right, level.Robot.transform.forward);
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			// Once playing stops, the enemy is expected back at its start cell and facing forward.
			Engine.RunSeconds(3);
			Assert.False(level.GameMaster.IsPlayingCommands);
			Near(TestLevel.Cell(2, 0), enemy.mCurrentPosition);
			Near(Vector3.forward, enemy.transform.forward);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void DebugKeysFreezeAndUnfreezeTheRobotsAndShowTheEndScreen()
		{
			GameObject endScreen = null;
			// Four cells and three MOVE_FORWARD taps. The EndScreen is created hidden under
			// Canvas, so the E key's effect shows in activeSelf.
			TestLevel level = TestLevel.Load(new[] { "S", ".", ".", "." }, l =>
			{
				endScreen = Child(l.Root.transform.Find("Canvas").gameObject, "EndScreen");
				endScreen.AddComponent<Image>();
				endScreen.SetActive(false);
			});
			for (int i = 0; i < 3; i++)
			{
				level.Tap(Names.MOVE_FORWARD);
			}
			level.GameMaster.PressCommandButton();
			Assert.True(Engine.StepUntil(() => level.Robot.mCurrentPosition == TestLevel.Cell(0, 1), 60));
			// F is pressed once the first move has landed on Cell(0, 1).
			Input.TapKey(KeyCode.F);
			Assert.True(Engine.StepUntil(() => level.Queue.CurCommandNum == 1, 60));
			Vector3 held = level.Robot.transform.position;
			Engine.Step(15);
			Near(held, level.Robot.transform.position);
			// After U the queue still completes, but the robot ends at Cell(0, 2) rather than
			// Cell(0, 3), so one move is expected not to land while frozen.
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Input.TapKey(KeyCode.U);
			Assert.True(Engine.StepUntil(() => level.Queue.IsComplete(), 200));
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);

			Input.TapKey(KeyCode.E);
			// One frame lets the key press take effect before the end screen is checked.
			Engine.Step();
			Assert.True(endScreen.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheHudShowsAMessageThenFadesItAndANewMessageReplacesTheShownOne()
		{
			TestGame.Boot();
			Text text = Managers.HUD.GenericText;
			Assert.False(text.gameObject.activeSelf);
			// The message is shown for 1 second. It appears after one frame at full alpha, is
			// fading by 1.5 s (alpha between 0.1 and 0.9) and is hidden by 2.1 s.
			Managers.HUD.ShowGenericMessage("Robot: Zip has been deleted", 1);
			Engine.Step();
			Assert.True(text.gameObject.activeSelf);
			Assert.Equal("Robot: Zip has been deleted", text.text);
			Assert.Equal(1f, text.color.a);
			Engine.RunSeconds(1.5f);
			Assert.InRange(text.color.a, 0.1f, 0.9f);
			Engine.RunSeconds(0.6f);
			Assert.False(text.gameObject.activeSelf);

			Managers.HUD.ShowGenericMessage("First", 1);
			Engine.RunSeconds(0.5f);
			// "Second" replaces "First" 0.5 s in. At 2.0 s it is still at full alpha, where
			// "First" would already be fading, so a new message restarts the timer.
			Managers.HUD.ShowGenericMessage("Second", 2);
			Engine.RunSeconds(1.5f);
			Assert.Equal("Second", text.text);
			Assert.Equal(1f, text.color.a);
			Engine.RunSeconds(2f);
			Assert.False(text.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
