namespace IPMonitor.Helpers;

/// <summary>
/// The palette of every window. Each colour has a dark and a light value and is read through
/// IsDarkMode, so switching the flag and re-applying the theme recolours the whole UI. Accent,
/// status and warning colours are the same in both themes.
/// </summary>
public static class DarkTheme
{
    public static bool IsDarkMode { get; set; } = true;

    private static Color Pick(Color dark, Color light) => IsDarkMode ? dark : light;

    public static Color BgForm      => Pick(Color.FromArgb(30, 30, 46),    Color.FromArgb(238, 238, 245));
    public static Color BgPanel     => Pick(Color.FromArgb(22, 22, 38),    Color.FromArgb(248, 248, 252));
    public static Color BgGrid      => Pick(Color.FromArgb(26, 26, 46),    Color.FromArgb(255, 255, 255));
    public static Color BgButton    => Pick(Color.FromArgb(42, 42, 58),    Color.FromArgb(222, 222, 232));
    public static Color BorderColor => Pick(Color.FromArgb(42, 42, 58),    Color.FromArgb(204, 204, 216));
    public static Color TextPrimary => Pick(Color.FromArgb(224, 224, 224), Color.FromArgb(30, 30, 46));
    public static Color TextMuted   => Pick(Color.FromArgb(140, 140, 160), Color.FromArgb(100, 100, 120));

    public static Color Accent        => Color.FromArgb(0, 212, 170);
    public static Color StatusOnline  => Color.FromArgb(0, 230, 118);
    public static Color StatusOffline => Color.FromArgb(255, 82, 82);
    /// <summary>White on the dark theme, as the help text says; grey on white backgrounds.</summary>
    public static Color StatusUnknown => Pick(Color.FromArgb(255, 255, 255), Color.FromArgb(160, 160, 175));

    /// <summary>Row backgrounds: a tint of the status colour over the grid background.</summary>
    public static Color RowOnline  => Pick(Color.FromArgb(22, 58, 46),  Color.FromArgb(220, 248, 232));
    public static Color RowOffline => Pick(Color.FromArgb(70, 28, 38),  Color.FromArgb(255, 226, 226));

    public static Color LogError => StatusOffline;
    public static Color LogWarn  => Pick(Color.FromArgb(255, 215, 64), Color.FromArgb(184, 134, 11));
    public static Color LogInfo  => Accent;
    public static Color LogDebug => TextMuted;

    /// <summary>
    /// Colours one control by its kind. Buttons filled with the accent or a status colour and
    /// texts drawn in the accent keep them, since those colours do not change with the theme.
    /// </summary>
    public static void ApplyDark(Control c)
    {
        switch (c)
        {
            case DataGridView grid:
                ApplyDarkGrid(grid);
                break;
            case Button b:
                if (b.BackColor == Accent || b.BackColor == StatusOnline || b.BackColor == StatusOffline) break;
                b.BackColor = BgButton;
                b.ForeColor = TextPrimary;
                b.FlatAppearance.BorderColor = b.FlatAppearance.BorderColor == Accent ? Accent : BorderColor;
                break;
            case GroupBox g:
                g.BackColor = BgPanel;
                g.ForeColor = Accent;
                break;
            case TextBoxBase or ComboBox or NumericUpDown:
                c.BackColor = BgGrid;
                c.ForeColor = TextPrimary;
                break;
            case Label or CheckBox:
                if (c.ForeColor != Accent) c.ForeColor = TextPrimary;
                break;
            case FlowLayoutPanel or StatusStrip:
                c.BackColor = BgPanel;
                c.ForeColor = TextPrimary;
                break;
            default:
                c.BackColor = BgForm;
                c.ForeColor = TextPrimary;
                break;
        }
    }

    public static void ApplyDarkGrid(DataGridView grid)
    {
        grid.BackgroundColor = BgGrid;
        grid.GridColor       = BorderColor;
        grid.BorderStyle     = BorderStyle.None;
        grid.EnableHeadersVisualStyles = false;
        grid.ColumnHeadersDefaultCellStyle.BackColor = BgPanel;
        grid.ColumnHeadersDefaultCellStyle.ForeColor = Accent;
        grid.DefaultCellStyle.BackColor = BgGrid;
        grid.DefaultCellStyle.ForeColor = TextPrimary;
        grid.DefaultCellStyle.SelectionBackColor = Pick(Color.FromArgb(0, 110, 92), Color.FromArgb(178, 236, 224));
        grid.DefaultCellStyle.SelectionForeColor = TextPrimary;
        // 24 px rows give the status dot its 40×24 cell.
        grid.RowTemplate.Height = 24;
    }

    /// <summary>
    /// Paint handler for group boxes: redraws the frame in the border colour and the caption in
    /// the accent, over the system drawing.
    /// </summary>
    public static void GroupBoxPaint(object? sender, PaintEventArgs e)
    {
        if (sender is not GroupBox box) return;
        var g = e.Graphics;
        var caption = g.MeasureString(box.Text, box.Font);
        int top = (int)(caption.Height / 2);

        g.Clear(box.BackColor);
        using var pen = new Pen(BorderColor);
        g.DrawRectangle(pen, 0, top, box.Width - 1, box.Height - top - 1);
        using var bg = new SolidBrush(box.BackColor);
        g.FillRectangle(bg, 8, 0, caption.Width, caption.Height);
        using var fg = new SolidBrush(Accent);
        g.DrawString(box.Text, box.Font, fg, 8, 0);
    }

    /// <summary>Flat button: accent or danger fill with white text, else the plain button colour.</summary>
    public static void StyleButton(Button b, bool isAccent = false, bool isDanger = false)
    {
        b.FlatStyle = FlatStyle.Flat;
        b.Cursor    = Cursors.Hand;
        b.BackColor = isDanger ? StatusOffline : isAccent ? Accent : BgButton;
        b.ForeColor = isDanger || isAccent ? Color.White : TextPrimary;
        b.FlatAppearance.BorderSize  = isDanger || isAccent ? 0 : 1;
        b.FlatAppearance.BorderColor = BorderColor;
    }

    public static void StyleStartButton(Button b)
    {
        StyleButton(b);
        b.BackColor = StatusOnline;
        b.ForeColor = Color.White;
        b.FlatAppearance.BorderSize = 0;
    }

    public static void StyleStopButton(Button b) => StyleButton(b, isDanger: true);
}
