/*
 * What the host menu program sees of a plug-in: IPlugin2, and FrmTemplate, the window it shows,
 * with the plug-in's work window docked inside it. Closing the window closes the work window too.
 */
using Sunny.UI;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin.Libs
{
    public interface IPlugin2
    {
        string Name();

        FrmTemplate PluginForm();

        Task Start();

        void Stop();

        void ResetCount();
    }

    public class FrmTemplate : UIForm
    {
        public FrmTemplate(Account account, object frmMenu, Form pluginForm)
        {
            Text = account.Code + " " + account.Id;
            Width = 1200;
            Height = 760;
            pluginForm.TopLevel = false;
            pluginForm.FormBorderStyle = FormBorderStyle.None;
            pluginForm.Dock = DockStyle.Fill;
            Controls.Add(pluginForm);
            // Shown with this window, once the host has set the work window up
            Load += (s, e) => pluginForm.Show();
            FormClosing += (s, e) => pluginForm.Close();
        }
    }
}
