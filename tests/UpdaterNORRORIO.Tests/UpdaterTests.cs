/*
 * Tests drive the updater over TCP on the loopback address and check what it reports. The first
 * test runs the product's main script through GestProcessInstTests.Updater and matches the SHA-256
 * of firmware.hex and the register writes against lines printed by the StartStandIn child. The
 * next two build a Core, which saves a user config aimed at that port into a fresh temp folder,
 * records every UpdaterNORRORIOCore event and then calls Init; they start and stop updates and
 * compare the recorded statuses, messages, errors and progress. The last test checks the texts
 * that two GetMessage helpers give for missing and corrupt parameter files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ComDriver;
using ixsaTra.Global;
using ixsaTra.Main;
using UpdaterNORRORIO;
using Xunit;

public class UpdaterTests
{
    [Fact]
    public void ProductScriptUpdatesTheStandInImageByteForByte()
    {
        int port;
        using (Helpers.Child standIn = Helpers.StartStandIn(out port))
        using (var updater = new GestProcessInstTests.Updater(port))
        {
            // The script path is taken from the product's own MainScriptFile under the output
            // folder, and the test requires Run to return null.
            Exception fatal = updater.Run(Path.Combine(Helpers.OutputDir, updater.Product.MainScriptFile));

            Assert.Null(fatal);
            string sha = GestProcessInstTests.ImageSha256(Path.Combine(Helpers.OutputDir, "firmware.hex"));
            // Lines must match whole, so the hash reported for the received image must equal the
            // one computed from the local firmware.hex file.
            Assert.True(standIn.WaitLine(l => l == "node 16: image 64 bytes from 00000000, SHA-256 " + sha));
            Assert.True(standIn.WaitLine(l => l == "node 17: 1A set to 01020000"));
            Assert.True(standIn.WaitLine(l => l == "node 16: 1E set to 01"));
        }
    }

    /// <summary>
    /// The program's core over the product files, with the user's settings pointing at
    /// 127.0.0.1:port, in a user folder of its own.
    /// </summary>
    private class Core
    {
        public UpdaterNORRORIOCore Updater = new UpdaterNORRORIOCore();
        /// <summary>
        /// Adds and reads of Statuses both take its lock, because Ended polls the list while status
        /// events keep arriving.
        /// </summary>
        public List<UpdaterNORRORIOCore.tUpdaterStatus> Statuses = new List<UpdaterNORRORIOCore.tUpdaterStatus>();
        public List<string> Messages = new List<string>();
        public List<string> Errors = new List<string>();
        public List<int> Progress = new List<int>();
        public string DeviceId;
        public awVersion Version;

        public Core(int port)
        {
            // This sets the current directory for the whole process, so the relative params file
            // name used below resolves to the output folder.
            Environment.CurrentDirectory = Helpers.OutputDir;
            // The trailing separator is needed because file names are appended by plain string
            // concatenation.
            Updater.UpdaterUserParamsDir = Helpers.TempDir() + Path.DirectorySeparatorChar;
            var settings = new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpClient, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)port };
            // The config must be saved before Init, which reads UserConfig.xml, as the
            // corrupt-file test shows.
            new UserParams { DeviceComSettings = settings }.SaveToXml(Updater.UpdaterUserParamsDir + "UserConfig.xml");
            Updater.OnChangeStatus += (sender, status) => { lock (Statuses) Statuses.Add(status); };
            Updater.OnAddMessage += (sender, msg) => Messages.Add(msg);
            Updater.OnAddErrorMessage += (sender, err) => Errors.Add(err);
            Updater.OnUpdateProgress += (sender, percentage) => Progress.Add(percentage);
            Updater.OnDeviceId += (sender, id) => DeviceId = id;
            Updater.OnUpdateVersion += (sender, version) => Version = version;
            var parameters = new Params();
            parameters.LoadFromXml("UpdaterNORRORIOParams.xml");
            // Overrides the reboot timeout loaded from the file with 100.
            parameters.AWRebootTimeout = 100;
            Updater.Init(parameters);
        }

        public bool Ended(UpdaterNORRORIOCore.tUpdaterStatus status)
        {
            // This passes only when the latest status equals the given one within 30000; an
            // earlier match followed by another status does not count.
            return Helpers.WaitFor(() => { lock (Statuses) return Statuses.Last() == status; }, 30000);
        }
    }

    [Fact]
    public void CoreRunsTheUpdateToSuccess()
    {
        int port;
        using (Helpers.Child standIn = Helpers.StartStandIn(out port))
        {
            var core = new Core(port);
            // Log lines go into the child's Lines under its lock, so the failure text below shows
            // them mixed with the child's own output.
            core.Updater.OnLogInfo += (sender, info) => { lock (standIn.Lines) standIn.Lines.Add("LOG " + info); };
            // The version is already known after construction, before any update starts.
            Assert.Equal("1.02.00", core.Version.GetVersion());

            core.Updater.StartUpdate();

            Assert.True(core.Ended(UpdaterNORRORIOCore.tUpdaterStatus.sSUCCESS), string.Join("\n", standIn.Snapshot()));
            // The exact list means no other status may be raised between start and success.
            Assert.Equal(new List<UpdaterNORRORIOCore.tUpdaterStatus> { UpdaterNORRORIOCore.tUpdaterStatus.sNOT_STARTED, UpdaterNORRORIOCore.tUpdaterStatus.sRUNNING, UpdaterNORRORIOCore.tUpdaterStatus.sSUCCESS }, core.Statuses);
            Assert.Equal("00A1B2C3", core.DeviceId);
            Assert.Contains("Firmware updated", core.Messages);
            Assert.Equal(100, core.Progress.Last());
        }
    }

    [Fact]
    public void CoreStopsARunAsAbortedAndReportsErrors()
    {
        // The listener is started but never accepts, so nothing ever answers the updater.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        var core = new Core(((IPEndPoint)silent.LocalEndpoint).Port);

        core.Updater.StartUpdate();
        // The test waits for progress to reach 100 before stopping, and expects the run to end as
        // aborted.
        Assert.True(Helpers.WaitFor(() => core.Progress.Contains(100)));
        core.Updater.StopUpdate();
        Assert.True(core.Ended(UpdaterNORRORIOCore.tUpdaterStatus.sABORTED));

        // With protocol None, the second run must end in error with exactly one error message.
        core.Updater.DevicePortSettings = new UniversalPortSettings { Protocol = UniversalPortProtocol.None };
        core.Updater.StartUpdate();
        Assert.True(core.Ended(UpdaterNORRORIOCore.tUpdaterStatus.sERROR));
        Assert.Equal(new[] { "The boot loader does not answer." }, core.Errors);
        silent.Stop();
    }

    [Fact]
    public void ParamsFileFaultsHaveTheirMessage()
    {
        string dir = Helpers.TempDir() + Path.DirectorySeparatorChar;
        File.WriteAllText(dir + "UserConfig.xml", "<UserParams><broken");
        // Record.Exception captures the exception instead of failing the test.
        var missing = Record.Exception(() => new Params().LoadFromXml(dir + "none.xml"));
        var updater = new UpdaterNORRORIOCore { UpdaterUserParamsDir = dir };
        Environment.CurrentDirectory = Helpers.OutputDir;
        var corrupt = Record.Exception(() => updater.Init(new Params()));

        // UpdaterException.GetMessage gives an empty string for this fault, while
        // UpdaterNORRORIOException.GetMessage names the file; an unrelated exception also yields
        // empty.
        Assert.Equal(string.Empty, UpdaterException.GetMessage(missing));
        Assert.Equal("Invalid parameters file " + dir + "none.xml", UpdaterNORRORIOException.GetMessage(missing));
        Assert.Equal("Invalid parameters file " + dir + "UserConfig.xml" + Environment.NewLine + "Please delete it from the configuration folder", UpdaterNORRORIOException.GetMessage(corrupt));
        Assert.Equal(string.Empty, UpdaterNORRORIOException.GetMessage(new Exception("other")));
    }
}
