using Gemstone.Configuration;
using Microsoft.Extensions.Configuration;

namespace HMIHost.Tests;

public sealed class SettingsTests : IDisposable
{
    private static readonly string s_storedSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.ini");

    public void Dispose() => File.Delete(s_storedSettings);

    /// <summary>The configuration and settings as Program builds them.</summary>
    private static Settings Load(params string[] args) => new(new ConfigurationBuilder()
        .ConfigureGemstoneDefaults(Settings.ConfigureAppSettings)
        .AddCommandLine(args, Settings.SwitchMappings)
        .Build());

    [Fact]
    public void StoredSettingsOverrideTheDefaults_WhitespaceFallsBack()
    {
        Settings defaults = Load();
        Assert.Equal(Settings.DefaultSourceURL, defaults.SourceURL);
        Assert.Equal(Settings.DefaultTitle, defaults.Title);

        File.WriteAllText(s_storedSettings, "[Main]\nSourceURL=http://stored/hmi\nTitle=\"   \"\n");
        Settings stored = Load();
        Assert.Equal("http://stored/hmi", stored.SourceURL);
        Assert.Equal(Settings.DefaultTitle, stored.Title);
    }

    [Theory]
    [InlineData("-url")]
    [InlineData("--SourceURL")]
    public void SwitchOverridesTheStoredSourceURL(string name)
    {
        File.WriteAllText(s_storedSettings, "[Main]\nSourceURL=http://stored/hmi\nTitle=Stored\n");
        Settings settings = Load($"{name}=http://switch/hmi");
        Assert.Equal("http://switch/hmi", settings.SourceURL);
        Assert.Equal("Stored", settings.Title);
    }
}
