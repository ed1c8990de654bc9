/*
 * Stand-in for the Sunny.UI controls, which are not served here: small classes over the plain
 * Windows Forms controls, with only the members the plug-in calls. A dialog is a real message box;
 * a test may set UIForm.TestAnswer beforehand, so that none is shown and nothing blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Blue, Orange }

    public class UIForm : Form
    {
        /// <summary>Set by a test's own call: no dialog is shown and ShowAskDialog answers this.</summary>
        public static bool? TestAnswer;

        /// <summary>The text of the last dialog, shown or answered by TestAnswer.</summary>
        public static string LastDialog;

        public void ShowWarningDialog(string message, bool showMask = false) => ShowDialog("", message, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public void ShowSuccessDialog(string message, bool showMask = false) => ShowDialog("", message, MessageBoxButtons.OK, MessageBoxIcon.Information);

        public bool ShowAskDialog(string title, string message, UIStyle style = UIStyle.Blue, bool showMask = false)
            => ShowDialog(title, message, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        bool ShowDialog(string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            LastDialog = message;
            if (TestAnswer.HasValue) return TestAnswer.Value;
            var answer = MessageBox.Show(this, message, title, buttons, icon);
            return answer == DialogResult.Yes || answer == DialogResult.OK;
        }
    }

    public class UIButton : Button
    {
        public void ShowContextMenuStrip(ContextMenuStrip menu, int x, int y) => menu.Show(this, x, y);
    }

    public class UISymbolButton : UIButton { }

    public class UICheckBox : CheckBox { }

    public class UILabel : Label { }

    public class UITextBox : TextBox { }

    public class UISplitContainer : SplitContainer { }

    public class UITabControl : TabControl { }

    public class UIProcessBar : ProgressBar { }

    /// <summary>Value runs from 0 to 100.</summary>
    public class UIProgressIndicator : ProgressBar { }

    public class UIContextMenuStrip : ContextMenuStrip { }

    public class UIComboBox : ComboBox
    {
        /// <summary>Without a data source the value is the item itself: setting it selects the item equal to it.</summary>
        public new object SelectedValue
        {
            get => DataSource == null ? SelectedItem : base.SelectedValue;
            set
            {
                if (DataSource == null) SelectedItem = value;
                else base.SelectedValue = value;
            }
        }
    }

    /// <summary>A tree of checkable nodes; its Text is the checked nodes' texts, empty when none is checked.</summary>
    public class UIComboTreeView : TreeView
    {
        public UIComboTreeView()
        {
            CheckBoxes = true;
        }

        public override string Text
        {
            get => string.Join("; ", CheckedNodes(Nodes).Select(n => n.Text));
            set { }
        }

        static IEnumerable<TreeNode> CheckedNodes(TreeNodeCollection nodes)
            => nodes.Cast<TreeNode>().SelectMany(n => CheckedNodes(n.Nodes).Prepend(n)).Where(n => n.Checked);
    }

    public static class UIMessageTip
    {
        /// <summary>A short note that closes itself after a moment.</summary>
        public static void ShowOk(string text)
        {
            var tip = new Form { Text = text, Width = 320, Height = 80, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen };
            tip.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill });
            var timer = new Timer { Interval = 1500, Enabled = true };
            timer.Tick += (s, e) => { timer.Dispose(); tip.Close(); };
            tip.Show();
        }
    }

    /// <summary>A configuration whose Current holds the defaults its class gives.</summary>
    public class BaseConfig<T> where T : BaseConfig<T>, new()
    {
        public static T Current { get; } = new T();
    }
}
