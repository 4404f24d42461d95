// Stand-in for the Sentry.Serilog package, which no registry here serves: a Serilog sink that hands on to the Sentry SDK.
using System;
using Sentry;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>
        /// Both levels default to Verbose here when left unset, so every log event becomes both an
        /// event and a breadcrumb; the Sentry.Serilog package defaults them to Information and
        /// Error.
        /// </summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options, IDisposable sdk)
        {
            _options = options;
            _sdk = sdk;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var (eventLevel, breadcrumbLevel) = logEvent.Level switch
            {
                LogEventLevel.Fatal => (SentryLevel.Fatal, BreadcrumbLevel.Fatal),
                LogEventLevel.Error => (SentryLevel.Error, BreadcrumbLevel.Error),
                LogEventLevel.Warning => (SentryLevel.Warning, BreadcrumbLevel.Warning),
                LogEventLevel.Information => (SentryLevel.Info, BreadcrumbLevel.Info),
                _ => (SentryLevel.Debug, BreadcrumbLevel.Debug)
            };

            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = eventLevel });
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(message, level: breadcrumbLevel);
            }
        }

        public void Dispose()
        {
            _sdk.Dispose();
        }
    }
}

namespace Serilog
{
    using Sentry.Serilog;

    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(
            this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }
    }
}
