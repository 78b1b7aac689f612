namespace quarefen.jalrolix.commons.models
{
    public enum Rarity
    {
        Common,
        Rare,
        Legendary
    }
}
