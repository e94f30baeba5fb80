using static HMIHost.Tests.TestHost;

namespace HMIHost.Tests;

public class MainFormTests
{
    private static readonly Color Green = Color.FromArgb(0, 160, 0), Red = Color.FromArgb(200, 0, 0);
    private static readonly Color Grey = Color.FromArgb(160, 160, 160), Dark = Color.FromArgb(48, 48, 48);

    /// <summary>The tooltip and image colour of a menu item.</summary>
    private static (string, int) Look(TestHost host, string menuItem) => host.OnUI(() =>
    {
        ToolStripMenuItem item = host.Field<ToolStripMenuItem>(menuItem);
        return (item.ToolTipText, ((Bitmap)item.Image).GetPixel(8, 8).ToArgb());
    });

    private static (string, int) Indicator(string toolTip, Color color) => (toolTip, color.ToArgb());

    private static double Zoom(TestHost host) => host.OnUI(() => host.WebView.ZoomFactor);

    /// <summary>1 / the smaller of screen width / window width and screen height / window height.</summary>
    private static double FittingZoom(TestHost host) => host.OnUI(() =>
    {
        Rectangle screen = Screen.FromControl(host.Form).Bounds;
        return 1.0 / Math.Min(screen.Width / (float)host.Form.Width, screen.Height / (float)host.Form.Height);
    });

    [Fact]
    public void Start_ShowsTheTitleAndGoesToTheSourceURL()
    {
        using TestHost host = new();
        Assert.Equal(Settings.DefaultTitle, host.OnUI(() => host.Form.Text));
        Assert.Equal(host.Root + "dashboard", host.Source.AbsoluteUri);
    }

    [Fact]
    public void NavigationStarting_LoginMarksNotAuthenticated_RootAndIndexGoToTheSourceURL()
    {
        using TestHost host = new();
        host.WaitFor(() => Look(host, "authenticatedToolStripMenuItem") == Indicator("Authenticated", Green));

        host.Navigate(LoginPath);
        Assert.Equal(Indicator("Not Authenticated", Red), Look(host, "authenticatedToolStripMenuItem"));

        host.Navigate("redirect-to/", "dashboard");
        host.Navigate("Views/Index.cshtml", "dashboard");
        Assert.DoesNotContain("/", host.Requests);
        Assert.DoesNotContain("/Views/Index.cshtml", host.Requests);
    }

    [Fact]
    public void NavigationCompleted_FailureChangesNothing_OtherPagesAuthenticateAndZoom()
    {
        using TestHost host = new();
        host.Navigate(LoginPath);
        host.Navigate("missing");
        host.Navigate("http://127.0.0.1:1/refused");
        Assert.Equal(Indicator("Not Authenticated", Red), Look(host, "authenticatedToolStripMenuItem"));
        Assert.Equal(1.0, Zoom(host));

        host.Navigate("page");
        Assert.Equal(Indicator("Authenticated", Green), Look(host, "authenticatedToolStripMenuItem"));
        Assert.Equal(FittingZoom(host), Zoom(host), 6);
    }

    [Fact]
    public void SourceChanged_LoginResetsZoom_HistoryEnablesBackAndForward()
    {
        using TestHost host = new();
        host.WaitFor(() => Zoom(host) != 1.0);
        Assert.Equal(Indicator("Go back", Grey), Look(host, "backToolStripMenuItem"));

        host.Navigate(LoginPath);
        Assert.Equal(1.0, Zoom(host));
        Assert.True(host.OnUI(() => host.Field<ToolStripMenuItem>("backToolStripMenuItem").Enabled));
        Assert.Equal(Indicator("Go back", Dark), Look(host, "backToolStripMenuItem"));
        Assert.Equal(Indicator("Go forward", Grey), Look(host, "forwardToolStripMenuItem"));

        host.OnUI(() => { host.WebView.GoBack(); return true; });
        host.WaitFor(() => host.Field<ToolStripMenuItem>("forwardToolStripMenuItem").Enabled);
        Assert.Equal(Indicator("Go forward", Dark), Look(host, "forwardToolStripMenuItem"));
        Assert.Equal(Indicator("Go back", Grey), Look(host, "backToolStripMenuItem"));
    }

    [Fact]
    public void AutoZoom_TogglesAndFollowsResizeExceptOnLogin()
    {
        using TestHost host = new();
        Assert.True(host.OnUI(() => host.Field<ToolStripMenuItem>("autozoomToolStripMenuItem").Checked));
        host.WaitFor(() => Zoom(host) == FittingZoom(host));
        double startZoom = Zoom(host);

        host.Click("autozoomToolStripMenuItem");
        host.OnUI(() => host.Form.Width = 640);
        host.WaitFor(() => host.Form.Width == 640);
        Assert.Equal(startZoom, Zoom(host));

        host.Click("autozoomToolStripMenuItem");
        Assert.Equal(FittingZoom(host), Zoom(host), 6);

        host.OnUI(() => host.Form.Width = 900);
        host.WaitFor(() => Math.Abs(Zoom(host) - FittingZoom(host)) < 1e-6);

        host.Navigate(LoginPath);
        host.OnUI(() => host.Form.Width = 700);
        host.WaitFor(() => host.Form.Width == 700);
        Assert.Equal(1.0, Zoom(host));
    }

    [Fact]
    public void LogOut_GoesToTheLoginPageOfTheServerShownNow()
    {
        using TestHost host = new();
        host.Click("logOutToolStripMenuItem");
        host.WaitForPage($"{LoginPath}?logout");
        Assert.Contains($"/{LoginPath}?logout", host.Requests);
    }

    [Fact]
    public void Exit_EndsTheProgram()
    {
        using TestHost host = new();
        host.CloseSplash();
        host.Click("exitToolStripMenuItem");
        Assert.True(host.HasEnded());
    }

    [Fact]
    public void BackAndForwardItems_MoveThroughTheHistory()
    {
        using TestHost host = new();
        host.Navigate("page");

        host.Click("backToolStripMenuItem");
        host.WaitForPage("dashboard");

        host.Click("forwardToolStripMenuItem");
        host.WaitForPage("page");
    }
}
