/*
 * Builds the Help > About dialog and fills its title bar and info label from the running
 * assembly's attributes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    /// <summary>
    /// Help &gt; About: title, version, copyright, company and description of the running program.
    /// Both programs compile this file.
    /// </summary>
    internal class About : Form
    {
        private Label lInfo;
        private Button bOk;

        public About()
        {
            this.InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            // A missing attribute yields null here, so the title bar reads just "About " and
            // String.Join writes the null as an empty line.
            string title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            this.Text = String.Format("About {0}", title);
            // The label gets one line per entry in this order, and the empty string puts a blank
            // line between company and description.
            this.lInfo.Text = String.Join(Environment.NewLine, new string[] {
                title,
                String.Format("Version {0}", assembly.GetName().Version),
                assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright,
                assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company,
                "",
                assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description });
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lInfo = new System.Windows.Forms.Label();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lInfo
            // 
            this.lInfo.Location = new System.Drawing.Point(12, 12);
            this.lInfo.Name = "lInfo";
            this.lInfo.Size = new System.Drawing.Size(360, 110);
            this.lInfo.TabIndex = 0;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(297, 128);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // About
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 163);
            this.Controls.Add(this.lInfo);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion

        private void bOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
