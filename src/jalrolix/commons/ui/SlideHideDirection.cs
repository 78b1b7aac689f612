namespace quarefen.jalrolix.commons.ui
{
    /// <summary>
    /// The side a panel slides out to when it hides.
    /// </summary>
    public enum SlideHideDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
