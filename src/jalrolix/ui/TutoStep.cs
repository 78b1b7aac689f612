namespace quarefen.jalrolix.ui
{
    /// <summary>
    /// The tutorial's card presentation steps, shown by TutoView.DeltaStep in this order.
    /// </summary>
    public enum TutoStep
    {
        ShowDelta,
        ShowColorArrows,
        ShowAttackArrows,
        ShowDeltaBack,
        HideDelta
    }
}
