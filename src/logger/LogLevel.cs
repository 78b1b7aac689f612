namespace quarefen.logger
{
    /// <summary>
    /// Ordered from the most verbose; a message passes when the configured level is at or below
    /// its own.
    /// </summary>
    public enum LogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }
}
