namespace quarefen.jalrolix.game.core
{
    /// <summary>
    /// The states of GameManager; each name matches its X_EnterState handler where it has one.
    /// </summary>
    public enum GameManagerState
    {
        SetupGame,
        Attack,
        Bonus,
        GameOver,
        Error
    }
}
