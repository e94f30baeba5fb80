/*
 * Stand-in for the members of the Gemstone libraries that HMIHost calls; it is not that library.
 * ConfigureGemstoneDefaults gives the defaults that the settings action registers, overridden by
 * the stored settings of the optional settings.ini beside the program.
 */
using Gemstone.Configuration.AppSettings;
using Microsoft.Extensions.Configuration;

namespace Gemstone.Configuration.AppSettings
{
    public interface IAppSettingsBuilder
    {
        void Add(string key, string defaultValue, string description);
    }
}

namespace Gemstone.Configuration
{
    public static class ConfigurationBuilderExtensions
    {
        private const string SettingsFileName = "settings.ini";

        private sealed class AppSettingsBuilder : IAppSettingsBuilder
        {
            public readonly Dictionary<string, string?> Defaults = new();

            public void Add(string key, string defaultValue, string description) => Defaults[key] = defaultValue;
        }

        public static IConfigurationBuilder ConfigureGemstoneDefaults(this IConfigurationBuilder builder, Action<IAppSettingsBuilder> configureAppSettings)
        {
            AppSettingsBuilder appSettings = new();
            configureAppSettings(appSettings);

            return builder
                .AddInMemoryCollection(appSettings.Defaults)
                .AddIniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName), optional: true);
        }
    }
}

namespace Gemstone.ActionExtensions
{
    public static class ActionExtensions
    {
        /// <summary>Runs the action once on a pool thread after the delay.</summary>
        public static void DelayAndExecute(this Action action, int delay) => Task.Delay(delay).ContinueWith(_ => action());
    }
}

namespace Gemstone.StringExtensions
{
    public static class StringExtensions
    {
        public static string ToNonNullNorWhiteSpace(this string? value, string nonNullNorWhiteSpaceValue) =>
            string.IsNullOrWhiteSpace(value) ? nonNullNorWhiteSpaceValue : value!;
    }
}
