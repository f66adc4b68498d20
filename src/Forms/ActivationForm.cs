using IPMonitor.Services;

namespace IPMonitor.Forms;

/// <summary>
/// Licence activation dialog, laid out like RegistrationForm. The key is checked by
/// LicenseService.ActivateLicense; IsActivated is true only after it accepted one.
/// </summary>
public class ActivationForm : Form
{
    private readonly TextBox txtEmail = new();
    private readonly TextBox txtKey = new();
    private readonly Button btnActivate = new();
    private readonly Label lblStatus = new();

    public bool IsActivated { get; private set; }

    public ActivationForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        this.Text = "Activar licencia";
        this.Size = new Size(420, 280);
        this.StartPosition = FormStartPosition.CenterParent;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.BackColor = Color.FromArgb(30, 30, 46);
        this.ForeColor = Color.FromArgb(224, 224, 224);

        var lblEmail = new Label { Text = "Correo electrónico:", Location = new Point(20, 20), Size = new Size(360, 23) };
        var lblKey = new Label { Text = "Clave de activación:", Location = new Point(20, 75), Size = new Size(360, 23) };
        foreach (var (box, y) in new[] { (txtEmail, 45), (txtKey, 100) })
        {
            box.Location = new Point(20, y);
            box.Size = new Size(360, 23);
            box.BackColor = Color.FromArgb(26, 26, 46);
            box.ForeColor = this.ForeColor;
            box.BorderStyle = BorderStyle.FixedSingle;
        }

        btnActivate.Text = "Activar";
        btnActivate.Location = new Point(20, 140);
        btnActivate.Size = new Size(360, 35);
        btnActivate.FlatStyle = FlatStyle.Flat;
        btnActivate.BackColor = Color.FromArgb(0, 212, 170);
        btnActivate.ForeColor = Color.White;
        btnActivate.Font = new Font("Segoe UI", 10, FontStyle.Bold);
        btnActivate.FlatAppearance.BorderSize = 0;
        btnActivate.Click += btnActivate_Click;

        lblStatus.Location = new Point(20, 185);
        lblStatus.Size = new Size(360, 40);
        lblStatus.ForeColor = Color.FromArgb(255, 82, 82);

        this.Controls.AddRange(new Control[] { lblEmail, txtEmail, lblKey, txtKey, btnActivate, lblStatus });
    }

    /// <summary>
    /// An empty field or a key LicenseService refuses leaves the dialog open with a red message.
    /// </summary>
    private void btnActivate_Click(object? sender, EventArgs e)
    {
        string email = txtEmail.Text.Trim();
        string key = txtKey.Text.Trim();
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(key))
        {
            lblStatus.Text = "Introduzca su correo y su clave de activación.";
            return;
        }
        if (!LicenseService.ActivateLicense(email, key))
        {
            lblStatus.Text = "Clave de activación no válida para este correo.";
            return;
        }

        IsActivated = true;
        lblStatus.Text = "Licencia activada correctamente.";
        lblStatus.ForeColor = Color.FromArgb(0, 230, 118);
        MessageBox.Show(this, "Licencia activada correctamente.", "IPMonitor",
            MessageBoxButtons.OK, MessageBoxIcon.Information);
        this.DialogResult = DialogResult.OK;
    }
}
