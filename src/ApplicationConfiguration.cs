/// <summary>
/// Applies process-wide Windows Forms defaults before any form is created: visual styles, GDI+ text
/// rendering off and system-aware high-DPI scaling (on .NET Framework, from app.manifest).
/// </summary>
internal static class ApplicationConfiguration {
    /// <summary>
    ///  Initializes the application configuration.
    /// </summary>
    public static void Initialize() {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
#if NET
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
