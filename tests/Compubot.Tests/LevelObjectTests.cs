/*
 * Builds small levels from rows of cells through TestLevel.Load and places obstacles and action
 * holders in its setup callback, filling their fields by name through Boot.Set. It then taps a
 * program of commands and steps the engine to check what each object does to the robot. Obstacle
 * gives each object its GameObject, yaw and mesh child; Trap and Laser add the further parts those
 * objects need, and Action hangs a level action on a child of its holder. PlayUntilDestroyed
 * registers a lose listener before it plays, then checks that the robot vanishes, the lose fires
 * once and the level resets. Every test checks that Engine.Exceptions is empty, directly or
 * through PlayUntilDestroyed.
 */
using System.Collections.Generic;
using Commands;
using UnityEngine;
using Xunit;
using Boot = Startup.Boot;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class LevelObjectTests
	{
		// An obstacle standing on the block of cell (x, z), turned by yaw degrees, with its mesh.
		static T Obstacle<T>(TestLevel level, int x, int z, float yaw = 0) where T : Obstacle
		{
			// The object stands at height 0 of cell (x, z) and is named after T's type, so several
			// obstacles of one type share a name.
			GameObject go = level.AddObject(typeof(T).Name, x, 0, z);
			go.transform.eulerAngles = new Vector3(0, yaw, 0);
			// The component is added after the transform is turned, so it already faces yaw when
			// it starts.
			T obstacle = go.AddComponent<T>();
			// mMeshObject is set by field name, so a renamed field fails only when the test runs.
			Boot.Set(obstacle, "mMeshObject", Child(obstacle, "Mesh"));
			return obstacle;
		}

		/// <summary>
		/// Adds T on a child of holder named after T, and points the field the action reads (for
		/// example targetBlock or mTargetObstacle) at target.
		/// </summary>
		static T Action<T>(Component holder, string field, object target) where T : BaseActionHolder
		{
			T action = (Child(holder, typeof(T).Name)).AddComponent<T>();
			Boot.Set(action, field, target);
			return action;
		}

		/// <summary>
		/// on sets the trap's starting mIsActivated; the ParticleOn and TrappedParticle children
		/// are later found by these names with transform.Find, so the names must match.
		/// </summary>
		static HardLightTrap Trap(TestLevel level, int x, int z, bool on)
		{
			HardLightTrap trap = Obstacle<HardLightTrap>(level, x, z);
			Boot.Set(trap, "mIsActivated", on);
			Boot.Set(trap, "mParticleOn", Child(trap, "ParticleOn"));
			Boot.Set(trap, "mTrappedPlayerParticle", Child(trap, "TrappedParticle"));
			return trap;
		}

		/// <summary>
		/// Taps each command in array order, building the robot's program before a play.
		/// </summary>
		static void Program(TestLevel level, params Names[] commands)
		{
			foreach (Names command in commands)
			{
				level.Tap(command);
			}
		}

		/// <summary>
		/// For fields that want a ParticleSystem rather than a bare GameObject, a new child named
		/// name carries one.
		/// </summary>
		static ParticleSystem Particle(Component parent, string name) { return Child(parent, name).AddComponent<ParticleSystem>(); }

		// Plays the program until the robot is destroyed and returns where it vanished. Its commands stop (the queue stays at
		// command number `running`), then the lose event and the level resets.
		static Vector3 PlayUntilDestroyed(TestLevel level, int running)
		{
			// commandAtLose stays -1 until the listener runs, so a lose that never comes cannot
			// pass as command 0.
			int loses = 0, commandAtLose = -1;
			// Registered before Play so the lose event cannot be missed; it samples the queue's
			// current command at that moment.
			level.GameMaster.RegisterLoseConditionListener(() => { loses++; commandAtLose = level.Queue.CurCommandNum; });
			level.Play();
			// Waits up to 300 frames for the robot's GameObject to go inactive; the position is
			// read at once, before the reset moves the robot back.
			Assert.True(Engine.StepUntil(() => !level.Robot.gameObject.activeSelf, 300));
			Vector3 vanished = level.Robot.transform.position;
			Assert.True(Engine.StepUntil(() => loses == 1, 200));
			Assert.Equal(running, commandAtLose);
			// One more second shows that no second lose fires during the reset, and that the robot
			// is active again with its saved and current positions equal.
			Engine.RunSeconds(1);
			Assert.Equal(1, loses);
			Assert.False(level.GameMaster.IsPlayingCommands);
			Assert.True(level.Robot.gameObject.activeSelf);
			Near(level.Robot.mSavedPosition, level.Robot.mCurrentPosition);
			Assert.Empty(Engine.Exceptions);
			return vanished;
		}

		/// <summary>
		/// Drops y, so (0.5, 0.5, 2.5) becomes (0.5, 0, 2.5) and the height a robot stands at
		/// doesn't matter.
		/// </summary>
		static Vector3 Flat(Component c) { return Vector3.Scale(c.transform.position, new Vector3(1, 0, 1)); }

		/// <summary>
		/// Floors x and z to the cell's corner: a robot vanishing at (0.5, 0.3, 1.2) gives (0, 0,
		/// 1), for comparison with TestLevel.Cell.
		/// </summary>
		static Vector3 CellOf(Vector3 position) { return new Vector3(Mathf.Floor(position.x), 0, Mathf.Floor(position.z)); }

		[Fact]
		public void AnActivateBlockLowersABlockTogglesAnObstacleAndEmptiesItsBatteryOncePerRoundUntilTheLevelResets()
		{
			ActivateBlock lever = null;
			LevelBlock raised = null;
			HardLightTrap trap = null;
			TestLevel level = TestLevel.Load(new[] { "S." }, l =>
			{
				// The lever is on cell (0, 1), the robot's first step; the block added next at (0,
				// 2) is raised to height 1.
				lever = l.AddBlock<ActivateBlock>(0, 0, 1);
				Boot.Set(lever, "mMyBlockType", LevelBlock.BlockType.ACTIVATEBLOCK_BATTERY);
				raised = l.AddBlock<LevelBlock>(0, 1, 2);
				trap = Trap(l, 1, 0, false);
				Boot.Set(lever, "triggerLevelActionList", new List<BaseActionHolder>
				{
					Action<LowerLevelBlockAction>(lever, "targetBlock", raised), Action<ToggleObstacleAction>(lever, "mTargetObstacle", trap)
				});
			});
			GameObject battery = lever.LevelBlockMesh.transform.Find("Battery").gameObject;
			GameObject trapOn = trap.transform.Find("ParticleOn").gameObject;
			Assert.True(battery.activeSelf);
			Assert.False(trapOn.activeSelf);
			// ACTIVATE comes twice in one run, and a second toggle would turn the trap back off,
			// so trapOn being on afterwards shows the lever acts once per round.
			Program(level, Names.MOVE_FORWARD, Names.ACTIVATE, Names.ACTIVATE, Names.MOVE_FORWARD);

			level.PlayToEnd();
			Assert.True(lever.IsActivated);
			// Lowered to height 0, the block's transform sits at y 0.5 and the robot can walk onto
			// its cell.
			Near(TestLevel.Cell(0, 2), raised.mCurrentPosition);
			Near(new Vector3(0.5f, 0.5f, 2.5f), raised.transform.position);
			Near(TestLevel.Cell(0, 2), level.Robot.mCurrentPosition);
			Assert.True(trapOn.activeSelf);
			Assert.False(battery.activeSelf);

			// Two seconds after the run, the level has reset on its own: the lever is off, the
			// block is back at height 1 (y 1.5), the trap is off and the battery shows again.
			Engine.RunSeconds(2);
			Assert.False(level.GameMaster.IsPlayingCommands);
			Assert.False(lever.IsActivated);
			Near(TestLevel.Cell(0, 2, 1), raised.mCurrentPosition);
			Near(new Vector3(0.5f, 1.5f, 2.5f), raised.transform.position);
			Assert.False(trapOn.activeSelf);
			Assert.True(battery.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void ACrusherCrushesTheRobotInItsCellOnlyOnItsTurn()
		{
			TestLevel level = TestLevel.Load(new[] { "S", ".", ".", "." }, l =>
			{
				Crusher crusher = Obstacle<Crusher>(l, 0, 1);
				// With an interval of 2, the three straight moves cross cell (0, 1) unharmed,
				// while the second program stays on that cell for two turns and is crushed with
				// the queue at command 2.
				Boot.Set(crusher, "mCommandWaitIntervals", 2);
				Boot.Set(crusher, "mParticleSystem", Particle(crusher, "Dust"));
				Boot.Set(crusher, "mCrusherParticleMesh", Child(crusher, "ParticleMesh"));
				Boot.Set(crusher, "mGroundImage", Child(crusher, "Ground").AddComponent<SpriteRenderer>());
				Boot.Set(crusher, "mGroundSprites", new List<Sprite> { Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero) });
			});
			Program(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			level.PlayToEnd();
			Near(TestLevel.Cell(0, 3), level.Robot.mCurrentPosition);
			// Lets the first run finish and the level settle before the reset and the second
			// program.
			Engine.RunSeconds(2);

			level.PressReset();
			Program(level, Names.MOVE_FORWARD, Names.TURN_LEFT, Names.TURN_RIGHT, Names.MOVE_FORWARD);
			Near(TestLevel.Cell(0, 1), CellOf(PlayUntilDestroyed(level, 2)));
		}

		[Fact]
		public void APusherPushesTheRobotBehindItOffTheGrid()
		{
			TestLevel level = TestLevel.Load(new[] { "S", "." }, l =>
			{
				Pusher pusher = Obstacle<Pusher>(l, 0, 1);
				// Each field gets a child named after the field without its leading m, e.g.
				// mPusherOn gives PusherOn; the particles below follow the same rule.
				foreach (string part in new[] { "mPusherOn", "mPusherOff", "mObjectToLaunch" })
				{
					Boot.Set(pusher, part, Child(pusher, part.Substring(1)));
				}
				foreach (string particle in new[] { "mFireParticle", "mChargeParticle", "mSteamParticle", "mBurstParticle" })
				{
					Boot.Set(pusher, particle, Particle(pusher, particle.Substring(1)));
				}
			});
			// Two left turns leave the robot on its start cell; the push then carries it to cell
			// (0, 3), beyond the grid's two rows, and the lose fires while command 0 runs.
			Program(level, Names.TURN_LEFT, Names.TURN_LEFT);
			Near(TestLevel.Cell(0, 3), CellOf(PlayUntilDestroyed(level, 0)));
			// Stopped while the push carries the robot on: it stays back at its start.
			level.Play();
			// z above 2 means the robot is already past the grid's last row, z 1, when the second
			// Play comes.
			Assert.True(Engine.StepUntil(() => level.Robot.transform.position.z > 2f, 100));
			level.Play();
			Engine.RunSeconds(3);
			Assert.True(level.Robot.gameObject.activeSelf);
			// Three seconds later the robot is active at its start cell's centre, (0.5, 0, 0.5)
			// with y dropped.
			Near(new Vector3(0.5f, 0, 0.5f), Flat(level.Robot));
		}

		// A laser emitter with its beam collider (which destroys a robot) and its bolt; returns the bolt.
		static DigitalRuby.LightningBolt.LightningBoltScript Laser(TestLevel l, int x, int z, float yaw)
		{
			LaserEmitter emitter = Obstacle<LaserEmitter>(l, x, z, yaw);
			GameObject beam = Child(emitter, "Beam");
			// The beam starts one unit above the emitter, and its thin 0.2 by 0.2 by 1 trigger box
			// lets the robot move into it so PlayerDestroyerCollider gets the contact.
			beam.transform.localPosition = new Vector3(0, 1, 0);
			BoxCollider collider = beam.AddComponent<BoxCollider>();
			collider.isTrigger = true;
			collider.size = new Vector3(0.2f, 0.2f, 1);
			Boot.Set(beam.AddComponent<PlayerDestroyerCollider>(), "mHitPlayerParticle", Particle(beam.transform, "Hit"));
			DigitalRuby.LightningBolt.LightningBoltScript bolt = Child(emitter, "Bolt").AddComponent<DigitalRuby.LightningBolt.LightningBoltScript>();
			// The bolt's start and end are child objects; the tests read EndObject's position to
			// see where the beam stops.
			bolt.StartObject = Child(bolt, "Start");
			bolt.EndObject = Child(bolt, "End");
			Boot.Set(emitter, "mLightningObject", bolt);
			Boot.Set(emitter, "mCollider", collider);
			Boot.Set(emitter, "mExtraLaserParticle", Particle(emitter, "Glow"));
			return bolt;
		}

		[Fact]
		public void ALaserBeamToTheNearestReceiverInLineDestroysTheRobotWalkingIntoIt()
		{
			DigitalRuby.LightningBolt.LightningBoltScript bolt = null, fromLeft = null;
			LaserReceiver nearest = null;
			TestLevel level = TestLevel.Load(new[] { ".S.", "...", "..." }, l =>
			{
				// Yaw 270 turns the emitter at (2, 1) toward -x, and yaw 90 turns the one at (-3,
				// 2) toward +x; all receivers are turned 90.
				bolt = Laser(l, 2, 1, 270);
				fromLeft = Laser(l, -3, 2, 90);
				Obstacle<LaserReceiver>(l, 0, 1, 90);
				nearest = Obstacle<LaserReceiver>(l, 1, 1, 90);
				Obstacle<LaserReceiver>(l, 1, 2, 90);
			});
			Program(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			Assert.True(bolt.gameObject.activeSelf);
			// In row 1 the receiver at x 1 is nearest the emitter at x 2, so the bolt ends in its
			// cell at (1.5, 0.5, 1.5) and the one at x 0 is passed over; in row 2 the first
			// receiver seen from x -3 is at x 1.
			Near(new Vector3(1.5f, 0.5f, 1.5f), bolt.EndObject.transform.position);
			Near(new Vector3(1.5f, 0.5f, 2.5f), fromLeft.EndObject.transform.position);
			Vector3 vanished = PlayUntilDestroyed(level, 0);
			// Starting at (1, 0), the robot vanishes while moving into cell (1, 1), where the beam
			// runs, during command 0.
			Assert.InRange(vanished.z, 0.9f, 1.5f);
			// The receiver it found moves up out of line: the beam goes on to the next one.
			nearest.ChangeLevelBlockPosition(Vector3.up);
			// With the x 1 receiver raised, the bolt ends at the receiver in cell (0, 1).
			Near(new Vector3(0.5f, 0.5f, 1.5f), bolt.EndObject.transform.position);
		}
	
		[Fact]
		public void MagnetsPullARobotInRangeInFrontOfThemToTheirFrontCellOneAfterAnotherAndCheckTheWin()
		{
			TestLevel level = TestLevel.Load(new[] { "S..", "...", ".W.", "..." }, l =>
			{
				// Turned 90, 180 and 270, the magnets at (1, 1), (0, 3) and (2, 2) face +x, -z and
				// -x. After one step to (0, 1), the robot is in front of the (0, 3) magnet, which
				// draws it to (0, 2). There it is in front of the (2, 2) magnet, which draws it to
				// (1, 2), the W cell, where the win is expected.
				foreach (Magnet magnet in new[] { Obstacle<Magnet>(l, 1, 1, 90), Obstacle<Magnet>(l, 0, 3, 180), Obstacle<Magnet>(l, 2, 2, 270) })
				{
					Boot.Set(magnet, "mParticleOn", Child(magnet, "ParticleOn"));
					Boot.Set(magnet, "mParticleSystemToSpawnOnPlayerObj", Child(magnet, "PullParticle"));
				}
			});
			level.Tap(Names.MOVE_FORWARD);
			// The level reloaded in the middle of a pull: the magnets of the new level still pull.
			level.Play();
			// z above 1.8 is past the centre of cell (0, 1), so a pull is under way when the level
			// reloads.
			Assert.True(Engine.StepUntil(() => level.Robot.transform.position.z > 1.8f, 300));
			Managers.LevelManager.ReloadLevel();
			// GameMaster can be null while the reload is under way, so it is checked before the
			// robot.
			Assert.True(Engine.StepUntil(() => level.GameMaster != null && level.Robot.gameObject.activeSelf, 300));
			Engine.RunSeconds(2);
			level.Tap(Names.MOVE_FORWARD);
			level.PlayToEnd();
			Assert.True(level.GameMaster.Victory);
			Near(TestLevel.Cell(1, 2), level.Robot.mCurrentPosition);
			Near(new Vector3(1.5f, 0, 2.5f), Flat(level.Robot));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AHardLightTrapFreezesTheRobotOnItAndClosesItsBlockUntilTheLevelResets()
		{
			HardLightTrap trap = null;
			TestLevel level = TestLevel.Load(new[] { "S", ".", "." }, l =>
			{
				trap = Trap(l, 0, 1, true);
				// The trapping sound is a one-second placeholder clip, played through an action
				// holder.
				PlayAudioClipActionHolder audio = (Child(trap, "TrapAudio")).AddComponent<PlayAudioClipActionHolder>();
				audio.ClipToPlay = AudioClip.CreatePlaceholder("Trapped", 1f);
				Boot.Set(trap, "mTrappingAudio", audio);
			});
			LevelBlock trapBlock = level.Grid.GetLevelBlockFromPosition(TestLevel.Cell(0, 1));
			Program(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			level.PlayToEnd();
			// Despite three MOVE_FORWARDs, the robot stays on the trap's cell (0, 1).
			Near(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Assert.True(trap.transform.Find("TrappedParticle").gameObject.activeSelf);
			Assert.False(trapBlock.IsWalkable);
			Engine.RunSeconds(2);
			// After two seconds the level has reset and the trap's block is open again.
			Assert.True(trapBlock.IsWalkable);
			// Turned off while it holds the robot: the robot goes free and the block opens.
			level.PlayToEnd();
			Assert.False(trapBlock.IsWalkable);
			trap.ToggleObstacle();
			Assert.True(trapBlock.IsWalkable);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ATeleporterSendsTheRobotToItsLinkedPadWhereItCarriesOn()
		{
			TestLevel level = TestLevel.Load(new[] { "S..", "...", "..." }, l =>
			{
				// The exit pad at (2, 2) is turned 180, so a robot arriving there faces -z.
				Teleporter from = Obstacle<Teleporter>(l, 0, 1), to = Obstacle<Teleporter>(l, 2, 2, 180);
				foreach (Teleporter pad in new[] { from, to })
				{
					// Each pad names the other as its link.
					Boot.Set(pad, "mLinkedTeleporter", pad == from ? to : from);
					Boot.Set(pad, "mTeleporterOnObject", Child(pad, "On"));
					Boot.Set(pad, "mTeleporterOffObject", Child(pad, "Off"));
				}
			});
			Program(level, Names.MOVE_FORWARD, Names.MOVE_FORWARD);
			level.PlayToEnd();
			// Step one enters the pad at (0, 1) and comes out at (2, 2) facing back; step two then
			// moves to (2, 1).
			Near(TestLevel.Cell(2, 1), level.Robot.mCurrentPosition);
			Near(Vector3.back, level.Robot.transform.forward);
			Near(new Vector3(2.5f, 0, 1.5f), Flat(level.Robot));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ATriggerActionRunsItsActionWhenTheRobotEntersItsCollider()
		{
			AudioClip chime = null;
			TestLevel level = TestLevel.Load(new[] { "S", "." }, l =>
			{
				// The zone is placed at (0, 1, 1) with a default-sized trigger box on the robot's
				// path.
				GameObject zone = l.AddObject("Zone", 0, 1, 1);
				zone.AddComponent<BoxCollider>().isTrigger = true;
				PlayAudioClipActionHolder audio = zone.AddComponent<PlayAudioClipActionHolder>();
				audio.ClipToPlay = chime = AudioClip.CreatePlaceholder("Chime", 1f);
				zone.AddComponent<TriggerAction>().actionToRun = audio;
			});
			level.Tap(Names.MOVE_FORWARD);
			// No audio source holds the chime before play, so a source found later comes from the
			// trigger.
			Assert.Null(Managers.AudioSource.GetAudioSource(chime, true));
			level.Play();
			Assert.True(Engine.StepUntil(() => Managers.AudioSource.GetAudioSource(chime, true) != null, 60));
			// The trigger fires while the robot is still moving, between z 0.5 and 1.5.
			Assert.InRange(level.Robot.transform.position.z, 0.5f, 1.5f);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AGridReplacerPutsTheEnvironmentsGridInPlaceOfItsPlane()
		{
			GameObject holder = null, plane = null;
			TestLevel level = TestLevel.Load(null, l =>
			{
				holder = Child(l.Root.transform, "GridHolder");
				plane = Child(holder.transform, "GridPlane");
				plane.transform.localPosition = new Vector3(1, 2, 3);
				// The first replacer has its plane; the second, under Unset, has none and only
				// logs an error.
				Boot.Set(holder.AddComponent<GridReplacer>(), "mGridPlane", plane);
				Child(l.Root.transform, "Unset").AddComponent<GridReplacer>();
			});
			// A destroyed Unity object compares equal to null through Unity's == but is not a null
			// reference, so Assert.Null would not see it gone.
			Assert.True(plane == null);
			Transform grid = holder.transform.GetChild(0);
			Assert.Equal(1, holder.transform.childCount);
			// The grid clone takes the plane's place as the holder's only child, at local zero
			// rather than the plane's (1, 2, 3).
			Assert.Equal("Grid(Clone)", grid.name);
			Near(Vector3.zero, grid.localPosition);
			Assert.Contains("Error: Cannot replace grid as mGridPlane is not set", Engine.Logs);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
