/*
 * Names the robot command kinds that RobotCommand reports through CommandType.
 */
namespace Commands
{
    public enum Names
    {
        MOVE_FORWARD,
        TURN_LEFT,
        TURN_RIGHT,
        ACTIVATE,
        JUMP,
        FUNCTION
    }
}
