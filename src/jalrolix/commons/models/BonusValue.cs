namespace quarefen.jalrolix.commons.models
{
    /// <summary>
    /// The attack a bonus adds; the value is the number added.
    /// </summary>
    public enum BonusValue
    {
        none = 0,
        plus1 = 1,
        plus2 = 2,
        plus4 = 4
    }
}
