/*
 * Hands out log4net loggers after configuring the root repository once per process with a
 * size-rolling file appender. The static configured flag is shared by all instances, so the first
 * GetLogger call fixes the root level: every level when debug is true, which is the default, or
 * Info and above otherwise. Log files go to an IXREBEX folder under local application data and are
 * named after the running executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Ixrebex.NativeClientCore.Logging
{
    public class LoggerFactory
    {
        /// <summary>
        /// Set once Configure has run. Later instances skip configuration, and their level has no
        /// effect.
        /// </summary>
        private static bool configured;
        private readonly Level level = Level.All;

        public LoggerFactory(bool debug = true)
        {
            if (!debug)
            {
                level = Level.Info;
            }
        }

        public ILog GetLogger(Type type)
        {
            AssertConfigured();
            return LogManager.GetLogger(type);
        }

        private void AssertConfigured()
        {
            if (!configured)
            {
                Configure();
            }
        }

        private void Configure()
        {
            var repository = (Hierarchy) LogManager.GetRepository();

            var appender = CreateRollingFileAppender();
            repository.Root.AddAppender(appender);

            repository.Root.Level = level;
            repository.Configured = true;

            configured = true;
        }

        private string GetLogFileName()
        {
            return Path.Combine(GetLogFolder().FullName, GetApplicationSpecificLogFileName());
        }

        private static DirectoryInfo GetLogFolder()
        {
            return CreateIfNotExists(GetLogFolderPath());
        }

        private static string GetApplicationSpecificLogFileName()
        {
            // An executable named host.exe, for example, gives host.log.
            var processName = Process.GetCurrentProcess().MainModule.FileName;
            return Path.GetFileNameWithoutExtension(processName) + ".log";
        }

        private static DirectoryInfo CreateIfNotExists(string logFolderPath)
        {
            var info = new DirectoryInfo(logFolderPath);
            if (!info.Exists)
            {
                info.Create();
            }
            return info;
        }

        private static string GetLogFolderPath()
        {
            var localApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(localApplicationDataPath, "IXREBEX");
        }

        private RollingFileAppender CreateRollingFileAppender()
        {
            var roller = new RollingFileAppender();
            roller.AppendToFile = true;
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;
            // Size rolling keeps the current file plus up to four backups of about 100KB each, so
            // roughly 500KB in all.
            roller.MaxSizeRollBackups = 4;
            roller.MaximumFileSize = "100KB";
            // With a static file name the current log always keeps the base name, and rolled files
            // get numeric suffixes.
            roller.StaticLogFileName = true;

            roller.Layout = CreatePatternLayout();

            roller.File = GetLogFileName();
            roller.ImmediateFlush = true;

            // log4net applies the settings above only after ActivateOptions, so this call must
            // come after them.
            roller.ActivateOptions();
            return roller;
        }

        private static PatternLayout CreatePatternLayout()
        {
            var patternLayout = new PatternLayout {ConversionPattern = "%date [%thread] %5level %logger - %message%newline"};
            patternLayout.ActivateOptions();
            return patternLayout;
        }
    }
}
