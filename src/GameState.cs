namespace PriroTia.Common
{
    /// <summary>
    /// The state a game reports; any state but Ready keeps effects from running.
    /// </summary>
    public enum GameState
    {
        Unknown,
        Ready,
        Error,
        Unmodded,
        WrongVersion,
        NotFocused,
        Loading,
        Paused,
        WrongMode,
        SafeArea,
        UntimedArea,
        Cutscene,
        BadPlayerState,
        Menu,
        Map,
        InCombat,
        NotInCombat
    }
}
