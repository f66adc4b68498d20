/*
 * Runs the main window of a network target monitor. At startup it loads settings and targets
 * through SettingsService, gives the target list to a MonitorEngine, and shows each target as a
 * grid row with a drawn status dot. It also draws a latency graph for the selected row and shows a
 * live log, a settings editor for email, Telegram and SMS alerts, a help page and a tray icon. The
 * constructor builds every control before Bootstrap creates the services and subscribes to their
 * events, so handlers can assume the controls exist. Engine and log callbacks are marshalled onto
 * the UI thread with Invoke before they touch controls. Grid rows find their target through a Guid
 * kept in each row's Tag, and every change to targets or settings is written back straight away
 * and again on real shutdown.
 */
using System.Diagnostics;
using IPMonitor.Forms;
using IPMonitor.Helpers;
using IPMonitor.Models;
using IPMonitor.Resources;
using IPMonitor.Services;

namespace IPMonitor;

/// <summary>
/// Owns the services created in Bootstrap and all UI state. _targets is the working model, and the
/// grid and graph are views of it.
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// Starts as a default instance so that OnResize, which can fire while InitializeComponent
    /// sizes the form, has settings to read. Bootstrap replaces it with the loaded settings, and
    /// btnSaveSettings_Click then changes that same object in place.
    /// </summary>
    private AppSettings _settings = new();
    /// <summary>
    /// These three fields are assigned only in Bootstrap, which runs after InitializeComponent, so
    /// code that runs during layout must not touch them.
    /// </summary>
    private SettingsService _settingsService = null!;
    private NotificationService _notifier = null!;
    private MonitorEngine _engine = null!;
    /// <summary>
    /// Loaded in Bootstrap and handed to the engine. Grid rows refer to entries here by Id, and
    /// every add, edit, delete or toggle saves the whole list.
    /// </summary>
    private List<MonitorTarget> _targets = new();
    private readonly LogService _log = LogService.Instance;
    /// <summary>
    /// Ticks once a second to rewrite the monitoring and countdown text in the status bar.
    /// </summary>
    private System.Windows.Forms.Timer _statusTimer = null!;
    /// <summary>
    /// Set only by the tray Exit item so that OnFormClosing shuts down instead of hiding the window
    /// to the tray.
    /// </summary>
    private bool _forceClose;
    /// <summary>
    /// The target whose latency graph is drawn. It is updated on selection change, replaced after
    /// an edit and cleared before a delete so the graph never reads a removed object.
    /// </summary>
    private MonitorTarget? _selectedTarget;

    // ── UI Controls ──────────────────────────────────────────────────────────
    private TabControl tabControl = null!;
    private TabPage tabMonitor = null!;
    private TabPage tabSettings = null!;
    private TabPage tabLogs = null!;
    private TabPage tabHelp = null!;
    /// <summary>
    /// Holds an indicator column plus six text columns. Each row's Tag holds its target's Guid
    /// rather than the object, so lookups still work after an edit swaps the object.
    /// </summary>
    private DataGridView dgvTargets = null!;
    /// <summary>
    /// Fully owner-drawn by pnlLatencyGraph_Paint, and invalidated whenever the selection, the
    /// selected target's data, the theme or the language changes.
    /// </summary>
    private Panel pnlLatencyGraph = null!;
    private Button btnAdd = null!, btnEdit = null!, btnDelete = null!,
                   btnStartAll = null!, btnStopAll = null!;
    private ContextMenuStrip ctxMenu = null!;
    private ToolStripMenuItem ctxEdit = null!, ctxDelete = null!,
                              ctxToggle = null!, ctxCheckNow = null!;

    // Settings tab controls
    private Panel pnlSettings = null!;
    private GroupBox grpEmail = null!, grpTelegram = null!, grpSms = null!, grpGeneral = null!;
    private Label lblEmailServer = null!, lblEmailPort = null!, lblEmailUser = null!, lblEmailPass = null!;
    private TextBox txtEmailServer = null!, txtEmailUser = null!, txtEmailPass = null!;
    private Label lblEmailFrom = null!, lblEmailTo = null!, lblEmailSubject = null!;
    private TextBox txtEmailFrom = null!, txtEmailTo = null!, txtEmailSubject = null!;
    private NumericUpDown numEmailPort = null!;
    private Button btnShowPass = null!;
    private CheckBox chkEmailEnabled = null!, chkEmailSsl = null!;
    private Label lblTgToken = null!, lblTgChatId = null!;
    private TextBox txtTgToken = null!, txtTgChatId = null!;
    private CheckBox chkTgEnabled = null!;
    private Label lblSmsUrl = null!, lblSmsKey = null!, lblSmsFrom = null!, lblSmsTo = null!;
    private TextBox txtSmsUrl = null!, txtSmsKey = null!, txtSmsFrom = null!, txtSmsTo = null!;
    private CheckBox chkSmsEnabled = null!;
    private Label lblLanguage = null!;
    private ComboBox cboLanguage = null!;
    private CheckBox chkMinimizeToTray = null!, chkStartMinimized = null!, chkAutoStartMonitoring = null!, chkDarkMode = null!;
    private Button btnSaveSettings = null!;
    /// <summary>
    /// Unlike the other controls, these are not created in the first block of InitializeComponent.
    /// The three test buttons are created in the Build*Group methods and the licence buttons in the
    /// toolbar section.
    /// </summary>
    private Button btnTestEmail = null!, btnTg = null!, btnSms = null!, btnActivated = null!, btnRegister = null!;

    // Logs tab
    private RichTextBox rtbLog = null!;
    private Button btnOpenLogFolder = null!;

    // Help tab
    private RichTextBox rtbHelp = null!;

    // Status bar
    private StatusStrip statusStrip = null!;
    private ToolStripStatusLabel lblStatus = null!;
    /// <summary>
    /// Shown as a link at the right of the status bar, and clicking it opens the product website
    /// through the shell.
    /// </summary>
    private ToolStripStatusLabel lnkCredits = null!;

    // Tray
    private NotifyIcon notifyIcon = null!;
    private ContextMenuStrip trayMenu = null!;
    private ToolStripMenuItem trayShow = null!, trayStart = null!, trayStop = null!, trayExit = null!;

    /// <summary>
    /// The order matters: every control must exist before Bootstrap fills the grid, loads settings
    /// into the UI and applies language and theme.
    /// </summary>
    public MainForm()
    {
        InitializeComponent();
        Bootstrap();
    }

    // ── Init ─────────────────────────────────────────────────────────────────

    private void Bootstrap()
    {
        // The executable's folder is used both for log files and for the settings and target
        // files.
        string baseDir = AppContext.BaseDirectory;
        // Initialised first so every later step of startup can write log entries.
        _log.Initialize(baseDir);

        _settingsService = new SettingsService(baseDir);
        _settings        = _settingsService.LoadSettings();
        _targets         = _settingsService.LoadTargets();
        _notifier        = new NotificationService(_settings);
        // The engine receives the same loaded list that the grid is built from.
        _engine          = new MonitorEngine(_notifier) { Targets = _targets };

        // A missing language falls back to "ES". Anything other than "EN" is treated as Spanish
        // throughout the form.
        AppLanguage.Current = _settings.General.Language ?? "ES";
        DarkTheme.IsDarkMode = _settings.General.DarkMode;

        // Subscribed before monitoring can be auto-started below, so the first status changes
        // already reach the grid.
        _engine.TargetStatusChanged += OnTargetStatusChanged;
        _engine.CheckCycleCompleted += OnCheckCycleCompleted;
        _log.OnLogEntry             += OnLogEntry;

        PopulateGrid();
        // Setting chkDarkMode.Checked here raises chkDarkMode_CheckedChanged when the loaded value
        // differs from the unchecked default, which re-themes the form early.
        LoadSettingsToUI();
        ApplyLanguage();
        PopulateHelpTab();

        // Runs after every control exists so the walk covers the whole tree, including controls
        // created in the group builders.
        ApplyThemeRecursive(this);

        _statusTimer = new System.Windows.Forms.Timer { Interval = 1000 };
        _statusTimer.Tick += StatusTimer_Tick;
        _statusTimer.Start();

        SetupTrayIcon();
        // Starts the trial and sets the window title before the IsMonitoringAllowed check below
        // decides whether auto-start may run.
        CheckLicenseStatus();

        // Reuses the Start All click handler so that the licence gate, the button states and the
        // tray menu stay consistent with a manual start.
        if (_settings.General.AutoStartMonitoring && LicenseService.IsMonitoringAllowed())
            btnStartAll_Click(this, EventArgs.Empty);

        _log.Info("IPMonitor started.");

        // Start-minimised only hides the window to the tray when MinimizeToTray is also on.
        // Otherwise the window stays minimised in the taskbar.
        if (_settings.General.StartMinimized)
        {
            this.WindowState = FormWindowState.Minimized;
            if (_settings.General.MinimizeToTray)
                HideToTray();
        }
    }

    /// <summary>
    /// Walks the tree depth-first, styling each control before its children. For a GroupBox it
    /// removes GroupBoxPaint before adding it, so repeated calls from dark-mode toggles leave
    /// exactly one subscription instead of stacking painters.
    /// </summary>
    private void ApplyThemeRecursive(Control root)
    {
        DarkTheme.ApplyDark(root);
        foreach (Control c in root.Controls)
            ApplyThemeRecursive(c);

        if (root is GroupBox gb)
        {
            gb.Paint -= DarkTheme.GroupBoxPaint;
            gb.Paint += DarkTheme.GroupBoxPaint;
            gb.Invalidate();
        }
    }

    /// <summary>
    /// Takes effect at once but is not persisted until Save is pressed. Rows are recoloured because
    /// ColorRow picks theme colours at call time, and the help text is rebuilt because its colours
    /// are baked into the appended text runs.
    /// </summary>
    private void chkDarkMode_CheckedChanged(object? sender, EventArgs e)
    {
        DarkTheme.IsDarkMode = chkDarkMode.Checked;
        ApplyThemeRecursive(this);
        pnlLatencyGraph.Invalidate();
        PopulateHelpTab();
        
        foreach (DataGridViewRow row in dgvTargets.Rows)
        {
            if (row.Tag is Guid id)
            {
                var target = _targets.FirstOrDefault(t => t.Id == id);
                if (target != null) ColorRow(row, target.Status);
            }
        }
    }

    /// <summary>
    /// Relabels every visible string from AppLanguage.Current, where any value other than "EN"
    /// selects Spanish. It runs at startup and after each save, and column headers are looked up by
    /// the names given in InitializeComponent.
    /// </summary>
    private void ApplyLanguage()
    {
        bool es = AppLanguage.Current != "EN";

        // Tab pages
        tabMonitor.Text  = es ? "Monitor"        : "Monitor";
        tabSettings.Text = es ? "Configuración"  : "Settings";
        tabLogs.Text     = es ? "Registros"       : "Logs";
        tabHelp.Text     = es ? "Ayuda"           : "Help";

        // Monitor tab buttons
        btnAdd.Text      = es ? "Agregar"          : "Add";
        btnEdit.Text     = es ? "Editar"           : "Edit";
        btnDelete.Text   = es ? "Eliminar"         : "Delete";
        btnStartAll.Text = es ? "Iniciar Todo"     : "Start All";
        btnStopAll.Text  = es ? "Detener Todo"     : "Stop All";
        btnActivated.Text = es ? "Activar licencia" : "Activate Licence";
        btnRegister.Text = es ? "Registrar"        : "Register";

        // Column headers
        dgvTargets.Columns["colName"].HeaderText      = es ? "Nombre"            : "Name";
        dgvTargets.Columns["colTarget"].HeaderText     = es ? "Destino"           : "Target";
        dgvTargets.Columns["colType"].HeaderText       = es ? "Tipo"              : "Type";
        dgvTargets.Columns["colStatus"].HeaderText     = es ? "Estado"            : "Status";
        dgvTargets.Columns["colLastCheck"].HeaderText  = es ? "Última Revisión"   : "Last Check";
        dgvTargets.Columns["colFails"].HeaderText      = es ? "Fallos"            : "Fail Count";

        // Context menu
        ctxEdit.Text     = es ? "Editar"            : "Edit";
        ctxDelete.Text   = es ? "Eliminar"          : "Delete";
        ctxToggle.Text   = es ? "Habilitar / Deshabilitar" : "Enable / Disable";
        ctxCheckNow.Text = es ? "Revisar Ahora"     : "Check Now";

        // Settings groups
        grpEmail.Text     = es ? "Correo Electrónico (SMTP)" : "Email (SMTP)";
        lblEmailServer.Text  = es ? "Servidor SMTP:"           : "SMTP Server:";
        lblEmailPort.Text    = es ? "Puerto:"                  : "Port:";
        lblEmailUser.Text    = es ? "Usuario:"                 : "Username:";
        lblEmailPass.Text    = es ? "Contraseña:"              : "Password:";
        lblEmailFrom.Text    = es ? "Remitente:"               : "From Address:";
        lblEmailTo.Text      = es ? "Destinatario:"            : "To Address:";
        lblEmailSubject.Text = es ? "Asunto:"                  : "Subject:";
        btnTestEmail.Text    = es ? "Probar Email"             : "Test Email";
        chkEmailSsl.Text     = es ? "Usar SSL"                 : "Use SSL";
        chkEmailEnabled.Text = es ? "Habilitar Correo"         : "Enable Email";

        grpTelegram.Text   = es ? "Telegram"   : "Telegram";
        lblTgToken.Text    = es ? "Token del Bot:" : "Bot Token:";
        lblTgChatId.Text   = es ? "Chat ID:"    : "Chat ID:";
        chkTgEnabled.Text  = es ? "Habilitar Telegram" : "Enable Telegram";
        btnTg.Text         = es ? "Probar Telegram" : "Test Telegram";

        grpSms.Text       = es ? "SMS / WhatsApp (Gateway HTTP)" : "SMS / WhatsApp (HTTP Gateway)";
        lblSmsUrl.Text    = es ? "URL de la API:"  : "API URL:";
        lblSmsKey.Text    = es ? "Clave de API:"   : "API Key:";
        lblSmsFrom.Text   = es ? "Número Origen:"  : "From Number:";
        lblSmsTo.Text     = es ? "Número Destino:" : "To Number:";
        chkSmsEnabled.Text = es ? "Habilitar SMS/WhatsApp" : "Enable SMS/WhatsApp";
        btnSms.Text       = es ? "Probar SMS"      : "Test SMS";

        grpGeneral.Text            = es ? "General"                    : "General";
        lblLanguage.Text           = es ? "Idioma:"                    : "Language:";
        chkMinimizeToTray.Text     = es ? "Minimizar a la bandeja"     : "Minimize to tray";
        chkStartMinimized.Text     = es ? "Iniciar minimizado"         : "Start minimized";
        chkAutoStartMonitoring.Text = es ? "Iniciar monitoreo al arrancar" : "Start monitoring on launch";
        chkDarkMode.Text           = es ? "Modo oscuro"                : "Dark mode";
        btnSaveSettings.Text       = es ? "Guardar Configuración"      : "Save Settings";
        btnOpenLogFolder.Text      = es ? "Abrir Carpeta de Registros" : "Open Log Folder";

        // Tray menu
        trayShow.Text    = es ? "Mostrar"               : "Show";
        trayStart.Text   = es ? "Iniciar Monitoreo"    : "Start Monitoring";
        trayStop.Text    = es ? "Detener Monitoreo"    : "Stop Monitoring";
        trayExit.Text    = es ? "Salir"                 : "Exit";

        // Help tab
        PopulateHelpTab();

        // Redraw graph panel (empty state labels)
        pnlLatencyGraph.Invalidate();
    }

    // ── Grid ─────────────────────────────────────────────────────────────────

    private void PopulateGrid()
    {
        // SelectionChanged is detached while rows are cleared and re-added, so the intermediate
        // selections don't each recompute _selectedTarget and repaint the graph.
        dgvTargets.SelectionChanged -= dgvTargets_SelectionChanged;
        dgvTargets.Rows.Clear();
        foreach (var t in _targets)
            AddGridRow(t);
        dgvTargets.SelectionChanged += dgvTargets_SelectionChanged;
    }

    /// <summary>
    /// Values are passed in column order. The first cell is left blank because
    /// dgvTargets_CellPainting draws the status dot there.
    /// </summary>
    private void AddGridRow(MonitorTarget t)
    {
        int idx = dgvTargets.Rows.Add(
            "",                     // indicator column (blank)
            t.Name,
            t.Target,
            t.Type.ToString(),
            t.StatusDisplay,
            t.LastCheckDisplay,
            t.FailCount
        );
        // Stores the Id rather than the object, so every later lookup searches _targets by Id.
        dgvTargets.Rows[idx].Tag = t.Id;
        ColorRow(dgvTargets.Rows[idx], t.Status);
    }

    /// <summary>
    /// Online and Offline get their own row colours, and Unknown or any other status falls back to
    /// the plain grid background. Text always uses the primary text colour.
    /// </summary>
    private void ColorRow(DataGridViewRow row, TargetStatus status)
    {
        Color bg = status switch
        {
            TargetStatus.Online  => DarkTheme.RowOnline,
            TargetStatus.Offline => DarkTheme.RowOffline,
            _                    => DarkTheme.BgGrid
        };

        row.DefaultCellStyle.BackColor = bg;
        row.DefaultCellStyle.ForeColor = DarkTheme.TextPrimary;
        // Mono does not repaint a row when only its style changes, so cells whose value stayed
        // the same, and the indicator dot, are repainted here.
        dgvTargets.InvalidateRow(row.Index);
    }

    /// <summary>
    /// Scans the rows for the first Tag matching the target's Id and does nothing if no row
    /// matches. The graph is repainted only when this target is the one selected.
    /// </summary>
    private void RefreshGridRow(MonitorTarget t)
    {
        foreach (DataGridViewRow row in dgvTargets.Rows)
        {
            if (row.Tag is Guid id && id == t.Id)
            {
                row.Cells["colName"].Value       = t.Name;
                row.Cells["colTarget"].Value     = t.Target;
                row.Cells["colType"].Value       = t.Type.ToString();
                row.Cells["colStatus"].Value     = t.StatusDisplay;
                row.Cells["colLastCheck"].Value  = t.LastCheckDisplay;
                row.Cells["colFails"].Value      = t.FailCount;
                ColorRow(row, t.Status);
                if (_selectedTarget?.Id == t.Id)
                    pnlLatencyGraph.Invalidate();
                break;
            }
        }
    }

    /// <summary>
    /// Required because the tab control uses OwnerDrawFixed, so Windows draws no tab labels. The
    /// selected tab gets the panel colour, bold accent text and a 3-pixel accent bar along its
    /// bottom edge, and the others get muted text on the form colour.
    /// </summary>
    private void tabControl_DrawItem(object? sender, DrawItemEventArgs e)
    {
        var page = tabControl.TabPages[e.Index];
        var g    = e.Graphics;
        var rect = tabControl.GetTabRect(e.Index);
        bool sel = e.Index == tabControl.SelectedIndex;

        using var bg = new SolidBrush(sel ? DarkTheme.BgPanel : DarkTheme.BgForm);
        g.FillRectangle(bg, rect);

        if (sel)
        {
            using var accent = new SolidBrush(DarkTheme.Accent);
            // With the fixed 110x34 tab size, the bar covers the whole tab width and the bottom 3
            // of its 34 pixels.
            g.FillRectangle(accent, rect.Left, rect.Bottom - 3, rect.Width, 3);
        }

        using var txt = new SolidBrush(sel ? DarkTheme.Accent : DarkTheme.TextMuted);
        var font = new Font("Segoe UI", 9f, sel ? FontStyle.Bold : FontStyle.Regular);
        var sf   = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        g.DrawString(page.Text, font, txt, rect, sf);
    }

    /// <summary>
    /// Handles only data cells in the indicator column. It paints the background and border itself,
    /// then the coloured dot, and sets Handled so the default painting doesn't draw over the dot.
    /// </summary>
    private void dgvTargets_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
    {
        // A row index of -1 is the header row, which keeps its default painting.
        if (e.RowIndex < 0) return;
        // The column is found by name on each call, and a missing column gives -1, which skips
        // custom drawing.
        int indicatorCol = dgvTargets.Columns["colIndicator"]?.Index ?? -1;
        if (indicatorCol < 0 || e.ColumnIndex != indicatorCol) return;

        e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

        var row    = dgvTargets.Rows[e.RowIndex];
        // Stays Unknown when the row has no Guid tag or no target with that Id exists.
        var status = TargetStatus.Unknown;

        if (row.Tag is Guid id)
        {
            var target = _targets.FirstOrDefault(t => t.Id == id);
            if (target != null) status = target.Status;
        }

        var fillColor = status switch
        {
            TargetStatus.Online  => DarkTheme.StatusOnline,
            TargetStatus.Offline => DarkTheme.StatusOffline,
            _                    => DarkTheme.StatusUnknown
        };

        // Centres a 12-pixel dot in the cell. For a 40x22 cell, cx = Left + (40 - 12) / 2 = Left +
        // 14 and cy = Top + (22 - 12) / 2 = Top + 5.
        int d  = 12;
        int cx = e.CellBounds.Left + (e.CellBounds.Width  - d) / 2;
        int cy = e.CellBounds.Top  + (e.CellBounds.Height - d) / 2;

        var gfx = e.Graphics;
        if (gfx == null) { e.Handled = true; return; }

        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        // Only Online targets get a faint halo, drawn 3 pixels larger on each side at alpha 40
        // beneath the dot.
        if (status == TargetStatus.Online)
        {
            using var glow = new SolidBrush(Color.FromArgb(40, DarkTheme.StatusOnline));
            gfx.FillEllipse(glow, cx - 3, cy - 3, d + 6, d + 6);
        }

        using var brush = new SolidBrush(fillColor);
        gfx.FillEllipse(brush, cx, cy, d, d);

        using var borderPen = new Pen(Color.FromArgb(60, 0, 0, 0), 1f);
        gfx.DrawEllipse(borderPen, cx, cy, d, d);

        e.Handled = true;
    }

    /// <summary>
    /// Every selection change recomputes the selected target and repaints the graph, including when
    /// the selection becomes empty.
    /// </summary>
    private void dgvTargets_SelectionChanged(object? sender, EventArgs e)
    {
        _selectedTarget = GetSelectedTarget();
        pnlLatencyGraph.Invalidate();
    }

    /// <summary>
    /// Paints in stages: a gradient background, then a centred message if nothing is selected or
    /// there are no samples, then a y grid with labels, the latest value, the target name, and
    /// finally either a single dot or a smoothed filled line with one dot per sample.
    /// </summary>
    private void pnlLatencyGraph_Paint(object? sender, PaintEventArgs e)
    {
        var g       = e.Graphics;
        var rect    = pnlLatencyGraph.ClientRectangle;
        // The gradient runs vertically from a mode-dependent top colour down to the grid
        // background colour.
        var bgStart = DarkTheme.IsDarkMode ? Color.FromArgb(22, 22, 38) : Color.FromArgb(238, 238, 245);
        var bgEnd   = DarkTheme.BgGrid;

        using var bgBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
            rect, bgStart, bgEnd, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
        g.FillRectangle(bgBrush, rect);

        bool es   = AppLanguage.Current != "EN";
        string noSelectMsg = es ? "Selecciona un destino para ver la latencia" : "Select a target to view latency";
        string noDataMsg   = es ? "Sin datos de latencia aún"                 : "No latency data yet";

        using var labelFont   = new Font("Segoe UI", 8.5f);
        using var labelBrush  = new SolidBrush(DarkTheme.TextMuted);
        using var gridPen     = new Pen(
            DarkTheme.IsDarkMode ? Color.FromArgb(42, 42, 58) : Color.FromArgb(204, 204, 216), 1f);

        if (_selectedTarget == null)
        {
            var sz = g.MeasureString(noSelectMsg, labelFont);
            g.DrawString(noSelectMsg, labelFont, labelBrush,
                (rect.Width - sz.Width) / 2, (rect.Height - sz.Height) / 2);
            return;
        }

        // Both lists are read by index. success[i] says whether sample i was a successful check,
        // and when success is shorter than history, the sample value stands in for it.
        var history = _selectedTarget.LatencyHistory;
        var success = _selectedTarget.LatencySuccess;

        if (history.Count < 1)
        {
            var sz = g.MeasureString(noDataMsg, labelFont);
            g.DrawString(noDataMsg, labelFont, labelBrush,
                (rect.Width - sz.Width) / 2, (rect.Height - sz.Height) / 2);
            return;
        }

        // The padding reserves room for the axis labels on the left and the big value text at the
        // top. A 900x180 panel gives w = 900 - 54 - 14 = 832 and h = 180 - 44 - 24 = 112.
        int padLeft   = 54;
        int padRight  = 14;
        int padTop    = 44;
        int padBottom = 24;
        int w         = rect.Width  - padLeft - padRight;
        int h         = rect.Height - padTop  - padBottom;

        // Only positive samples set the scale, and the maximum is 100 when there are none. yMax
        // adds 20% headroom but never drops below 100: a maximum of 250 gives yMax 300, while a
        // maximum of 50 gives 60 and so 100.
        double maxMs  = history.Where(x => x > 0).DefaultIfEmpty(100).Max();
        double yMax   = Math.Max(100, maxMs * 1.20);

        // Draws five horizontal lines, i = 0..4, from the bottom up. With yMax 300 and h 112 they
        // sit at padTop + 112, 84, 56, 28 and 0, labelled 0, 75, 150, 225 and 300 ms, with integer
        // division on both position and label.
        int gridLines = 4;
        for (int i = 0; i <= gridLines; i++)
        {
            int yPos = padTop + h - (h * i / gridLines);
            g.DrawLine(gridPen, padLeft, yPos, padLeft + w, yPos);
            string gLabel = $"{(int)(yMax * i / gridLines)}ms";
            g.DrawString(gLabel, labelFont, labelBrush, 2, yPos - 8);
        }

        // The newest sample is shown in large text at the top right, truncated to whole
        // milliseconds.
        double lastMs = history[^1];
        var accentColor = DarkTheme.StatusOnline;

        using var bigFont  = new Font("Segoe UI", 18f, FontStyle.Bold);
        using var valBrush = new SolidBrush(accentColor);
        string valText = $"{(int)lastMs} ms";
        var    valSize = g.MeasureString(valText, bigFont);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.DrawString(valText, bigFont, valBrush, rect.Width - valSize.Width - padRight, 4);

        using var nameBrushSub = new SolidBrush(DarkTheme.TextMuted);
        using var nameFont     = new Font("Segoe UI", 8f);
        g.DrawString(_selectedTarget.Name, nameFont, nameBrushSub, padLeft + 2, padTop + 2);

        // With exactly one sample there is no line to draw, so one dot is placed at the horizontal
        // centre, clamped into the plot area and coloured by its success flag.
        if (history.Count < 2)
        {
            double single  = history[0];
            int    singleX = padLeft + w / 2;
            int    singleY = padTop + h - (int)(h * (single / yMax));
            singleY = Math.Max(padTop, Math.Min(padTop + h, singleY));
            bool singleOk = success.Count > 0 ? success[0] : single > 0;
            using var dotBrush = new SolidBrush(singleOk ? DarkTheme.StatusOnline : DarkTheme.StatusOffline);
            g.FillEllipse(dotBrush, singleX - 4, singleY - 4, 8, 8);
            return;
        }

        // Samples are spread evenly from the left to the right edge. With n = 5 and w = 832 the x
        // positions are 54, 262, 470, 678 and 886. Each y is clamped into the plot area, so zero
        // or negative values sit on the bottom line.
        int n = history.Count;
        var points = new List<PointF>();
        for (int i = 0; i < n; i++)
        {
            float x = padLeft + (float)i / (n - 1) * w;
            double ms = history[i];
            float yVal = padTop + h - (float)(h * (ms / yMax));
            yVal = Math.Max(padTop, Math.Min(padTop + h, yVal));
            points.Add(new PointF(x, yVal));
        }

        using var linePen = new Pen(accentColor, 2f);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        // Draws a cardinal spline with tension 0.3, so the line passes through every sample with
        // only slight rounding between them.
        if (points.Count >= 2)
            g.DrawCurve(linePen, points.ToArray(), 0.3f);

        // The fill polygon follows the points with straight segments and closes down to the
        // baseline under the last and first points. It is drawn at alpha 30 on top of the curve.
        var fillPts = new List<PointF>(points);
        fillPts.Add(new PointF(points[^1].X, padTop + h));
        fillPts.Add(new PointF(points[0].X,  padTop + h));

        using var fillBrush = new SolidBrush(Color.FromArgb(30, accentColor));
        g.FillPolygon(fillBrush, fillPts.ToArray());

        // Each sample gets a 6-pixel dot, coloured by its success flag when one exists, or
        // otherwise by whether its latency is positive.
        for (int i = 0; i < points.Count; i++)
        {
            bool ok      = success.Count > i ? success[i] : history[i] > 0;
            var  dotColor = ok ? DarkTheme.StatusOnline : DarkTheme.StatusOffline;
            using var dotBrush = new SolidBrush(dotColor);
            g.FillEllipse(dotBrush, points[i].X - 3, points[i].Y - 3, 6, 6);
        }
    }

    // ── Events ───────────────────────────────────────────────────────────────

    private void OnTargetStatusChanged(object? sender, TargetStatusChangedEventArgs e)
    {
        // Invoke runs the handler again on the UI thread and blocks the raising thread until it
        // finishes, so only grid-thread code updates the row.
        if (InvokeRequired) { Invoke(() => OnTargetStatusChanged(sender, e)); return; }
        RefreshGridRow(e.Target);
    }

    private void OnCheckCycleCompleted(object? sender, EventArgs e)
    {
        if (InvokeRequired) Invoke(() => OnCheckCycleCompleted(sender, e));
    }

    /// <summary>
    /// The countdown is the engine's next check time minus now, truncated and floored at zero: 12.7
    /// s left shows "12s", and an overdue check shows "0s".
    /// </summary>
    private void StatusTimer_Tick(object? sender, EventArgs e)
    {
        bool es = AppLanguage.Current != "EN";
        if (_engine.IsRunning)
        {
            var next      = _engine.GetNextCheckTime();
            double secs   = (next - DateTime.Now).TotalSeconds;
            string fmt    = es ? "Próxima revisión en: {0}s" : "Next check in: {0}s";
            string status = es ? "Monitoreando: Activo" : "Monitoring: Running";
            lblStatus.Text      = status + "  |  " + string.Format(fmt, Math.Max(0, (int)secs));
            lblStatus.ForeColor = DarkTheme.StatusOnline;
        }
        else
        {
            lblStatus.Text      = es ? "Monitoreando: Detenido" : "Monitoring: Stopped";
            lblStatus.ForeColor = DarkTheme.TextMuted;
        }
    }

    /// <summary>
    /// The method re-invokes itself on the UI thread first, because log lines can come from any
    /// thread that logs.
    /// </summary>
    private void OnLogEntry(string line)
    {
        if (InvokeRequired) { Invoke(() => OnLogEntry(line)); return; }

        var color = DarkTheme.TextPrimary;
        // The first tag found wins, checked in the order ERROR, WARN, INFO, DEBUG, each as
        // LogService pads it to five characters. Untagged lines keep the primary colour.
        if (line.Contains("[ERROR]")) color = DarkTheme.LogError;
        else if (line.Contains("[WARN ]")) color = DarkTheme.LogWarn;
        else if (line.Contains("[INFO ]")) color = DarkTheme.LogInfo;
        else if (line.Contains("[DEBUG]")) color = DarkTheme.LogDebug;

        // After appending, only the line's own characters are selected and coloured. The newline
        // is left out, so the next append starts with fresh colouring.
        int startCount = rtbLog.TextLength;
        rtbLog.AppendText(line + Environment.NewLine);
        rtbLog.Select(startCount, line.Length);
        rtbLog.SelectionColor = color;

        // Moves the caret to the end and scrolls to it, so the newest entry stays in view.
        rtbLog.SelectionStart = rtbLog.Text.Length;
        rtbLog.ScrollToCaret();
    }

    // ── Monitor tab buttons ──────────────────────────────────────────────────

    private void btnAdd_Click(object? sender, EventArgs e)
    {
        using var dlg = new AddEditTargetForm(null);
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            _targets.Add(dlg.Result);
            _settingsService.SaveTargets(_targets);
            AddGridRow(dlg.Result);
            _log.Info($"Target added: {dlg.Result.Name}");
        }
    }

    private void btnEdit_Click(object? sender, EventArgs e) => EditSelected();

    private void btnDelete_Click(object? sender, EventArgs e) => DeleteSelected();

    /// <summary>
    /// Monitoring only starts when the licence service allows it. Otherwise a warning is shown and
    /// the activation dialog opens, and the button states stay as they were.
    /// </summary>
    private void btnStartAll_Click(object? sender, EventArgs e)
    {
        if (!LicenseService.IsMonitoringAllowed())
        {
            MessageBox.Show("El periodo de prueba ha expirado. Por favor, active su licencia.",
                "Licencia requerida", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            ShowActivationDialog();
            return;
        }
        _engine.Start();
        btnStartAll.Enabled = false;
        btnStopAll.Enabled  = true;
        UpdateTrayMenuState();
    }

    /// <summary>
    /// Mirrors the start handler: stops the engine, swaps the enabled buttons and syncs the tray
    /// menu from the engine's running state.
    /// </summary>
    private void btnStopAll_Click(object? sender, EventArgs e)
    {
        _engine.Stop();
        btnStartAll.Enabled = true;
        btnStopAll.Enabled  = false;
        UpdateTrayMenuState();
    }

    /// <summary>
    /// The dialog's result replaces the original target at the same list index, and the list is
    /// handed to the engine again and saved. The row is found by dlg.Result.Id, so it only
    /// refreshes when the dialog keeps the target's Id.
    /// </summary>
    private void EditSelected()
    {
        var target = GetSelectedTarget();
        if (target == null) return;
        using var dlg = new AddEditTargetForm(target);
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            int idx = _targets.IndexOf(target);
            _targets[idx] = dlg.Result;
            _engine.Targets = _targets;
            _settingsService.SaveTargets(_targets);
            RefreshGridRow(dlg.Result);
            _log.Info($"Target updated: {dlg.Result.Name}");

            // Points the graph at the new object, because the old one is no longer in the list.
            if (_selectedTarget?.Id == dlg.Result.Id)
                _selectedTarget = dlg.Result;
        }
    }

    /// <summary>
    /// Asks for confirmation in the current language. On Yes, the graph's selection is cleared
    /// before the target is removed, and then the list is saved, the grid rebuilt from the list and
    /// the graph repainted.
    /// </summary>
    private void DeleteSelected()
    {
        var target = GetSelectedTarget();
        if (target == null) return;
        bool es = AppLanguage.Current != "EN";
        string msg   = string.Format(es ? "¿Eliminar '{0}'?" : "Delete '{0}'?", target.Name);
        string title = es ? "Confirmar" : "Confirm";
        if (MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            if (_selectedTarget?.Id == target.Id)
                _selectedTarget = null;

            _targets.Remove(target);
            _settingsService.SaveTargets(_targets);
            PopulateGrid();
            pnlLatencyGraph.Invalidate();
            _log.Info($"Target deleted: {target.Name}");
        }
    }

    /// <summary>
    /// Returns the target behind the first selected row, which is the only one because MultiSelect
    /// is off. It returns null when nothing is selected, when the row has no Guid tag or when no
    /// target has that Id, and any exception while reading the grid also yields null.
    /// </summary>
    private MonitorTarget? GetSelectedTarget()
    {
        try
        {
            if (dgvTargets.SelectedRows.Count == 0) return null;
            var row = dgvTargets.SelectedRows[0];
            if (row?.Tag is not Guid id) return null;
            return _targets.FirstOrDefault(t => t.Id == id);
        }
        catch { return null; }
    }

    /// <summary>
    /// Syncs the toggle's check mark with the selected target just before the menu appears. With no
    /// selection the mark keeps its last state.
    /// </summary>
    private void ctxMenu_Opening(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        var target = GetSelectedTarget();
        if (target != null) ctxToggle.Checked = target.IsEnabled;
    }

    private void ctxEdit_Click(object? sender, EventArgs e) => EditSelected();

    private void ctxDelete_Click(object? sender, EventArgs e) => DeleteSelected();

    /// <summary>
    /// Flips IsEnabled on the target object in _targets itself, then saves the list and refreshes
    /// its row.
    /// </summary>
    private void ctxToggle_Click(object? sender, EventArgs e)
    {
        var target = GetSelectedTarget();
        if (target == null) return;
        target.IsEnabled = !target.IsEnabled;
        _settingsService.SaveTargets(_targets);
        RefreshGridRow(target);
        _log.Info($"Target {(target.IsEnabled ? "enabled" : "disabled")}: {target.Name}");
    }

    /// <summary>
    /// Runs one check outside the schedule with no cancellation. After the await, the row refresh
    /// continues on the UI thread through the form's synchronisation context.
    /// </summary>
    private async void ctxCheckNow_Click(object? sender, EventArgs e)
    {
        var target = GetSelectedTarget();
        if (target == null) return;
        _log.Info($"Manual check: {target.Name}");
        await _engine.CheckTargetAsync(target, CancellationToken.None);
        RefreshGridRow(target);
    }

    // ── Settings tab ─────────────────────────────────────────────────────────

    private void LoadSettingsToUI()
    {
        txtEmailServer.Text    = _settings.Email.Server;
        // The stored port must lie within the 1–65535 range set in BuildEmailGroup, because
        // NumericUpDown throws when Value is outside Minimum..Maximum.
        numEmailPort.Value     = _settings.Email.Port;
        txtEmailUser.Text      = _settings.Email.Username;
        txtEmailPass.Text      = _settings.Email.Password;
        txtEmailFrom.Text      = _settings.Email.From;
        txtEmailTo.Text        = _settings.Email.To;
        txtEmailSubject.Text   = _settings.Email.Subject;
        chkEmailEnabled.Checked = _settings.Email.Enabled;
        chkEmailSsl.Checked     = _settings.Email.UseSsl;

        txtTgToken.Text       = _settings.Telegram.BotToken;
        txtTgChatId.Text      = _settings.Telegram.ChatId;
        chkTgEnabled.Checked  = _settings.Telegram.Enabled;

        txtSmsUrl.Text        = _settings.Sms.ApiUrl;
        txtSmsKey.Text        = _settings.Sms.ApiKey;
        txtSmsFrom.Text       = _settings.Sms.FromNumber;
        txtSmsTo.Text         = _settings.Sms.ToNumber;
        chkSmsEnabled.Checked = _settings.Sms.Enabled;

        chkMinimizeToTray.Checked      = _settings.General.MinimizeToTray;
        chkStartMinimized.Checked      = _settings.General.StartMinimized;
        chkAutoStartMonitoring.Checked = _settings.General.AutoStartMonitoring;
        chkDarkMode.Checked            = _settings.General.DarkMode;
        // Index 1 is English and any other stored language selects Spanish, matching the item
        // order added in BuildGeneralGroup.
        cboLanguage.SelectedIndex      = _settings.General.Language == "EN" ? 1 : 0;
    }

    /// <summary>
    /// Copies every field back into the shared settings object. All text is trimmed except the
    /// password, so spaces in a password are kept as typed.
    /// </summary>
    private void btnSaveSettings_Click(object? sender, EventArgs e)
    {
        _settings.Email.Server     = txtEmailServer.Text.Trim();
        _settings.Email.Port       = (int)numEmailPort.Value;
        _settings.Email.Username   = txtEmailUser.Text.Trim();
        _settings.Email.Password   = txtEmailPass.Text;
        _settings.Email.From       = txtEmailFrom.Text.Trim();
        _settings.Email.To         = txtEmailTo.Text.Trim();
        _settings.Email.Subject    = txtEmailSubject.Text.Trim();
        _settings.Email.Enabled    = chkEmailEnabled.Checked;
        _settings.Email.UseSsl     = chkEmailSsl.Checked;

        _settings.Telegram.BotToken = txtTgToken.Text.Trim();
        _settings.Telegram.ChatId   = txtTgChatId.Text.Trim();
        _settings.Telegram.Enabled  = chkTgEnabled.Checked;

        _settings.Sms.ApiUrl      = txtSmsUrl.Text.Trim();
        _settings.Sms.ApiKey      = txtSmsKey.Text.Trim();
        _settings.Sms.FromNumber  = txtSmsFrom.Text.Trim();
        _settings.Sms.ToNumber    = txtSmsTo.Text.Trim();
        _settings.Sms.Enabled     = chkSmsEnabled.Checked;

        _settings.General.MinimizeToTray      = chkMinimizeToTray.Checked;
        _settings.General.StartMinimized      = chkStartMinimized.Checked;
        _settings.General.AutoStartMonitoring = chkAutoStartMonitoring.Checked;
        _settings.General.DarkMode            = chkDarkMode.Checked;
        // Index 1 maps back to "EN" and anything else to "ES". Setting AppLanguage.Current before
        // ApplyLanguage below makes the new language take effect at once.
        _settings.General.Language            = cboLanguage.SelectedIndex == 1 ? "EN" : "ES";
        AppLanguage.Current                   = _settings.General.Language;

        // The settings are saved first, then the live notifier receives the updated object, then
        // the UI is relabelled, so the confirmation box already uses the new language.
        _settingsService.SaveSettings(_settings);
        _notifier.UpdateSettings(_settings);
        ApplyLanguage();
        _log.Info("Settings saved.");
        bool es2 = AppLanguage.Current != "EN";
        MessageBox.Show(es2 ? "Configuración guardada." : "Settings saved.",
            es2 ? "IPMonitor" : "IPMonitor", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Builds a temporary NotificationService from the current, possibly unsaved, email fields with
    /// Enabled forced to true. The test therefore works before saving and while the channel is
    /// switched off, and it leaves the live notifier untouched.
    /// </summary>
    private async void btnTestEmail_Click(object? sender, EventArgs e)
    {
        var temp = new NotificationService(new AppSettings
        {
            Email = new EmailSettings
            {
                Server    = txtEmailServer.Text.Trim(),
                Port      = (int)numEmailPort.Value,
                Username  = txtEmailUser.Text.Trim(),
                Password  = txtEmailPass.Text,
                From      = txtEmailFrom.Text.Trim(),
                To        = txtEmailTo.Text.Trim(),
                Subject   = txtEmailSubject.Text.Trim(),
                UseSsl    = chkEmailSsl.Checked,
                Enabled   = true
            }
        });
        bool ok = await temp.TestEmailAsync();
        ShowTestResult(ok, "Email");
    }

    /// <summary>
    /// Like the email test, this uses only the typed Telegram fields with the channel forced on,
    /// and leaves every other section at its defaults.
    /// </summary>
    private async void btnTestTelegram_Click(object? sender, EventArgs e)
    {
        var temp = new NotificationService(new AppSettings
        {
            Telegram = new TelegramSettings
            {
                BotToken = txtTgToken.Text.Trim(),
                ChatId   = txtTgChatId.Text.Trim(),
                Enabled  = true
            }
        });
        bool ok = await temp.TestTelegramAsync();
        ShowTestResult(ok, "Telegram");
    }

    /// <summary>
    /// Like the other tests, this uses the typed gateway fields with Enabled forced to true, in a
    /// temporary service.
    /// </summary>
    private async void btnTestSms_Click(object? sender, EventArgs e)
    {
        var temp = new NotificationService(new AppSettings
        {
            Sms = new SmsSettings
            {
                ApiUrl     = txtSmsUrl.Text.Trim(),
                ApiKey     = txtSmsKey.Text.Trim(),
                FromNumber = txtSmsFrom.Text.Trim(),
                ToNumber   = txtSmsTo.Text.Trim(),
                Enabled    = true
            }
        });
        bool ok = await temp.TestSmsAsync();
        ShowTestResult(ok, "SMS/WhatsApp");
    }

    /// <summary>
    /// Puts the channel name in both the message and the title, with the OK or ERROR wording in the
    /// current language.
    /// </summary>
    private void ShowTestResult(bool ok, string channel)
    {
        bool es = AppLanguage.Current != "EN";
        if (ok)
            MessageBox.Show($"{channel}: {(es ? "Prueba enviada correctamente" : "Test sent successfully")}",
                $"{channel} - OK", MessageBoxButtons.OK, MessageBoxIcon.Information);
        else
            MessageBox.Show($"{channel}: {(es ? "Error al enviar la prueba. Revise la configuracion y los logs." : "Test failed. Check settings and logs.")}",
                $"{channel} - ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Toggles masking of the password box. The button reads "***" while the password is masked and
    /// "abc" while it is shown, replacing the "..." set when the group is built.
    /// </summary>
    private void btnShowPass_Click(object? sender, EventArgs e)
    {
        txtEmailPass.UseSystemPasswordChar = !txtEmailPass.UseSystemPasswordChar;
        btnShowPass.Text = txtEmailPass.UseSystemPasswordChar ? "***" : "abc";
    }

    // ── Logs tab ─────────────────────────────────────────────────────────────

    private void btnOpenLogFolder_Click(object? sender, EventArgs e)
    {
        // The folder comes from the log service, and Explorer opens only if the folder exists.
        // Otherwise an information box is shown.
        string path = _log.LogDirectory;
        if (Directory.Exists(path))
            Process.Start("explorer.exe", path);
        else
        {
            bool es = AppLanguage.Current != "EN";
            MessageBox.Show(es ? "Carpeta de registros no encontrada." : "Log folder not found.",
                "IPMonitor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    // ── Help tab ─────────────────────────────────────────────────────────────

    private void PopulateHelpTab()
    {
        // Rebuilds the whole help text, because fonts and colours are baked into each appended run
        // and must follow the current language and theme. Each SelectionFont and SelectionColor
        // set before AppendText styles the text appended after it.
        bool es = AppLanguage.Current != "EN";
        rtbHelp.Clear();
        rtbHelp.BackColor = DarkTheme.BgPanel;

        rtbHelp.SelectionFont  = new Font("Segoe UI", 16f, FontStyle.Bold);
        rtbHelp.SelectionColor = DarkTheme.Accent;
        rtbHelp.AppendText(es ? "IPMonitor - Ayuda y Documentación\n\n"
                               : "IPMonitor - Help & Documentation\n\n");

        // Appends one section: a bold 11 pt accent title, then a 9.5 pt body in the primary
        // colour, each in the current language.
        void AddSection(string t_ES, string t_EN, string b_ES, string b_EN)
        {
            rtbHelp.SelectionFont  = new Font("Segoe UI", 11f, FontStyle.Bold);
            rtbHelp.SelectionColor = DarkTheme.Accent;
            rtbHelp.AppendText(es ? t_ES : t_EN);
            rtbHelp.SelectionFont  = new Font("Segoe UI", 9.5f);
            rtbHelp.SelectionColor = DarkTheme.TextPrimary;
            rtbHelp.AppendText(es ? b_ES : b_EN);
        }

        AddSection(
            "Descripción General\n",
            "Overview\n",
            "IPMonitor verifica continuamente la disponibilidad de direcciones IP, dominios, endpoints HTTP, puertos TCP y servicios de streaming. " +
            "Cuando un destino cae o se recupera, envía alertas por Correo, Telegram o SMS/WhatsApp.\n\n",
            "IPMonitor continuously checks the availability of IP addresses, domains, HTTP endpoints, TCP ports, and streaming services. " +
            "When a target goes down or recovers, it sends alerts via Email, Telegram, or SMS/WhatsApp.\n\n");

        AddSection(
            "Pestaña Monitor\n",
            "Monitor Tab\n",
            "• Agregar/Editar/Eliminar destinos con los botones o el menú contextual (clic derecho).\n" +
            "• Usa 'Iniciar Todo' para comenzar el monitoreo y 'Detener Todo' para pausarlo.\n" +
            "• Clic derecho en un destino para habilitarlo/deshabilitarlo o ejecutar una revisión inmediata.\n" +
            "• Selecciona una fila para ver el gráfico de latencia en el panel inferior.\n" +
            "• Colores de estado: Verde = En línea, Rojo = Fuera de línea, Blanco = Desconocido.\n\n",
            "• Add/Edit/Delete targets using the buttons or right-click context menu.\n" +
            "• Use 'Start All' to begin monitoring and 'Stop All' to pause.\n" +
            "• Right-click a target to enable/disable it or run an immediate check.\n" +
            "• Select a row to view the latency graph in the panel below.\n" +
            "• Status colors: Green = Online, Red = Offline, White = Unknown.\n\n");

        AddSection(
            "Tipos de Revisión\n",
            "Check Types\n",
            "• Ping       - Ping ICMP (3s de espera). Funciona para cualquier host.\n" +
            "• HTTP       - GET HTTP, éxito = código 200-399.\n" +
            "• Puerto     - Conexión TCP a un puerto específico (5s de espera).\n" +
            "• Streaming  - Revisión de puerto TCP + HTTP de respaldo para RTMP/HLS.\n\n",
            "• Ping       - ICMP ping (3s timeout). Works for any host.\n" +
            "• HTTP       - HTTP GET, success = status 200-399.\n" +
            "• Port       - TCP connect to a specific port (5s timeout).\n" +
            "• Streaming  - TCP port check + HTTP fallback for RTMP/HLS endpoints.\n\n");

        AddSection(
            "Umbrales de Alerta\n",
            "Alert Thresholds\n",
            "• 'Fallos antes de alerta' (por defecto 3): alerta solo tras N fallos consecutivos.\n" +
            "• 'Éxitos para recuperación' (por defecto 2): alerta de recuperación tras N éxitos consecutivos.\n" +
            "  Esto evita alertas por fluctuaciones de red transitorias.\n\n",
            "• 'Failures before alert' (default 3): alerts only after N consecutive failures.\n" +
            "• 'Successes for recovery' (default 2): recovery alert after N consecutive successes.\n" +
            "  This prevents flapping alerts from transient network blips.\n\n");

        AddSection(
            "Pestaña Configuración\n",
            "Settings Tab\n",
            "• Correo: Configura el servidor SMTP para alertas por correo.\n" +
            "• Telegram: Proporciona un Token de Bot y Chat ID para notificaciones Telegram.\n" +
            "• SMS/WhatsApp: Usa cualquier gateway HTTP (ej. Twilio, D7 Networks).\n" +
            "  Payload enviado: { apikey, from, to, message }.\n" +
            "• Intervalo por Destino: Cada destino tiene su propio intervalo de revisión (en segundos).\n" +
            "• Minimizar a la bandeja: La app se oculta en la bandeja del sistema al minimizar/cerrar.\n\n",
            "• Email: Configure SMTP server for email alerts.\n" +
            "• Telegram: Provide a Bot Token and Chat ID for Telegram notifications.\n" +
            "• SMS/WhatsApp: Use any HTTP-based gateway (e.g. Twilio, D7 Networks).\n" +
            "  Payload sent: { apikey, from, to, message }.\n" +
            "• Per-Target Interval: Each target has its own check interval (seconds).\n" +
            "• Minimize to Tray: App hides to system tray on minimize/close.\n\n");

        AddSection(
            "Pestaña Registros\n",
            "Logs Tab\n",
            "• Salida de registro en vivo en tiempo real.\n" +
            "• Archivos de registro diarios guardados en logs/log_AAAA-MM-DD.txt junto al ejecutable.\n" +
            "• Haz clic en 'Abrir Carpeta de Registros' para ver los archivos en el Explorador.\n\n",
            "• Live log output shown in real time.\n" +
            "• Daily log files saved to logs/log_YYYY-MM-DD.txt next to the executable.\n" +
            "• Click 'Open Log Folder' to view log files in Explorer.\n\n");

        AddSection(
            "Bandeja del Sistema\n",
            "System Tray\n",
            "• Doble clic en el ícono de la bandeja para restaurar la ventana.\n" +
            "• Clic derecho para: Mostrar, Iniciar Monitoreo, Detener Monitoreo, Salir.\n\n",
            "• Double-click the tray icon to restore the window.\n" +
            "• Right-click for: Show, Start Monitoring, Stop Monitoring, Exit.\n\n");

        AddSection(
            "Archivos de Datos\n",
            "Data Files\n",
            "• targets.json - Lista guardada de destinos monitoreados.\n" +
            "• settings.json - Configuración de la aplicación.\n\n",
            "• targets.json - Saved list of monitored targets.\n" +
            "• settings.json - Application settings.\n\n");

        // Branding footer
        rtbHelp.SelectionFont  = new Font("Segoe UI", 9f, FontStyle.Italic);
        rtbHelp.SelectionColor = DarkTheme.TextMuted;
        rtbHelp.AppendText(es
            ? "NetWatchDev (C) 2026 V3.1\n"
            : "NetWatchDev (C) 2026 V3.1\n");
        rtbHelp.SelectionFont  = new Font("Segoe UI", 9f);
        rtbHelp.SelectionColor = DarkTheme.TextPrimary;
        rtbHelp.AppendText(es ? "Sitio web: " : "Website: ");
        // The link is styled by hand: the start is recorded, the text appended, that exact range
        // selected and recoloured with underline, and then deselected. DetectUrls also makes it
        // clickable through rtbHelp_LinkClicked.
        int linkStart = rtbHelp.TextLength;
        rtbHelp.AppendText("https://netwatchdev.example");
        rtbHelp.Select(linkStart, "https://netwatchdev.example".Length);
        rtbHelp.SelectionColor = DarkTheme.Accent;
        rtbHelp.SelectionFont  = new Font("Segoe UI", 9f, FontStyle.Underline);
        rtbHelp.DeselectAll();
    }

    /// <summary>
    /// Opens the clicked link text through the shell, so the system's default handler for that
    /// address opens it.
    /// </summary>
    private void rtbHelp_LinkClicked(object? sender, LinkClickedEventArgs e)
    {
        if (e.LinkText != null)
            Process.Start(new ProcessStartInfo(e.LinkText) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the same website as the help tab footer through the shell.
    /// </summary>
    private void lnkCredits_Click(object? sender, EventArgs e)
    {
        Process.Start(new ProcessStartInfo("https://netwatchdev.example") { UseShellExecute = true });
    }

    // ── Tray ─────────────────────────────────────────────────────────────────

    private void SetupTrayIcon()
    {
        // The icon and context menu are already set in InitializeComponent. Here the icon is made
        // visible, and a double-click brings the window back.
        notifyIcon.Text     = "IPMonitor";
        notifyIcon.Visible  = true;
        notifyIcon.DoubleClick += (s, e) => RestoreFromTray();
    }

    /// <summary>
    /// Hides the window and removes its taskbar button, so only the tray icon remains.
    /// </summary>
    private void HideToTray()
    {
        Hide();
        ShowInTaskbar = false;
    }

    /// <summary>
    /// Undoes HideToTray and also restores a minimised window to normal before bringing it to the
    /// front.
    /// </summary>
    private void RestoreFromTray()
    {
        Show();
        ShowInTaskbar    = true;
        WindowState      = FormWindowState.Normal;
        Activate();
    }

    /// <summary>
    /// Mirrors the engine's running state, so only the menu item that would change the state is
    /// enabled.
    /// </summary>
    private void UpdateTrayMenuState()
    {
        trayStart.Enabled = !_engine.IsRunning;
        trayStop.Enabled  =  _engine.IsRunning;
    }

    private void trayShow_Click(object? sender, EventArgs e)  => RestoreFromTray();
    private void trayStart_Click(object? sender, EventArgs e) => btnStartAll_Click(sender, e);
    private void trayStop_Click(object? sender, EventArgs e)  => btnStopAll_Click(sender, e);
    /// <summary>
    /// Sets _forceClose before exiting, so OnFormClosing performs a real shutdown instead of hiding
    /// to the tray.
    /// </summary>
    private void trayExit_Click(object? sender, EventArgs e)
    {
        _forceClose = true;
        Application.Exit();
    }

    // ── License ─────────────────────────────────────────────────────────────

    private void CheckLicenseStatus()
    {
        // Runs at startup and after a successful activation. The title shows the licensee when
        // activated, the remaining days while the trial lasts, and an expired notice otherwise,
        // which is also logged as a warning.
        LicenseService.StartTrial();
        int remaining = LicenseService.GetRemainingTrialDays();
        
        if (LicenseService.IsActivated())
        {
            var info = LicenseService.GetLicenseInfo();
            this.Text = $"IPMonitor v4.4 - Licenciado a {info.Email}";
            _log.Info($"Licencia activa para {info.Email}");
        }
        else if (remaining > 0)
        {
            this.Text = $"IPMonitor v4.4 - Prueba: {remaining} dias restantes";
            _log.Info($"Periodo de prueba: {remaining} dias restantes");
        }
        else
        {
            this.Text = "IPMonitor v4.4 - Prueba expirada";
            _log.Warn("Periodo de prueba expirado. Se requiere activacion.");
        }
    }

    /// <summary>
    /// The dialog is modal. The title and log are refreshed only when the dialog reports a
    /// successful activation.
    /// </summary>
    private void ShowActivationDialog()
    {
        using var dlg = new ActivationForm();
        dlg.ShowDialog(this);
        if (dlg.IsActivated)
            CheckLicenseStatus();
    }

    private void ShowRegistrationDialog()
    {
        using var dlg = new RegistrationForm();
        dlg.ShowDialog(this);
    }

    // ── Lifecycle ─────────────────────────────────────────────────────────────

    protected override void OnResize(EventArgs e)
    {
        // The guard handles resizes that happen before settings are ready. Minimising with
        // MinimizeToTray on sends the window to the tray.
        base.OnResize(e);
        if (_settings == null) return;
        if (_settings.General.MinimizeToTray && WindowState == FormWindowState.Minimized)
            HideToTray();
    }

    /// <summary>
    /// A user close with MinimizeToTray on is cancelled and the window is hidden instead. Every
    /// other close stops the engine and the timer, hides the tray icon so it doesn't linger, and
    /// saves the targets before the base handler runs.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (_settings == null) { base.OnFormClosing(e); return; }
        if (!_forceClose && _settings.General.MinimizeToTray && e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            HideToTray();
            return;
        }
        _engine?.Stop();
        _statusTimer?.Stop();
        notifyIcon.Visible = false;
        _settingsService?.SaveTargets(_targets);
        base.OnFormClosing(e);
    }

    /// <summary>
    /// The components container owns the context menu, the tray icon and the tray menu, so
    /// disposing it releases them with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    // ── InitializeComponent ───────────────────────────────────────────────────
    // Full manual layout with dark theme colors throughout

    private System.ComponentModel.IContainer components = null!;

    /// <summary>
    /// Creates and lays out every control with Spanish default text, which ApplyLanguage later
    /// overwrites. BeginInit/EndInit and SuspendLayout/ResumeLayout delay layout until everything
    /// is configured. Docked controls are laid out from the last added to the first, so the toolbar
    /// takes the very bottom of the Monitor tab, the graph sits above it and the grid fills the
    /// rest.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();

        // ── Tab control ───────────────────────────────────────────────────────
        this.tabControl  = new TabControl();
        this.tabMonitor  = new TabPage();
        this.tabSettings = new TabPage();
        this.tabLogs     = new TabPage();
        this.tabHelp     = new TabPage();
        this.dgvTargets  = new DataGridView();
        this.pnlLatencyGraph = new Panel();
        this.btnAdd         = new Button();
        this.btnEdit        = new Button();
        this.btnDelete      = new Button();
        this.btnStartAll    = new Button();
        this.btnStopAll     = new Button();
        this.ctxMenu        = new ContextMenuStrip(components);
        this.ctxEdit        = new ToolStripMenuItem();
        this.ctxDelete      = new ToolStripMenuItem();
        this.ctxToggle      = new ToolStripMenuItem();
        this.ctxCheckNow    = new ToolStripMenuItem();

        // ── Settings panel ────────────────────────────────────────────────────
        this.pnlSettings         = new Panel();
        this.grpEmail            = new GroupBox();
        this.lblEmailServer      = new Label();  this.txtEmailServer = new TextBox();
        this.lblEmailPort        = new Label();  this.numEmailPort   = new NumericUpDown();
        this.lblEmailUser        = new Label();  this.txtEmailUser   = new TextBox();
        this.lblEmailPass        = new Label();  this.txtEmailPass   = new TextBox();
        this.btnShowPass         = new Button();
        this.lblEmailFrom        = new Label();  this.txtEmailFrom   = new TextBox();
        this.lblEmailTo          = new Label();  this.txtEmailTo     = new TextBox();
        this.lblEmailSubject     = new Label();  this.txtEmailSubject= new TextBox();
        this.chkEmailEnabled     = new CheckBox();
        this.chkEmailSsl         = new CheckBox();
        this.grpTelegram         = new GroupBox();
        this.lblTgToken          = new Label();  this.txtTgToken  = new TextBox();
        this.lblTgChatId         = new Label();  this.txtTgChatId = new TextBox();
        this.chkTgEnabled        = new CheckBox();
        this.grpSms              = new GroupBox();
        this.lblSmsUrl           = new Label();  this.txtSmsUrl   = new TextBox();
        this.lblSmsKey           = new Label();  this.txtSmsKey   = new TextBox();
        this.lblSmsFrom          = new Label();  this.txtSmsFrom  = new TextBox();
        this.lblSmsTo            = new Label();  this.txtSmsTo    = new TextBox();
        this.chkSmsEnabled       = new CheckBox();
        this.grpGeneral          = new GroupBox();
        this.lblLanguage         = new Label();  this.cboLanguage = new ComboBox();
        this.chkMinimizeToTray   = new CheckBox();
        this.chkStartMinimized   = new CheckBox();
        this.chkAutoStartMonitoring = new CheckBox();
        this.chkDarkMode         = new CheckBox();
        this.btnSaveSettings     = new Button();

        // ── Logs panel ────────────────────────────────────────────────────────
        this.rtbLog          = new RichTextBox();
        this.btnOpenLogFolder = new Button();

        // ── Help panel ────────────────────────────────────────────────────────
        this.rtbHelp = new RichTextBox();

        // ── Status bar ────────────────────────────────────────────────────────
        this.statusStrip  = new StatusStrip();
        this.lblStatus    = new ToolStripStatusLabel();
        this.lnkCredits   = new ToolStripStatusLabel();

        // ── Tray ─────────────────────────────────────────────────────────────
        this.notifyIcon = new NotifyIcon(components);
        this.trayMenu   = new ContextMenuStrip(components);
        this.trayShow   = new ToolStripMenuItem();
        this.trayStart  = new ToolStripMenuItem();
        this.trayStop   = new ToolStripMenuItem();
        this.trayExit   = new ToolStripMenuItem();

        ((System.ComponentModel.ISupportInitialize)dgvTargets).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numEmailPort).BeginInit();
        SuspendLayout();

        // ── TabControl ────────────────────────────────────────────────────────
        tabControl.Dock          = DockStyle.Fill;
        tabControl.DrawMode      = TabDrawMode.OwnerDrawFixed;
        tabControl.ItemSize      = new Size(110, 34);
        tabControl.SizeMode      = TabSizeMode.Fixed;
        tabControl.BackColor     = DarkTheme.BgForm;
        tabControl.DrawItem     += tabControl_DrawItem;
        tabControl.Controls.AddRange(new Control[] { tabMonitor, tabSettings, tabLogs, tabHelp });

        // ── Tab pages ─────────────────────────────────────────────────────────
        tabMonitor.Text = "Monitor";   tabSettings.Text = "Configuracion";
        tabLogs.Text    = "Registros"; tabHelp.Text      = "Ayuda";
        tabMonitor.BackColor  = DarkTheme.BgForm;
        tabSettings.BackColor = DarkTheme.BgForm;
        tabLogs.BackColor     = DarkTheme.BgForm;
        tabHelp.BackColor     = DarkTheme.BgForm;
        tabMonitor.Padding    = new Padding(4);
        tabSettings.Padding   = new Padding(4);
        tabLogs.Padding       = new Padding(4);
        tabHelp.Padding       = new Padding(4);

        // ── DataGridView ──────────────────────────────────────────────────────
        dgvTargets.Dock              = DockStyle.Fill;
        dgvTargets.AllowUserToAddRows    = false;
        dgvTargets.AllowUserToDeleteRows = false;
        dgvTargets.ReadOnly              = true;
        dgvTargets.SelectionMode         = DataGridViewSelectionMode.FullRowSelect;
        dgvTargets.MultiSelect           = false;
        dgvTargets.AutoSizeColumnsMode   = DataGridViewAutoSizeColumnsMode.Fill;
        dgvTargets.RowHeadersVisible     = false;
        dgvTargets.ContextMenuStrip      = ctxMenu;
        dgvTargets.CellDoubleClick      += (s, e) => { if (e.RowIndex >= 0) EditSelected(); };
        dgvTargets.SelectionChanged     += dgvTargets_SelectionChanged;
        dgvTargets.CellPainting         += dgvTargets_CellPainting;
        DarkTheme.ApplyDarkGrid(dgvTargets);

        var indicatorCol = new DataGridViewTextBoxColumn
        {
            Name           = "colIndicator",
            HeaderText     = "",
            FillWeight     = 4,
            ReadOnly       = true,
            SortMode       = DataGridViewColumnSortMode.NotSortable
        };
        dgvTargets.Columns.Add(indicatorCol);
        dgvTargets.Columns.Add("colName",      "Nombre");
        dgvTargets.Columns.Add("colTarget",    "Destino");
        dgvTargets.Columns.Add("colType",      "Tipo");
        dgvTargets.Columns.Add("colStatus",    "Estado");
        dgvTargets.Columns.Add("colLastCheck", "Ultima Revision");
        dgvTargets.Columns.Add("colFails",     "Fallos");
        dgvTargets.Columns["colName"].FillWeight      = 20;
        dgvTargets.Columns["colTarget"].FillWeight    = 22;
        dgvTargets.Columns["colType"].FillWeight      = 11;
        dgvTargets.Columns["colStatus"].FillWeight    = 11;
        dgvTargets.Columns["colLastCheck"].FillWeight = 20;
        dgvTargets.Columns["colFails"].FillWeight     = 10;

        // ── Graph panel ───────────────────────────────────────────────────────
        pnlLatencyGraph.Dock        = DockStyle.Bottom;
        pnlLatencyGraph.Height      = 180;
        pnlLatencyGraph.BackColor   = DarkTheme.BgGrid;
        pnlLatencyGraph.Paint      += pnlLatencyGraph_Paint;

        // ── Context menu ──────────────────────────────────────────────────────
        ctxEdit.Text     = "Editar";    ctxEdit.Click     += ctxEdit_Click;
        ctxDelete.Text   = "Eliminar";  ctxDelete.Click   += ctxDelete_Click;
        ctxToggle.Text   = "Habilitar / Deshabilitar"; ctxToggle.Click += ctxToggle_Click;
        ctxCheckNow.Text = "Revisar Ahora"; ctxCheckNow.Click += ctxCheckNow_Click;
        ctxMenu.BackColor = DarkTheme.BgPanel;
        ctxMenu.ForeColor = DarkTheme.TextPrimary;
        ctxMenu.RenderMode = ToolStripRenderMode.System;
        ctxMenu.Items.AddRange(new ToolStripItem[] {
            ctxEdit, ctxDelete, new ToolStripSeparator(), ctxToggle, ctxCheckNow
        });
        ctxMenu.Opening += ctxMenu_Opening;

        // ── Button toolbar (Monitor tab) ──────────────────────────────────────
        var toolPanel = new FlowLayoutPanel
        {
            Dock          = DockStyle.Bottom,
            Height        = 46,
            FlowDirection = FlowDirection.LeftToRight,
            Padding       = new Padding(6, 6, 6, 0),
            BackColor     = DarkTheme.BgPanel
        };
        btnAdd.Text      = "Agregar";    btnAdd.Size      = new Size(90, 30); btnAdd.Click      += btnAdd_Click;
        btnEdit.Text     = "Editar";     btnEdit.Size     = new Size(90, 30); btnEdit.Click     += btnEdit_Click;
        btnDelete.Text   = "Eliminar";   btnDelete.Size   = new Size(90, 30); btnDelete.Click   += btnDelete_Click;
        btnStartAll.Text = "Iniciar Todo"; btnStartAll.Size = new Size(100, 30); btnStartAll.Click += btnStartAll_Click;
        btnStopAll.Text  = "Detener Todo"; btnStopAll.Size  = new Size(100, 30); btnStopAll.Click  += btnStopAll_Click;
        btnActivated = new Button { Text = "Activar licencia", Size = new Size(110, 30) };
        btnActivated.Click += (s, e) => ShowActivationDialog();
        btnRegister = new Button { Text = "Registrar", Size = new Size(90, 30) };
        btnRegister.Click += (s, e) => ShowRegistrationDialog();
        DarkTheme.StyleButton(btnAdd,      isAccent: false);
        DarkTheme.StyleButton(btnEdit,     isAccent: false);
        DarkTheme.StyleButton(btnDelete,   isAccent: false, isDanger: true);
        DarkTheme.StyleStartButton(btnStartAll);
        DarkTheme.StyleStopButton(btnStopAll);
        DarkTheme.StyleButton(btnActivated, isAccent: false);
        DarkTheme.StyleButton(btnRegister, isAccent: false);
        btnStopAll.Enabled = false;
        toolPanel.Controls.AddRange(new Control[] {
            btnAdd, btnEdit, btnDelete, btnStartAll, btnStopAll, btnActivated, btnRegister
        });

        tabMonitor.Controls.Add(dgvTargets);
        tabMonitor.Controls.Add(pnlLatencyGraph);
        tabMonitor.Controls.Add(toolPanel);

        // ── Settings panel ────────────────────────────────────────────────────
        pnlSettings.Dock       = DockStyle.Fill;
        pnlSettings.AutoScroll = true;
        pnlSettings.BackColor  = DarkTheme.BgForm;

        BuildEmailGroup();
        BuildTelegramGroup();
        BuildSmsGroup();
        BuildGeneralGroup();

        // Save button
        btnSaveSettings.Text     = "Guardar Configuracion";
        btnSaveSettings.Size     = new Size(180, 32);
        btnSaveSettings.Location = new Point(490, 290);
        btnSaveSettings.Click   += btnSaveSettings_Click;
        DarkTheme.StyleButton(btnSaveSettings, isAccent: true);

        pnlSettings.Controls.AddRange(new Control[] {
            grpEmail, grpTelegram, grpSms, grpGeneral, btnSaveSettings
        });
        tabSettings.Controls.Add(pnlSettings);

        // ── Logs tab ──────────────────────────────────────────────────────────
        rtbLog.Dock        = DockStyle.Fill;
        rtbLog.ReadOnly    = true;
        rtbLog.Multiline   = true;
        rtbLog.ScrollBars  = RichTextBoxScrollBars.Vertical;
        rtbLog.Font        = new Font("Consolas", 9.5f);
        rtbLog.BackColor   = DarkTheme.BgGrid;
        rtbLog.ForeColor   = DarkTheme.TextPrimary;
        rtbLog.WordWrap    = false;

        btnOpenLogFolder.Text     = "Abrir Carpeta de Registros";
        btnOpenLogFolder.Dock     = DockStyle.Bottom;
        btnOpenLogFolder.Height   = 32;
        btnOpenLogFolder.Click   += btnOpenLogFolder_Click;
        DarkTheme.StyleButton(btnOpenLogFolder);

        tabLogs.Controls.Add(rtbLog);
        tabLogs.Controls.Add(btnOpenLogFolder);

        // ── Help tab ──────────────────────────────────────────────────────────
        rtbHelp.Dock         = DockStyle.Fill;
        rtbHelp.ReadOnly     = true;
        rtbHelp.BackColor    = DarkTheme.BgPanel;
        rtbHelp.ForeColor    = DarkTheme.TextPrimary;
        rtbHelp.DetectUrls   = true;
        rtbHelp.LinkClicked += rtbHelp_LinkClicked;
        rtbHelp.ScrollBars   = RichTextBoxScrollBars.Vertical;
        tabHelp.Controls.Add(rtbHelp);

        // ── Status bar ────────────────────────────────────────────────────────
        lblStatus.Text      = "Monitoreando: Detenido";
        lblStatus.Spring    = true;
        lblStatus.TextAlign = ContentAlignment.MiddleLeft;
        lblStatus.ForeColor = DarkTheme.TextMuted;

        lnkCredits.Text          = "NetWatchDev (c) 2026 netwatchdev.example";
        lnkCredits.IsLink        = true;
        lnkCredits.LinkColor     = DarkTheme.Accent;
        lnkCredits.VisitedLinkColor = DarkTheme.Accent;
        lnkCredits.Alignment     = ToolStripItemAlignment.Right;
        lnkCredits.Click        += lnkCredits_Click;

        statusStrip.BackColor = DarkTheme.BgPanel;
        statusStrip.ForeColor = DarkTheme.TextPrimary;
        statusStrip.SizingGrip = false;
        statusStrip.Items.Add(lblStatus);
        statusStrip.Items.Add(lnkCredits);

        // ── Tray ─────────────────────────────────────────────────────────────
        string icoPath = Path.Combine(Application.StartupPath, "Resources", "app_icon.ico");
        notifyIcon.Icon = File.Exists(icoPath)
            ? new Icon(icoPath) : SystemIcons.Application;
        this.Icon = notifyIcon.Icon;
        trayShow.Text  = "Mostrar";   trayShow.Click  += trayShow_Click;
        trayStart.Text = "Iniciar Monitoreo"; trayStart.Click += trayStart_Click;
        trayStop.Text  = "Detener Monitoreo"; trayStop.Click  += trayStop_Click;
        trayExit.Text  = "Salir";     trayExit.Click  += trayExit_Click;
        trayMenu.Items.AddRange(new ToolStripItem[]
        {
            trayShow, new ToolStripSeparator(), trayStart, trayStop, new ToolStripSeparator(), trayExit
        });
        notifyIcon.ContextMenuStrip = trayMenu;

        // ── Form ──────────────────────────────────────────────────────────────
        ((System.ComponentModel.ISupportInitialize)dgvTargets).EndInit();
        ((System.ComponentModel.ISupportInitialize)numEmailPort).EndInit();

        BackColor     = DarkTheme.BgForm;
        ForeColor     = DarkTheme.TextPrimary;
        Font          = new Font("Segoe UI", 9f);
        ClientSize    = new Size(960, 640);
        MinimumSize   = new Size(860, 540);
        Text          = "IPMonitor v4.4";
        StartPosition = FormStartPosition.CenterScreen;
        Controls.Add(tabControl);
        Controls.Add(statusStrip);
        ResumeLayout(false);
        PerformLayout();
    }

    // ── Settings group builders ───────────────────────────────────────────────

    private void BuildEmailGroup()
    {
        // The email group is the largest block in the left column. Its height of 300 fits eight
        // rows spaced 32 pixels apart from y = 26.
        grpEmail.Text     = "Correo Electronico (SMTP)";
        grpEmail.Location = new Point(14, 14);
        grpEmail.Size     = new Size(460, 300);
        grpEmail.BackColor = DarkTheme.BgPanel;
        grpEmail.ForeColor = DarkTheme.Accent;
        grpEmail.Paint    += DarkTheme.GroupBoxPaint;

        // Labels start at x 14 and inputs at x 170 with width 270. Rows then fall at y 26, 58, 90,
        // 122, 154, 186 and 218, and the checkboxes at 250.
        int y = 26; int lx = 14; int tx = 170; int tw = 270;
        DarkRow(grpEmail, lblEmailServer, "Servidor SMTP:",  lx, y, txtEmailServer, tx, y, tw);
        y += 32;
        // The port spinner allows 1 to 65535 and starts at 587 until saved settings are loaded.
        DarkRowNum(grpEmail, lblEmailPort, "Puerto:",        lx, y, numEmailPort, tx, y, 80, 1, 65535, 587);
        y += 32;
        DarkRow(grpEmail, lblEmailUser, "Usuario:",          lx, y, txtEmailUser, tx, y, tw);
        y += 32;
        // The password box is 30 pixels narrower, ending at 170 + 240 = 410, which leaves room for
        // the 26-pixel show button at 170 + 270 - 28 = 412.
        DarkRow(grpEmail, lblEmailPass, "Contrasena:",       lx, y, txtEmailPass, tx, y, tw - 30);
        txtEmailPass.UseSystemPasswordChar = true;
        btnShowPass.Text     = "...";
        btnShowPass.Size     = new Size(26, 23);
        btnShowPass.Location = new Point(tx + tw - 28, y);
        btnShowPass.FlatStyle = FlatStyle.Flat;
        btnShowPass.BackColor = DarkTheme.BgButton;
        btnShowPass.ForeColor = DarkTheme.TextPrimary;
        btnShowPass.FlatAppearance.BorderColor = DarkTheme.BorderColor;
        btnShowPass.Click    += btnShowPass_Click;
        grpEmail.Controls.Add(btnShowPass);
        y += 32;
        DarkRow(grpEmail, lblEmailFrom,    "Remitente:",    lx, y, txtEmailFrom,    tx, y, tw); y += 32;
        DarkRow(grpEmail, lblEmailTo,      "Destinatarios:",lx, y, txtEmailTo,      tx, y, tw); y += 32;
        DarkRow(grpEmail, lblEmailSubject, "Asunto:",       lx, y, txtEmailSubject, tx, y, tw); y += 32;
        chkEmailSsl.Text     = "Usar SSL";
        chkEmailSsl.Location = new Point(lx, y);
        chkEmailSsl.AutoSize = true;
        chkEmailSsl.BackColor = Color.Transparent;
        chkEmailSsl.ForeColor = DarkTheme.TextPrimary;
        chkEmailEnabled.Text     = "Habilitar Correo";
        chkEmailEnabled.Location = new Point(lx + 100, y);
        chkEmailEnabled.AutoSize = true;
        chkEmailEnabled.BackColor = Color.Transparent;
        chkEmailEnabled.ForeColor = DarkTheme.Accent;
        // The test button sits at x 170 + 80 = 250, 2 pixels above the checkbox row so their
        // centres line up.
        btnTestEmail = new Button { Text = "Probar Email", Location = new Point(tx + 80, y - 2), Size = new Size(100, 24) };
        btnTestEmail.FlatStyle = FlatStyle.Flat;
        btnTestEmail.BackColor = DarkTheme.BgButton;
        btnTestEmail.ForeColor = DarkTheme.TextPrimary;
        btnTestEmail.FlatAppearance.BorderColor = DarkTheme.Accent;
        btnTestEmail.Click += btnTestEmail_Click;
        grpEmail.Controls.AddRange(new Control[] { chkEmailSsl, chkEmailEnabled, btnTestEmail });
    }

    private void BuildTelegramGroup()
    {
        grpTelegram.Text     = "Telegram";
        // y 328 places the group 14 pixels below the email group, which ends at 14 + 300 = 314.
        grpTelegram.Location = new Point(14, 328);
        grpTelegram.Size     = new Size(460, 130);
        grpTelegram.BackColor = DarkTheme.BgPanel;
        grpTelegram.ForeColor = DarkTheme.Accent;
        grpTelegram.Paint    += DarkTheme.GroupBoxPaint;

        int y = 26; int lx = 14; int tx = 140; int tw = 300;
        DarkRow(grpTelegram, lblTgToken,  "Token del Bot:", lx, y, txtTgToken,  tx, y, tw); y += 32;
        DarkRow(grpTelegram, lblTgChatId, "Chat ID:",       lx, y, txtTgChatId, tx, y, tw); y += 32;
        chkTgEnabled.Text     = "Habilitar Telegram";
        chkTgEnabled.Location = new Point(lx, y);
        chkTgEnabled.AutoSize = true;
        chkTgEnabled.BackColor = Color.Transparent;
        chkTgEnabled.ForeColor = DarkTheme.Accent;
        chkTgEnabled.FlatStyle = FlatStyle.Flat;
        grpTelegram.Controls.Add(chkTgEnabled);
        // The test button sits at x 140 + 100 = 240, beside the enable checkbox on the same row.
        btnTg = new Button { Text = "Probar Telegram", Location = new Point(tx + 100, y), Size = new Size(120, 26) };
        btnTg.FlatStyle = FlatStyle.Flat;
        btnTg.BackColor = DarkTheme.BgButton;
        btnTg.ForeColor = DarkTheme.TextPrimary;
        btnTg.FlatAppearance.BorderColor = DarkTheme.Accent;
        btnTg.Click += btnTestTelegram_Click;
        grpTelegram.Controls.Add(btnTg);
    }

    private void BuildSmsGroup()
    {
        grpSms.Text     = "SMS / WhatsApp (Gateway HTTP)";
        // y 474 places the group below Telegram, which ends at 328 + 130 = 458.
        grpSms.Location = new Point(14, 474);
        grpSms.Size     = new Size(460, 190);
        grpSms.BackColor = DarkTheme.BgPanel;
        grpSms.ForeColor = DarkTheme.Accent;
        grpSms.Paint    += DarkTheme.GroupBoxPaint;

        int y = 26; int lx = 14; int tx = 140; int tw = 300;
        DarkRow(grpSms, lblSmsUrl,  "URL de la API:",  lx, y, txtSmsUrl,  tx, y, tw); y += 32;
        DarkRow(grpSms, lblSmsKey,  "Clave de API:",   lx, y, txtSmsKey,  tx, y, tw); y += 32;
        DarkRow(grpSms, lblSmsFrom, "Numero Origen:",  lx, y, txtSmsFrom, tx, y, tw); y += 32;
        DarkRow(grpSms, lblSmsTo,   "Numero Destino:", lx, y, txtSmsTo,   tx, y, tw); y += 32;
        chkSmsEnabled.Text     = "Habilitar SMS/WhatsApp";
        chkSmsEnabled.Location = new Point(lx, y);
        chkSmsEnabled.AutoSize = true;
        chkSmsEnabled.BackColor = Color.Transparent;
        chkSmsEnabled.ForeColor = DarkTheme.Accent;
        chkSmsEnabled.FlatStyle = FlatStyle.Flat;
        grpSms.Controls.Add(chkSmsEnabled);
        btnSms = new Button { Text = "Probar SMS", Location = new Point(tx + 100, y), Size = new Size(100, 26) };
        btnSms.FlatStyle = FlatStyle.Flat;
        btnSms.BackColor = DarkTheme.BgButton;
        btnSms.ForeColor = DarkTheme.TextPrimary;
        btnSms.FlatAppearance.BorderColor = DarkTheme.Accent;
        btnSms.Click += btnTestSms_Click;
        grpSms.Controls.Add(btnSms);
    }

    private void BuildGeneralGroup()
    {
        grpGeneral.Text     = "General";
        // x 490 starts a second column 16 pixels right of the groups in the left column, which end
        // at 14 + 460 = 474.
        grpGeneral.Location = new Point(490, 14);
        grpGeneral.Size     = new Size(340, 260);
        grpGeneral.BackColor = DarkTheme.BgPanel;
        grpGeneral.ForeColor = DarkTheme.Accent;
        grpGeneral.Paint    += DarkTheme.GroupBoxPaint;

        int y = 26; int lx = 14; int tx = 160; int tw = 150;

        // Language row
        lblLanguage.AutoSize  = true;
        lblLanguage.Text      = "Idioma:";
        lblLanguage.Location  = new Point(lx, y + 3);
        lblLanguage.BackColor = Color.Transparent;
        lblLanguage.ForeColor = DarkTheme.TextPrimary;
        cboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
        cboLanguage.Location      = new Point(tx, y);
        cboLanguage.Size          = new Size(tw, 23);
        cboLanguage.BackColor     = DarkTheme.BgGrid;
        cboLanguage.ForeColor     = DarkTheme.TextPrimary;
        cboLanguage.FlatStyle     = FlatStyle.Flat;
        // The item order defines the language mapping used by LoadSettingsToUI and
        // btnSaveSettings_Click: index 0 is Spanish and index 1 is English.
        cboLanguage.Items.AddRange(new object[] { "Espanol", "English" });
        cboLanguage.SelectedIndex = 0;
        grpGeneral.Controls.AddRange(new Control[] { lblLanguage, cboLanguage });
        y += 36;

        chkMinimizeToTray.Text      = "Minimizar a la bandeja";
        chkMinimizeToTray.Location  = new Point(lx, y);
        chkMinimizeToTray.AutoSize  = true;
        chkMinimizeToTray.BackColor = Color.Transparent;
        chkMinimizeToTray.ForeColor = DarkTheme.TextPrimary;
        chkMinimizeToTray.FlatStyle = FlatStyle.Flat;
        y += 30;
        chkStartMinimized.Text      = "Iniciar minimizado";
        chkStartMinimized.Location  = new Point(lx, y);
        chkStartMinimized.AutoSize  = true;
        chkStartMinimized.BackColor = Color.Transparent;
        chkStartMinimized.ForeColor = DarkTheme.TextPrimary;
        chkStartMinimized.FlatStyle = FlatStyle.Flat;
        y += 30;
        chkAutoStartMonitoring.Text      = "Iniciar monitoreo al arrancar";
        chkAutoStartMonitoring.Location  = new Point(lx, y);
        chkAutoStartMonitoring.AutoSize  = true;
        chkAutoStartMonitoring.BackColor = Color.Transparent;
        chkAutoStartMonitoring.ForeColor = DarkTheme.Accent;
        chkAutoStartMonitoring.FlatStyle = FlatStyle.Flat;
        y += 30;
        chkDarkMode.Text      = "Modo oscuro";
        chkDarkMode.Location  = new Point(lx, y);
        chkDarkMode.AutoSize  = true;
        chkDarkMode.BackColor = Color.Transparent;
        chkDarkMode.ForeColor = DarkTheme.Accent;
        chkDarkMode.FlatStyle = FlatStyle.Flat;
        // Wired here, before LoadSettingsToUI runs, so loading a saved dark-mode value already
        // re-themes the form through this handler.
        chkDarkMode.CheckedChanged += chkDarkMode_CheckedChanged;
        y += 30;
        grpGeneral.Controls.AddRange(new Control[]
        {
            chkMinimizeToTray, chkStartMinimized, chkAutoStartMonitoring, chkDarkMode
        });
    }

    /// <summary>
    /// Places a label and a 23-pixel-high single-line box on one row. The label is nudged 3 pixels
    /// down so its text lines up with the box, and both are added to the parent.
    /// </summary>
    private void DarkRow(Control parent, Label lbl, string text, int lx, int ly,
        TextBox tb, int tx, int ty, int tw)
    {
        lbl.AutoSize  = true;
        lbl.Text      = text;
        lbl.Location  = new Point(lx, ly + 3);
        lbl.BackColor = Color.Transparent;
        lbl.ForeColor = DarkTheme.TextPrimary;
        tb.Location    = new Point(tx, ty);
        tb.Size        = new Size(tw, 23);
        tb.BackColor   = DarkTheme.BgGrid;
        tb.ForeColor   = DarkTheme.TextPrimary;
        tb.BorderStyle = BorderStyle.FixedSingle;
        parent.Controls.AddRange(new Control[] { lbl, tb });
    }

    /// <summary>
    /// Minimum and Maximum are set before Value, because NumericUpDown checks Value against the
    /// current range and would throw if val fell outside the default 0–100 range.
    /// </summary>
    private void DarkRowNum(Control parent, Label lbl, string text, int lx, int ly,
        NumericUpDown num, int tx, int ty, int tw, int min, int max, int val)
    {
        lbl.AutoSize  = true;
        lbl.Text      = text;
        lbl.Location  = new Point(lx, ly + 3);
        lbl.BackColor = Color.Transparent;
        lbl.ForeColor = DarkTheme.TextPrimary;
        num.Location  = new Point(tx, ty);
        num.Size      = new Size(tw, 23);
        num.Minimum   = min;
        num.Maximum   = max;
        num.Value     = val;
        num.BackColor = DarkTheme.BgGrid;
        num.ForeColor = DarkTheme.TextPrimary;
        parent.Controls.AddRange(new Control[] { lbl, num });
    }
}
