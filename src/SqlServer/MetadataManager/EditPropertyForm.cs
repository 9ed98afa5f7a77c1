/*
 * A dialog with old and new name and value boxes, each pair under a check box, exposed to the
 * caller as text properties and internal controls.
 */
using System.Windows.Forms;

namespace Pelvolio.SqlServer.MetadataManager
{
    /// <summary>
    /// Renames a property and/or changes its value on many objects at once. Mainform fills the old
    /// name and value and reads the check boxes to know which change to make.
    /// </summary>
    internal class EditPropertyForm : Form
    {
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        /// <summary>
        /// These controls are internal, unlike fNewValue, so other code in the assembly can prefill
        /// the old texts and read the check boxes directly.
        /// </summary>
        internal TextBox fOldName;
        internal TextBox fNewName;
        internal TextBox fOldValue;
        private TextBox fNewValue;
        internal CheckBox fCheckNames;
        internal CheckBox fCheckValues;
        private Button bOk;
        private Button bCancel;

        public EditPropertyForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The four getters return the box text whatever the check boxes say, so the caller must
        /// test fCheckNames and fCheckValues itself.
        /// </summary>
        public string OldName
        {
            get { return this.fOldName.Text; }
        }

        public string NewName
        {
            get { return this.fNewName.Text; }
        }

        public string OldValue
        {
            get { return this.fOldValue.Text; }
        }

        public string NewValue
        {
            get { return this.fNewValue.Text; }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.fOldName = new System.Windows.Forms.TextBox();
            this.fNewName = new System.Windows.Forms.TextBox();
            this.fOldValue = new System.Windows.Forms.TextBox();
            this.fNewValue = new System.Windows.Forms.TextBox();
            this.fCheckNames = new System.Windows.Forms.CheckBox();
            this.fCheckValues = new System.Windows.Forms.CheckBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fCheckNames
            // 
            this.fCheckNames.AutoSize = true;
            this.fCheckNames.Location = new System.Drawing.Point(12, 12);
            this.fCheckNames.Name = "fCheckNames";
            this.fCheckNames.Size = new System.Drawing.Size(92, 17);
            this.fCheckNames.TabIndex = 0;
            this.fCheckNames.Text = "Change name";
            this.fCheckNames.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Old name:";
            // 
            // fOldName
            // 
            this.fOldName.Location = new System.Drawing.Point(91, 35);
            this.fOldName.Name = "fOldName";
            this.fOldName.Size = new System.Drawing.Size(281, 20);
            this.fOldName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "New name:";
            // 
            // fNewName
            // 
            this.fNewName.Location = new System.Drawing.Point(91, 61);
            this.fNewName.Name = "fNewName";
            this.fNewName.Size = new System.Drawing.Size(281, 20);
            this.fNewName.TabIndex = 4;
            // 
            // fCheckValues
            // 
            this.fCheckValues.AutoSize = true;
            this.fCheckValues.Location = new System.Drawing.Point(12, 94);
            this.fCheckValues.Name = "fCheckValues";
            this.fCheckValues.Size = new System.Drawing.Size(92, 17);
            this.fCheckValues.TabIndex = 5;
            this.fCheckValues.Text = "Change value";
            this.fCheckValues.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Old value:";
            // 
            // fOldValue
            // 
            this.fOldValue.Location = new System.Drawing.Point(91, 117);
            this.fOldValue.Name = "fOldValue";
            this.fOldValue.Size = new System.Drawing.Size(281, 20);
            this.fOldValue.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 146);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "New value:";
            // 
            // fNewValue
            // 
            this.fNewValue.Location = new System.Drawing.Point(91, 143);
            this.fNewValue.Name = "fNewValue";
            this.fNewValue.Size = new System.Drawing.Size(281, 20);
            this.fNewValue.TabIndex = 9;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(216, 176);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 10;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 176);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 11;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // EditPropertyForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 211);
            this.Controls.Add(this.fCheckNames);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.fOldName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.fNewName);
            this.Controls.Add(this.fCheckValues);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.fOldValue);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.fNewValue);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPropertyForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit property";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
