using Sunny.UI;
using System.Drawing;
using System.Windows.Forms;

namespace Obsalin
{
    partial class BrowserHostForm
    {
        /// <summary>
        /// The browser fills MainContainer.Panel1; Panel2 holds the tabs Process (the options and
        /// buttons), Results and Logs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainContainer = new UISplitContainer();
            this.Tab1 = new UITabControl();
            this.TabProcess = new TabPage();
            this.TabResult = new TabPage();
            this.TabLogs = new TabPage();
            this.LblCategory = new UILabel();
            this.Category = new UIComboBox();
            this.LblLimitResults = new UILabel();
            this.LimitResults = new UITextBox();
            this.LblData = new UILabel();
            this.LblSaveToList = new UILabel();
            this.SaveToList = new UIComboTreeView();
            this.BtnAddList = new UISymbolButton();
            this.BtnRefreshList = new UISymbolButton();
            this.LblOptions = new UILabel();
            this.IsDebug = new UICheckBox();
            this.IsLoadImages = new UICheckBox();
            this.BtnOtherOptions = new UIButton();
            this.BtnActions = new UIButton();
            this.BtnProses = new UIButton();
            this.BtnContinue = new UIButton();
            this.BtnExportToExcel = new UIButton();
            this.Progres = new UIProcessBar();
            this.Waiting = new UIProgressIndicator();
            this.MnActions = new UIContextMenuStrip();
            this.MnClearCache = new ToolStripMenuItem();
            this.MnTest = new ToolStripMenuItem();
            this.TimerWaiting = new System.Windows.Forms.Timer(this.components);
            this.MainContainer.Panel2.SuspendLayout();
            this.MainContainer.SuspendLayout();
            this.Tab1.SuspendLayout();
            this.TabProcess.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainContainer
            // 
            this.MainContainer.Dock = DockStyle.Fill;
            this.MainContainer.Panel1.Controls.Add(this.Waiting);
            this.MainContainer.Panel1.Controls.Add(this.BtnContinue);
            this.MainContainer.Panel2.Controls.Add(this.Tab1);
            this.MainContainer.Size = new Size(1180, 720);
            this.MainContainer.SplitterDistance = 700;
            // 
            // Tab1
            // 
            this.Tab1.Controls.Add(this.TabProcess);
            this.Tab1.Controls.Add(this.TabResult);
            this.Tab1.Controls.Add(this.TabLogs);
            this.Tab1.Dock = DockStyle.Fill;
            // 
            // TabProcess
            // 
            this.TabProcess.Controls.AddRange(new Control[] {
                this.LblCategory, this.Category, this.LblLimitResults, this.LimitResults, this.LblData,
                this.LblSaveToList, this.SaveToList, this.BtnAddList, this.BtnRefreshList,
                this.LblOptions, this.IsDebug, this.IsLoadImages, this.BtnOtherOptions, this.BtnActions,
                this.BtnProses, this.BtnExportToExcel, this.Progres });
            // 
            // Options: Category, LimitResults, SaveToList, IsDebug and IsLoadImages
            // 
            this.LblCategory.Location = new Point(10, 15);
            this.LblCategory.Size = new Size(105, 23);
            this.Category.Location = new Point(120, 12);
            this.Category.Size = new Size(290, 23);
            this.LblLimitResults.Location = new Point(10, 50);
            this.LblLimitResults.Size = new Size(105, 23);
            this.LimitResults.Location = new Point(120, 47);
            this.LimitResults.Size = new Size(80, 23);
            this.LimitResults.KeyDown += new KeyEventHandler(this.LimitResults_KeyDown);
            this.LimitResults.TextChanged += new System.EventHandler(this.LimitResults_TextChanged);
            this.LblData.Location = new Point(205, 50);
            this.LblData.Size = new Size(60, 23);
            this.LblSaveToList.Location = new Point(10, 85);
            this.LblSaveToList.Size = new Size(105, 23);
            this.SaveToList.Location = new Point(120, 82);
            this.SaveToList.Size = new Size(250, 160);
            this.BtnAddList.Location = new Point(375, 82);
            this.BtnAddList.Size = new Size(35, 30);
            this.BtnAddList.Text = "+";
            this.BtnRefreshList.Location = new Point(375, 117);
            this.BtnRefreshList.Size = new Size(35, 30);
            this.BtnRefreshList.Text = "↻";
            this.BtnRefreshList.Click += new System.EventHandler(this.BtnRefreshList_Click);
            this.LblOptions.Location = new Point(10, 255);
            this.LblOptions.Size = new Size(105, 23);
            this.IsDebug.Location = new Point(120, 252);
            this.IsDebug.Size = new Size(100, 23);
            this.IsDebug.CheckedChanged += new System.EventHandler(this.IsDebug_CheckedChanged);
            this.IsLoadImages.Location = new Point(225, 252);
            this.IsLoadImages.Size = new Size(140, 23);
            this.IsLoadImages.CheckedChanged += new System.EventHandler(this.IsLoadImages_CheckedChanged);
            // 
            // Buttons and progress; the waiting indicator and BtnContinue stay over the browser,
            // which fills the window while a wait hides the tabs
            // 
            this.BtnOtherOptions.Location = new Point(10, 290);
            this.BtnOtherOptions.Size = new Size(130, 32);
            this.BtnActions.Location = new Point(150, 290);
            this.BtnActions.Size = new Size(130, 32);
            this.BtnActions.Click += new System.EventHandler(this.BtnActions_Click);
            this.BtnProses.Location = new Point(10, 335);
            this.BtnProses.Size = new Size(130, 36);
            this.BtnProses.Click += new System.EventHandler(this.BtnProses_Click);
            this.BtnContinue.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.BtnContinue.Location = new Point(420, 674);
            this.BtnContinue.Size = new Size(130, 36);
            this.BtnContinue.Visible = false;
            this.BtnContinue.Click += new System.EventHandler(this.BtnContinue_Click);
            this.BtnExportToExcel.Location = new Point(150, 335);
            this.BtnExportToExcel.Size = new Size(130, 36);
            this.BtnExportToExcel.Visible = false;
            this.BtnExportToExcel.Click += new System.EventHandler(this.BtnExportToExcel_Click);
            this.Progres.Location = new Point(10, 385);
            this.Progres.Size = new Size(410, 20);
            this.Progres.Visible = false;
            this.Waiting.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Waiting.Location = new Point(10, 682);
            this.Waiting.Size = new Size(400, 20);
            this.Waiting.Visible = false;
            // 
            // MnActions
            // 
            this.MnActions.Items.AddRange(new ToolStripItem[] { this.MnClearCache, this.MnTest });
            this.MnClearCache.Click += new System.EventHandler(this.MnClearCache_Click);
            this.MnTest.Click += new System.EventHandler(this.MnTest_Click);
            // 
            // TimerWaiting
            // 
            this.TimerWaiting.Interval = 1000;
            this.TimerWaiting.Tick += new System.EventHandler(this.TimerWaiting_Tick);
            // 
            // BrowserHostForm
            // 
            this.ClientSize = new Size(1180, 720);
            this.Controls.Add(this.MainContainer);
            this.Text = "BrowserHostForm";
            this.Shown += new System.EventHandler(this.BrowserHostForm_Shown);
            this.FormClosed += new FormClosedEventHandler(this.BrowserHostForm_FormClosed);
            this.MainContainer.Panel2.ResumeLayout(false);
            this.MainContainer.ResumeLayout(false);
            this.Tab1.ResumeLayout(false);
            this.TabProcess.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
