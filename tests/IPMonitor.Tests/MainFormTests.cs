/*
 * Drives MainForm as Program builds it, with SettingsService writing settings.json and
 * targets.json into the test output folder that the form reads from. The constructor deletes both
 * files, so a test gets defaults unless it saves its own files before calling Open. Open keeps the
 * form in _form, so Dispose can stop its engine, dispose it, drop log listeners and reset the
 * static language and theme switches.
 */
using IPMonitor.Helpers;
using IPMonitor.Models;
using IPMonitor.Resources;
using IPMonitor.Services;

namespace IPMonitor.Tests;

/// <summary>
/// MainForm as Program creates it, on settings.json and targets.json in the test output folder,
/// which is where the form looks for them (beside the executable).
/// </summary>
public class MainFormTests : IDisposable
{
    private static readonly string BaseDir = AppContext.BaseDirectory;
    /// <summary>
    /// Writes into the same folder the form reads, so anything saved before Open reaches the new
    /// form.
    /// </summary>
    private readonly SettingsService _files = new(BaseDir);
    /// <summary>
    /// Null until a test calls Open; Dispose only tears down a form that was actually created.
    /// </summary>
    private MainForm? _form;

    public MainFormTests()
    {
        // File.Delete does not throw when the file is absent, so a clean output folder is fine.
        File.Delete(Path.Combine(BaseDir, "settings.json"));
        File.Delete(Path.Combine(BaseDir, "targets.json"));
    }

    private MainForm Open() => _form = new MainForm();

    public void Dispose()
    {
        if (_form != null)
        {
            // The engine is read through its private field and stopped before disposal, since
            // tests such as StartAll start it in a process the tests share.
            Private.Get<MonitorEngine>(_form, "_engine").Stop();
            _form.Dispose();
        }
        Private.ClearLogListeners();
        // These statics outlive the form; resetting them keeps one test's language or theme out of
        // the next.
        AppLanguage.Current = "ES";
        DarkTheme.IsDarkMode = true;
    }

    [Fact]
    public void FreshStart_ShowsTrialTitleSpanishTabsHelpAndLogsStartup()
    {
        var form = Open();

        // With both files deleted, the form starts in Spanish, so the title shows the Spanish
        // trial text.
        Assert.Equal("IPMonitor v4.4 - Prueba: 30 dias restantes", form.Text);
        var tabs = Private.Get<TabControl>(form, "tabControl").TabPages.Cast<TabPage>().Select(p => p.Text);
        Assert.Equal(new[] { "Monitor", "Configuración", "Registros", "Ayuda" }, tabs);
        Assert.Contains("Ayuda y Documentación", Private.Get<RichTextBox>(form, "rtbHelp").Text);
        var log = Private.Get<RichTextBox>(form, "rtbLog");
        // Selecting five characters of the startup line lets SelectionColor report the colour that
        // line was written in.
        log.Select(log.Text.IndexOf("IPMonitor started."), 5);
        Assert.Equal(DarkTheme.LogInfo, log.SelectionColor);
        // The file name carries today's date, so this is the file the form just wrote to.
        var logFile = Path.Combine(BaseDir, "logs", $"log_{DateTime.Now:yyyy-MM-dd}.txt");
        Assert.Contains("Periodo de prueba: 30 dias restantes", File.ReadAllText(logFile));
    }

    [Fact]
    public void SavedSettings_ComeBackInEnglishAndLight_AndDarkModeSwitchesAtOnce()
    {
        var saved = new AppSettings();
        saved.General.Language = "EN";
        saved.General.DarkMode = false;
        saved.Email.Server = "smtp.local";
        saved.Email.Port = 2525;
        // Saved before Open so the form loads English, light theme and these email values.
        _files.SaveSettings(saved);

        var form = Open();

        Assert.Equal("Settings", Private.Get<TabPage>(form, "tabSettings").Text);
        Assert.Equal("Save Settings", Private.Get<Button>(form, "btnSaveSettings").Text);
        Assert.Equal("Subject:", Private.Get<Label>(form, "lblEmailSubject").Text);
        Assert.Equal("Test Email", Private.Get<Button>(form, "btnTestEmail").Text);
        Assert.Equal("smtp.local", Private.Get<TextBox>(form, "txtEmailServer").Text);
        Assert.Equal(2525, Private.Get<NumericUpDown>(form, "numEmailPort").Value);
        Assert.Equal(Color.FromArgb(238, 238, 245), form.BackColor);

        // Checking the box alone, without saving, must recolour both the form and its text boxes
        // in the same call.
        Private.Get<CheckBox>(form, "chkDarkMode").Checked = true;
        Assert.Equal(Color.FromArgb(30, 30, 46), form.BackColor);
        Assert.Equal(Color.FromArgb(26, 26, 46), Private.Get<TextBox>(form, "txtEmailServer").BackColor);
    }

