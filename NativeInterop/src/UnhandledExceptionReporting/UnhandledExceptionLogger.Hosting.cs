/*
 * The hosted-service part of UnhandledExceptionLogger. Start hooks the process-wide
 * unhandled-exception event and stop unhooks it, so reports are logged only while the host runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LogLevel = VCLib.Common.Logging.LogLevel;

namespace UnhandledExceptionReporting
{
    public partial class UnhandledExceptionLogger
    {
        public UnhandledExceptionLogger(ILogger<UnhandledExceptionLogger> logger)
        {
            this.logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Subscribes on the AppDomain, so exceptions from any thread reach
            // OnUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            logger.LogInformation("Unhandled exception logging started");
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes one line to standard output: time, level, category and message.
        /// </summary>
        public static void LogToStdOut(string message, string category, LogLevel level)
        {
            // The time is local, in the round-trip "O" format. The level is the VCLib LogLevel,
            // not the Microsoft one.
            Console.Out.WriteLine($"{DateTime.Now:O} [{level}] {category}: {message}");
        }
    }
}
