namespace UpdateDB
{
    partial class DBUpdate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.oldDBLabel = new System.Windows.Forms.Label();
            this.oldDBTextBox = new System.Windows.Forms.TextBox();
            this.transferButton = new System.Windows.Forms.Button();
            this.extractButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // oldDBLabel
            // 
            this.oldDBLabel.AutoSize = true;
            this.oldDBLabel.Location = new System.Drawing.Point(12, 15);
            this.oldDBLabel.Name = "oldDBLabel";
            this.oldDBLabel.Size = new System.Drawing.Size(73, 13);
            this.oldDBLabel.TabIndex = 0;
            this.oldDBLabel.Text = "Old database:";
            // 
            // oldDBTextBox
            // 
            this.oldDBTextBox.Location = new System.Drawing.Point(91, 12);
            this.oldDBTextBox.Name = "oldDBTextBox";
            this.oldDBTextBox.Size = new System.Drawing.Size(281, 20);
            this.oldDBTextBox.TabIndex = 1;
            // 
            // transferButton
            // 
            this.transferButton.Location = new System.Drawing.Point(216, 38);
            this.transferButton.Name = "transferButton";
            this.transferButton.Size = new System.Drawing.Size(75, 23);
            this.transferButton.TabIndex = 2;
            this.transferButton.Text = "Transfer";
            this.transferButton.UseVisualStyleBackColor = true;
            this.transferButton.Click += new System.EventHandler(this.transferButton_Click);
            // 
            // extractButton
            // 
            this.extractButton.Location = new System.Drawing.Point(297, 38);
            this.extractButton.Name = "extractButton";
            this.extractButton.Size = new System.Drawing.Size(75, 23);
            this.extractButton.TabIndex = 3;
            this.extractButton.Text = "Extract";
            this.extractButton.UseVisualStyleBackColor = true;
            this.extractButton.Click += new System.EventHandler(this.extractButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 70);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(360, 40);
            this.statusLabel.TabIndex = 4;
            // 
            // DBUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 121);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.extractButton);
            this.Controls.Add(this.transferButton);
            this.Controls.Add(this.oldDBTextBox);
            this.Controls.Add(this.oldDBLabel);
            this.Name = "DBUpdate";
            this.Text = "Update Database";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label oldDBLabel;
        private System.Windows.Forms.TextBox oldDBTextBox;
        private System.Windows.Forms.Button transferButton;
        private System.Windows.Forms.Button extractButton;
        private System.Windows.Forms.Label statusLabel;
    }
}
