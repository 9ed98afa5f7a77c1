/*
 * A dialog that collects a property name and default value; the caller shows it and then reads the
 * two text properties.
 */
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    /// <summary>
    /// Asks for the name and default value of a property that is added to many objects at once.
    /// OK and Cancel close it with their DialogResult.
    /// </summary>
    internal class CreatePropertyForm : Form
    {
        private Label label1;
        private Label label2;
        private TextBox fName;
        private TextBox fDefaultValue;
        private Button bOk;
        private Button bCancel;

        public CreatePropertyForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns the box text as typed when read, untrimmed and unchecked, so an empty name can
        /// come back; read it only after OK.
        /// </summary>
        public string PropertyName
        {
            get { return this.fName.Text; }
        }

        public string PropertyDefaultValue
        {
            get { return this.fDefaultValue.Text; }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.fName = new System.Windows.Forms.TextBox();
            this.fDefaultValue = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Default value:";
            // 
            // fName
            // 
            this.fName.Location = new System.Drawing.Point(91, 12);
            this.fName.Name = "fName";
            this.fName.Size = new System.Drawing.Size(281, 20);
            this.fName.TabIndex = 1;
            // 
            // fDefaultValue
            // 
            this.fDefaultValue.Location = new System.Drawing.Point(91, 38);
            this.fDefaultValue.Name = "fDefaultValue";
            this.fDefaultValue.Size = new System.Drawing.Size(281, 20);
            this.fDefaultValue.TabIndex = 3;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(216, 70);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 4;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 70);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // CreatePropertyForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 105);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.fName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.fDefaultValue);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreatePropertyForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add property";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
