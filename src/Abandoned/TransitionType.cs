namespace Abandoned
{
    /// <summary>
    /// Left, Right, Top and Bottom are grid moves; Teleportation, Back and Instant go to a named room.
    /// </summary>
    public enum TransitionType
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Teleportation,
        Back,
        Instant
    }
}
