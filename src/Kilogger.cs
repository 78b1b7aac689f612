/*
 * Gives static, level-filtered logging on top of Unity's console. The threshold comes from a
 * config asset that is loaded from Resources on first use, and LoadConfig can be called again to
 * reload it.
 */
using UnityEngine;

using quarefen.logger;

public static class Kilogger
{
    public const string CONFIG_FILE_NAME = "kilogger_config";
    public const string LOGGER_NAME = "kilogger";

    public static KiloggerConfig config;

    static Kilogger()
    {
        LoadConfig();
    }

    public static void LoadConfig()
    {
        config = Resources.Load<KiloggerConfig>(CONFIG_FILE_NAME);
    }

    /// <summary>
    /// Unity's object truth test treats a missing or destroyed asset as false, so without a config
    /// every level is enabled. Otherwise a level passes when the configured level is at or below
    /// it.
    /// </summary>
    public static bool IsDebugEnabled { get { return config ? (config.level <= LogLevel.DEBUG) : true; } }
    public static bool IsInfoEnabled { get { return config ? config.level <= LogLevel.INFO : true; } }
    public static bool IsWarnEnabled { get { return config ? config.level <= LogLevel.WARN : true; } }
    public static bool IsErrorEnabled { get { return config ? config.level <= LogLevel.ERROR : true; } }
    public static bool IsFatalEnabled { get { return config ? config.level <= LogLevel.FATAL : true; } }


    public static void Debug(object message)
    {
        if (IsDebugEnabled) UnityEngine.Debug.Log(message);
    }

    public static void Info(object message)
    {
        if (IsInfoEnabled) UnityEngine.Debug.Log(message);
    }

    public static void Warn(object message)
    {
        if (IsWarnEnabled) UnityEngine.Debug.LogWarning(message);
    }

    public static void Error(object message)
    {
        if (IsErrorEnabled) UnityEngine.Debug.LogError(message);
    }

    /// <summary>
    /// Fatal is written to the same error channel as Error.
    /// </summary>
    public static void Fatal(object message)
    {
        if (IsFatalEnabled) UnityEngine.Debug.LogError(message);
    }
}
