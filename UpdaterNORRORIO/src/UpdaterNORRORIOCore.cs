#region Using Directives

using System;
using System.IO;
using System.Threading;
using ComDriver;
using ixsaTra.DevCom;
using ixsaTra.Global;
using ixsaTra.Main;
using ixsaTra.Process;

#endregion

namespace UpdaterNORRORIO
{
    /// <summary>
    /// Joins the product files, the user's port settings and the script engine: Init loads them,
    /// StartUpdate reboots the device into its updater and runs the main script on a worker thread.
    /// </summary>
    class UpdaterNORRORIOCore
    {
        #region Definitions

        public enum tUpdaterStatus { sNOT_STARTED, sRUNNING, sSUCCESS, sERROR, sABORTED }

        public delegate void LogInfoHandler(object sender, string info);
        public delegate void UpdateProgressHandler(object sender, int percentage);
        public delegate void ScriptProgressHandler(object sender, int percentage);
        public delegate void AddMessageHandler(object sender, string msg);
        public delegate void AddErrorMessageHandler(object sender, string err);
        public delegate void UpdateVersionHandler(object sender, awVersion version);
        public delegate void ChangeStatusHandler(object sender, tUpdaterStatus status);
        public delegate int DeviceNumQueryHandler(object sender);
        public delegate void DeviceIdHandler(object sender, string deviceId);

        public event LogInfoHandler OnLogInfo;
        public event UpdateProgressHandler OnUpdateProgress;
        public event ScriptProgressHandler OnScriptProgress;
        public event AddMessageHandler OnAddMessage;
        public event AddErrorMessageHandler OnAddErrorMessage;
        public event UpdateVersionHandler OnUpdateVersion;
        public event ChangeStatusHandler OnChangeStatus;
        /// <summary>
        /// Apart from Init and StartUpdate, these are raised on the update thread, so a UI
        /// subscriber must marshal to its own thread.
        /// </summary>
        public event DeviceNumQueryHandler OnDeviceNumQuery;
        public event DeviceIdHandler OnDeviceId;

        /// <summary>
        /// Longest wait in ExitProcess for a run to end, in ms.
        /// </summary>
        private const int EXIT_TIMEOUT = 10000;

        #endregion

        #region Attributes

        private Params fParams;
        private ProductInfo fProductInfo;
        private VersionInfo fVersionInfo;
        private Device fDevice;
        private UserParams fUserParams;
        private string fUserParamsDir;
        private Thread fUpdateThread;
        /// <summary>
        /// Written by StopUpdate on the caller's thread and polled by the worker loop, hence
        /// volatile.
        /// </summary>
        private volatile bool fStopRequest;
        private volatile tUpdaterStatus fUpdateStatus;

        #endregion

        public UpdaterNORRORIOCore()
        {
            fParams = new Params();
            fProductInfo = new ProductInfo();
            fVersionInfo = new VersionInfo();
            fDevice = new Device();
            fUserParams = new UserParams();
            fUserParamsDir = string.Empty;
            fUpdateStatus = tUpdaterStatus.sNOT_STARTED;
        }

        #region Properties

        public string UpdaterUserParamsDir
        {
            get { return fUserParamsDir; }
            set { fUserParamsDir = value; }
        }

        public tUpdaterStatus UpdateStatus
        {
            get { return fUpdateStatus; }
        }

        /// <summary>
        /// The user's port settings; setting them saves the user params file.
        /// </summary>
        public UniversalPortSettings DevicePortSettings
        {
            get { return fUserParams.DeviceComSettings; }
            set
            {
                fUserParams.DeviceComSettings = value;
                fUserParams.SaveToXml(UserParamsFileName);
            }
        }

