namespace Run
{
    /// <summary>
    /// Where the race stands: counting down, running, or back in the lobby.
    /// </summary>
    public enum GameState
    {
        CountDown,
        GameStarted,
        Lobby
    }

    /// <summary>
    /// Which animation a runner plays. Values up to Cheer index Player's idle animations; the
    /// first three are the random idles.
    /// </summary>
    public enum AvatarState
    {
        Idle1,
        Idle2,
        Idle3,
        Idle4,
        Cheer,
        Running
    }
}
