namespace quarefen.jalrolix.main.ui
{
    /// <summary>
    /// The main menu's sections in tab order, left to right; MainMenuState compares them to pick
    /// the side a section slides out to.
    /// </summary>
    public enum MenuSection
    {
        Delta,
        Recon,
        Play,
        Quests,
        Shop
    }
}
