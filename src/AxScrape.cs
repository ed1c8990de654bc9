/*
 * The Results tab: a grid of the session's leads. It refreshes on its UI timer's next tick once
 * AdaPerubahan is set, exports its rows to an .xlsx file and opens a row's page on a double-click.
 */
using MiniExcelLibs;
using Obsalin.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    public class AxScrape : DataGridView
    {
        public List<Lead> Datas;

        /// <summary>
        ///     Datas changed since the last refresh
        /// </summary>
        public bool AdaPerubahan;

        /// <summary>
        ///     The file the last export wrote
        /// </summary>
        public string ExportFile;

        public event Action ExportFinish;
        public event EventHandler<string> OpenUrlOnDoubleClick;

        readonly AppSession Session;
        readonly Timer TimerRefresh = new Timer { Interval = 500 };

        public AxScrape(AppSession session)
        {
            Session = session;
            Datas = session.Results;
            Name = nameof(AxScrape);
            Dock = DockStyle.Fill;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AutoGenerateColumns = false;
            RowHeadersVisible = false;
            foreach (var name in new[] { "Name", "Phone", "Address", "City", "Photo", "Search", "Url" })
                Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name });
            CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && Rows[e.RowIndex].DataBoundItem is Lead lead)
                    OpenUrlOnDoubleClick?.Invoke(this, lead.Url);
            };
            TimerRefresh.Tick += (s, e) =>
            {
                if (!AdaPerubahan) return;
                AdaPerubahan = false;
                DataSource = Datas.ToList();
            };
            TimerRefresh.Start();
            Translate();
        }

        public void AddData(Lead lead)
        {
            Datas.Add(lead);
            AdaPerubahan = true;
        }

        public void ClearData()
        {
            Datas.Clear();
            AdaPerubahan = true;
        }

        /// <summary>
        /// Takes the results of the saved session this grid was made with.
        /// </summary>
        public void LoadFromDb()
        {
            Datas = Session.Results;
            AdaPerubahan = true;
        }

        /// <summary>
        /// Writes Datas to a new .xlsx file in the Exports folder beside the sessions.
        /// </summary>
        public void ExportData()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exports");
            Directory.CreateDirectory(folder);
            ExportFile = Path.Combine(folder, $"{Session.Code}-{DateTime.Now:yyyyMMdd-HHmmss}.xlsx");
            MiniExcel.SaveAs(ExportFile, Datas.ToList());
            ExportFinish?.Invoke();
        }

        public void SetColumnWidths(TabResult tabRes)
        {
            Columns["Name"].Width = tabRes.Name;
            Columns["Phone"].Width = tabRes.Phone;
            Columns["City"].Width = tabRes.City;
            Columns["Search"].Width = tabRes.Search;
            Columns["Address"].Width = tabRes.Address;
        }

        public void Stop()
        {
            TimerRefresh.Stop();
        }

        public void Translate()
        {
            var cfg = ButtonTexts.Current;
            Columns["Name"].HeaderText = cfg.Name;
            Columns["Phone"].HeaderText = cfg.Phone;
            Columns["Address"].HeaderText = cfg.Address;
            Columns["City"].HeaderText = cfg.City;
            Columns["Search"].HeaderText = cfg.Search;
        }
    }
}
