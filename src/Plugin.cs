/*
 * Plugin entry point that the host loads and disposes. Construction first builds the global
 * Serilog logger, which writes to both Sentry and the host log. It then initializes SailPlay's
 * context and ViewSession, and starts SailPlay.Main, which fills the shared subscriptions stack.
 * Dispose runs the reverse path: it stops SailPlay, empties the stack, shuts down ViewSession and
 * flushes the logger.
 */
using Awesome.Iiko.ViewSession;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Organization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Plugin.Extensions;
using Sentry.Serilog;
using Serilog;

#nullable enable
namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Filled by SailPlay.Main.Run and emptied only in Dispose, which pops the entries so the
        /// newest are released first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;


        /// <summary>
        /// The logger is built before anything else so later steps can log. A failure at any step
        /// is written to the host log rather than thrown, so the plugin still loads, and any steps
        /// after the failure do not run.
        /// </summary>
        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            try
            {
                InitializeComponents();

                ViewSession.Initialize();
                SailPlay.Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
                
                Log.Warning(
                    "Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType
                );
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        /// <summary>
        /// Sentry records Information and above as breadcrumbs, keeping up to 200. Only Warning and
        /// above are sent as events, which is why the start message is logged as a warning. Because
        /// no minimum level is set, Serilog's default of Information also applies to the host sink.
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(
                    item =>
                    {
                        item.Dsn = Consts.SentryDsn;
                        item.SendDefaultPii = true;
                        item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                        item.MaxBreadcrumbs = 200;
                        item.Environment = Consts.ReleaseType;
                        item.Release = Consts.ReleaseVersion;
                        item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                        item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                        
                        AddIikoTags(item);
                    }
                )
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Each tag is read once, when the logger is built. If the host returns no terminal, group
        /// or restaurant, the matching tags get null values.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal?.Name);

            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            item.DefaultTags.Add("TerminalsGroupId", terminalsGroup?.Id.ToString());
            item.DefaultTags.Add("TerminalsGroupName", terminalsGroup?.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();

            item.DefaultTags.Add("RestaurantName", restaurant?.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            item.DefaultTags.Add("CompanyName", restaurant?.CompanyName);
            item.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        /// <summary>
        /// Errors are logged and swallowed at every step, so one failure does not stop the later
        /// cleanup.
        /// </summary>
        public void Dispose()
        {
            try
            {
                SailPlay.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
                // can be thrown when resto closes
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            // Each entry is disposed in its own try, so a throwing subscription does not leave the
            // remaining ones undisposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    // can be thrown when resto closes
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Sends any Sentry events still pending before the plugin unloads. After this point
            // Serilog is closed, so the final message goes straight to the host log.
            Log.CloseAndFlush();
            
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
