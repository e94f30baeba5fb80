/*
 * Shows a splash window on its own thread and closes it after between 4 and 5 seconds. Both the
 * main form (on the login page) and a 5-second timer started at load call ShutDown. An early call
 * is deferred until 4 seconds have passed, and IsClosed turns repeat calls into no-ops. Closing
 * brings the main form to the front.
 */
using Gemstone.ActionExtensions;

namespace HMIHost;

public class SplashScreen : Form
{
    private DateTime m_startTime;
    private const int MinVisibleTime = 4000;
    private const int MaxVisibleTime = 5000;
    public bool IsClosed = false;
    private System.ComponentModel.IContainer components;
    private PictureBox pictureBox1;
    private ProgressBar progressBar;

    public SplashScreen()
    {
        InitializeComponent();
    }

    private void SplashScreen_Load(object sender, EventArgs e)
    {
        m_startTime = DateTime.UtcNow;
        ActionExtensions.DelayAndExecute(() => ShutDown(), MaxVisibleTime);
    }

    private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
    {
        IsClosed = true;
        Program.MainForm!.ShowInFront();
    }

    public void ShowInFront()
    {
        BeginInvoke(new Action(BringToFront));
    }

    public void ShutDown(bool checkMinDelay = true)
    {
        if (checkMinDelay)
        {
            // Example: a call at 1500 ms retries after 2500 ms with the check skipped.
            int elapsedTime = (int)(DateTime.UtcNow - m_startTime).TotalMilliseconds;

            if (elapsedTime < MinVisibleTime)
            {
                ShowInFront();
                ActionExtensions.DelayAndExecute(() => ShutDown(false), MinVisibleTime - elapsedTime);
                return;
            }
        }

        if (IsClosed)
            return;

        IsClosed = true;
        BeginInvoke(new Action(Close));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
        pictureBox1 = new PictureBox();
        progressBar = new ProgressBar();
        ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
        SuspendLayout();
        // 
        // pictureBox1
        // 
        pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
        pictureBox1.Location = new Point(3, -1);
        pictureBox1.Margin = new Padding(4, 3, 4, 3);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(584, 558);
        pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox1.TabIndex = 0;
        pictureBox1.TabStop = false;
        // 
        // progressBar
        // 
        progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        progressBar.Location = new Point(3, 563);
        progressBar.Margin = new Padding(4, 3, 4, 3);
        progressBar.MarqueeAnimationSpeed = 50;
        progressBar.Name = "progressBar";
        progressBar.Size = new Size(584, 28);
        progressBar.Style = ProgressBarStyle.Marquee;
        progressBar.TabIndex = 1;
        // 
        // SplashScreen
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.ControlLightLight;
        ClientSize = new Size(590, 590);
        ControlBox = false;
        Controls.Add(progressBar);
        Controls.Add(pictureBox1);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Margin = new Padding(4, 3, 4, 3);
        Name = "SplashScreen";
        ShowIcon = false;
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Hide;
        StartPosition = FormStartPosition.CenterScreen;
        FormClosed += SplashScreen_FormClosed;
        Load += SplashScreen_Load;
        ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
        ResumeLayout(false);
    }
}
