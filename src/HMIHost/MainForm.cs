/*
 * Hosts a WebView2 browser under a menu strip and, once the form has loaded, sends it to the
 * configured source URL. Navigation events drive the window's state. A URL containing
 * "Login.cshtml" marks the user as not authenticated, resets zoom and closes the splash screen.
 * Any other completed navigation applies auto-zoom, marks the user as authenticated and refreshes
 * the back and forward items. Requests for the site root or Index.cshtml are cancelled and sent
 * back to the source URL. Settings must be assigned before the form loads.
 */
using System.Runtime.InteropServices;

namespace HMIHost;

public class MainForm : Form
{
    /// <summary>
    /// Written only by the Authenticated setter, which keeps the menu indicator in step with it.
    /// </summary>
    private bool m_authenticated;
    private System.ComponentModel.IContainer components;
    private Microsoft.Web.WebView2.WinForms.WebView2 webView;
    private MenuStrip menuStripMain;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem viewToolStripMenuItem;
    private ToolStripMenuItem autozoomToolStripMenuItem;
    private ToolStripMenuItem logOutToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItemFileDash1;
    private ToolStripMenuItem exitToolStripMenuItem;
    private ToolStripMenuItem authenticatedToolStripMenuItem;
    private ImageList imageList;
    private ToolStripMenuItem forwardToolStripMenuItem;
    private ToolStripMenuItem backToolStripMenuItem;

    /// <summary>
    /// Dereferenced with ! in MainForm_Load and in the Index redirect, so it must be set before the
    /// form is shown.
    /// </summary>
    public Settings? Settings { get; set; }

    public MainForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The setter swaps the indicator's tooltip and its image from imageList, using the
    /// ImageListIndex positions.
    /// </summary>
    public bool Authenticated
    {
        get => m_authenticated;
        set
        {
            m_authenticated = value;

            if (m_authenticated)
            {
                authenticatedToolStripMenuItem.ToolTipText = "Authenticated";
                authenticatedToolStripMenuItem.Image = imageList.Images[ImageListIndex.Authenticated];
            }
            else
            {
                authenticatedToolStripMenuItem.ToolTipText = "Not Authenticated";
                authenticatedToolStripMenuItem.Image = imageList.Images[ImageListIndex.NotAuthenticated];
            }
        }
    }

    /// <summary>
    /// Called from the splash screen's thread when that screen closes. BeginInvoke moves the
    /// SetForegroundWindow call onto this form's own UI thread.
    /// </summary>
    public void ShowInFront()
    {
        BeginInvoke(new Action(() => SetForegroundWindow(Handle.ToInt32())));
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
        // The splash screen runs its own message loop, so this raises it above the newly shown
        // main window.
        Program.SplashScreen.ShowInFront();
        Text = Settings!.Title;

        // Posted rather than assigned directly, so navigation starts only after Load has returned.
        BeginInvoke(new Action(() => webView.Source = new Uri(Settings!.SourceURL)));
    }

    private void MainForm_Resize(object sender, EventArgs e)
    {
        // The login page is skipped because webView_SourceChanged holds it at zoom 1.0.
        if (Visible && autozoomToolStripMenuItem.Checked && !webView.Source.AbsoluteUri.Contains("Login.cshtml"))
            AdjustWebViewZoom();
    }

    private void AdjustWebViewZoom()
    {
        // This uses the outer window size, including borders and menu. Example: a 960x720 window
        // on a 1920x1080 screen gives scales of 2.0 and 1.5. The minimum is 1.5, so the zoom
        // becomes about 0.667. A full-screen window gives 1.0.
        Screen screen = Screen.FromControl(this);

        float widthScale = screen.Bounds.Width / (float)Width;
        float heightScale = screen.Bounds.Height / (float)Height;
        float minScale = Math.Min(widthScale, heightScale);

        webView.ZoomFactor = 1.0 / minScale;
    }

    /// <summary>
    /// The window handle is passed narrowed to int through Handle.ToInt32.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern int SetForegroundWindow(int hWnd);

    private void webView_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
    {
        // A failed navigation leaves authentication, zoom and navigation items unchanged.
        if (!e.IsSuccess)
            return;

        // Reaching the login page ends the splash screen, and the IsClosed check avoids a second
        // shutdown. Any other page is treated as signed in.
        if (webView.Source.AbsoluteUri.Contains("Login.cshtml"))
        {
            if (!Program.SplashScreen.IsClosed)
                Program.SplashScreen.ShutDown();
        }
        else
        {
            if (autozoomToolStripMenuItem.Checked)
                AdjustWebViewZoom();

            Authenticated = true;

            UpdateNavigationButtonStates();
        }
    }

    private void webView_SourceChanged(object sender, Microsoft.Web.WebView2.Core.CoreWebView2SourceChangedEventArgs e)
    {
        // Zoom is reset on the login page so that auto-zoom only ever scales the dashboard pages.
        if (webView.Source.AbsoluteUri.Contains("Login.cshtml"))
            webView.ZoomFactor = 1.0;

        UpdateNavigationButtonStates();
    }

