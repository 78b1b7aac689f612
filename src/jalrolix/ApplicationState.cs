namespace quarefen.jalrolix
{
    /// <summary>
    /// The states of ApplicationManager; each name matches its X_EnterState handler.
    /// </summary>
    public enum ApplicationState
    {
        Startup,
        Login,
        Initiation,
        DataRetrieve,
        DemoDataRetrieve,
        Menu,
        Game,
        Deck
    }
}
