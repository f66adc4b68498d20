using IPMonitor.Forms;
using IPMonitor.Models;
using IPMonitor.Services;

namespace IPMonitor.Tests;

/// <summary>The dialogs are shown (not modally) so their buttons can be clicked.</summary>
public class DialogTests
{
    private static readonly Color Red = Color.FromArgb(255, 82, 82);

    [Fact]
    public void AddEditDialog_EditKeepsTheIdAndTakesTheFields_AddStartsFromDefaults()
    {
        var existing = new MonitorTarget { Name = "old", Target = "10.0.0.1", Type = TargetType.Port, Port = 8080, IntervalSeconds = 30 };
        using var edit = new AddEditTargetForm(existing);
        edit.Show();
        Private.Get<TextBox>(edit, "txtName").Text = "new";
        Private.Get<NumericUpDown>(edit, "numInterval").Value = 15;
        Private.Click(edit, "btnOk");

        Assert.Equal(DialogResult.OK, edit.DialogResult);
        Assert.Equal(existing.Id, edit.Result.Id);
        Assert.Equal(("new", "10.0.0.1", TargetType.Port, 8080, 15), (edit.Result.Name, edit.Result.Target, edit.Result.Type, edit.Result.Port, edit.Result.IntervalSeconds));

        using var add = new AddEditTargetForm(null);
        add.Show();
        Private.Get<TextBox>(add, "txtName").Text = "lo";
        Private.Get<TextBox>(add, "txtTarget").Text = "127.0.0.1";
        Private.Click(add, "btnOk");
        Assert.NotEqual(existing.Id, add.Result.Id);
        Assert.Equal((3, 2, true), (add.Result.FailThreshold, add.Result.SuccessThreshold, add.Result.IsEnabled));
    }

    [Fact]
    public void ActivationDialog_RefusesAMadeUpKeyAndAnEmptyEmailInRed()
    {
        using var dialog = new ActivationForm();
        dialog.Show();
        var status = Private.Get<Label>(dialog, "lblStatus");
        Private.Get<TextBox>(dialog, "txtEmail").Text = "someone@example.com";
        Private.Get<TextBox>(dialog, "txtKey").Text = "ABCD-1234-ABCD-1234";
        Private.Click(dialog, "btnActivate");

        Assert.False(dialog.IsActivated);
        Assert.False(LicenseService.IsActivated());
        Assert.Equal(DialogResult.None, dialog.DialogResult);
        Assert.Equal(Red, status.ForeColor);
        var wrongKey = status.Text;

        Private.Get<TextBox>(dialog, "txtEmail").Text = "";
        Private.Click(dialog, "btnActivate");
        Assert.False(dialog.IsActivated);
        Assert.NotEqual(wrongKey, status.Text);
        Assert.Equal(Red, status.ForeColor);
    }

    [Fact]
    public void RegistrationDialog_RefusesAnAddressWithoutAt()
    {
        using var dialog = new RegistrationForm();
        dialog.Show();
        dialog.Controls.OfType<TextBox>().Single().Text = "nobody";
        dialog.Controls.OfType<Button>().Single().PerformClick();

        var status = dialog.Controls.OfType<Label>().Last();
        Assert.Equal("Por favor, introduzca un correo válido.", status.Text);
        Assert.Equal(Red, status.ForeColor);
    }
}
