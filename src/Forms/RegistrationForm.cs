    /*
     * Dialog that emails a license activation request over SMTP, opening a mailto link if sending
     * throws.
     */
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Net.Mail;

    namespace IPMonitor.Forms
    {
    public class RegistrationForm : Form
    {
    public RegistrationForm()
    {
    InitializeComponent();
    }
    
    private void InitializeComponent()
    {
    this.Text = "Registro de licencia";
    this.Size = new Size(420, 220);
    this.StartPosition = FormStartPosition.CenterParent;
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.BackColor = Color.FromArgb(30, 30, 46);
    this.ForeColor = Color.FromArgb(224, 224, 224);
    
    Label lblEmail = new Label
    {
    Text = "Correo electrónico:",
    Location = new Point(20, 20),
    Size = new Size(120, 23),
    ForeColor = this.ForeColor
    };
    
    TextBox txtEmail = new TextBox
    {
    Location = new Point(20, 45),
    Size = new Size(360, 23),
    BackColor = Color.FromArgb(26, 26, 46),
    ForeColor = this.ForeColor,
    BorderStyle = BorderStyle.FixedSingle
    };
    
    Button btnSend = new Button
    {
    Text = "Enviar solicitud",
    Location = new Point(20, 85),
    Size = new Size(360, 35),
    FlatStyle = FlatStyle.Flat,
    BackColor = Color.FromArgb(0, 212, 170),
    ForeColor = Color.White,
    Font = new Font("Segoe UI", 10, FontStyle.Bold)
    };
    btnSend.FlatAppearance.BorderSize = 0;
    
    Label lblStatus = new Label
    {
    Text = "",
    Location = new Point(20, 130),
    Size = new Size(360, 40),
    ForeColor = Color.FromArgb(0, 212, 170),
    TextAlign = ContentAlignment.TopLeft
    };
    
    btnSend.Click += (s, e) =>
    {
    string email = txtEmail.Text.Trim();
    if (string.IsNullOrEmpty(email) || !email.Contains("@"))
    {
    lblStatus.Text = "Por favor, introduzca un correo válido.";
    lblStatus.ForeColor = Color.FromArgb(255, 82, 82);
    return;
    }
    
    try
    {
    SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587);
    smtp.EnableSsl = true;
    smtp.UseDefaultCredentials = false;
    smtp.Credentials = new System.Net.NetworkCredential("licencias@example.com", "");
    
    MailMessage mail = new MailMessage();
    mail.From = new MailAddress(email);
    mail.Subject = "Solicitud de activacion IPMonitor - " + email;
    mail.Body = "El usuario con correo " + email + " solicita una clave de activacion para IPMonitor.";
    mail.IsBodyHtml = false;
    mail.To.Add("licencias@example.com");
    
    smtp.Send(mail);
    lblStatus.Text = "Solicitud enviada correctamente. Recibira su clave por correo.";
    lblStatus.ForeColor = Color.FromArgb(0, 230, 118);
    }
    catch (Exception)
    {
    // Fallback: abrir cliente de correo
    string subject = Uri.EscapeDataString("Solicitud de activacion IPMonitor - " + email);
    string body = Uri.EscapeDataString("El usuario con correo " + email + " solicita una clave de activacion para IPMonitor.");
    string mailto = "mailto:licencias@example.com?subject=" + subject + "&body=" + body;
    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(mailto) { UseShellExecute = true });
    lblStatus.Text = "Se ha abierto su cliente de correo. Envie el mensaje para solicitar su clave.";
    lblStatus.ForeColor = Color.FromArgb(255, 215, 64);
    }
    };
    
    this.Controls.Add(lblEmail);
    this.Controls.Add(txtEmail);
    this.Controls.Add(btnSend);
    this.Controls.Add(lblStatus);
    }
    }
    }