        private string UserParamsFileName
        {
            // Plain concatenation, so the directory must end with a separator, e.g. C:\cfg\ +
            // UserConfig.xml; an empty directory means the working directory.
            get { return fUserParamsDir + fParams.UserParamsFileName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the product, version, ID list and device files, and the user's port settings (the
        /// product's first link when the user has none yet).
        /// </summary>
        public void Init(Params parameters)
        {
            // The caller's instance is kept by reference, so later edits to it reach the next run.
            fParams = parameters;
            // The product file comes first because it names the version, ID and device files
            // loaded below.
            fProductInfo.LoadFromXml(fParams.ProductFileName);
            fVersionInfo.LoadFromXml(fProductInfo.VersionFile);
            if (OnUpdateVersion != null)
                OnUpdateVersion(this, fVersionInfo.UpdateVersion);

            DeviceIDInfoList idList = new DeviceIDInfoList();
            idList.LoadFromXml(fProductInfo.IDFile);
            fDevice = new Device(idList);
            fDevice.LoadFromXml(fProductInfo.DevFile);
            fDevice.UpdateVersion = fVersionInfo.UpdateVersion;

            if (File.Exists(UserParamsFileName))
            {
                try
                {
                    fUserParams.LoadFromXml(UserParamsFileName);
                }
                catch (InvalidOperationException)
                {
                    throw new UserParamsLoadException(UserParamsFileName);
                }
            }
            else if (fProductInfo.DeviceComSettings.Count > 0)
            {
                // Goes through DevicePortSettings, so the first Init without a user file also
                // writes one.
                DevicePortSettings = (UniversalPortSettings)((UniversalPortSettings)fProductInfo.DeviceComSettings[0]).Clone();
            }
            SetStatus(tUpdaterStatus.sNOT_STARTED);
        }

        public void StartUpdate()
        {
            // A call during an active run is ignored.
            if (fUpdateStatus == tUpdaterStatus.sRUNNING)
                return;
            // Cleared before the thread starts, or a stop left from the previous run would abort
            // this one at once.
            fStopRequest = false;
            SetStatus(tUpdaterStatus.sRUNNING);
            fUpdateThread = new Thread(UpdateThread);
            fUpdateThread.IsBackground = true;
            fUpdateThread.Start();
        }

        public void StopUpdate()
        {
            fStopRequest = true;
        }

        /// <summary>
        /// Stops a run and waits for it to close the link.
        /// </summary>
        public void ExitProcess()
        {
            StopUpdate();
            // Waits at most 10 s; a run still busy after that keeps going in the background.
            if (fUpdateThread != null)
                fUpdateThread.Join(EXIT_TIMEOUT);
        }

        private void UpdateThread()
        {
            // Created outside the try so the finally can close it even when the reboot fails
            // before Open.
            UpdaterComInterface comInterface = new UpdaterComInterface();
            try
            {
                awVarCom varCom = new awVarCom(fUserParams.DeviceComSettings);
                varCom.OnProgressEvent += (sender, progress) => UpdateProgress(progress);
                varCom.UpdateReboot(fParams.AWRebootTimeout, fParams.AWRebootRetry);

                comInterface.Settings = (IUniversalPortSettings)fUserParams.DeviceComSettings.Clone();
                if (fProductInfo.DeviceComSettings.Count > 0)
                    comInterface.MyNodeAddr = fProductInfo.DeviceComSettings[0].NodeAddr;
                comInterface.NbMsgAck = fProductInfo.DisableAck ? 0 : 1;
                comInterface.MsgTimeout = fProductInfo.TimeoutSend;
                comInterface.NbRetry = fProductInfo.NbSendRetry;
                comInterface.ThreadWaitTimeout = fProductInfo.WaitTimeout;
                comInterface.Open();

                GestProcessInst gestProcessInst = new GestProcessInst(comInterface, fDevice, new GestProgParameters(fProductInfo, comInterface.Settings));
                gestProcessInst.OnMessage += msgInfo => { if (OnAddMessage != null) OnAddMessage(this, msgInfo.Message); };
                gestProcessInst.OnProgress += progressInfo => UpdateProgress(progressInfo.Percentage);
                gestProcessInst.OnDeviceId += deviceId => { if (OnDeviceId != null) OnDeviceId(this, deviceId); };
                // Subscribed only if a handler is attached when the run starts.
                if (OnDeviceNumQuery != null)
                    gestProcessInst.OnDeviceNumQuery += () => OnDeviceNumQuery(this);

                ScriptProcessor scriptProcessor = new ScriptProcessor(gestProcessInst);
                scriptProcessor.OnLogInfos += LogInfo;
                scriptProcessor.OnExtProcessProgress += progressInfo => UpdateProgress(progressInfo.Percentage);
                scriptProcessor.OnScriptProgress += percentage => { if (OnScriptProgress != null) OnScriptProgress(this, percentage); };
                scriptProcessor.Init(Path.GetFullPath(fProductInfo.MainScriptFile), fProductInfo.MainSection);

                // A stop is noticed only between steps, so it can take one Process call plus
                // ProcessSleepTimeout ms.
                while (!scriptProcessor.IsFinished() && !fStopRequest)
                {
                    scriptProcessor.Process();
                    Thread.Sleep(fParams.ProcessSleepTimeout);
                }

                // A stop takes precedence: a run that finished while a stop was requested still
                // ends as sABORTED.
                if (fStopRequest)
                    SetStatus(tUpdaterStatus.sABORTED);
                else if (scriptProcessor.FatalException != null)
                    Fail(scriptProcessor.FatalException);
                else
                    SetStatus(tUpdaterStatus.sSUCCESS);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            finally
            {
                comInterface.Close();
            }
        }

        /// <summary>
        /// Each message source is tried in turn; an empty result falls through, ending at
        /// ex.Message.
        /// </summary>
        private void Fail(Exception ex)
        {
            string errorMessage = UpdaterException.GetMessage(ex);
            if (errorMessage == string.Empty)
                errorMessage = UpdaterNORRORIOException.GetMessage(ex);
            if (errorMessage == string.Empty)
                errorMessage = ex.Message;
            LogInfo("Error : " + errorMessage);
            if (OnAddErrorMessage != null)
                OnAddErrorMessage(this, errorMessage);
            SetStatus(tUpdaterStatus.sERROR);
        }

        private void SetStatus(tUpdaterStatus status)
        {
            // The field is set before the event so a handler reading UpdateStatus sees the new
            // value.
            fUpdateStatus = status;
            if (OnChangeStatus != null)
                OnChangeStatus(this, status);
        }

        private void LogInfo(string info)
        {
            if (OnLogInfo != null)
                OnLogInfo(this, info);
        }

        private void UpdateProgress(int percentage)
        {
            if (OnUpdateProgress != null)
                OnUpdateProgress(this, percentage);
        }

        #endregion
    }
}