    [Fact]
    public void StartAll_RunsTheEngineAndStatusBar_StopAllStopsIt()
    {
        var form = Open();
        var engine = Private.Get<MonitorEngine>(form, "_engine");
        var status = Private.Get<ToolStripStatusLabel>(form, "lblStatus");

        // Handlers are invoked directly; StatusTimer_Tick is called by hand so the label updates
        // without waiting for the timer.
        Private.Call(form, "btnStartAll_Click", form, EventArgs.Empty);
        Private.Call(form, "StatusTimer_Tick", form, EventArgs.Empty);
        Assert.True(engine.IsRunning);
        Assert.StartsWith("Monitoreando: Activo  |  Próxima revisión en: ", status.Text);

        Private.Call(form, "btnStopAll_Click", form, EventArgs.Empty);
        Private.Call(form, "StatusTimer_Tick", form, EventArgs.Empty);
        Assert.False(engine.IsRunning);
        Assert.Equal("Monitoreando: Detenido", status.Text);
    }

    [Fact]
    public void TrialStartedOver30DaysAgo_ShowsExpiredAndMonitoringStaysOff()
    {
        // The licence file is shared by the whole process, so its current contents are kept and
        // written back in finally.
        var original = LicenseService.GetLicenseInfo();
        var settings = new AppSettings();
        // Auto-start is on, so a stopped engine shows that the expired trial blocks monitoring.
        settings.General.AutoStartMonitoring = true;
        _files.SaveSettings(settings);
        try
        {
            // Thirty-one days back is one past the thirty-day trial, so the trial counts as
            // expired.
            LicenseService.SaveLicenseInfo(new LicenseInfo { TrialStartDate = DateTime.Now.AddDays(-31) });
            var form = Open();

            Assert.Equal("IPMonitor v4.4 - Prueba expirada", form.Text);
            Assert.False(Private.Get<MonitorEngine>(form, "_engine").IsRunning);
            Assert.False(LicenseService.IsMonitoringAllowed());
        }
        finally
        {
            LicenseService.SaveLicenseInfo(original);
        }
    }

    [Fact]
    public void GridRowFollowsItsTarget_ToggleDisablesAndPersists()
    {
        var target = new MonitorTarget { Name = "web", Target = "127.0.0.1", Type = TargetType.Http };
        _files.SaveTargets(new List<MonitorTarget> { target });
        var form = Open();
        var grid = Private.Get<DataGridView>(form, "dgvTargets");
        var loaded = Private.Get<List<MonitorTarget>>(form, "_targets").Single();

        Assert.Equal("web", grid.Rows[0].Cells["colName"].Value);
        loaded.Status = TargetStatus.Offline;
        // The handler gets a null sender and the form's own loaded target; the row must then read
        // Offline and take the offline row colour.
        Private.Call(form, "OnTargetStatusChanged", null, new TargetStatusChangedEventArgs(loaded, TargetStatus.Online));
        Assert.Equal("Offline", grid.Rows[0].Cells["colStatus"].Value);
        Assert.Equal(DarkTheme.RowOffline, grid.Rows[0].DefaultCellStyle.BackColor);

        // ctxToggle_Click acts on the selected row; the toggle must show the disabled text and
        // write IsEnabled false back to targets.json.
        grid.Rows[0].Selected = true;
        Private.Call(form, "ctxToggle_Click", form, EventArgs.Empty);
        Assert.Equal("Deshabilitado", grid.Rows[0].Cells["colStatus"].Value);
        Assert.False(_files.LoadTargets().Single(t => t.Id == target.Id).IsEnabled);
    }

    [Fact]
    public void LatencyGraph_DrawsAFailedSampleAsARedDotOnTheBaseline()
    {
        var target = new MonitorTarget { Name = "web", Target = "127.0.0.1" };
        target.RecordLatency(40);
        target.LastError = "timeout";
        // The 0 ms sample follows a set LastError, which makes it the failed sample.
        target.RecordLatency(0);
        // An empty targets file leaves the grid empty; the target reaches the graph only through
        // _selectedTarget.
        _files.SaveTargets(new List<MonitorTarget>());
        var form = Open();
        Private.Set(form, "_selectedTarget", target);
        var rect = Private.Get<Panel>(form, "pnlLatencyGraph").ClientRectangle;

        // Painting into a bitmap of the panel's size lets pixels be read back without showing the
        // form.
        using var bitmap = new Bitmap(rect.Width, rect.Height);
        using (var g = Graphics.FromImage(bitmap))
            Private.Call(form, "pnlLatencyGraph_Paint", null, new PaintEventArgs(g, rect));

        // The plot spans 54 px from the left, 14 from the right, 44 from the top and 24 from the
        // bottom; the 0 ms baseline is its bottom edge and the axis tops out at 100 ms.
        int right = rect.Width - 14, baseline = rect.Height - 24, h = baseline - 44;
        // The newest, failed sample sits at the right edge on the baseline in red; the 40 ms
        // sample sits at the left edge 40% up, e.g. h = 100 puts it 40 px above the baseline.
        Assert.Equal(DarkTheme.StatusOffline.ToArgb(), bitmap.GetPixel(right, baseline).ToArgb());
        Assert.Equal(DarkTheme.StatusOnline.ToArgb(), bitmap.GetPixel(54, baseline - h * 40 / 100).ToArgb());
    }
}
