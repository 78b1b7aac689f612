namespace quarefen.jalrolix.game.rules
{
    /// <summary>
    /// Where a game stands for the rules engine: which event it accepts next.
    /// </summary>
    public enum GameState
    {
        Setup,
        WaitColorSelectionInput,
        Attack,
        WaitAnyColorBonusInput,
        WaitReviveBonusInput,
        GameOver
    }
}
