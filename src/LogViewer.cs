/*
 * A form that lists the time and message of each LogModel in Logs, one row per entry, in list
 * order. Logs must be set before the form loads, since OnLoad walks it.
 */
using FingerprintReader.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FingerprintReader
{
    /// <summary>
    /// Lists each status message that Capturer kept, with its time.
    /// </summary>
    public class LogViewer : Form
    {
        /// <summary>
        /// The Name lets callers such as the tests find the list as "lvLogs".
        /// </summary>
        private readonly ListView lvLogs = new ListView { Name = "lvLogs", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public LogViewer()
        {
            Text = "Logboek";
            ClientSize = new Size(600, 300);
            StartPosition = FormStartPosition.CenterParent;
            lvLogs.Columns.Add("Tijd", 140);
            lvLogs.Columns.Add("Bericht", 440);
            Controls.Add(lvLogs);
        }

        public List<LogModel> Logs { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            foreach (var log in Logs)
            {
                // The time is shown to the second, so entries within the same second are told
                // apart only by their order.
                lvLogs.Items.Add(new ListViewItem(new[] { log.Time.ToString("yyyy-MM-dd HH:mm:ss"), log.Message }));
            }
        }
    }
}
