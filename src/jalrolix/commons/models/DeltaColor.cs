namespace quarefen.jalrolix.commons.models
{
    /// <summary>
    /// A card colour; None is the absence of one.
    /// </summary>
    public enum DeltaColor
    {
        None = 0,
        Blue = 1,
        Red = 2,
        Yellow = 3
    }
}
