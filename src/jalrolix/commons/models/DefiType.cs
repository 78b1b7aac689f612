namespace quarefen.jalrolix.commons.models
{
    /// <summary>
    /// What a challenge targets: a card front (woky), a bonus, or a clan (famille).
    /// </summary>
    public enum DefiType
    {
        Woky,
        Bonus,
        Clan
    }
}
