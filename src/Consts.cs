/*
 * Fixed settings read by EntryPoint: the license module id for its attribute, the Sentry target,
 * and the project, source and release values attached to log events and Sentry.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/SENTRY_PROJECT_ID";
        public const string ElkUrl = "https://elk.logging.example";
        public const string ReleaseVersion = "10.12.18";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
