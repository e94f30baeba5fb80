using System.Reflection;
using System.Runtime.InteropServices;

namespace HMIHost.Tests;

public class SplashScreenTests
{
    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(string? name);

    [DllImport("libX11.so.6")]
    private static extern int XGetInputFocus(IntPtr display, out IntPtr focus, out int revertTo);

    [DllImport("libX11.so.6")]
    private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

    [DllImport("libX11.so.6")]
    private static extern int XFree(IntPtr data);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    /// <summary>Whether the X input focus is on the window or on one of its ancestors.</summary>
    private static bool HasInputFocus(IntPtr window)
    {
        IntPtr display = XOpenDisplay(null);
        XGetInputFocus(display, out IntPtr focus, out _);

        while (window != focus && XQueryTree(display, window, out IntPtr root, out IntPtr parent, out IntPtr children, out _) != 0)
        {
            XFree(children);
            window = parent == root ? IntPtr.Zero : parent;
        }

        XCloseDisplay(display);
        return window == focus;
    }

    [Theory]
    [InlineData(TestHost.LoginPath, 4000, 4800)] // the login page closes it early, deferred until 4 s
    [InlineData("dashboard", 5000, 5800)] // else its own timer closes it at 5 s
    public void ClosesBetween4And5Seconds_ThenTheMainWindowHasTheInputFocus(string sourcePath, int least, int most)
    {
        using TestHost host = new(sourcePath);
        DateTime closed = default;
        host.Splash.FormClosed += (_, _) => closed = DateTime.UtcNow;
        TestHost.Wait(() => closed != default);

        DateTime loaded = (DateTime)typeof(SplashScreen).GetField("m_startTime", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(host.Splash)!;
        Assert.InRange((closed - loaded).TotalMilliseconds, least, most);

        IntPtr mainWindow = host.OnUI(() => host.Form.Handle);
        TestHost.Wait(() => HasInputFocus(mainWindow));
    }
}
