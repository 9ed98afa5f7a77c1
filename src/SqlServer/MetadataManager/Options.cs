/*
 * Lets the user edit the shared Settings.Default object in a property grid and commits or discards
 * the edits when the dialog closes.
 */
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    /// <summary>
    /// Edit &gt; Options: every application setting in a property grid. OK saves them and returns
    /// OK; Cancel, or closing the window, reloads the saved values.
    /// </summary>
    internal class Options : Form
    {
        private PropertyGrid pgSettings;
        private Button bOk;
        private Button bCancel;

        public Options()
        {
            this.InitializeComponent();
            // The grid edits the shared settings instance in memory at once, so the close handler
            // below must either save or reload them.
            this.pgSettings.SelectedObject = Properties.Settings.Default;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pgSettings = new System.Windows.Forms.PropertyGrid();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Location = new System.Drawing.Point(12, 12);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.Size = new System.Drawing.Size(410, 380);
            this.pgSettings.TabIndex = 0;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(266, 404);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(347, 404);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // Options
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(434, 439);
            this.Controls.Add(this.pgSettings);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Options_FormClosed);
            this.ResumeLayout(false);

        }

        #endregion

        private void Options_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only OK, by click or Enter, sets DialogResult to OK, while Cancel, Escape or the
            // window's close box fall through to Reload.
            if (this.DialogResult == DialogResult.OK)
            {
                // Mono saves a setting that was never assigned as empty, so each is assigned its
                // own value first.
                foreach (System.Configuration.SettingsProperty p in Properties.Settings.Default.Properties)
                {
                    Properties.Settings.Default[p.Name] = Properties.Settings.Default[p.Name];
                }

                Properties.Settings.Default.Save();
            }
            else
            {
                // Reload throws away the grid's unsaved edits and restores the last saved values,
                // so nothing from a cancelled session stays in memory.
                Properties.Settings.Default.Reload();
            }
        }
    }
}