    private void webView_NavigationStarting(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
    {
        // The target URL e.Uri is tested before the page loads, and the test matches the text
        // anywhere in it.
        if (e.Uri.Contains("Login.cshtml"))
        {
            // Provide visual status of authentication
            Authenticated = false;
        }
        else if (e.Uri.Contains("Index.cshtml") || new Uri(e.Uri).AbsolutePath == "/")
        {
            // Deny navigation to Index.cshtml, this is equivalent to Home, which for HMI
            // is specific to a screen as defined in the source URL
            e.Cancel = true;

            // Navigate to source URL so user comes back to the intended screen
            webView.Source = new Uri(Settings!.SourceURL);
        }
    }

    /// <summary>
    /// Each item's enabled state mirrors the browser history, and its icon is switched too, because
    /// the enabled and disabled looks are separate images.
    /// </summary>
    private void UpdateNavigationButtonStates()
    {
        backToolStripMenuItem.Enabled = webView.CanGoBack;
        backToolStripMenuItem.Image = imageList.Images[backToolStripMenuItem.Enabled ? ImageListIndex.BackEnabled : ImageListIndex.BackDisabled];

        forwardToolStripMenuItem.Enabled = webView.CanGoForward;
        forwardToolStripMenuItem.Image = imageList.Images[forwardToolStripMenuItem.Enabled ? ImageListIndex.ForwardEnabled : ImageListIndex.ForwardDisabled];
    }

    /// <summary>
    /// CheckOnClick has already toggled Checked when Click fires, so this sees the new state.
    /// Unchecking leaves the current zoom as it is.
    /// </summary>
    private void autozoomToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (autozoomToolStripMenuItem.Checked)
            AdjustWebViewZoom();
    }

