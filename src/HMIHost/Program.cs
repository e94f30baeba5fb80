/*
 * Builds configuration from Gemstone defaults plus command-line switches and creates the main form
 * with those settings. It then runs the splash screen's message loop on a background thread and,
 * after a pause, the main form's loop on this STA thread. Both forms are static fields so that
 * each can reach the other across threads.
 */
using Gemstone.Configuration;
using Microsoft.Extensions.Configuration;

namespace HMIHost;

static class Program
{
    public static SplashScreen SplashScreen = new();
    public static MainForm? MainForm = null;

    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();

        IConfiguration configuration = new ConfigurationBuilder()
            .ConfigureGemstoneDefaults(Settings.ConfigureAppSettings)
            .AddCommandLine(args, Settings.SwitchMappings)
            .Build();

        MainForm = new MainForm
        {
            Settings = new Settings(configuration)
        };

        // As a background thread it cannot keep the process alive once the main form's loop ends.
        Thread splashThread = new(() => Application.Run(SplashScreen))
        {
            IsBackground = true
        };

        splashThread.Start();

        Thread.Sleep(2000); // To ensure the splash screen starting behind the UI is not an issue
        Application.Run(MainForm);
    }
}
