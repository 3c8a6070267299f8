namespace Abandoned
{
    /// <summary>
    /// The sound a transition plays, looked up in AudioRepository.
    /// </summary>
    public enum TransitionAudio
    {
        None,
        Footsteps,
        Teleportation,
        WalkIn,
        WalkOut,
        Other
    }
}
