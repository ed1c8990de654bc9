/*
 * Stand-in for the host menu program that loads the plug-in. It makes an Account from its command
 * line, creates AppPlugin with a menu object, points the work window at the start page, registers
 * the tool's code list from an optional JSON file ({"<code>": "<selector>", ...}: the menu
 * program's part of supplying a tool's codes), shows the plug-in's window and calls Start.
 * Usage: Host ACCOUNT_ID ACCOUNT_CODE START_URL [CODES_JSON]
 */
using Newtonsoft.Json;
using Obsalin;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Windows.Forms;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var menu = new FrmMenu();
            var plugin = new AppPlugin(new Account { Id = args[0], Code = args[1] }, menu);
            plugin.FrmPlugin.UrlUtama = args[2];
            if (args.Length > 3)
                foreach (var code in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(args[3])))
                    App.IsiListKode(plugin.FrmPlugin.ToolId, 301, code.Value, code.Key);

            menu.Window = plugin.PluginForm();
            menu.Window.FormClosed += (s, e) => Application.Exit();
            menu.Window.Show();
            plugin.Start();
            Application.Run();
        }
    }

    /// <summary>
    /// The menu the plug-in calls back: Start and SetCounter show in the menu window's title; any
    /// other member call is accepted and ignored.
    /// </summary>
    public class FrmMenu : DynamicObject
    {
        public Form Window;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;
            if (binder.Name == "Start" || binder.Name == "SetCounter")
                Window.Text = $"{((Account)args[0]).Code} {binder.Name}: {args[1]}";
            return true;
        }
    }
}
