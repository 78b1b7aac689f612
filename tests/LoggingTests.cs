/*
 * Checks the logger's level filter and the bridge that forwards engine log messages to it. The
 * first test reads the level from the loaded config and then raises the threshold in place. The
 * second test captures console output while registering the bridge twice, logging, unregistering
 * and logging again.
 */
using System;
using System.IO;
using System.Linq;
using quarefen.logger;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoggingTests : EngineTest
    {
        [Fact]
        public void The_config_asset_level_filters_messages()
        {
            Kilogger.LoadConfig();
            Assert.Equal(LogLevel.INFO, Kilogger.config.level);
            Kilogger.Debug("debug message");
            Kilogger.Info("info message");
            Assert.DoesNotContain("debug message", log);
            Assert.Contains("info message", log);

            // With the level set to ERROR, WARN is dropped but FATAL still passes.
            Kilogger.config.level = LogLevel.ERROR;
            Kilogger.Warn("warn message");
            Kilogger.Fatal("fatal message");
            Assert.DoesNotContain("warn message", log);
            Assert.Contains("fatal message", log);
        }

        [Fact]
        public void Engine_logs_are_redirected_once_and_filtered_by_level()
        {
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            // Console output goes to a StringWriter and is restored in finally, so a failing call
            // cannot leave the console redirected.
            Console.SetOut(console);
            try
            {
                UnityLogToLog4Net.Register();
                UnityLogToLog4Net.Register();
                Debug.LogWarning("engine warning");
                Debug.Log("engine message");
                UnityLogToLog4Net.UnRegister();
                Debug.LogWarning("engine warning");
            }
            finally { Console.SetOut(previous); }
            // Splits the captured text into non-empty lines so that the counts match whole lines.
            string[] lines = console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // These counts fix how many console lines the two warnings produce in total, across
            // registration and after unregistering, and that the plain message produces one.
            Assert.Equal(3, lines.Count(l => l == "WARNING: engine warning"));
            Assert.Equal(1, lines.Count(l => l == "engine message"));
        }
    }
}
