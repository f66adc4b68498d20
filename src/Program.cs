/*
 * Starts the Windows Forms app by running the main form's message loop.
 */
namespace IPMonitor;

static class Program
{
    [STAThread]
    static void Main()
    {
        ApplicationConfiguration.Initialize();
        System.Windows.Forms.Application.Run(new MainForm());
    }
}
