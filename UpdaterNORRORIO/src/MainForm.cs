/*
 * Acts as the updater's main window. The constructor reads command-line switches and an XML params
 * file, opens a log under the per-user application data folder, subscribes to the core's events
 * and initialises the core. The core's worker thread raises progress, message, version, device id,
 * status and device-number events; each handler passes its work to the UI thread with BeginInvoke
 * when the form is visible, and runs it directly otherwise. The same button starts or stops a run
 * depending on the core's status. On closing, the core is told to exit and the process exit code
 * is set from the final status.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using UpdaterNORRORIO.Properties;
using System.Xml.Schema;
using System.IO;
using ixsaTra.Global;
using System.Reflection;

namespace UpdaterNORRORIO
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Created once and reused by every Port Setup click; the constructor fills its protocol
        /// list with RS232 and TcpClient.
        /// </summary>
        private ComSetupForm SetupDeviceForm = new ComSetupForm();

        #region Attributs

        private const string DEFAULT_PARAMS_FILE_NAME = "UpdaterNORRORIOParams.xml";

        /// <summary>
        /// These delegates match the UI-side methods so the event handlers can hand them to
        /// BeginInvoke or Invoke.
        /// </summary>
        private delegate void AppendTextDelegate(string version, bool isErr);
        private delegate void UpdaterStatusChangeDelegate(UpdaterNORRORIOCore.tUpdaterStatus status);
        private delegate void SetProgressBarDelegate(int progress);
        private delegate void SetScriptProgressBarDelegate(int progress);
        private delegate void SetUpdaterVersionDelegate(awVersion version);
        private delegate void SetDeviceIDDelegate(string deviceId);
        private delegate int DeviceNumQueryDelegate();

        /// <summary>
        /// Any argument whose first character is this delimiter is a switch; the switch is matched
        /// with Contains, so both "-autoclose" and "--autoclose" set fAutoClose.
        /// </summary>
        private const char SWITCH_DELIMITER = '-';
        private const string AUTO_CLOSE_SWITCH = "autoclose";

        private Params UpdaterParams;
        private TextWriter fLogfile;
        private UpdaterNORRORIOCore UpdateProcess;
        /// <summary>
        /// StopUpdate sets this and StartUpdate clears it; a success status that arrives after a
        /// user stop does not print the success message.
        /// </summary>
        private bool UserStopRequest;
        /// <summary>
        /// Set when any step of the constructor's try block throws; MainForm_Shown then leaves only
        /// QUIT usable.
        /// </summary>
        private bool ErrorOnInit;
        private awVersion fUpdaterVersion;
        private bool fAutoClose;
        /// <summary>
        /// Always ends in a backslash, so the log file name is appended to it directly.
        /// </summary>
        private string fUserDataDirectory;

        #endregion

        public MainForm()
        {
            InitializeComponent();
            UpdaterParams = new Params();
            UserStopRequest = false;
            ErrorOnInit = false;
            fUpdaterVersion = new awVersion();
            fAutoClose = false;
            // Subscribed before anything that can throw, so an exception no other handler catches
            // is still written to the text box and the log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionCatcher);

            string[] args = Environment.GetCommandLineArgs();
            string UpdaterParamsFileName = string.Empty;

            UpdateProcess = new UpdaterNORRORIOCore();

            UpdateProcess.OnLogInfo += new UpdaterNORRORIOCore.LogInfoHandler(LogInfos);
            UpdateProcess.OnUpdateProgress += new UpdaterNORRORIOCore.UpdateProgressHandler(CommandProgressEventHandler);
            UpdateProcess.OnScriptProgress += new UpdaterNORRORIOCore.ScriptProgressHandler(ScriptProgressEventHandler);
            UpdateProcess.OnAddMessage += new UpdaterNORRORIOCore.AddMessageHandler(MessageEventHandler);
            UpdateProcess.OnAddErrorMessage += new UpdaterNORRORIOCore.AddErrorMessageHandler(ErrorMessageHandler);
            UpdateProcess.OnUpdateVersion += new UpdaterNORRORIOCore.UpdateVersionHandler(VersionUpdateHandler);
            UpdateProcess.OnChangeStatus += new UpdaterNORRORIOCore.ChangeStatusHandler(UpdaterStatusChangeHandler);
            UpdateProcess.OnDeviceNumQuery += new UpdaterNORRORIOCore.DeviceNumQueryHandler(DeviceNumQueryHandler);
            UpdateProcess.OnDeviceId += new UpdaterNORRORIOCore.DeviceIdHandler(DeviceIDHandler);

            SetupDeviceForm.AddToProtocolsList(ComDriver.UniversalPortProtocol.RS232);
            SetupDeviceForm.AddToProtocolsList(ComDriver.UniversalPortProtocol.TcpClient);
            
            try
            {
                // Takes the name of the folder holding the executable, e.g. an exe in ...\Upd\
                // gives "Upd", and builds ApplicationData\EVNENIX\NORRORIO UPDATER\Upd\ from it,
                // so copies installed in different folders keep separate user data.
                fUserDataDirectory = Path.GetFileName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                fUserDataDirectory = string.Format("{0}\\EVNENIX\\NORRORIO UPDATER\\{1}\\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), fUserDataDirectory);
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(fUserDataDirectory);
                UpdateProcess.UpdaterUserParamsDir = fUserDataDirectory;

                // Params file
                UpdaterParamsFileName = DEFAULT_PARAMS_FILE_NAME;
                // args[0] is the executable path, so parsing starts at index 1. If several
                // non-switch arguments are given, the last one becomes the params file; with none,
                // the default name is used, relative to the current directory.
                if (args.Length > 1)
                {
                    for (int i = 1; i < args.Length; i++)
                    {
                        // Test switch
                        string arg = args[i];
                        if (arg[0] == SWITCH_DELIMITER)
                        {
                            if (arg.Contains(AUTO_CLOSE_SWITCH))
                                fAutoClose = true;
                        }
                        else
                            UpdaterParamsFileName = arg;
                    }
                }

                UpdaterParams.LoadFromXml(UpdaterParamsFileName);

                // Failing to open the log is not fatal: fLogfile stays null and LogInfos then
                // writes nothing.
                try
                {
                    // Synchronized, since the core's worker thread logs beside the UI thread.
                    fLogfile = TextWriter.Synchronized(new StreamWriter(fUserDataDirectory + UpdaterParams.LogsFileName));
                }
                catch
                {
                    fLogfile = null;
                }

                // These steps read UpdaterParams, so they must follow LoadFromXml; Init comes last
                // so the core receives the loaded values. If an earlier step throws, the later
                // ones are skipped.
                this.Text = UpdaterParams.AppTitle;
                AboutProductMenuItem.Text = string.Format("About {0}", UpdaterParams.AppTitle);
                AppendText(UpdaterParams.PromptMsg, false);
                UpdateProcess.Init(UpdaterParams);
            }
            catch (Exception ex)
            {
                // The exception is shown in the window instead of being rethrown, so the form
                // still opens and the user can read the error.
                ErrorOnInit = true;
                WriteMessageException(ex);
            }
        }

        #region Private Methods

        /// <summary>
        /// Shown fires after the constructor has finished, so ErrorOnInit is final by then; START
        /// is disabled and QUIT kept enabled so the user can only leave.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (ErrorOnInit)
            {
                // Disable controls
                CloseButton.Enabled = true;
                CloseButton.ForeColor = SystemColors.ControlText;
                StartButton.Enabled = false;
                StartButton.ForeColor = SystemColors.ButtonShadow;
            }
        }

        private void UnhandledExceptionCatcher(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            WriteMessageException(ex);
        }

        /// <summary>
        /// Each lookup returns an empty string for an exception it does not recognise, so the next
        /// one is tried: first the ixsaTra message, then the updater's own, and finally the raw
        /// Message.
        /// </summary>
        private void WriteMessageException(Exception ex)
        {
            string errorMessage = ixsaTra.Main.UpdaterException.GetMessage(ex);
            if (errorMessage == string.Empty)
            {
                errorMessage = UpdaterNORRORIOException.GetMessage(ex);
            }
            if (errorMessage == string.Empty)
            {
                errorMessage = ex.Message;
            }
            AppendText(errorMessage, true);
            LogInfos(this, string.Format("Except : [{0}] {1}", ex.Source.ToString(), errorMessage));
        }

        private void LogInfos(object sender, string info)
        {
            if (fLogfile != null)
            {
                // Each line is prefixed with the local time and flushed at once, so the log holds
                // every line written so far even if the process ends abruptly.
                fLogfile.WriteLine("{0} - {1}", DateTime.Now.ToLocalTime(), info);
                fLogfile.Flush();
            }
        }

        private void AppendText(string msg, bool isErr)
        {
            // The colour is set before appending so the new text is red for errors and black
            // otherwise.
            MessageTextBox.SelectionColor = isErr ? Color.Red : Color.Black;
            MessageTextBox.AppendText(msg + "\n");
            MessageTextBox.ScrollToCaret();
        }

        /// <summary>
        /// ProgressBar.Value throws for a value outside Minimum..Maximum (0..100 by default); the
        /// exception is logged and the bar keeps its old value, e.g. 150 leaves it unchanged.
        /// </summary>
        private void SetProgressBar(int progress)
        {
            try
            {
                CmdProgressBar.Value = progress;
            }
            catch
            {
                LogInfos(this, "Invalid Updater progress value");
            }
        }

        private void SetScriptProgressBar(int progress)
        {
            try
            {
                ScriptProgressBar.Value = progress;
            }
            catch
            {
                LogInfos(this, "Invalid Updater progress value");
            }

        }
        /// <summary>
        /// Maps each core status to button, menu and status-bar state; a status not listed changes
        /// nothing.
        /// </summary>
        private void UpdaterStatusChange(UpdaterNORRORIOCore.tUpdaterStatus status)
        {
            switch (status)
            {
                default: break;

                case UpdaterNORRORIOCore.tUpdaterStatus.sNOT_STARTED:
                    CloseButton.Enabled = true;
                    CloseButton.ForeColor = SystemColors.ControlText;
                    StartButton.Text = "START";
                    UpdaterStripStatus.Text = Resources.UpdaterStatusNotStarted;
                    break;

                case UpdaterNORRORIOCore.tUpdaterStatus.sRUNNING:
                    CloseButton.Enabled = false;
                    CloseButton.ForeColor = SystemColors.ButtonShadow;
                    StartButton.Text = "STOP";
                    UpdaterStripStatus.Text = Resources.UpdaterStatusRunning;
                    break;

                case UpdaterNORRORIOCore.tUpdaterStatus.sSUCCESS:
                    CloseButton.Enabled = true;
                    CloseButton.ForeColor = SystemColors.ControlText;
                    StartButton.Text = "START";
                    UpdaterStripStatus.Text = Resources.UpdaterStatusSuccess;
                    // After the user pressed STOP, the success text is not added to the message
                    // box.
                    if (!UserStopRequest)
                        AppendText(Resources.UpdaterStatusSuccess, false);
                    MainMenu.Enabled = true;

                    // Close raises FormClosing, which sets the exit code to 0 because the status
                    // is sSUCCESS.
                    if (fAutoClose)
                        Close();
                    break;

                case UpdaterNORRORIOCore.tUpdaterStatus.sERROR:
                    CloseButton.Enabled = true;
                    CloseButton.ForeColor = SystemColors.ControlText;
                    StartButton.Text = "START";
                    UpdaterStripStatus.Text = Resources.UpdaterStatusError;
                    MainMenu.Enabled = true;

                    // With autoclose the process ends with exit code 1; otherwise the prompt is
                    // shown again so the user can retry.
                    if (fAutoClose)
                        Close();
                    else
                        AppendText(UpdaterParams.PromptMsg, false);
                    break;

                // An abort never closes the form automatically, even with autoclose set.
                case UpdaterNORRORIOCore.tUpdaterStatus.sABORTED:
                    CloseButton.Enabled = true;
                    CloseButton.ForeColor = SystemColors.ControlText;
                    StartButton.Text = "START";
                    UpdaterStripStatus.Text = Resources.UpdaterStatusAborted;
                    MainMenu.Enabled = true;
                    AppendText(UpdaterParams.PromptMsg, false);
                    break;
            }

        }

        private void SetUpdaterVersion(awVersion version)
        {
            // A clone is kept for the About dialog, while the status bar shows the version passed
            // in.
            fUpdaterVersion = version.Clone();
            VersionStripStatus.Text = string.Format("{0} {1}", Resources.VersionLabel, version.GetVersion());
        }

        private void SetDeviceID(string deviceId)
        {
            DeviceIdStripStatus.Text = string.Format("{0} {1}", Resources.IDLabel, deviceId);
        }

        /// <summary>
        /// The choice reads the core's status, not the button text, so START and STOP share one
        /// button.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            if (UpdateProcess.UpdateStatus != UpdaterNORRORIOCore.tUpdaterStatus.sRUNNING)
                StartUpdate();
            else
                StopUpdate();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ExitUpdate runs first, then the exit code comes from the status at that moment: 0 only
        /// for sSUCCESS, 1 for every other status, including a run never started.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ExitUpdate();
            if (UpdateProcess.UpdateStatus == UpdaterNORRORIOCore.tUpdaterStatus.sSUCCESS)
                Environment.ExitCode = 0;
            else
                Environment.ExitCode = 1;
        }

        /// <summary>
        /// Bars and messages are reset before the core starts so old progress is not shown. The
        /// menu is disabled so port settings cannot change during a run; UpdaterStatusChange
        /// enables it again on success, error or abort.
        /// </summary>
        private void StartUpdate()
        {
            UserStopRequest = false;
            LogInfos(this, "Start Updater");
            ScriptProgressBar.Value = 0;
            CmdProgressBar.Value = 0;
            MessageTextBox.Clear();

            MainMenu.Enabled = false;
            UpdateProcess.StartUpdate();
        }

        /// <summary>
        /// The menu is enabled again here at once, without waiting for the core's status event.
        /// </summary>
        private void StopUpdate()
        {
            UserStopRequest = true;
            LogInfos(this, "Stop Updater");
            UpdateProcess.StopUpdate();
            AppendText(Resources.StopUserMessage, false);
            MainMenu.Enabled = true;
        }

        private void ExitUpdate()
        {
            LogInfos(this, "Exit Updater");
            UpdateProcess.ExitProcess();
        }

        /// <summary>
        /// BeginInvoke posts the update to the UI thread and returns at once, so the core's thread
        /// is not held up; while the form is not visible, for example before it is first shown, the
        /// update is applied directly.
        /// </summary>
        private void CommandProgressEventHandler(object sender, int percentage)
        {
            if (this.Visible)
                this.BeginInvoke(new SetProgressBarDelegate(SetProgressBar), percentage);
            else
                SetProgressBar(percentage);
        }

        /// <summary>
        /// Same pattern as CommandProgressEventHandler, for the second bar.
        /// </summary>
        private void ScriptProgressEventHandler(object sender, int percentage)
        {
            if (this.Visible)
                this.BeginInvoke(new SetScriptProgressBarDelegate(SetScriptProgressBar), percentage);
            else
                SetScriptProgressBar(percentage);
        }

        /// <summary>
        /// Same pattern, for normal text, shown in black.
        /// </summary>
        private void MessageEventHandler(object sender, string msg)
        {
            if (this.Visible)
                this.BeginInvoke(new AppendTextDelegate(AppendText), msg, false);
            else
                AppendText(msg, false);
        }

        /// <summary>
        /// Same pattern, with isErr true so the text is red.
        /// </summary>
        private void ErrorMessageHandler(object sender, string err)
        {
            if (this.Visible)
                this.BeginInvoke(new AppendTextDelegate(AppendText), err, true);
            else
                AppendText(err, true);

        }

        /// <summary>
        /// Same pattern; SetUpdaterVersion stores the version for the About dialog.
        /// </summary>
        private void VersionUpdateHandler(object sender, awVersion version)
        {
            if (this.Visible)
                this.BeginInvoke(new SetUpdaterVersionDelegate(SetUpdaterVersion), version);
            else
                SetUpdaterVersion(version);
        }

        /// <summary>
        /// Same pattern, for the device id label in the status bar.
        /// </summary>
        private void DeviceIDHandler(object sender, string deviceId)
        {
            if (this.Visible)
                this.BeginInvoke(new SetDeviceIDDelegate(SetDeviceID), deviceId);
            else
                SetDeviceID(deviceId);
        }

        /// <summary>
        /// Posted through the same queue as messages and progress, so status changes are applied in
        /// the order they were posted.
        /// </summary>
        private void UpdaterStatusChangeHandler(object sender, UpdaterNORRORIOCore.tUpdaterStatus status)
        {
            if (this.Visible)
                this.BeginInvoke(new UpdaterStatusChangeDelegate(UpdaterStatusChange), status);
            else
                UpdaterStatusChange(status);
        }

        /// <summary>
        /// The dialog is given the core's current settings, and after it closes a clone of its
        /// settings is written back, so the core and the dialog do not share one settings object.
        /// </summary>
        private void PortSetupMenuItem_Click(object sender, EventArgs e)
        {
            SetupDeviceForm.ComSettings = UpdateProcess.DevicePortSettings;
            SetupDeviceForm.ShowDialog();
            UpdateProcess.DevicePortSettings = (ComDriver.UniversalPortSettings)SetupDeviceForm.ComSettings.Clone();
        }

        /// <summary>
        /// Uses Invoke rather than BeginInvoke because the core needs the number back; the calling
        /// thread waits until the device dialog is closed.
        /// </summary>
        private int DeviceNumQueryHandler(object sender)
        {
            if (this.Visible)
                return (int)this.Invoke(new DeviceNumQueryDelegate(DeviceNumQuery));
            else
                return DeviceNumQuery();
        }

        /// <summary>
        /// Loads the product description from the params' product file, then the device description
        /// from that product's DevFile, and returns whatever number the dialog holds when it
        /// closes.
        /// </summary>
        private int DeviceNumQuery()
        {
            // A modal form is not disposed by closing, so the using block does it.
            using (DevForm frmDevice = new DevForm())
            {
                ixsaTra.Process.ProductInfo productInfo = new ixsaTra.Process.ProductInfo();
                productInfo.LoadFromXml(UpdaterParams.ProductFileName);
                ixsaTra.Process.Device device = new ixsaTra.Process.Device();
                device.LoadFromXml(productInfo.DevFile);

                frmDevice.DeviceInfo = device;
                frmDevice.ShowDialog(this);
                return frmDevice.DeviceNum;
            }
        }

        #endregion

        /// <summary>
        /// Shows the app title and the last version stored by SetUpdaterVersion, or the awVersion
        /// created in the constructor if none was reported.
        /// </summary>
        private void AboutProductMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutForm frmAbout = new AboutForm(UpdaterParams.AppTitle, fUpdaterVersion.GetVersion()))
            {
                frmAbout.ShowDialog(this);
            }
        }
    }
}
