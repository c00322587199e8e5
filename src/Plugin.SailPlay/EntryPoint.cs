/*
 * Runs when the host loads the plugin and undoes that work in Dispose. The constructor sets up the
 * Serilog logger, which sends to Sentry and to the host log. It then initializes the SailPlay
 * context and ViewSession, and starts SailPlay.Main, handing it the stack of disposables that
 * Dispose later empties. Dispose works in roughly reverse order: it stops Main, releases the
 * stack, shuts down ViewSession and closes the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        public EntryPoint()
        {
            // The stack is created before the try, so Dispose can always drain it, even when
            // startup throws partway through.
            subscriptions = new Stack<IDisposable>();
            try
            {
                // Logger setup queries the host terminal and restaurant for tags, so a host
                // failure there skips every later startup step.
                InitializeComponents();

                ViewSession.Initialize();

                SailPlay.Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);

                // At Warning level this line passes Sentry's minimum event level, so it is sent as
                // an event and not only kept as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName,  Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Startup exceptions are only written to the host log and not rethrown, so the
                // plugin stays loaded and Dispose may run on parts that never started.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    // Information and above are kept as breadcrumbs, while only Warning and above
                    // are sent as Sentry events.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Tags are read once, when the logger is built, so they keep these values for the logger's
        /// lifetime.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            var terminal = Resto.Front.Api.PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = Resto.Front.Api.PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        /// Popped last-in first-out, so whatever was pushed last is released first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Each shutdown step has its own try, so a failure in one step does not skip the later
        /// ones.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Here and in the loop below, InvalidComObjectException is swallowed without
                // logging, and other errors are logged before shutdown goes on.
                SailPlay.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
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

            // After CloseAndFlush the static Serilog logger no longer writes anywhere, so the last
            // message goes straight to the host log.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
