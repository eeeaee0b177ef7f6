using Commands;
using UnityEngine;
using Xunit;

namespace Compubot.Tests
{
	public class GameplayTests
	{
		[Fact]
		public void ATappedForwardMovesTheRobotOneCellOnPlay()
		{
			TestLevel level = TestLevel.Load();
			Assert.Equal(TestLevel.Cell(0, 0), level.Robot.mCurrentPosition);
			Vector3 start = level.Robot.transform.position;
			level.Tap(Names.MOVE_FORWARD);
			Assert.Equal(new[] { Names.MOVE_FORWARD }, level.Program);
			level.PlayToEnd();
			Assert.Equal(TestLevel.Cell(0, 1), level.Robot.mCurrentPosition);
			Assert.Equal(new Vector2(start.x, start.z + 1), new Vector2(level.Robot.transform.position.x, level.Robot.transform.position.z));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
