namespace Commands
{
    // The commands a robot can be programmed with.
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
