namespace quarefen.logger
{
    /// <summary>
    /// Where editor and release logs go, as chosen in the KiloggerConfig asset.
    /// </summary>
    public enum LogRedirection
    {
        None,
        UnityConsole,
        Logger
    }
}
