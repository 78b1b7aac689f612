namespace quarefen.jalrolix.game.rules
{
    /// <summary>
    /// The three stacks of a player; the value is the stack's index in PlayerData.stacks.
    /// </summary>
    public enum DeltaStack
    {
        LeftStack = 0,
        MiddleStack = 1,
        RightStack = 2
    }
}
