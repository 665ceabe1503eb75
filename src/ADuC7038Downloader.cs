/*
 * A WinForms user control that programs a device's Flash/EE over LIN through a running CANoe
 * instance, exchanging every request and result through CANoe environment variables. Button clicks
 * write request flags into those variables, along with the hex file path, NAD and page 0 CRC type
 * when flashing, and start the measurement if it is not already running. CANoe's OnChange
 * callbacks report text, progress, part ID, baud rate, completion and error codes back, and the
 * handlers update the monitor box, the status strip and which buttons are enabled. The file list
 * and the user configuration are restored from and saved to the current user's registry, the list
 * through an MRU manager. Exit stops the measurement, saves state and quits CANoe, in that order.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using CANoe;

namespace ADuC7038Controls
{
    /// <summary>
    /// Button captions double as state: startButton switches between "Start" and "Stop", and
    /// flashButton between "Flash" and "Abort". The click handlers branch on those exact strings,
    /// so changing a caption anywhere changes which branch runs, or makes neither run.
    /// </summary>
    public class ADuC7038Downloader : System.Windows.Forms.UserControl , IMRUFileClient
    {
        #region UI Variables & functions

        //Regisrty Path
        private const string registryPath = "Software\\DortaTor, Inc.\\ADuC703x Downloader";

        /// <summary>
        /// Created in ADuC7038DownloaderInit with its own registry subkey. DisplayFile adds paths
        /// to it or removes them from it, and Exit stores its list.
        /// </summary>
        private MRUFileManager mruFileManager;
        /// <summary>
        /// Holds auto clear, colour reporting, auto reset, page 0 CRC type and assigned NAD.
        /// RestoreUserSettings loads it from the registry, the configuration dialog replaces it on
        /// OK, and SaveUserSettings writes it back.
        /// </summary>
        private ConfigurationSettings userCfgSettings;

        /// <summary>
        /// Builds the control, connects it to the running CANoe and its environment variables, then
        /// shows the offline state.
        /// </summary>
        public ADuC7038Downloader()
        {
            // Must run first: the fonts below are derived from statusRichTextBox.Font, and every
            // control the rest of the constructor touches is created here.
            InitializeComponent();

            // Monitor status fonts
            fRegular = new Font(statusRichTextBox.Font, FontStyle.Regular);
            fBold = new Font(statusRichTextBox.Font, FontStyle.Bold);
            fItalic = new Font(statusRichTextBox.Font, FontStyle.Italic);

            // These defaults stay in use for any field that RestoreUserSettings fails to read from
            // the registry.
            userCfgSettings = new ConfigurationSettings();

            // Connect to CANoe and its measurement environment
            CANoeApp = new CANoe.Application();
            // The same application object is also held through its IApplication3 interface, which
            // Exit uses to call Quit.
            CANoeApp3 = CANoeApp;
            CANoeMeasurement = CANoeApp.Measurement;
            CANoeEnvironment = CANoeApp.Environment;

            // Each lookup binds a field to a named environment variable. The names must match
            // those defined in the CANoe configuration, because the click and OnChange handlers
            // below use only these fields.
            EnvSelectFile = CANoeEnvironment.GetVariable("EnvSelectFile");
            EnvStartButton = CANoeEnvironment.GetVariable("EnvStartButton");
            EnvFlashButton = CANoeEnvironment.GetVariable("EnvFlashButton");
            EnvResetButton = CANoeEnvironment.GetVariable("EnvResetButton");
            EnvRbiButton = CANoeEnvironment.GetVariable("EnvRbiButton");
            EnvStartComplete = CANoeEnvironment.GetVariable("EnvStartComplete");
            EnvFlashComplete = CANoeEnvironment.GetVariable("EnvFlashComplete");
            EnvResetComplete = CANoeEnvironment.GetVariable("EnvResetComplete");
            EnvStatusMonitorText = CANoeEnvironment.GetVariable("EnvStatusMonitorText");
            EnvStatusMonitorBar = CANoeEnvironment.GetVariable("EnvStatusMonitorBar");
            EnvMeasBaudRate = CANoeEnvironment.GetVariable("EnvMeasBaudRate");
            EnvAutoReset = CANoeEnvironment.GetVariable("EnvAutoReset");
            EnvCrcPage0Type = CANoeEnvironment.GetVariable("EnvCrcPage0Type");
            EnvAssignNAD = CANoeEnvironment.GetVariable("EnvAssignNAD");
            EnvErrorType = CANoeEnvironment.GetVariable("EnvErrorType");

            // Hook up the handlers for what CANoe writes back
            EnvStatusMonitorText.OnChange += EnvStatusMonitorText_OnChange;
            EnvStatusMonitorBar.OnChange += EnvStatusMonitorBar_OnChange;
            EnvStartComplete.OnChange += EnvStartComplete_OnChange;
            EnvFlashComplete.OnChange += EnvFlashComplete_OnChange;
            EnvResetComplete.OnChange += EnvResetComplete_OnChange;
            EnvMeasBaudRate.OnChange += EnvMeasBaudRate_OnChange;
            EnvErrorType.OnChange += EnvErrorType_OnChange;

            // Called last because it writes to the monitor box with fRegular and restores
            // selectComboBox.SelectedIndex. That needs the fonts, the settings object and the
            // combo box already in place.
            ADuC7038DownloaderInit();
        }

        /// <summary>
        /// IMRUFileClient entry point: a file handed back by the MRU manager goes through the same
        /// DisplayFile logic as a browsed file.
        /// </summary>
        public void DisplayMRUFile(string fileName, System.Windows.Forms.ComboBox comboBox, MRUFileManager mruManager)
        {
            DisplayFile(fileName, comboBox, mruManager);
        }

        private void DisplayFile(string fileName, ComboBox comboBox, MRUFileManager mruManager)
        {
            try
            {
                // FindStringExact compares whole item text, ignoring case, and returns -1 when
                // nothing matches. A path that is already listed is therefore selected rather than
                // added again.
                int i = comboBox.FindStringExact(fileName);
                if (i != -1)
                {
                    // OK so we already have a reference to the file
                    // Make it visible in the combo box
                    comboBox.SelectedIndex = i;
                }
                else
                {
                    // A new path is appended to both the combo box and the MRU list but is not
                    // selected here; browseButton_Click sets the combo text itself afterwards.
                    comboBox.Items.Add(fileName);
                    mruManager.Add(fileName);
                    return;
                }
            }
            catch (Exception e)
            {
                // On any exception the path is removed from the MRU list before the message is
                // shown, with this control as owner.
                mruManager.Remove(fileName);
                MessageBox.Show(this, e.Message, "Error displaying selected file");
            }
        }

        private void RestoreUserSettings()
        {

            // CreateSubKey opens the key if it exists and creates it otherwise. On a first run the
            // key is empty, and every GetValue below falls back to its default.
            RegistryKey programSubkey = Registry.CurrentUser.CreateSubKey(registryPath);


            //Get the results stored from last time you ran the app and used them as defaults
            try
            {
                // The stored index refers to the combo box items as they stand now. If it is out
                // of range, for example 5 when only 3 files are listed, setting SelectedIndex
                // throws and the catch clears the selection to -1.
                selectComboBox.SelectedIndex = (int)programSubkey.GetValue("HexOpenIndex", -1);
            }


            catch
            {
                this.selectComboBox.SelectedIndex = -1;
            }


            // Read and assign user confuguration settings from last LIN downloader session

            // Auto Clear Mode [0,1]
            try
            {
                // SaveUserSettings stores bools as strings such as "True", so the value is read
                // back as text and parsed. For example, a stored "False" becomes "false" and then
                // false. When the value is missing, the default true gives "True" and then true.
                string str = programSubkey.GetValue("csAutoClear", true).ToString();
                userCfgSettings.AutoClear = Boolean.Parse(str.ToLower());
            }
            catch (Exception e)
            {
                MessageBox.Show("Registry key 'csAutoClear' not initialised:\n" + e.Message);

            }

            // Color Status Reporting Mode [0,1]
            try
            {
                // Same string round trip as csAutoClear, but defaulting to false when the value is
                // absent.
                string str = programSubkey.GetValue("csColorStat", false).ToString();
                userCfgSettings.ColorReporting = Boolean.Parse(str.ToLower());
            }
            catch (Exception e)
            {
                MessageBox.Show("Registry key 'csColorStat' not initialised:\n" + e.Message);

            }

            // Auto Reset Mode [0,1]
            try
            {
                string str = programSubkey.GetValue("csAutoReset", false).ToString();
                userCfgSettings.AutoReset = Boolean.Parse(str.ToLower());
            }
            catch (Exception e)
            {
                MessageBox.Show("Registry key 'csAutoReset' not initialised:\n" + e.Message);

            }

            // Page 0 CRC Type Used [0,1]
            try
            {
                // Ints are stored as DWORD values and come back boxed as int, so the cast holds. A
                // value of any other type throws, and only the message is shown, which leaves the
                // earlier default in place.
                userCfgSettings.Page0CrcType = (int)programSubkey.GetValue("csPg0CrcType", 1);
            }
            catch (Exception e)
            {
                MessageBox.Show("Registry key 'csPg0CrcType' not initialised:\n" + e.Message);

            }

            // Assigned NAD [0 - 127]
            try
            {
                // Defaults to 127 when absent; the stored value is taken as it is, with no range
                // check.
                userCfgSettings.AssignedNAD = (int)programSubkey.GetValue("csNAD", 127);
            }
            catch (Exception e)
            {
                MessageBox.Show("Registry key 'csNAD' not initialised:\n" + e.Message);

            }
            // Every read above catches its own exception, so the key is closed even when some
            // values fail.
            programSubkey.Close();
        }

        private void SaveUserSettings()
        {
            // Writes under the same key that RestoreUserSettings reads.
            RegistryKey programSubkey = Registry.CurrentUser.CreateSubKey(registryPath);

            //Store the file in the Combo Box
            programSubkey.SetValue("HexOpenIndex", selectComboBox.SelectedIndex);

            // Store downloader configuration settings
            programSubkey.SetValue("csAutoClear", userCfgSettings.AutoClear);
            // SetValue stores bools in their string form, which is why RestoreUserSettings parses
            // them. The two int settings become DWORD values and are read back with a cast.
            programSubkey.SetValue("csColorStat", userCfgSettings.ColorReporting);
            programSubkey.SetValue("csAutoReset", userCfgSettings.AutoReset);
            programSubkey.SetValue("csPg0CrcType", userCfgSettings.Page0CrcType);
            programSubkey.SetValue("csNAD", userCfgSettings.AssignedNAD);
            programSubkey.Close();

        }

        /// <summary>
        /// Puts the control into its starting state: it clears the monitor, prints the connection
        /// prompt and sets the status strip labels. The MRU manager is created with selectComboBox
        /// before RestoreUserSettings selects an index in that same combo box.
        /// </summary>
        private void ADuC7038DownloaderInit()
        {
            statusRichTextBox.Clear();
            DisplayColorText("Connect Vector LINPiggy to device to program", fRegular, Color.Black);
            DisplayColorText("\nClick Start to authenticate connection with device...", fRegular, Color.Black);

            // Replaces the designer placeholder caption.
            versionToolStripStatusLabel.Text = "LIN6 V0.01";
            modeToolStripStatusLabel.Text = "Mode: Offline";
            baudToolStripStatusLabel.Text = "Baud Rate: Unknown";
            partToolStripStatusLabel.Text = "Part ID: ADuC703x";

            // Create the MRU manager. We pass a Registry Subkey in which to store the most recently used file list.
            mruFileManager = new MRUFileManager();
            // The MRU list gets its own FEEProg subkey beneath registryPath, separate from the
            // values that SaveUserSettings writes.
            mruFileManager.Initialize(this, selectComboBox, @"Software\DortaTor, Inc.\ADuC703x Downloader\FEEProg");


            // Restore User Settings. 
            RestoreUserSettings();
        }

        /// <summary>
        /// The inserted text takes the selection font and colour set just before it, so both must
        /// be set before SelectedText. Each call puts one styled piece at the current selection,
        /// and callers start a piece with \n to begin a new line.
        /// </summary>
        private void DisplayColorText(string sText, Font fFont, Color cColor)
        {
            // Display colored text in the monitor status box
            // Colors must be Fonts must be Private declared
            statusRichTextBox.SelectionFont = fFont;
            statusRichTextBox.SelectionColor = cColor;
            // Text must be ALWAYS be processed below Font sizing for single line per call!
            statusRichTextBox.SelectedText = sText;
        }

        private void browseButton_Click(object sender, System.EventArgs e)
        {

            Stream hexStream;
            // A cancelled dialog does nothing. The else below belongs to the null check on the
            // opened stream, not to the dialog result.
            if (hexOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                if((hexStream = hexOpenFileDialog.OpenFile()) != null)
                {
                    // Opening only checks the file; CANoe reads it, so the stream is closed here.
                    hexStream.Close();
                    // Adds or selects the path first. Setting Text then raises TextChanged, which
                    // enables the Start button.
                    DisplayFile(hexOpenFileDialog.FileName, selectComboBox, mruFileManager);
                    selectComboBox.Enabled = true;
                    selectComboBox.Text = hexOpenFileDialog.FileName;
                }
                else
                {
                    DisplayColorText("\nError opening file: " + hexOpenFileDialog.FileName, fItalic, Color.Red);
                }

        }

        /// <summary>
        /// Any text change enables Start, whether the text was typed, browsed or restored from the
        /// registry. The text is not checked as a file here.
        /// </summary>
        private void selectComboBox_TextChanged(object sender, System.EventArgs e)
        {
            // Enable start button
            startButton.Enabled = true;
        }

        private void configurationButton_Click(object sender, System.EventArgs e)
        {
            // Create new instance of the ConfigurationDlg dialog
            using (ConfigurationDlg dlg = new ConfigurationDlg())
            {
                // Open ConfigurationDlg dialog box
                dlg.ConfigurationSettings = userCfgSettings;

                // Only OK changes anything. The dialog's settings replace userCfgSettings, and
                // AutoReset (as 1 or 0) and the NAD go to CANoe at once, while the CRC type is
                // sent only when Flash is clicked. Cancel and any other result keep the current
                // settings.
                switch (dlg.ShowDialog())
                {
                    case DialogResult.OK:
                        // User clicks okay to accept the settings
                        userCfgSettings = dlg.ConfigurationSettings;
                        if (userCfgSettings.AutoReset)
                            EnvAutoReset.Value = 1;
                        else
                            EnvAutoReset.Value = 0;

                        EnvAssignNAD.Value = userCfgSettings.AssignedNAD;
                        break;
                    case DialogResult.Cancel:
                        // User clicks cancel to exit without change
                        break;

                }
            }

        }

        private void startButton_Click(object sender, System.EventArgs e)
        {
            // In the "Start" state the request flag is raised before the measurement starts, so it
            // is already set when the measurement runs. The caption returns to "Start" only from
            // the "Stop" branch here or in EnvStartComplete_OnChange.
            if (startButton.Text == "Start")
            {
                // Auto clear monitor display?
                if (userCfgSettings.AutoClear == true)
                    statusRichTextBox.Clear();

                // Clears the error code before a new attempt, so any nonzero code reported
                // afterwards belongs to this attempt.
                EnvErrorType.Value = 0;

                // Function calling operation
                EnvStartButton.Value = 1;

                // Start the measurement if not currently started
                if (!CANoeMeasurement.Running)
                    CANoeMeasurement.Start();
            }
            else if (startButton.Text == "Stop")
            {
                // Stop measurement
                if (CANoeMeasurement.Running)
                    CANoeMeasurement.Stop();

                // Stopping changes only the caption and the message; the Flash, ECU Reset and Read
                // By Identifier buttons keep their state.
                DisplayColorText("\nMeasurement stopped! Click 'Start' to retry...", fRegular, Color.Black);
                startButton.Text = "Start";
            }
        }

        /// <summary>
        /// The file path, NAD and page 0 CRC type are written before EnvFlashButton is raised, so
        /// all inputs are in place when the flag changes.
        /// </summary>
        private void flashButton_Click(object sender, System.EventArgs e)
        {
            // General abort button functionality for flash and abort

            if (flashButton.Text == "Flash")
            {
                // Assign Hex file to flash to the environment variables
                EnvSelectFile.Value = selectComboBox.Text;
                // Assign assigned NAD to environment variable
                EnvAssignNAD.Value = userCfgSettings.AssignedNAD;
                // Pass Page 0 CRC type used into environment variable
                EnvCrcPage0Type.Value = userCfgSettings.Page0CrcType;

                // Flash Hex file function call
                EnvFlashButton.Value = 1;

                // Start the measurement if not currently started
                if (!CANoeMeasurement.Running)
                {
                    // Only when this click starts the measurement does the UI lock for flashing.
                    // Configure, Start, ECU Reset, Read By Identifier and Exit are disabled, and
                    // Flash becomes Abort, until EnvFlashComplete_OnChange or Abort turns them
                    // back on.
                    CANoeMeasurement.Start();
                    DisplayColorText("\nProgramming Flash/EE via LIN...", fRegular, Color.Black);

                    configurationButton.Enabled = false;
                    startButton.Enabled = false;
                    flashButton.Text = "Abort";

                    resetButton.Enabled = false;
                    rbiButton.Enabled = false;
                    exitButton.Enabled = false;
                }
                else
                {
                    // When the measurement is already running the flag is still raised but the UI
                    // is not locked. Instead Start becomes Stop, so the user can halt the
                    // measurement by hand.
                    DisplayColorText("\nClick 'Stop' to manually halt the measurement", fRegular, Color.DarkOrange);

                    startButton.Text = "Stop";
                }

            }
            else if (flashButton.Text == "Abort")
            {
                // Stop measurement
                if (CANoeMeasurement.Running)
                    CANoeMeasurement.Stop();

                // After an abort only Configure, Start and Exit are usable, so the device has to
                // be reconnected through Start before it can be flashed again.
                DisplayColorText("\nFlash/EE programming aborted by user!", fRegular, Color.DarkOrange);
                DisplayColorText("\n\nWith nTRST low, pulse H/W reset & click 'Start' to reconnect with the device...", fRegular, Color.Black);

                configurationButton.Enabled = true;
                startButton.Enabled = true;
                flashButton.Text = "Flash";
                flashButton.Enabled = false;


                resetButton.Enabled = false;
                rbiButton.Enabled = false;
                exitButton.Enabled = true;
            }
        }

        /// <summary>
        /// Raises the reset flag and starts the measurement if needed. The outcome arrives through
        /// EnvResetComplete_OnChange.
        /// </summary>
        private void resetButton_Click(object sender, System.EventArgs e)
        {
            // ECU reset call
            EnvResetButton.Value = 1;

            // Start the measurement if not currently started
            if (!CANoeMeasurement.Running)
                CANoeMeasurement.Start();
        }

        private void rbiButton_Click(object sender, System.EventArgs e)
        {
            // Same pattern as reset: print the message, raise the flag, then start the measurement
            // if it is not running.
            DisplayColorText("\nRequesting Read-By-Identifier Information...", fRegular, Color.Black);

            // RBI request call
            EnvRbiButton.Value = 1;

            // Start the measurement if not currently started
            if (!CANoeMeasurement.Running)
                CANoeMeasurement.Start();
        }

        /// <summary>
        /// Order matters: the measurement is stopped before state is saved, and CANoe is quit last
        /// after a one second pause. The control itself is not closed here.
        /// </summary>
        private void exitButton_Click(object sender, System.EventArgs e)
        {
            // Stop measurement
            if (CANoeMeasurement.Running)
                CANoeMeasurement.Stop();

            // Ensure the most recently used file list is stored, i.e. full shut down of app
            mruFileManager.StoreMRUFileList();

            // Store currently used file to registry
            SaveUserSettings();

            // Shut CANoe test enviroment down ... last in order!
            Thread.Sleep(1000);
            CANoeApp3.Quit();
            CANoeApp3 = null;
        }

        /// <summary>
        /// Every appended piece raises TextChanged, so the box follows the newest output. After
        /// SelectedText is set, the caret sits at the end of the inserted text.
        /// </summary>
        private void statusRichTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Ensure that caret and bottom of monitor status box (progress) is always viewed
            statusRichTextBox.ScrollToCaret();
        }

        private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Copy selected text function call

            statusRichTextBox.Copy();
        }

        private void selectAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Select all text function call

            statusRichTextBox.SelectAll();
        }

        private void deselectAlltoolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Deselect all text function call

            statusRichTextBox.DeselectAll();
        }

        private void clearAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Clear all text function call

            statusRichTextBox.Clear();
        }

        private void monitorStatusContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {

            // Enable/disable context menu Select/Copy depending on monitor status contents
            if (statusRichTextBox.Text != string.Empty)
            {
                // Separators are switched along with the menu items. When the box is empty every
                // entry is greyed out, but the menu still opens because the event is not
                // cancelled.
                foreach (ToolStripItem tItem in monitorStatusContextMenuStrip.Items)
                    tItem.Enabled = true;

                // Set focus to the monitor status box to allow selection
                statusRichTextBox.Focus();
            }
            else
            {
                foreach (ToolStripItem tItem in monitorStatusContextMenuStrip.Items)
                    tItem.Enabled = false;
            }
            
        }

        #endregion

        #region Measurement Environment Variable On_change Functions

        /// <summary>
        /// Empty strings are ignored, so CANoe can clear the variable without adding anything. Any
        /// line breaks must come from CANoe's own text.
        /// </summary>
        private void EnvStatusMonitorText_OnChange(object Value)
        {
            // Display text in monitor status window based on environment variable change
            if (Value.ToString() != string.Empty)
                DisplayColorText(Value.ToString(), fRegular, Color.Green);

        }

        /// <summary>
        /// The value must be an int within the bar's 0 to 4096 range, set in InitializeComponent,
        /// or the assignment throws.
        /// </summary>
        private void EnvStatusMonitorBar_OnChange(object Value)
        {
            // Display monitor status progress bar based on environment variable change
            statusProgressBar.Value = (int)Value;
        }

        private void EnvStartComplete_OnChange(object Value)
        {
            // Read the connected part ID from the Start complete value
            int nValue = (int)Value;
            // The clear at the end fires this handler again with 0, which is no part ID.
            if (nValue == 0)
                return;
            // Only the low byte is kept, and it is shown in hex without padding after "ADuC70".
            // For example, 0x38 (56) gives "ADuC7038", while 0x05 gives "ADuC705".
            bPartID = (byte)nValue;

            modeToolStripStatusLabel.Text = "Mode: Online";
            partToolStripStatusLabel.Text = "Part ID: ADuC70" + bPartID.ToString("X");

            DisplayColorText("\nConnected to ADuC70" + bPartID.ToString("X"), fRegular, Color.Green);

            // A completed start clears any "Stop" caption and makes Flash, ECU Reset and Read By
            // Identifier usable.
            startButton.Text = "Start";
            flashButton.Text = "Flash";
            flashButton.Enabled = true;

            resetButton.Enabled = true;
            rbiButton.Enabled = true;

            // Writing 0 back re-arms the variable for the next start; the zero guard above ignores
            // this write.
            EnvStartComplete.Value = 0;


        }

        /// <summary>
        /// Reads the variable itself rather than the passed value. Only 1 acts, so the write of 0
        /// at the end, if it fires this handler again, does nothing.
        /// </summary>
        private void EnvFlashComplete_OnChange(object Value)
        {
            // Find flash status by comparing Flash complete to one
            if ((int)EnvFlashComplete.Value == 1)
            {

                DisplayColorText("\nSuccessfully Erased, Programmed & Verified ADuC70" + bPartID.ToString("X"), fRegular, Color.Green);
                DisplayColorText("\n----", fRegular, Color.Black);

                configurationButton.Enabled = true;
                // After a successful flash, Start and Flash stay disabled while ECU Reset, Read By
                // Identifier, Configure and Exit are offered.
                startButton.Enabled = false;
                flashButton.Text = "Flash";
                flashButton.Enabled = false;
                resetButton.Enabled = true;
                rbiButton.Enabled = true;
                exitButton.Enabled = true;

                EnvFlashComplete.Value = 0;

            }

        }

        /// <summary>
        /// Same act-on-1, then write-0 pattern as flash completion. A reset empties the progress
        /// bar, leaves only Configure, Start and Exit enabled and tells the user to reconnect.
        /// </summary>
        private void EnvResetComplete_OnChange(object Value)
        {
            // Find reset status by comparing Reset complete to one
            if ((int)EnvResetComplete.Value == 1)
            {

                DisplayColorText("\n\tADuC70" + bPartID.ToString("X") + " reset OK", fRegular, Color.Green);
                DisplayColorText("\n\nWith nTRST low, pulse H/W reset & click 'Start' to reconnect with the device...", fRegular, Color.Black);

                statusProgressBar.Value = 0;

                configurationButton.Enabled = true;
                startButton.Enabled = true;
                flashButton.Text = "Flash";
                flashButton.Enabled = false;
                resetButton.Enabled = false;
                rbiButton.Enabled = false;
                exitButton.Enabled = true;

                EnvResetComplete.Value = 0;

            }

        }

        /// <summary>
        /// Shows the rate as a plain decimal, for example 19200 gives "Baud Rate: 19200", and then
        /// clears the variable. The zero guard stops that clear from overwriting the label.
        /// </summary>
        private void EnvMeasBaudRate_OnChange(object Value)
        {
            // Display monitored CANoe setup baud rate in LIN controller status bar
            int nValue = (int)Value;
            // The clear below fires this handler again with 0, which is no baud rate.
            if (nValue == 0)
                return;
            baudToolStripStatusLabel.Text = "Baud Rate: " + nValue.ToString();
            EnvMeasBaudRate.Value = 0;

        }

        private void EnvErrorType_OnChange(object Value)
        {
            // Display error status in the monitor status box
            int nValue = (int)Value;


            // Codes 0 to 13 each print fixed messages, and codes 5 and 10 are the only ones that
            // also change a button, re-enabling Read By Identifier. Any other value, negative ones
            // included, prints in bold.
            switch (nValue)
            {
                // Zero is also the value startButton_Click writes before each start.
                case 0:
                    DisplayColorText("\nCANoe.LIN downloader - OK", fItalic, Color.Black);
                    break;
                case 1:
                    DisplayColorText("\nNo download data exists (File not specified OR conversion failed)", fItalic, Color.Red);
                    break;
                case 2:
                    DisplayColorText("\nHex file conversion failed", fItalic, Color.Red);
                    break;
                case 3:
                    DisplayColorText("\nHex file is too large", fItalic, Color.Red);
                    break;
                case 4:
                    DisplayColorText("\nCannot communicate with the device", fItalic, Color.Red);
                    DisplayColorText("\nNot a 703X part OR not in LIN download mode :: Check setup!", fItalic, Color.DarkOrange);
                    break;
                case 5:
                    DisplayColorText("\nProtocol 6 Flash/EE Programming via LIN has been interrupted", fItalic, Color.Red);
                    DisplayColorText("\n  during the 'TransferData' sequence", fItalic, Color.Red);
                    DisplayColorText("\nRequest 'ReadByIdentifier (ID:=0x00)' to retry programming...", fItalic, Color.DarkOrange);

                    rbiButton.Enabled = true;
                    break;
                case 6:
                    DisplayColorText("\nPreceeding 'RequestDownload' command request frame not received", fItalic, Color.Red);
                    break;
                case 7:
                    DisplayColorText("\nInvalid Flash/EE Programming request SID", fItalic, Color.Red);
                    break;

                case 8:
                    DisplayColorText("\nRe-initialising Flash/EE Programming via LIN...", fItalic, Color.Black);
                    break;

                case 9:
                    DisplayColorText("\nFlash/EE Page Checksum Error", fItalic, Color.Red);
                    break;

                case 10:
                    DisplayColorText("\nProtocol 6 Flash/EE Programming via LIN failed", fItalic, Color.Red);
                    DisplayColorText("\nRequest 'ReadByIdentifier (ID:=0x00)' to retry programming...", fItalic, Color.DarkOrange);

                    rbiButton.Enabled = true;
                    break;

                case 11:
                    DisplayColorText("\nFlash/EE Final Checksum Error", fItalic, Color.Red);
                    break;

                case 12:
                    DisplayColorText("\nProtocol 6 Flash/EE Programming via LIN failed", fItalic, Color.Red);
                    DisplayColorText("\nCheck hardware/setup before reattempting Flash/EE Programming via LIN!", fItalic, Color.DarkOrange);
                    break;
                case 13:
                    DisplayColorText("\nInvalid Flash/EE Programming response RSID", fItalic, Color.Red);
                    break;

                default:
                    DisplayColorText("\nUnknown Error?", fBold, Color.Red);

                    break;


            }

        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Shared styles for DisplayColorText, built once in the constructor from the monitor font.
        /// fBold is used only for unknown error codes.
        /// </summary>
        private System.Drawing.Font fRegular;
        private System.Drawing.Font fBold;
        private System.Drawing.Font fItalic;

        /// <summary>
        /// Part ID from the last start completion. It stays 0 until a start completes, and the
        /// flash and reset messages print it.
        /// </summary>
        private byte bPartID;

        /// <summary>
        /// CANoeApp and CANoeApp3 refer to one application object. Exit quits it through CANoeApp3
        /// and then sets that reference to null.
        /// </summary>
        private CANoe.Application CANoeApp = null;
        private CANoe.IApplication3 CANoeApp3 = null;
        private CANoe.Measurement CANoeMeasurement = null;
        private CANoe.Environment CANoeEnvironment = null;

        /// <summary>
        /// Written by the click handlers. EnvSelectFile, EnvAutoReset, EnvCrcPage0Type and
        /// EnvAssignNAD carry inputs, while the four button variables are set to 1 as request
        /// flags.
        /// </summary>
        private CANoe.EnvironmentVariable EnvSelectFile;
        private CANoe.EnvironmentVariable EnvStartButton;
        private CANoe.EnvironmentVariable EnvFlashButton;
        private CANoe.EnvironmentVariable EnvResetButton;
        private CANoe.EnvironmentVariable EnvRbiButton;
        /// <summary>
        /// Written by CANoe and read here; each of these six has an OnChange handler attached in
        /// the constructor.
        /// </summary>
        private CANoe.EnvironmentVariable EnvStartComplete;
        private CANoe.EnvironmentVariable EnvFlashComplete;
        private CANoe.EnvironmentVariable EnvResetComplete;
        private CANoe.EnvironmentVariable EnvStatusMonitorText;
        private CANoe.EnvironmentVariable EnvStatusMonitorBar;
        private CANoe.EnvironmentVariable EnvMeasBaudRate;
        private CANoe.EnvironmentVariable EnvAutoReset;
        private CANoe.EnvironmentVariable EnvCrcPage0Type;
        private CANoe.EnvironmentVariable EnvAssignNAD;

        /// <summary>
        /// Written by both sides: it is cleared to 0 on Start and set by CANoe to an error code
        /// that EnvErrorType_OnChange prints.
        /// </summary>
        private CANoe.EnvironmentVariable EnvErrorType;


        /// <summary>
        /// Designer container owning components such as the context menu strip; Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox selectGroupBox;
        private System.Windows.Forms.ComboBox selectComboBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.OpenFileDialog hexOpenFileDialog;
        private System.Windows.Forms.GroupBox statusGroupBox;
        private System.Windows.Forms.ProgressBar statusProgressBar;
        private System.Windows.Forms.Button configurationButton;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Button flashButton;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.Button rbiButton;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.StatusStrip LINCDStatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel versionToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel modeToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel baudToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel partToolStripStatusLabel;
        private System.Windows.Forms.ContextMenuStrip monitorStatusContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearAllToolStripMenuItem;
        private System.Windows.Forms.RichTextBox statusRichTextBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem deselectAlltoolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

        /// <summary>
        /// Releases the designer container, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.exitButton = new System.Windows.Forms.Button();
            this.selectComboBox = new System.Windows.Forms.ComboBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.hexOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.LINCDStatusStrip = new System.Windows.Forms.StatusStrip();
            this.versionToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.modeToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.baudToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.partToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.monitorStatusContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deselectAlltoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.clearAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationButton = new System.Windows.Forms.Button();
            this.statusGroupBox = new System.Windows.Forms.GroupBox();
            this.statusRichTextBox = new System.Windows.Forms.RichTextBox();
            this.statusProgressBar = new System.Windows.Forms.ProgressBar();
            this.selectGroupBox = new System.Windows.Forms.GroupBox();
            this.startButton = new System.Windows.Forms.Button();
            this.flashButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.rbiButton = new System.Windows.Forms.Button();
            this.LINCDStatusStrip.SuspendLayout();
            this.monitorStatusContextMenuStrip.SuspendLayout();
            this.statusGroupBox.SuspendLayout();
            this.selectGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // exitButton
            // 
            this.exitButton.Location = new System.Drawing.Point(503, 279);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(94, 32);
            this.exitButton.TabIndex = 7;
            this.exitButton.Text = "Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // selectComboBox
            // 
            this.selectComboBox.FormattingEnabled = true;
            this.selectComboBox.Location = new System.Drawing.Point(6, 16);
            this.selectComboBox.Name = "selectComboBox";
            this.selectComboBox.Size = new System.Drawing.Size(508, 21);
            this.selectComboBox.TabIndex = 0;
            this.selectComboBox.TextChanged += new System.EventHandler(this.selectComboBox_TextChanged);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(520, 15);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(72, 23);
            this.browseButton.TabIndex = 1;
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // hexOpenFileDialog
            // 
            this.hexOpenFileDialog.DefaultExt = "hex";
            this.hexOpenFileDialog.Filter = "Intel Hex files | *.hex";
            this.hexOpenFileDialog.Title = "Open File";
            // 
            // LINCDStatusStrip
            // 
            this.LINCDStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.versionToolStripStatusLabel,
            this.modeToolStripStatusLabel,
            this.baudToolStripStatusLabel,
            this.partToolStripStatusLabel});
            this.LINCDStatusStrip.Location = new System.Drawing.Point(0, 323);
            this.LINCDStatusStrip.Name = "LINCDStatusStrip";
            this.LINCDStatusStrip.Size = new System.Drawing.Size(604, 22);
            this.LINCDStatusStrip.TabIndex = 8;
            this.LINCDStatusStrip.Text = "statusStrip1";
            // 
            // versionToolStripStatusLabel
            // 
            this.versionToolStripStatusLabel.Name = "versionToolStripStatusLabel";
            this.versionToolStripStatusLabel.Size = new System.Drawing.Size(54, 17);
            this.versionToolStripStatusLabel.Text = "LIN6 Vx.x";
            // 
            // modeToolStripStatusLabel
            // 
            this.modeToolStripStatusLabel.Name = "modeToolStripStatusLabel";
            this.modeToolStripStatusLabel.Size = new System.Drawing.Size(40, 17);
            this.modeToolStripStatusLabel.Text = "Mode: ";
            // 
            // baudToolStripStatusLabel
            // 
            this.baudToolStripStatusLabel.Name = "baudToolStripStatusLabel";
            this.baudToolStripStatusLabel.Size = new System.Drawing.Size(64, 17);
            this.baudToolStripStatusLabel.Text = "Baud Rate: ";
            // 
            // partToolStripStatusLabel
            // 
            this.partToolStripStatusLabel.Name = "partToolStripStatusLabel";
            this.partToolStripStatusLabel.Size = new System.Drawing.Size(45, 17);
            this.partToolStripStatusLabel.Text = "Part ID:";
            // 
            // monitorStatusContextMenuStrip
            // 
            this.monitorStatusContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator1,
            this.selectAllToolStripMenuItem,
            this.deselectAlltoolStripMenuItem,
            this.toolStripSeparator2,
            this.clearAllToolStripMenuItem});
            this.monitorStatusContextMenuStrip.Name = "monitorStatusContextMenuStrip";
            this.monitorStatusContextMenuStrip.ShowImageMargin = false;
            this.monitorStatusContextMenuStrip.Size = new System.Drawing.Size(144, 104);
            this.monitorStatusContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.monitorStatusContextMenuStrip_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(140, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // deselectAlltoolStripMenuItem
            // 
            this.deselectAlltoolStripMenuItem.Name = "deselectAlltoolStripMenuItem";
            this.deselectAlltoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.deselectAlltoolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.deselectAlltoolStripMenuItem.Text = "Deselect All";
            this.deselectAlltoolStripMenuItem.Click += new System.EventHandler(this.deselectAlltoolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(140, 6);
            // 
            // clearAllToolStripMenuItem
            // 
            this.clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
            this.clearAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Delete)));
            this.clearAllToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.clearAllToolStripMenuItem.Text = "Clear All";
            this.clearAllToolStripMenuItem.Click += new System.EventHandler(this.clearAllToolStripMenuItem_Click);
            // 
            // configurationButton
            // 
            this.configurationButton.Location = new System.Drawing.Point(6, 279);
            this.configurationButton.Name = "configurationButton";
            this.configurationButton.Size = new System.Drawing.Size(94, 32);
            this.configurationButton.TabIndex = 2;
            this.configurationButton.Text = "Configure";
            this.configurationButton.UseVisualStyleBackColor = true;
            this.configurationButton.Click += new System.EventHandler(this.configurationButton_Click);
            // 
            // statusGroupBox
            // 
            this.statusGroupBox.Controls.Add(this.statusRichTextBox);
            this.statusGroupBox.Controls.Add(this.statusProgressBar);
            this.statusGroupBox.Location = new System.Drawing.Point(3, 66);
            this.statusGroupBox.Name = "statusGroupBox";
            this.statusGroupBox.Size = new System.Drawing.Size(598, 207);
            this.statusGroupBox.TabIndex = 1;
            this.statusGroupBox.TabStop = false;
            this.statusGroupBox.Text = "Monitor Status";
            // 
            // statusRichTextBox
            // 
            this.statusRichTextBox.ContextMenuStrip = this.monitorStatusContextMenuStrip;
            this.statusRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.statusRichTextBox.Location = new System.Drawing.Point(6, 19);
            this.statusRichTextBox.Name = "statusRichTextBox";
            this.statusRichTextBox.Size = new System.Drawing.Size(586, 160);
            this.statusRichTextBox.TabIndex = 2;
            this.statusRichTextBox.Text = "";
            this.statusRichTextBox.TextChanged += new System.EventHandler(this.statusRichTextBox_TextChanged);
            // 
            // statusProgressBar
            // 
            this.statusProgressBar.Location = new System.Drawing.Point(49, 185);
            this.statusProgressBar.Maximum = 4096;
            this.statusProgressBar.Name = "statusProgressBar";
            this.statusProgressBar.Size = new System.Drawing.Size(500, 16);
            this.statusProgressBar.Step = 1;
            this.statusProgressBar.TabIndex = 1;
            // 
            // selectGroupBox
            // 
            this.selectGroupBox.Controls.Add(this.browseButton);
            this.selectGroupBox.Controls.Add(this.selectComboBox);
            this.selectGroupBox.Location = new System.Drawing.Point(3, 16);
            this.selectGroupBox.Name = "selectGroupBox";
            this.selectGroupBox.Size = new System.Drawing.Size(598, 44);
            this.selectGroupBox.TabIndex = 0;
            this.selectGroupBox.TabStop = false;
            this.selectGroupBox.Text = "Select file for download...";
            // 
            // startButton
            // 
            this.startButton.Enabled = false;
            this.startButton.Location = new System.Drawing.Point(103, 279);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(94, 32);
            this.startButton.TabIndex = 3;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // flashButton
            // 
            this.flashButton.Enabled = false;
            this.flashButton.Location = new System.Drawing.Point(200, 279);
            this.flashButton.Name = "flashButton";
            this.flashButton.Size = new System.Drawing.Size(94, 32);
            this.flashButton.TabIndex = 4;
            this.flashButton.Text = "Flash";
            this.flashButton.UseVisualStyleBackColor = true;
            this.flashButton.Click += new System.EventHandler(this.flashButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Enabled = false;
            this.resetButton.Location = new System.Drawing.Point(297, 279);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(94, 32);
            this.resetButton.TabIndex = 5;
            this.resetButton.Text = "ECU Reset";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // rbiButton
            // 
            this.rbiButton.Enabled = false;
            this.rbiButton.Location = new System.Drawing.Point(394, 279);
            this.rbiButton.Name = "rbiButton";
            this.rbiButton.Size = new System.Drawing.Size(106, 32);
            this.rbiButton.TabIndex = 6;
            this.rbiButton.Text = "Read By Identifier";
            this.rbiButton.UseVisualStyleBackColor = true;
            this.rbiButton.Click += new System.EventHandler(this.rbiButton_Click);
            // 
            // ADuC7038Downloader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbiButton);
            this.Controls.Add(this.flashButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.selectGroupBox);
            this.Controls.Add(this.statusGroupBox);
            this.Controls.Add(this.configurationButton);
            this.Controls.Add(this.LINCDStatusStrip);
            this.Controls.Add(this.exitButton);
            this.Name = "ADuC7038Downloader";
            this.Size = new System.Drawing.Size(604, 345);
            this.LINCDStatusStrip.ResumeLayout(false);
            this.LINCDStatusStrip.PerformLayout();
            this.monitorStatusContextMenuStrip.ResumeLayout(false);
            this.statusGroupBox.ResumeLayout(false);
            this.selectGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
