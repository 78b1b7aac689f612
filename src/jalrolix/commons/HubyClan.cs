namespace quarefen.jalrolix.commons
{
    /// <summary>
    /// The three clans; the values are the server's clan ids (Utilisateur_guide_id), 0 meaning none.
    /// </summary>
    public enum HubyClan
    {
        blue = 1,
        red = 2,
        yellow = 3
    }
}
