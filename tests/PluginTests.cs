/*
 * Drives EntryPoint against a recording host log and a fake host operation service, which the
 * constructor puts into Resto.Front.Api.PluginContext; xUnit builds a new instance for each test.
 * The tests check the start and stop log order, that a host call failing during start is logged
 * rather than thrown, how IikoSink maps Serilog levels onto the host log methods, and that a
 * Serilog warning reaches Sentry tagged with the host's terminal and group names.
 */
using System;
using System.Collections.Generic;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Sentry;
using Serilog;
using Xunit;

namespace Tests
{
    // one class: Serilog's Log and the Sentry SDK are global, so these tests must not run side by side
    public class PluginTests
    {
        private readonly RecordingLog log = new RecordingLog();
        private readonly HostOperations operations = new HostOperations();

        public PluginTests()
        {
            PluginContext.Log = log;
            PluginContext.Operations = operations;
        }

        [Fact]
        public void StartAndStopLogInOrder()
        {
            // Constructing the plugin starts it and Dispose stops it, so the expected lines fix
            // that order, with SailPlay's stop line before the plugin's own. Serilog renders
            // string values in double quotes, which is why the expected text has escaped quotes.
            new EntryPoint().Dispose();

            Assert.Collection(
                log.Lines,
                line => Assert.Equal("Info SailPlay run project:\"iiko-sailplay\", version:\"10.12.18\", env:\"dev\", terminal:\"Bar 1\"", line),
                line => Assert.StartsWith("Warn Start project:\"iiko-sailplay\"", line),
                line => Assert.Equal("Info SailPlay stopped.", line),
                line => Assert.Equal("Info Plugin stopped.", line)
            );
        }

        [Fact]
        public void FailedStartIsLoggedAndHostGoesOn()
        {
            // Makes GetHostTerminal throw, so the start fails when it asks for the terminal.
            // RecordingLog then writes the exception's message and type name, giving "terminal
            // unavailable InvalidOperationException".
            operations.Fails = true;

            // There is no Dispose here: the constructor has to catch the failure itself, or the
            // test would throw on this line.
            new EntryPoint();

            Assert.Equal(new[] { "Error terminal unavailable InvalidOperationException" }, log.Lines);
        }

        [Fact]
        public void SerilogEventsReachHostLogAtTheirLevel()
        {
            var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.IikoSink().CreateLogger();

            logger.Error(new TimeoutException(), "failed");
            logger.Error("error");
            logger.Information("info");
            logger.Debug("debug");

            // Debug has no host method of its own and comes out as Warn. An attached exception
            // adds its type name after the message, so the first call gives "Error failed
            // TimeoutException".
            Assert.Equal(new[] { "Error failed TimeoutException", "Error error", "Info info", "Warn debug" }, log.Lines);
        }

        [Fact]
        public void WarningReachesSentryWithHostTags()
        {
            var plugin = new EntryPoint();
            var events = new List<SentryEvent>();
            // The processor records each event before it is sent, so the test can read what Sentry
            // would deliver.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { events.Add(e); return e; }));

            Log.Warning("low balance");
            plugin.Dispose();

            var sent = Assert.Single(events);
            Assert.Equal("low balance", sent.Message?.Message);
            Assert.Equal(SentryLevel.Warning, sent.Level);
            // The expected tags are the names the fake HostOperations returns, so they show that
            // the plugin read them from the host.
            Assert.Equal("Bar 1", sent.Tags["TerminalName"]);
            Assert.Equal("Hall", sent.Tags["TerminalsGroupName"]);
        }

        /// <summary>
        /// Prefixes each line with the word for the method that was called, which is the form the
        /// assertions compare against.
        /// </summary>
        private class RecordingLog : ILog
        {
            public List<string> Lines { get; } = new List<string>();

            public void Info(string message) => Lines.Add("Info " + message);
            public void Warn(string message) => Lines.Add("Warn " + message);
            public void Error(string message) => Lines.Add("Error " + message);
            public void Error(string message, Exception exception) => Lines.Add("Error " + message + " " + exception.GetType().Name);
        }

        private class HostOperations : IOperationService
        {
            public bool Fails { get; set; }

            /// <summary>
            /// Only the terminal lookup can fail. Fails stays false unless a test sets it, because
            /// each test gets a new instance.
            /// </summary>
            public Terminal GetHostTerminal() => Fails ? throw new InvalidOperationException("terminal unavailable") : new Terminal { Name = "Bar 1" };
            public TerminalsGroup GetHostTerminalsGroup() => new TerminalsGroup { Name = "Hall" };
            public Restaurant GetHostRestaurant() => new Restaurant { Name = "Cafe" };
        }
    }
}
