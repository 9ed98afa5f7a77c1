/*
 * A modal multiline text editor: SetText fills it before showing, and EditedText returns the text
 * afterwards.
 */
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    /// <summary>
    /// Edits a long property value in a multiline box. OK and Cancel close it with their
    /// DialogResult.
    /// </summary>
    internal class EditText : Form
    {
        private TextBox fText;
        private Button bOk;
        private Button bCancel;

        public EditText()
        {
            this.InitializeComponent();
        }

        public string EditedText
        {
            get { return this.fText.Text; }
        }

        public void SetText(string text)
        {
            this.fText.Text = text;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// No AcceptButton is set and the box accepts Return, so Enter adds a line instead of
        /// closing.
        /// </summary>
        private void InitializeComponent()
        {
            this.fText = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fText
            // 
            this.fText.AcceptsReturn = true;
            this.fText.Font = new System.Drawing.Font("Consolas", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fText.Location = new System.Drawing.Point(12, 12);
            this.fText.Multiline = true;
            this.fText.Name = "fText";
            this.fText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.fText.Size = new System.Drawing.Size(460, 200);
            this.fText.TabIndex = 0;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(316, 226);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(397, 226);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // EditText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(484, 261);
            this.Controls.Add(this.fText);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit value";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
