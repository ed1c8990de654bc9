/*
 * The Logs tab: a grid of Log lines. AddData may come from any thread; the grid itself refreshes on
 * its UI timer's next tick once AdaPerubahan is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>
    /// Log rows for the Logs tab. Datas is written by AddData on any thread and copied by the timer
    /// on the UI thread, so every access to it goes through Gate.
    /// </summary>
    public class AxLog : DataGridView
    {
        public List<Log> Datas = new List<Log>();

        /// <summary>
        ///     Datas changed since the last refresh
        /// </summary>
        public bool AdaPerubahan;

        readonly object Gate = new object();
        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread, where setting DataSource
        /// and scrolling are allowed.
        /// </summary>
        readonly Timer TimerRefresh = new Timer { Interval = 500 };

        public AxLog()
        {
            Dock = DockStyle.Fill;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AutoGenerateColumns = false;
            RowHeadersVisible = false;
            foreach (var name in new[] { "Time", "Tool", "Category", "Message" })
                Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name });
            Columns["Time"].DefaultCellStyle.Format = "HH:mm:ss";
            Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            TimerRefresh.Tick += (s, e) =>
            {
                if (!AdaPerubahan) return;
                // The flag is cleared before the copy. An AddData that lands between the two steps
                // is either in this copy or sets the flag again for the next tick, so no line is
                // missed.
                AdaPerubahan = false;
                // The grid binds to a snapshot rather than to Datas itself, so it never enumerates
                // the list while another thread adds to it.
                lock (Gate) DataSource = Datas.ToList();
                // Scrolls to the last row so that the newest line stays in view.
                if (RowCount > 0) FirstDisplayedScrollingRowIndex = RowCount - 1;
            };
            TimerRefresh.Start();
            Translate();
        }

        public void AddData(string tool, string message, string category, bool addToDebug)
        {
            var log = new Log { Time = DateTime.Now, Tool = tool, Message = message, Category = category };
            lock (Gate) Datas.Add(log);
            AdaPerubahan = true;
            // Debug.WriteLine writes only in debug builds, for example "12:03:05 Info: Started".
            if (addToDebug) Debug.WriteLine($"{log.Time:HH:mm:ss} {category}: {message}");
        }

        public void ClearData()
        {
            lock (Gate) Datas.Clear();
            AdaPerubahan = true;
        }

        public void Stop()
        {
            TimerRefresh.Stop();
        }

        public void Translate()
        {
            var cfg = ButtonTexts.Current;
            Columns["Time"].HeaderText = cfg.Time;
            Columns["Tool"].HeaderText = cfg.Tool;
            Columns["Category"].HeaderText = cfg.Category;
            Columns["Message"].HeaderText = cfg.Message;
        }
    }
}
