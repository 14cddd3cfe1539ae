namespace JaltaBex.PHGame
{
    /// <summary>
    /// Which menu the UIGameOver layer shows.
    /// </summary>
    public enum UIType
    {
        Pause,
        GameOver,
        Mode
    }
}
