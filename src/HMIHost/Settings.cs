using Gemstone.Configuration;
using Gemstone.Configuration.AppSettings;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using static Gemstone.StringExtensions.StringExtensions;

namespace HMIHost;

/// <summary>
/// Reads the host's address and window title from the Main configuration section, falling back to
/// built-in defaults. Program feeds the two static members to the configuration builder.
/// ConfigureAppSettings registers the keys with their defaults and descriptions, and SwitchMappings
/// lets command-line switches override Main:SourceURL, which therefore wins over stored settings.
/// </summary>
public class Settings
{
    public const string MainSection = "Main";
    /// <summary>
    /// Used when neither the settings nor the command line supply Main:SourceURL.
    /// </summary>
    public const string DefaultSourceURL = "http://localhost:8180/grafana/d/a709cbd0-bd17-401e-bcc3-c87af862fe61/wadc?orgId=1&kiosk";
    public const string DefaultTitle = "WADC - Defence HMI";

    /// <summary>
    /// Defines the URL to navigate to.
    /// </summary>
    /// <remarks>
    /// Defaults to "http://localhost:8180/grafana/d/a709cbd0-bd17-401e-bcc3-c87af862fe61/wadc?orgId=1&kiosk".<br/>
    /// Can be overridden by specifying "-url=value" on command line.
    /// </remarks>
    public string SourceURL { get; set; }

    /// <summary>
    /// Defines the title for the MDI parent window.
    /// </summary>
    /// <remarks>
    /// Defaults to "WADC - Defence HMI".<br/>
    /// </remarks>
    public string Title { get; set; }

    /// <summary>
    /// Reads both values once; later changes to the configuration are not reflected in these
    /// properties.
    /// </summary>
    public Settings(IConfiguration configuration)
    {
        Configuration = configuration;

        // Load settings from the configuration
        IConfigurationSection mainSection = Configuration.GetSection(MainSection);

        // The default is used when the key is absent or holds only whitespace.
        SourceURL = mainSection["SourceURL"].ToNonNullNorWhiteSpace(DefaultSourceURL);
        Title = mainSection["Title"].ToNonNullNorWhiteSpace(DefaultTitle);
    }

    /// <summary>
    /// The complete configuration this instance was built from, kept alongside the two parsed
    /// values.
    /// </summary>
    public IConfiguration Configuration { get; }

    /// <summary>
    /// Configures application settings.
    /// </summary>
    /// <param name="builder"><typeparamref name="IAppSettingsBuilder"/>.</param>
    public static void ConfigureAppSettings(IAppSettingsBuilder builder)
    {
        // The keys are colon paths into the same Main section that the constructor reads, so the
        // names must stay in step.
        builder.Add("Main:SourceURL", DefaultSourceURL, "Defines the source URL for the HMI host application.");
        builder.Add("Main:Title", DefaultTitle, "Defines the title for the HMI host application.");
    }

    // Make sure any command line switch mappings from the configuration are added via the IConfiguration.AddCommandLine() extension function
    /// <summary>
    /// Gets key/value pairs of command line switch mappings from the configuration.
    /// </summary>
    public static Dictionary<string, string> SwitchMappings => new()
    {
        { "--SourceURL", "Main:SourceURL" },
        { "-url", "Main:SourceURL" },
    };
}
