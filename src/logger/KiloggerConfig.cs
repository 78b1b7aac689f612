/*
 * Asset that holds the logger settings. Its default file name matches the name Kilogger loads from
 * Resources, and Kilogger here reads only level.
 */
using UnityEngine;

namespace quarefen.logger
{
    [CreateAssetMenu(menuName = "quarefen/loggerconfig", fileName = Kilogger.CONFIG_FILE_NAME)]
    public class KiloggerConfig : ScriptableObject
    {
        [Header("Editor")]
        public LogRedirection       editorLogsRedirection;
		public string               editorLayout = "%class.%method:%line %message";

        [Header("Logger")]
        public LogLevel		        level;

        [Header("Appenders")]
        [Header("ConsoleAppender")]
        public bool                 consoleAppender;

        [Header("Unity Debug Appender")]
        public LogRedirection       releaseLogsRedirection;

        [Header("File Appender")]
        public bool                 fileAppender;

        [Header("Rolling File Appender")]
        public bool                 rollingFileAppender;

        [Header("File configuration")]
        public bool                 overrideConfigByXML;
		/// <summary>
		/// In pattern-layout syntax, %-5level pads the level name, left-aligned, to five
		/// characters.
		/// </summary>
		public string               layout = "%date [%-5level] %logger - %message%newline";
		public string               filePath = "output_file.log";
		public string               rollingFilePath = "output_rolling_file.log";
		public TextAsset            XMLConfigFile;
    }
}
