using System.Windows.Forms;

namespace TurboVUi
{
    /// <summary>
    /// The gateway's window: it starts the gateway when shown, shows that it runs, and stops it
    /// when closed.
    /// </summary>
    public class Form1 : Form
    {
        readonly TurboVUi_Gateway_Server server = new TurboVUi_Gateway_Server();

        public Form1()
        {
            Text = "TurboVUi Gateway " + TurboVUi_Gateway_Server.MajVersion + "." + TurboVUi_Gateway_Server.MinVersion + "." + TurboVUi_Gateway_Server.BuildVersion;
            var status = new Label { Dock = DockStyle.Fill };
            Controls.Add(status);
            Load += (sender, e) =>
            {
                server.Start();
                status.Text = "Running. Clients connect on port " + server.Listener.Port + ".";
            };
            FormClosed += (sender, e) => server.Stop();
        }
    }
}
