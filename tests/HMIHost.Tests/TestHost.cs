/*
 * Starts the program through its own entry point on an STA thread, as a user does (the splash on
 * its own thread, then the main form), with its source URL on a web server that the test runs on
 * 127.0.0.1: /redirect-to/PATH answers 302 to /PATH, /missing answers 404, any other path 200.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Web.WebView2.WinForms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HMIHost.Tests;

public sealed class TestHost : IDisposable
{
    public const string LoginPath = "@GSF/Web/Security/Views/Login.cshtml";

    private readonly HttpListener m_listener = new();
    private readonly Thread m_mainThread;

    public TestHost(string sourcePath = "dashboard")
    {
        TcpListener portFinder = new(IPAddress.Loopback, 0);
        portFinder.Start();
        Root = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
        portFinder.Stop();

        m_listener.Prefixes.Add(Root);
        m_listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();

        Program.SplashScreen = Splash = new SplashScreen();
        Program.MainForm = null;
        m_mainThread = new Thread(() => typeof(Program).Assembly.EntryPoint!.Invoke(null, new object[] { new[] { $"-url={Root}{sourcePath}" } }));
        m_mainThread.SetApartmentState(ApartmentState.STA);
        m_mainThread.Start();

        Wait(() => Program.MainForm is { IsHandleCreated: true });
        Form = Program.MainForm!;
        WaitFor(() => WebView.Source is not null);
    }

    public string Root { get; }
    public SplashScreen Splash { get; }
    public MainForm Form { get; }
    public List<string> Requests { get; } = new();
    public WebView2 WebView => Field<WebView2>("webView");
    public Uri Source => OnUI(() => WebView.Source);
    public bool HasEnded() => m_mainThread.Join(10000);

    public T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Form)!;

    public T OnUI<T>(Func<T> func) => (T)Form.Invoke(func);

    public void Click(string menuItem) => Form.Invoke(new Action(() => Field<ToolStripMenuItem>(menuItem).PerformClick()));

    /// <summary>
    /// Follows a link to the path (or address) in the browser and waits until it shows landsOn,
    /// by default that page.
    /// </summary>
    public void Navigate(string path, string? landsOn = null)
    {
        Form.Invoke(new Action(() => WebView.Source = new Uri(new Uri(Root), path)));
        WaitForPage(landsOn ?? path);
    }

    /// <summary>Waits until the browser shows the path (or address).</summary>
    public void WaitForPage(string path) => WaitFor(() => WebView.Source.AbsoluteUri == new Uri(new Uri(Root), path).AbsoluteUri);

    /// <summary>Waits until the condition, tested on the main form's thread, holds.</summary>
    public void WaitFor(Func<bool> condition) => Wait(() => OnUI(condition));

    public static void Wait(Func<bool> condition)
    {
        DateTime deadline = DateTime.UtcNow.AddSeconds(15);

        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out");
            Thread.Sleep(50);
        }
    }

    public void CloseSplash()
    {
        Splash.ShutDown(false);
        Wait(() => Splash.IsDisposed);
    }

    public void Dispose()
    {
        if (m_mainThread.IsAlive)
        {
            CloseSplash();
            Form.Invoke(new Action(Form.Close));
        }

        Assert.True(HasEnded());
        m_listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;

            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            string path = context.Request.Url.PathAndQuery;

            lock (Requests)
                Requests.Add(path);

            if (path.StartsWith("/redirect-to/"))
            {
                context.Response.StatusCode = 302;
                context.Response.RedirectLocation = path.Substring("/redirect-to".Length);
            }
            else if (path == "/missing")
            {
                context.Response.StatusCode = 404;
            }

            using (StreamWriter writer = new(context.Response.OutputStream))
                writer.Write($"page {path}");
        }
    }
}
