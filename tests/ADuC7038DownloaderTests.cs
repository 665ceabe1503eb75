/*
 * Exercises the downloader control end to end by showing it in a real form and playing CANoe's
 * side through a second connection to the stub. Because the stub keeps measurement state, values
 * and handed-out variables in static fields, a value written here reaches handlers hooked through
 * any connection, and the control's own writes reach the lists that Hear returns. Each test gets a
 * fresh instance, so the constructor clears stored settings and shows a new downloader, and
 * Dispose quits CANoe and drains the message loop before the next test. Dialog tests go through
 * Configure, which handles the modal configuration dialog from a timer tick.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ADuC7038Controls.Tests
{
    /// <summary>
    /// Drives a real downloader shown in a form, with a second CANoe connection playing the
    /// measurement's side.
    /// </summary>
    public class ADuC7038DownloaderTests : IDisposable
    {
        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER that the constructor deletes, so files and
        /// settings stored by an earlier test do not carry over into this one.
        /// </summary>
        private const string registryPath = "Software\\DortaTor, Inc.\\ADuC703x Downloader";

        private Form form;
        private ADuC7038Downloader downloader;
        /// <summary>
        /// A second connection: its Environment and Measurement share the stub's static state, so
        /// writes here act as the measurement talking to the control.
        /// </summary>
        private CANoe.Application canoe = new CANoe.Application();

        public ADuC7038DownloaderTests()
        {
            // Passing false makes a missing subkey harmless, as on the very first run.
            Registry.CurrentUser.DeleteSubKeyTree(registryPath, false);
            StartDownloader();
        }

        /// <summary>
        /// Quit clears the shared values and variable list, so handlers from this test's controls
        /// cannot fire in the next test; it also posts an exit, which EndMessageLoop then lets
        /// pass.
        /// </summary>
        public void Dispose()
        {
            // Quitting CANoe forgets its values and the handlers of this test's controls.
            canoe.Quit();
            form.Dispose();
            EndMessageLoop();
        }

        private void StartDownloader()
        {
            downloader = new ADuC7038Downloader();
            form = new Form();
            form.ClientSize = downloader.Size;
            form.Controls.Add(downloader);
            form.Show();
        }

        /// <summary>	Lets the quit that ended the host's message loop pass, so the next loop runs. </summary>
        private void EndMessageLoop()
        {
            // The exit posted by Quit has to be processed here; otherwise it could end a message
            // loop the next test starts, such as the modal loop Configure relies on.
            Application.DoEvents();
        }

        private T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants and takes the first match; a misspelt name fails with an
            // index error, not a null.
            return (T)parent.Controls.Find(name, true)[0];
        }

        private Button Button(string name)
        {
            return Find<Button>(downloader, name);
        }

        private string Monitor()
        {
            return Find<RichTextBox>(downloader, "statusRichTextBox").Text;
        }

        private string StatusLabel(string name)
        {
            return Find<StatusStrip>(downloader, "LINCDStatusStrip").Items[name].Text;
        }

        /// <summary>	Records every value the control writes to the variable. </summary>
        private List<object> Hear(string name)
        {
            List<object> heard = new List<object>();
            // Each call hands out a new variable and adds it to the shared list. Its handler fires
            // only when a write changes the stored value: writing 0 to a never-written variable,
            // which reads 0, records nothing.
            canoe.Environment.GetVariable(name).OnChange += value => heard.Add(value);
            return heard;
        }

        /// <summary>	Writes a value from the measurement's side. </summary>
        private void Write(string name, object value)
        {
            // The setter runs every matching handler synchronously, so the control has reacted by
            // the time Write returns.
            canoe.Environment.GetVariable(name).Value = value;
        }

        /// <summary>	Selects a file as Browse does and has CANoe report a connected ADuC7038. </summary>
        private void Connect()
        {
            Find<ComboBox>(downloader, "selectComboBox").Text = "test.hex";
            // This is the value after which StartConnectsAndShowsThePart sees "Part ID: ADuC7038"
            // and Flash, Reset and RBI enabled.
            Write("EnvStartComplete", 0x38);
        }

        /// <summary>	Clicks Configure and handles the modal dialog once it is open. </summary>
        private void Configure(Action<ConfigurationDlg> handle)
        {
            // Stays set if no tick ever handles the dialog, for instance when the click returns
            // without opening it, and is then rethrown below.
            Exception failure = new Exception("The dialog did not open");
            Timer timer = new Timer();
            timer.Interval = 100;
            // The click below returns only once the dialog closes, so this tick runs inside the
            // dialog's own message loop, 100 ms after the click.
            timer.Tick += delegate
            {
                timer.Stop();
                // Single throws if no dialog is open or if more than one is open; that exception
                // is caught below like a failed assertion.
                ConfigurationDlg dlg = Application.OpenForms.OfType<ConfigurationDlg>().Single();
                try
                {
                    handle(dlg);
                    failure = null;
                }
                catch (Exception e)
                {
                    failure = e;
                    // Closing the dialog ends its loop so the click returns and the failure can be
                    // rethrown on the test's own stack.
                    dlg.Close();
                }
            };
            timer.Start();
            Button("configurationButton").PerformClick();
            timer.Dispose();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>	Opens the User NAD tab, as only a shown button clicks, and assigns the NAD. </summary>
        private void AssignNad(ConfigurationDlg dlg, string nad)
        {
            // Index 2 is the User NAD tab. PerformClick does nothing on a button that cannot be
            // selected, and a button on a hidden tab is not shown.
            Find<TabControl>(dlg, "configureTabControl").SelectedIndex = 2;
            Find<TextBox>(dlg, "userNadTextBox").Text = nad;
            Find<Button>(dlg, "assignNadButton").PerformClick();
        }

        [Fact]
        public void FirstStartShowsOfflineState()
        {
            Assert.Equal("Connect Vector LINPiggy to device to program\nClick Start to authenticate connection with device...", Monitor());
            Assert.Equal("LIN6 V0.01", StatusLabel("versionToolStripStatusLabel"));
            Assert.Equal("Mode: Offline", StatusLabel("modeToolStripStatusLabel"));
            Assert.Equal("Baud Rate: Unknown", StatusLabel("baudToolStripStatusLabel"));
            Assert.Equal("Part ID: ADuC703x", StatusLabel("partToolStripStatusLabel"));
            Assert.False(Button("startButton").Enabled);
            Assert.False(Button("flashButton").Enabled);
        }

        /// <summary>
        /// The first call only adds the name; the repeat finds it already listed, selects it
        /// instead of adding it again, and Start becomes enabled.
        /// </summary>
        [Fact]
        public void SelectingFileAddsItOnceAndSelectsItAgain()
        {
            ComboBox box = Find<ComboBox>(downloader, "selectComboBox");
            MRUFileManager mruManager = new MRUFileManager();

            downloader.DisplayMRUFile("a.hex", box, mruManager);
            Assert.Equal(new object[] { "a.hex" }, box.Items.Cast<object>());
            Assert.False(Button("startButton").Enabled);

            downloader.DisplayMRUFile("a.hex", box, mruManager);
            Assert.Equal(1, box.Items.Count);
            Assert.Equal(0, box.SelectedIndex);
            Assert.True(Button("startButton").Enabled);
        }

        [Fact]
        public void ConfigureOkSendsAutoResetAndNadToCANoe()
        {
            // Hear is set up before the dialog opens, so every write from either OK press is
            // recorded.
            List<object> autoReset = Hear("EnvAutoReset");
            List<object> nad = Hear("EnvAssignNAD");

            Configure(dlg =>
            {
                // The first start's defaults
                Assert.True(Find<CheckBox>(dlg, "autoclearCheckBox").Checked);
                Assert.False(Find<CheckBox>(dlg, "autoResetCheckBox").Checked);
                Assert.True(Find<RadioButton>(dlg, "fileValPg0RadioButton").Checked);
                Assert.Equal("127", Find<TextBox>(dlg, "actualNadTextBox").Text);

                Find<CheckBox>(dlg, "autoResetCheckBox").Checked = true;
                AssignNad(dlg, "42");
                Assert.Equal("42", Find<TextBox>(dlg, "actualNadTextBox").Text);
                Find<Button>(dlg, "cfgOkButton").PerformClick();
            });
            Configure(dlg =>
            {
                Assert.True(Find<CheckBox>(dlg, "autoResetCheckBox").Checked);
                Assert.Equal("42", Find<TextBox>(dlg, "actualNadTextBox").Text);

                Find<CheckBox>(dlg, "autoResetCheckBox").Checked = false;
                AssignNad(dlg, "43");
                Find<Button>(dlg, "cfgOkButton").PerformClick();
            });

            // Checkbox states arrive as 1 and 0. Both presses are recorded because each is a
            // change: 1 follows an unwritten 0, then 0 follows 1, and NAD 42 then 43 likewise.
            Assert.Equal(new object[] { 1, 0 }, autoReset);
            Assert.Equal(new object[] { 42, 43 }, nad);
        }

        [Fact]
        public void ConfigureCancelWritesNothing()
        {
            // Cancel must discard the checkbox and NAD edits, so nothing is written.
            List<object> autoReset = Hear("EnvAutoReset");
            List<object> nad = Hear("EnvAssignNAD");

            Configure(dlg =>
            {
                Find<CheckBox>(dlg, "autoResetCheckBox").Checked = true;
                AssignNad(dlg, "42");
                Find<Button>(dlg, "cfgCancelButton").PerformClick();
            });

            Assert.Empty(autoReset);
            Assert.Empty(nad);
        }

        [Fact]
        public void ConfigureRejectsEmptyOutOfRangeAndNonNumericNad()
        {
            Dictionary<string, string> errors = new Dictionary<string, string>();

            Configure(dlg =>
            {
                // The error provider is a private field, read by reflection so the message each
                // rejected entry sets can be checked.
                ErrorProvider errorProvider = (ErrorProvider)typeof(ConfigurationDlg)
                    .GetField("configErrorProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(dlg);
                foreach (string userNad in new string[] { "", "128", "abc" })
                {
                    AssignNad(dlg, userNad);
                    // The actual NAD stays at the default 127 for all three entries, so none of
                    // them was accepted.
                    Assert.Equal("127", Find<TextBox>(dlg, "actualNadTextBox").Text);
                    errors[userNad] = errorProvider.GetError(Find<TextBox>(dlg, "userNadTextBox"));
                }
                Find<Button>(dlg, "cfgCancelButton").PerformClick();
            });

            Assert.Equal("User NAD is required", errors[""]);
            Assert.StartsWith("Out-of-range user NAD specified!", errors["128"]);
            Assert.StartsWith("Invalid NAD specified!", errors["abc"]);
        }

        [Fact]
        public void StartConnectsAndShowsThePart()
        {
            // Sets a nonzero error type first, before listening; the control's later write of 0 is
            // then a change and reaches errorType. Without it, writing 0 onto the unwritten 0
            // would fire nothing.
            Write("EnvErrorType", 4);
            List<object> errorType = Hear("EnvErrorType");
            List<object> startButton = Hear("EnvStartButton");
            Find<ComboBox>(downloader, "selectComboBox").Text = "test.hex";

            Button("startButton").PerformClick();

            Assert.Equal(new object[] { 0 }, errorType);
            Assert.Equal(new object[] { 1 }, startButton);
            Assert.True(canoe.Measurement.Running);
            Assert.Equal("\nCANoe.LIN downloader - OK", Monitor());

            // The baud rate is written before the connect report, and the status strip shows it
            // once that report arrives.
            Write("EnvMeasBaudRate", 19200);
            Write("EnvStartComplete", 0x38);

            Assert.Equal("Mode: Online", StatusLabel("modeToolStripStatusLabel"));
            Assert.Equal("Baud Rate: 19200", StatusLabel("baudToolStripStatusLabel"));
            Assert.Equal("Part ID: ADuC7038", StatusLabel("partToolStripStatusLabel"));
            Assert.Equal("\nCANoe.LIN downloader - OK\nConnected to ADuC7038", Monitor());
            Assert.True(Button("flashButton").Enabled);
            Assert.True(Button("resetButton").Enabled);
            Assert.True(Button("rbiButton").Enabled);
            // Cleared so that the next connect is seen as a change
            Assert.Equal(0, canoe.Environment.GetVariable("EnvStartComplete").Value);
        }

        /// <summary>
        /// The measurement is already running here, so Flash only sends its values and the flash
        /// request, and the Start button becomes Stop.
        /// </summary>
        [Fact]
        public void FlashInRunningMeasurementSendsFileAndReportsSuccess()
        {
            List<object> file = Hear("EnvSelectFile");
            List<object> nad = Hear("EnvAssignNAD");
            List<object> crcType = Hear("EnvCrcPage0Type");
            List<object> flash = Hear("EnvFlashButton");
            Connect();
            canoe.Measurement.Start();

            Button("flashButton").PerformClick();

            Assert.Equal(new object[] { "test.hex" }, file);
            // The default NAD of 127 is sent even though Configure was never used.
            Assert.Equal(new object[] { 127 }, nad);
            Assert.Equal(new object[] { 1 }, crcType);
            Assert.Equal(new object[] { 1 }, flash);
            Assert.Equal("Stop", Button("startButton").Text);

            string before = Monitor();
            // Completion value 2 leaves the monitor unchanged and Flash enabled; only 1 reports
            // success below.
            Write("EnvFlashComplete", 2);
            Assert.Equal(before, Monitor());
            Assert.True(Button("flashButton").Enabled);

            Write("EnvFlashComplete", 1);
            Assert.EndsWith("\nSuccessfully Erased, Programmed & Verified ADuC7038\n----", Monitor());
            Assert.False(Button("startButton").Enabled);
            Assert.False(Button("flashButton").Enabled);
            Assert.True(Button("resetButton").Enabled);
            Assert.True(Button("rbiButton").Enabled);
            Assert.True(Button("configurationButton").Enabled);
        }

        /// <summary>
        /// The measurement is not running before the click, so Flash starts it and locks the other
        /// buttons until Flash, now labelled Abort, is clicked again.
        /// </summary>
        [Fact]
        public void FlashStartingMeasurementLocksControlsUntilAbort()
        {
            Connect();

            Button("flashButton").PerformClick();

            Assert.True(canoe.Measurement.Running);
            Assert.EndsWith("\nProgramming Flash/EE via LIN...", Monitor());
            Assert.Equal("Abort", Button("flashButton").Text);
            foreach (string name in new string[] { "configurationButton", "startButton", "resetButton", "rbiButton", "exitButton" })
                Assert.False(Button(name).Enabled, name);

            // The second click on the same button aborts, stopping the measurement and restoring
            // the Flash label.
            Button("flashButton").PerformClick();

            Assert.False(canoe.Measurement.Running);
            Assert.EndsWith("\nFlash/EE programming aborted by user!\n\nWith nTRST low, pulse H/W reset & click 'Start' to reconnect with the device...", Monitor());
            Assert.Equal("Flash", Button("flashButton").Text);
            Assert.False(Button("flashButton").Enabled);
            Assert.True(Button("startButton").Enabled);
            Assert.True(Button("exitButton").Enabled);
        }

        [Fact]
        public void StopHaltsMeasurement()
        {
            Connect();
            canoe.Measurement.Start();
            Button("flashButton").PerformClick();

            // While the measurement runs, the Start button acts as Stop.
            Button("startButton").PerformClick();

            Assert.False(canoe.Measurement.Running);
            Assert.EndsWith("\nMeasurement stopped! Click 'Start' to retry...", Monitor());
            Assert.Equal("Start", Button("startButton").Text);
        }

        [Fact]
        public void ResetAndReadByIdentifierReachCANoe()
        {
            List<object> reset = Hear("EnvResetButton");
            List<object> rbi = Hear("EnvRbiButton");
            Connect();

            Button("resetButton").PerformClick();
            Button("rbiButton").PerformClick();

            Assert.Equal(new object[] { 1 }, reset);
            Assert.Equal(new object[] { 1 }, rbi);
            // Reset or RBI started the measurement, since Connect alone does not.
            Assert.True(canoe.Measurement.Running);
            Assert.EndsWith("\nRequesting Read-By-Identifier Information...", Monitor());

            // The bar is first set to 100 so that its drop to 0 after the reset report shows the
            // control cleared it.
            Write("EnvStatusMonitorBar", 100);
            Write("EnvResetComplete", 1);

            Assert.EndsWith("\n\tADuC7038 reset OK\n\nWith nTRST low, pulse H/W reset & click 'Start' to reconnect with the device...", Monitor());
            Assert.Equal(0, Find<ProgressBar>(downloader, "statusProgressBar").Value);
            Assert.False(Button("flashButton").Enabled);
            Assert.False(Button("resetButton").Enabled);
            Assert.False(Button("rbiButton").Enabled);
        }

        [Fact]
        public void StatusReportsShowInMonitorAndProgressBar()
        {
            string before = Monitor();

            // The empty string still reaches the handlers, since it does not equal the unwritten
            // 0, so the unchanged monitor shows the control ignores empty text.
            Write("EnvStatusMonitorText", "");
            Assert.Equal(before, Monitor());
            Write("EnvStatusMonitorText", "\nErasing...");
            Assert.Equal(before + "\nErasing...", Monitor());

            // The bar accepts 2048, so its maximum is at least that.
            Write("EnvStatusMonitorBar", 2048);
            Assert.Equal(2048, Find<ProgressBar>(downloader, "statusProgressBar").Value);
        }

        [Fact]
        public void ErrorReportsShowTheirMessage()
        {
            // Each error type differs from the one before it, so every write fires.
            Write("EnvErrorType", 3);
            Assert.EndsWith("\nHex file is too large", Monitor());

            Write("EnvErrorType", 5);
            Assert.EndsWith("\nRequest 'ReadByIdentifier (ID:=0x00)' to retry programming...", Monitor());
            Assert.True(Button("rbiButton").Enabled);

            Write("EnvErrorType", 99);
            Assert.EndsWith("\nUnknown Error?", Monitor());
        }

        [Fact]
        public void MonitorMenuFollowsContentsAndClearsAll()
        {
            RichTextBox monitor = Find<RichTextBox>(downloader, "statusRichTextBox");
            ContextMenuStrip menu = monitor.ContextMenuStrip;

            // Showing and closing the menu lets it set each item's Enabled state from the
            // monitor's contents: all enabled while there is text, all disabled once Clear All has
            // emptied it.
            menu.Show(monitor, Point.Empty);
            menu.Close();
            Assert.All(menu.Items.Cast<ToolStripItem>(), item => Assert.True(item.Enabled));

            menu.Items["clearAllToolStripMenuItem"].PerformClick();
            Assert.Equal("", monitor.Text);

            menu.Show(monitor, Point.Empty);
            menu.Close();
            Assert.All(menu.Items.Cast<ToolStripItem>(), item => Assert.False(item.Enabled));
        }

        [Fact]
        public void ExitStoresFilesAndSettingsForNextStart()
        {
            ComboBox box = Find<ComboBox>(downloader, "selectComboBox");
            // The manager is private, so it is read by reflection so that files can be added
            // through it as the control does.
            MRUFileManager mruManager = (MRUFileManager)typeof(ADuC7038Downloader)
                .GetField("mruFileManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(downloader);
            downloader.DisplayMRUFile("a.hex", box, mruManager);
            downloader.DisplayMRUFile("b.hex", box, mruManager);
            // The duplicate is kept out of the stored list, so two names survive the restart.
            downloader.DisplayMRUFile("b.hex", box, mruManager);
            Configure(dlg =>
            {
                Find<CheckBox>(dlg, "autoclearCheckBox").Checked = false;
                Find<RadioButton>(dlg, "codeDevPg0RadioButton").Checked = true;
                AssignNad(dlg, "42");
                Find<Button>(dlg, "cfgOkButton").PerformClick();
            });
            canoe.Measurement.Start();

            // Exit stops the running measurement and the form is disposed. Quit cleared the shared
            // CANoe values, so the settings seen after the restart come from what the control
            // stored, not from CANoe.
            Button("exitButton").PerformClick();

            Assert.False(canoe.Measurement.Running);
            Assert.True(form.IsDisposed);
            // Exit ended the message loop as Quit does, and that has to pass before the new form's
            // dialogs can run.
            EndMessageLoop();

            StartDownloader();
            box = Find<ComboBox>(downloader, "selectComboBox");
            Assert.Equal(new object[] { "a.hex", "b.hex" }, box.Items.Cast<object>());
            // The last file selected before exit, b.hex at index 1, is selected again.
            Assert.Equal(1, box.SelectedIndex);
            Configure(dlg =>
            {
                Assert.False(Find<CheckBox>(dlg, "autoclearCheckBox").Checked);
                Assert.True(Find<RadioButton>(dlg, "codeDevPg0RadioButton").Checked);
                Assert.Equal("42", Find<TextBox>(dlg, "actualNadTextBox").Text);
                Find<Button>(dlg, "cfgCancelButton").PerformClick();
            });
        }
    }
}