    private void logOutToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The scheme and host are taken from the page shown now, so log-out goes to that server.
        // NavigationStarting then clears Authenticated.
        Uri sourceURL = webView.Source;
        webView.Source = new Uri($"{sourceURL.Scheme}://{sourceURL.Authority}/@GSF/Web/Security/Views/Login.cshtml?logout");
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Application.Exit();
    }
    private void backToolStripMenuItem_Click(object sender, EventArgs e)
    {
        webView.GoBack();
    }
    private void forwardToolStripMenuItem_Click(object sender, EventArgs e)
    {
        webView.GoForward();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-built layout that wires every event handler. The key order of imageList here must
    /// match the ImageListIndex constants.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        webView = new Microsoft.Web.WebView2.WinForms.WebView2();
        menuStripMain = new MenuStrip();
        fileToolStripMenuItem = new ToolStripMenuItem();
        logOutToolStripMenuItem = new ToolStripMenuItem();
        toolStripMenuItemFileDash1 = new ToolStripSeparator();
        exitToolStripMenuItem = new ToolStripMenuItem();
        viewToolStripMenuItem = new ToolStripMenuItem();
        autozoomToolStripMenuItem = new ToolStripMenuItem();
        authenticatedToolStripMenuItem = new ToolStripMenuItem();
        forwardToolStripMenuItem = new ToolStripMenuItem();
        backToolStripMenuItem = new ToolStripMenuItem();
        imageList = new ImageList(components);
        ((System.ComponentModel.ISupportInitialize)webView).BeginInit();
        menuStripMain.SuspendLayout();
        SuspendLayout();
        // 
        // webView
        // 
        webView.AllowExternalDrop = true;
        webView.CreationProperties = null;
        webView.DefaultBackgroundColor = Color.White;
        webView.Dock = DockStyle.Fill;
        webView.Location = new Point(0, 24);
        webView.Name = "webView";
        webView.Size = new Size(1008, 705);
        webView.TabIndex = 0;
        webView.ZoomFactor = 1D;
        webView.NavigationStarting += webView_NavigationStarting;
        webView.NavigationCompleted += webView_NavigationCompleted;
        webView.SourceChanged += webView_SourceChanged;
        // 
        // menuStripMain
        // 
        menuStripMain.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, viewToolStripMenuItem, authenticatedToolStripMenuItem, forwardToolStripMenuItem, backToolStripMenuItem });
        menuStripMain.Location = new Point(0, 0);
        menuStripMain.Name = "menuStripMain";
        menuStripMain.ShowItemToolTips = true;
        menuStripMain.Size = new Size(1008, 24);
        menuStripMain.TabIndex = 1;
        // 
        // fileToolStripMenuItem
        // 
        fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { logOutToolStripMenuItem, toolStripMenuItemFileDash1, exitToolStripMenuItem });
        fileToolStripMenuItem.Name = "fileToolStripMenuItem";
        fileToolStripMenuItem.Size = new Size(37, 20);
        fileToolStripMenuItem.Text = "&File";
        // 
        // logOutToolStripMenuItem
        // 
        logOutToolStripMenuItem.Name = "logOutToolStripMenuItem";
        logOutToolStripMenuItem.Size = new Size(115, 22);
        logOutToolStripMenuItem.Text = "&Log out";
        logOutToolStripMenuItem.Click += logOutToolStripMenuItem_Click;
        // 
        // toolStripMenuItemFileDash1
        // 
        toolStripMenuItemFileDash1.Name = "toolStripMenuItemFileDash1";
        toolStripMenuItemFileDash1.Size = new Size(112, 6);
        // 
        // exitToolStripMenuItem
        // 
        exitToolStripMenuItem.Name = "exitToolStripMenuItem";
        exitToolStripMenuItem.Size = new Size(115, 22);
        exitToolStripMenuItem.Text = "E&xit";
        exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
        // 
        // viewToolStripMenuItem
        // 
        viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { autozoomToolStripMenuItem });
        viewToolStripMenuItem.Name = "viewToolStripMenuItem";
        viewToolStripMenuItem.Size = new Size(44, 20);
        viewToolStripMenuItem.Text = "&View";
        // 
        // autozoomToolStripMenuItem
        // 
        autozoomToolStripMenuItem.Checked = true;
        autozoomToolStripMenuItem.CheckOnClick = true;
        autozoomToolStripMenuItem.CheckState = CheckState.Checked;
        autozoomToolStripMenuItem.Name = "autozoomToolStripMenuItem";
        autozoomToolStripMenuItem.Size = new Size(135, 22);
        autozoomToolStripMenuItem.Text = "Auto-zoom";
        autozoomToolStripMenuItem.Click += autozoomToolStripMenuItem_Click;
        // 
        // authenticatedToolStripMenuItem
        // 
        authenticatedToolStripMenuItem.Alignment = ToolStripItemAlignment.Right;
        authenticatedToolStripMenuItem.Image = (Image)resources.GetObject("authenticatedToolStripMenuItem.Image");
        authenticatedToolStripMenuItem.Name = "authenticatedToolStripMenuItem";
        authenticatedToolStripMenuItem.Size = new Size(28, 20);
        authenticatedToolStripMenuItem.ToolTipText = "Not authenticated";
        // 
        // forwardToolStripMenuItem
        // 
        forwardToolStripMenuItem.Alignment = ToolStripItemAlignment.Right;
        forwardToolStripMenuItem.Enabled = false;
        forwardToolStripMenuItem.Image = (Image)resources.GetObject("forwardToolStripMenuItem.Image");
        forwardToolStripMenuItem.Name = "forwardToolStripMenuItem";
        forwardToolStripMenuItem.Size = new Size(28, 20);
        forwardToolStripMenuItem.ToolTipText = "Go forward";
        forwardToolStripMenuItem.Click += forwardToolStripMenuItem_Click;
        // 
        // backToolStripMenuItem
        // 
        backToolStripMenuItem.Alignment = ToolStripItemAlignment.Right;
        backToolStripMenuItem.Enabled = false;
        backToolStripMenuItem.Image = (Image)resources.GetObject("backToolStripMenuItem.Image");
        backToolStripMenuItem.Name = "backToolStripMenuItem";
        backToolStripMenuItem.Size = new Size(28, 20);
        backToolStripMenuItem.ToolTipText = "Go back";
        backToolStripMenuItem.Click += backToolStripMenuItem_Click;
        // 
        // imageList
        // 
        imageList.ColorDepth = ColorDepth.Depth32Bit;
        imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
        imageList.TransparentColor = Color.Transparent;
        imageList.Images.SetKeyName(0, "green.png");
        imageList.Images.SetKeyName(1, "red.png");
        imageList.Images.SetKeyName(2, "back-disabled.png");
        imageList.Images.SetKeyName(3, "back-enabled.png");
        imageList.Images.SetKeyName(4, "forward-disabled.png");
        imageList.Images.SetKeyName(5, "forward-enabled.png");
        // 
        // MainForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1008, 729);
        Controls.Add(webView);
        Controls.Add(menuStripMain);
        Icon = (Icon)resources.GetObject("$this.Icon");
        MainMenuStrip = menuStripMain;
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "HMI Host";
        Load += MainForm_Load;
        Resize += MainForm_Resize;
        ((System.ComponentModel.ISupportInitialize)webView).EndInit();
        menuStripMain.ResumeLayout(false);
        menuStripMain.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}

/// <summary>
/// Positions of the icons in MainForm's imageList, in the order its image stream stores them.
/// </summary>
public struct ImageListIndex
{
    public const int Authenticated = 0;
    public const int NotAuthenticated = 1;
    public const int BackDisabled = 2;
    public const int BackEnabled = 3;
    public const int ForwardDisabled = 4;
    public const int ForwardEnabled = 5;
}
