/*
 * Two buttons on the form run one update routine each through the shared RunUpdate method.
 * RunUpdate takes the old path from the text box and reads the new path from the connection-string
 * setting. It then passes both to the chosen routine and shows either success or the exception
 * message in the status label.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace UpdateDB
{
    /// <summary>
    /// Copies the old database named in the text box into the new database, the Data Source of the
    /// setting LoadMasterDBConnectionString.
    /// </summary>
    public partial class DBUpdate : Form
    {
        public DBUpdate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property wraps the text box itself, so setting it before the form is shown fills in
        /// the path that RunUpdate will read.
        /// </summary>
        public string OldDBPath
        {
            get { return this.oldDBTextBox.Text; }
            set { this.oldDBTextBox.Text = value; }
        }

        private void transferButton_Click(object sender, EventArgs e)
        {
            this.RunUpdate(DataTransfer.TransformData);
        }

        private void extractButton_Click(object sender, EventArgs e)
        {
            this.RunUpdate(DataExtractor.ExtractData);
        }

        private void RunUpdate(Action<string, string> update)
        {
            string oldDB = this.OldDBPath;
            // An empty path stops here, before the setting is read, but text made only of spaces
            // gets past this check.
            if (oldDB.Length == 0)
            {
                this.statusLabel.Text = "Please choose the old database.";
                return;
            }
            // Passed on as it stands: the provider expands |DataDirectory|.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = Properties.Settings.Default.LoadMasterDBConnectionString;
            // The builder matches keys without regard to case, so "data source" written in the
            // setting is found too.
            string newDB = (string)builder["Data Source"];
            try
            {
                update(oldDB, newDB);
                this.statusLabel.Text = "The database update is done.";
            }
            catch (Exception ex)
            {
                // Only the message is kept, and the form stays open so the user can try again.
                this.statusLabel.Text = ex.Message;
            }
        }
    }
}
