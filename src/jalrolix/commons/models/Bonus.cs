namespace quarefen.jalrolix.commons.models
{
    /// <summary>
    /// The bonus a card's back carries; the rules engine resolves each kind.
    /// </summary>
    public enum Bonus
    {
        None,
        AtqPlus,
        AtqPlusColor,
        ChangeColor,
        AtqedByAny,
        AtqAny,
        AnyColor,
        Revive,
        Bomb,
        Start
    }
}
