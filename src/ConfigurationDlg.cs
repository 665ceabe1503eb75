/*
 * Shows a tabbed dialog that edits a ConfigurationSettings object: the setter copies its values
 * into check boxes, page 0 radio buttons and a read-only actual NAD box, and the getter builds a
 * fresh object from those controls. The NAD changes only through the assign button, which
 * validates the user NAD text before copying it into the actual NAD box. The OK and Cancel buttons
 * close the dialog by carrying DialogResult values.
 */
#region using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace ADuC7038Controls
{
    /// <summary>	The configuration dialog of the download plug-in. </summary>

    public class ConfigurationDlg : Form
    {
        #region private fields

        private IContainer components;
        private Button cfgOkButton;
        private Button cfgCancelButton;
        private TabControl configureTabControl;
        private TabPage generalTabPage;
        private TabPage nadTabPage;
        private GroupBox pg0CrcGroupBox;
        private RadioButton calcCrcPg0RadioButton;
        private RadioButton fileValPg0RadioButton;
        private RadioButton codeDevPg0RadioButton;
        private GroupBox userNadGroupBox;
        private Button assignNadButton;
        private TextBox userNadTextBox;
        private TextBox actualNadTextBox;
        private Label userNadLabel;
        private Label actualNadLabel;
        private CheckBox autoResetCheckBox;
        private GroupBox statusWndGroupBox;
        private CheckBox colorReportCheckBox;
        private CheckBox autoclearCheckBox;
        private GroupBox flashProgGroupBox;
        private ErrorProvider configErrorProvider;
        private ToolTip configToolTip;

        #endregion

        #region public methods

        /// <summary>	The Constructor. </summary>

        public ConfigurationDlg()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>	Gets or sets the settings shown in the dialog. </summary>
        ///
        /// <value>	The configuration settings. </value>

        public ConfigurationSettings ConfigurationSettings
        {
            get
            {
                ConfigurationSettings settings = new ConfigurationSettings();
                settings.AutoClear = autoclearCheckBox.Checked;
                settings.ColorReporting = colorReportCheckBox.Checked;
                settings.AutoReset = autoResetCheckBox.Checked;

                int index = 0;
                // The index is the button's position in the group box's Controls, which follows
                // the Controls.Add order in InitializeComponent: calculated CRC 0, hex file value
                // 1, code development 2. If none is checked, Page0CrcType keeps its default of 0.
                foreach (RadioButton radioButton in pg0CrcGroupBox.Controls)
                {
                    if (radioButton.Checked)
                    {
                        settings.Page0CrcType = index;
                    }
                    index++;
                }

                // An empty actual NAD leaves AssignedNAD at 0. Any other text came from the setter
                // or from a validated user NAD, so the parse is expected to succeed.
                if (actualNadTextBox.Text != string.Empty)
                {
                    settings.AssignedNAD = int.Parse(actualNadTextBox.Text);
                }
                return settings;
            }
            set
            {
                autoclearCheckBox.Checked = value.AutoClear;
                colorReportCheckBox.Checked = value.ColorReporting;
                autoResetCheckBox.Checked = value.AutoReset;

                int index = 0;
                // An index outside 0 to 2 checks no button and leaves the earlier selection in
                // place; checking one radio button clears its siblings in the same group box.
                foreach (RadioButton radioButton in pg0CrcGroupBox.Controls)
                {
                    if (index == value.Page0CrcType)
                    {
                        radioButton.Checked = true;
                    }
                    index++;
                }

                // An AssignedNAD of 0 shows as "0", which the getter parses back to 0.
                actualNadTextBox.Text = value.AssignedNAD.ToString();
            }
        }

        #endregion

        /// <summary>	Clean up any resources being used. </summary>
        ///
        /// <param name="disposing">	True to dispose managed resources. </param>

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>	Checks whether the user NAD lies between 1 and 127. </summary>
        ///
        /// <param name="userNad"> 	The user NAD text. </param>
        /// <param name="errorMsg">	The error message if not valid. </param>
        ///
        /// <returns>	true if valid, false if not. </returns>

        private bool ValidUserNAD(string userNad, out string errorMsg)
        {
            // An empty entry gets its own "required" message rather than the parse error.
            if (userNad == string.Empty)
            {
                errorMsg = "User NAD is required";
                return false;
            }

            int nad;
            // Text that int.Parse rejects, such as "abc" or a blank space, lands in the catch. The
            // text box's MaxLength of 3 limits what can be typed.
            try
            {
                nad = int.Parse(userNad);
            }
            catch
            {
                errorMsg = "Invalid NAD specified!\nPlease select a value between 1 and 127 decimal.";
                return false;
            }

            // Accepts 1 to 127: "007" gives 7 and passes, while "128" or "-5" parse but fail here.
            if (nad > 0 && nad < 128)
            {
                errorMsg = "";
                return true;
            }

            errorMsg = "Out-of-range user NAD specified!\nPlease select a value between 1 and 127";
            return false;
        }

        /** Event handlers */

        /// <summary>	Takes over the user NAD as the actual NAD when valid. </summary>
        ///
        /// <param name="sender">	Source of the event. </param>
        /// <param name="e">     	Event information. </param>

        private void assignNadButton_Click(object sender, EventArgs e)
        {
            string errorMsg;
            if (!ValidUserNAD(userNadTextBox.Text, out errorMsg))
            {
                // Selecting the whole entry lets the user type over it right away.
                userNadTextBox.Select(0, userNadTextBox.Text.Length);
                configErrorProvider.SetError(userNadTextBox, errorMsg);
                return;
            }

            actualNadTextBox.Text = userNadTextBox.Text;
            // An empty message removes any error icon left by an earlier failed attempt.
            configErrorProvider.SetError(userNadTextBox, "");
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The order of the Controls.Add calls on pg0CrcGroupBox sets the radio button indexes that
        /// the ConfigurationSettings getter and setter rely on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.pg0CrcGroupBox = new GroupBox();
            this.calcCrcPg0RadioButton = new RadioButton();
            this.fileValPg0RadioButton = new RadioButton();
            this.codeDevPg0RadioButton = new RadioButton();
            this.cfgOkButton = new Button();
            this.cfgCancelButton = new Button();
            this.configureTabControl = new TabControl();
            this.generalTabPage = new TabPage();
            this.flashProgGroupBox = new GroupBox();
            this.autoResetCheckBox = new CheckBox();
            this.statusWndGroupBox = new GroupBox();
            this.colorReportCheckBox = new CheckBox();
            this.autoclearCheckBox = new CheckBox();
            this.nadTabPage = new TabPage();
            this.userNadGroupBox = new GroupBox();
            this.assignNadButton = new Button();
            this.userNadTextBox = new TextBox();
            this.actualNadTextBox = new TextBox();
            this.userNadLabel = new Label();
            this.actualNadLabel = new Label();
            this.configErrorProvider = new ErrorProvider(this.components);
            this.configToolTip = new ToolTip(this.components);
            TabPage crcPg0TabPage = new TabPage();
            crcPg0TabPage.SuspendLayout();
            this.pg0CrcGroupBox.SuspendLayout();
            this.configureTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.flashProgGroupBox.SuspendLayout();
            this.statusWndGroupBox.SuspendLayout();
            this.nadTabPage.SuspendLayout();
            this.userNadGroupBox.SuspendLayout();
            ((ISupportInitialize)(this.configErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // crcPg0TabPage
            // 
            crcPg0TabPage.Controls.Add(this.pg0CrcGroupBox);
            crcPg0TabPage.Location = new Point(4, 22);
            crcPg0TabPage.Name = "crcPg0TabPage";
            crcPg0TabPage.Padding = new Padding(3);
            crcPg0TabPage.Size = new Size(304, 191);
            crcPg0TabPage.TabIndex = 1;
            crcPg0TabPage.Text = "Page 0 CRC";
            crcPg0TabPage.UseVisualStyleBackColor = true;
            // 
            // pg0CrcGroupBox
            // 
            this.pg0CrcGroupBox.Controls.Add(this.calcCrcPg0RadioButton);
            this.pg0CrcGroupBox.Controls.Add(this.fileValPg0RadioButton);
            this.pg0CrcGroupBox.Controls.Add(this.codeDevPg0RadioButton);
            this.pg0CrcGroupBox.Location = new Point(6, 6);
            this.pg0CrcGroupBox.Name = "pg0CrcGroupBox";
            this.pg0CrcGroupBox.Size = new Size(292, 150);
            this.pg0CrcGroupBox.TabIndex = 0;
            this.pg0CrcGroupBox.TabStop = false;
            this.pg0CrcGroupBox.Text = "Checksum Value at 0x01FC";
            // 
            // calcCrcPg0RadioButton
            // 
            this.calcCrcPg0RadioButton.AutoSize = true;
            this.calcCrcPg0RadioButton.Location = new Point(47, 33);
            this.calcCrcPg0RadioButton.Name = "calcCrcPg0RadioButton";
            this.calcCrcPg0RadioButton.Size = new Size(100, 17);
            this.calcCrcPg0RadioButton.TabIndex = 0;
            this.calcCrcPg0RadioButton.TabStop = true;
            this.calcCrcPg0RadioButton.Text = "Calculated CRC";
            this.calcCrcPg0RadioButton.UseVisualStyleBackColor = true;
            // 
            // fileValPg0RadioButton
            // 
            this.fileValPg0RadioButton.AutoSize = true;
            this.fileValPg0RadioButton.Location = new Point(47, 67);
            this.fileValPg0RadioButton.Name = "fileValPg0RadioButton";
            this.fileValPg0RadioButton.Size = new Size(93, 17);
            this.fileValPg0RadioButton.TabIndex = 1;
            this.fileValPg0RadioButton.TabStop = true;
            this.fileValPg0RadioButton.Text = "Hex File Value";
            this.fileValPg0RadioButton.UseVisualStyleBackColor = true;
            // 
            // codeDevPg0RadioButton
            // 
            this.codeDevPg0RadioButton.AutoSize = true;
            this.codeDevPg0RadioButton.Location = new Point(47, 101);
            this.codeDevPg0RadioButton.Name = "codeDevPg0RadioButton";
            this.codeDevPg0RadioButton.Size = new Size(134, 17);
            this.codeDevPg0RadioButton.TabIndex = 2;
            this.codeDevPg0RadioButton.TabStop = true;
            this.codeDevPg0RadioButton.Text = "for Code Development ";
            this.codeDevPg0RadioButton.UseVisualStyleBackColor = true;
            // 
            // cfgOkButton
            // 
            this.cfgOkButton.DialogResult = DialogResult.OK;
            this.cfgOkButton.Location = new Point(90, 235);
            this.cfgOkButton.Name = "cfgOkButton";
            this.cfgOkButton.Size = new Size(75, 23);
            this.cfgOkButton.TabIndex = 1;
            this.cfgOkButton.Text = "OK";
            this.cfgOkButton.UseVisualStyleBackColor = true;
            // 
            // cfgCancelButton
            // 
            this.cfgCancelButton.DialogResult = DialogResult.Cancel;
            this.cfgCancelButton.Location = new Point(171, 235);
            this.cfgCancelButton.Name = "cfgCancelButton";
            this.cfgCancelButton.Size = new Size(75, 23);
            this.cfgCancelButton.TabIndex = 2;
            this.cfgCancelButton.Text = "Cancel";
            this.cfgCancelButton.UseVisualStyleBackColor = true;
            // 
            // configureTabControl
            // 
            this.configureTabControl.Controls.Add(this.generalTabPage);
            this.configureTabControl.Controls.Add(crcPg0TabPage);
            this.configureTabControl.Controls.Add(this.nadTabPage);
            this.configureTabControl.Location = new Point(12, 12);
            this.configureTabControl.Name = "configureTabControl";
            this.configureTabControl.SelectedIndex = 0;
            this.configureTabControl.Size = new Size(312, 217);
            this.configureTabControl.TabIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.flashProgGroupBox);
            this.generalTabPage.Controls.Add(this.statusWndGroupBox);
            this.generalTabPage.Location = new Point(4, 22);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new Padding(3);
            this.generalTabPage.Size = new Size(304, 191);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // flashProgGroupBox
            // 
            this.flashProgGroupBox.Controls.Add(this.autoResetCheckBox);
            this.flashProgGroupBox.Location = new Point(6, 62);
            this.flashProgGroupBox.Name = "flashProgGroupBox";
            this.flashProgGroupBox.Size = new Size(292, 50);
            this.flashProgGroupBox.TabIndex = 1;
            this.flashProgGroupBox.TabStop = false;
            this.flashProgGroupBox.Text = "Flash/EE Programming";
            // 
            // autoResetCheckBox
            // 
            this.autoResetCheckBox.AutoSize = true;
            this.autoResetCheckBox.Location = new Point(6, 19);
            this.autoResetCheckBox.Name = "autoResetCheckBox";
            this.autoResetCheckBox.Size = new Size(212, 17);
            this.autoResetCheckBox.TabIndex = 0;
            this.autoResetCheckBox.Text = "Automatically reset device after flashing";
            this.autoResetCheckBox.UseVisualStyleBackColor = true;
            // 
            // statusWndGroupBox
            // 
            this.statusWndGroupBox.Controls.Add(this.colorReportCheckBox);
            this.statusWndGroupBox.Controls.Add(this.autoclearCheckBox);
            this.statusWndGroupBox.Location = new Point(6, 6);
            this.statusWndGroupBox.Name = "statusWndGroupBox";
            this.statusWndGroupBox.Size = new Size(292, 50);
            this.statusWndGroupBox.TabIndex = 0;
            this.statusWndGroupBox.TabStop = false;
            this.statusWndGroupBox.Text = "Status Window";
            // 
            // colorReportCheckBox
            // 
            this.colorReportCheckBox.AutoSize = true;
            this.colorReportCheckBox.Location = new Point(179, 19);
            this.colorReportCheckBox.Name = "colorReportCheckBox";
            this.colorReportCheckBox.Size = new Size(85, 17);
            this.colorReportCheckBox.TabIndex = 1;
            this.colorReportCheckBox.Text = "Color Report";
            this.colorReportCheckBox.UseVisualStyleBackColor = true;
            this.colorReportCheckBox.Visible = false;
            // 
            // autoclearCheckBox
            // 
            this.autoclearCheckBox.AutoSize = true;
            this.autoclearCheckBox.Location = new Point(6, 19);
            this.autoclearCheckBox.Name = "autoclearCheckBox";
            this.autoclearCheckBox.Size = new Size(115, 17);
            this.autoclearCheckBox.TabIndex = 0;
            this.autoclearCheckBox.Text = "Autoclear on 'Start'";
            this.autoclearCheckBox.UseVisualStyleBackColor = true;
            // 
            // nadTabPage
            // 
            this.nadTabPage.Controls.Add(this.userNadGroupBox);
            this.nadTabPage.Location = new Point(4, 22);
            this.nadTabPage.Name = "nadTabPage";
            this.nadTabPage.Padding = new Padding(3);
            this.nadTabPage.Size = new Size(304, 191);
            this.nadTabPage.TabIndex = 2;
            this.nadTabPage.Text = "User NAD";
            this.nadTabPage.UseVisualStyleBackColor = true;
            // 
            // userNadGroupBox
            // 
            this.userNadGroupBox.Controls.Add(this.assignNadButton);
            this.userNadGroupBox.Controls.Add(this.userNadTextBox);
            this.userNadGroupBox.Controls.Add(this.actualNadTextBox);
            this.userNadGroupBox.Controls.Add(this.userNadLabel);
            this.userNadGroupBox.Controls.Add(this.actualNadLabel);
            this.userNadGroupBox.Location = new Point(6, 6);
            this.userNadGroupBox.Name = "userNadGroupBox";
            this.userNadGroupBox.Size = new Size(292, 150);
            this.userNadGroupBox.TabIndex = 0;
            this.userNadGroupBox.TabStop = false;
            this.userNadGroupBox.Text = "User NAD between 1 .. 127 decimal";
            // 
            // assignNadButton
            // 
            this.assignNadButton.Location = new Point(173, 83);
            this.assignNadButton.Name = "assignNadButton";
            this.assignNadButton.Size = new Size(75, 23);
            this.assignNadButton.TabIndex = 2;
            this.assignNadButton.Text = "Assign NAD";
            this.assignNadButton.UseVisualStyleBackColor = true;
            this.assignNadButton.Click += new EventHandler(this.assignNadButton_Click);
            // 
            // userNadTextBox
            // 
            this.userNadTextBox.Location = new Point(113, 85);
            this.userNadTextBox.MaxLength = 3;
            this.userNadTextBox.Name = "userNadTextBox";
            this.userNadTextBox.Size = new Size(54, 20);
            this.userNadTextBox.TabIndex = 1;
            // 
            // actualNadTextBox
            // 
            this.actualNadTextBox.Location = new Point(114, 45);
            this.actualNadTextBox.MaxLength = 3;
            this.actualNadTextBox.Name = "actualNadTextBox";
            this.actualNadTextBox.ReadOnly = true;
            this.actualNadTextBox.Size = new Size(54, 20);
            this.actualNadTextBox.TabIndex = 4;
            this.actualNadTextBox.TabStop = false;
            // 
            // userNadLabel
            // 
            this.userNadLabel.AutoSize = true;
            this.userNadLabel.Location = new Point(45, 88);
            this.userNadLabel.Name = "userNadLabel";
            this.userNadLabel.Size = new Size(55, 13);
            this.userNadLabel.TabIndex = 0;
            this.userNadLabel.Text = "User NAD";
            // 
            // actualNadLabel
            // 
            this.actualNadLabel.AutoSize = true;
            this.actualNadLabel.Location = new Point(45, 48);
            this.actualNadLabel.Name = "actualNadLabel";
            this.actualNadLabel.Size = new Size(63, 13);
            this.actualNadLabel.TabIndex = 3;
            this.actualNadLabel.Text = "Actual NAD";
            // 
            // configErrorProvider
            // 
            this.configErrorProvider.ContainerControl = this;
            // 
            // ConfigurationDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(336, 270);
            this.Controls.Add(this.configureTabControl);
            this.Controls.Add(this.cfgCancelButton);
            this.Controls.Add(this.cfgOkButton);
            this.Name = "ConfigurationDlg";
            this.Text = "Configuration";
            crcPg0TabPage.ResumeLayout(false);
            this.pg0CrcGroupBox.ResumeLayout(false);
            this.pg0CrcGroupBox.PerformLayout();
            this.configureTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.flashProgGroupBox.ResumeLayout(false);
            this.flashProgGroupBox.PerformLayout();
            this.statusWndGroupBox.ResumeLayout(false);
            this.statusWndGroupBox.PerformLayout();
            this.nadTabPage.ResumeLayout(false);
            this.userNadGroupBox.ResumeLayout(false);
            this.userNadGroupBox.PerformLayout();
            ((ISupportInitialize)(this.configErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
