/*
 * Drives GestProcessInst through ScriptProcessor scripts over a TCP loopback link. The other end
 * is either the DeviceStandIn process started by Helpers or an in-process Peer that answers each
 * received record by a rule. Updater assembles the updater side from the product, ID, device and
 * version files in the output folder and opens the link before building the handler on it. Each
 * test writes a one-section or multi-section script and runs it with IxsaTraTests.RunScript. It
 * then checks the fatal exception type, the recorded progress, the device fields or the lines the
 * device process printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using awNodeMsg;
using ComDriver;
using ixsaTra.DevCom;
using ixsaTra.Global;
using ixsaTra.Process;
using Xunit;

public class GestProcessInstTests
{
    /// <summary>
    /// The updater's side as the program's core joins it: product, device with its ID list and
    /// update version, the link to 127.0.0.1:port, the handler and the script engine.
    /// </summary>
    internal class Updater : IDisposable
    {
        public ProductInfo Product = new ProductInfo();
        public Device Device;
        public UpdaterComInterface Com = new UpdaterComInterface();
        public GestProcessInst Gest;
        public ScriptProcessor Processor;
        /// <summary>
        /// Percentages reported by Gest's OnProgress, kept in arrival order; tests read the last
        /// one.
        /// </summary>
        public List<int> Progress = new List<int>();
        /// <summary>
        /// Percentages from the script's own progress steps, kept separate from the handler's.
        /// </summary>
        public List<int> ScriptProgress = new List<int>();

        public Updater(int port, Action<ProductInfo> tune = null)
        {
            Product.LoadFromXml(Path.Combine(Helpers.OutputDir, "product.xml"));
            // tune runs after the product file loads and before any of its values are read.
            // Timeouts and retry counts set by a test therefore reach both Com and
            // GestProgParameters.
            if (tune != null)
                tune(Product);
            var ids = new DeviceIDInfoList();
            // The ID, device and version file names come from the product file, so the product
            // must load first. The device is built on the ID list before its own file is read.
            ids.LoadFromXml(Path.Combine(Helpers.OutputDir, Product.IDFile));
            Device = new Device(ids);
            Device.LoadFromXml(Path.Combine(Helpers.OutputDir, Product.DevFile));
            var version = new VersionInfo();
            version.LoadFromXml(Path.Combine(Helpers.OutputDir, Product.VersionFile));
            // Only the update version is taken from the version file.
            Device.UpdateVersion = version.UpdateVersion;

            Com.Settings = new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpClient, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)port };
            Com.MyNodeAddr = Product.DeviceComSettings[0].NodeAddr;
            Com.NbMsgAck = 1;
            Com.MsgTimeout = Product.TimeoutSend;
            Com.NbRetry = Product.NbSendRetry;
            Com.ThreadWaitTimeout = Product.WaitTimeout;
            // The link is opened before GestProcessInst and ScriptProcessor are built on it.
            Com.Open();
            Gest = new GestProcessInst(Com, Device, new GestProgParameters(Product, Com.Settings));
            Gest.OnProgress += info => Progress.Add(info.Percentage);
            Processor = new ScriptProcessor(Gest);
            Processor.OnScriptProgress += percentage => ScriptProgress.Add(percentage);
        }

        public Exception Run(string script)
        {
            // Returns the run's fatal exception, or null when the script finished without one.
            return IxsaTraTests.RunScript(Processor, script);
        }

        public void Dispose()
        {
            Com.Close();
        }
    }

    /// <summary>
    /// A device at node 16 on a loopback port that answers each record by the given rule (no
    /// answer when it gives null).
    /// </summary>
    private class Peer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back into Port
        /// after Start.
        /// </summary>
        private readonly TcpListener fListener = new TcpListener(IPAddress.Loopback, 0);
        private readonly awNodeMsgInterface fNode = new awNodeMsgInterface { MyNodeAddr = 16 };
        /// <summary>
        /// The node address of the last message's sender, written on the receive thread and used by
        /// Answer to address its reply.
        /// </summary>
        private int fSrc;
        public int Port;

        public Peer(Func<awIntelHexCmd, byte?> rule)
        {
            fListener.Start();
            Port = ((IPEndPoint)fListener.LocalEndpoint).Port;
            // One background thread accepts a single connection and serves it until it closes. The
            // catch ends the thread without noise when Dispose stops the listener or the socket
            // fails.
            new Thread(() =>
            {
                try
                {
                    using (Socket socket = fListener.AcceptSocket())
                    {
                        fNode.SendDataToComHandler += (data, count) => socket.Send(data, count, SocketFlags.None);
                        // Each whole message is decoded as an Intel HEX command and passed to the
                        // rule. A null answer leaves the updater waiting, which the timeout tests
                        // rely on.
                        fNode.OnReceiveMsg += (src, data, count) =>
                        {
                            var cmd = new awIntelHexCmd();
                            awIntelHex.IntelHexCmdDecode(data, count, ref cmd);
                            fSrc = src;
                            byte? answer = rule(cmd);
                            if (answer != null)
                                Answer(answer.Value);
                        };
                        byte[] buffer = new byte[4096];
                        int read;
                        // Raw socket bytes go to the node layer, which raises OnReceiveMsg once a
                        // message is complete.
                        while ((read = socket.Receive(buffer)) > 0)
                            fNode.DataReceiveDevice(buffer, read);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends a record of the given type to the last sender.
        /// </summary>
        public void Answer(byte type)
        {
            byte[] bytes = new byte[0];
            int size = 0;
            // The reply is an empty record of the given type at address 0.
            awIntelHex.IntelHexCmdEncode(new awIntelHexCmd(type, 0, new byte[0], 0), ref bytes, ref size);
            fNode.SendMessage(fSrc, bytes, size);
        }

        public void Dispose()
        {
            fListener.Stop();
        }
    }

    /// <summary>
    /// Builds the byte image of a hex file's data records keyed by address. Later records overwrite
    /// earlier ones at the same address, and the bytes are hashed in address order whatever order
    /// the records came in. Gaps between addresses are not filled, and other record types skip the
    /// inner loop through its condition. The hash is uppercase hex without dashes, as matched
    /// against the device process's output.
    /// </summary>
    public static string ImageSha256(string hexFile)
    {
        var image = new SortedDictionary<uint, byte>();
        foreach (string line in File.ReadAllLines(hexFile).Where(l => l.Trim() != string.Empty))
        {
            var record = new awIntelHexCmd();
            awIntelHex.IntelHexStrCmdDecode(line, ref record);
            for (int i = 0; record.CmdType == awIntelHexCmd.INTELHEX_RECORD_DATA && i < record.DataSize; i++)
                image[record.Address + (uint)i] = record.Data[i];
        }
        using (SHA256 sha = SHA256.Create())
            return BitConverter.ToString(sha.ComputeHash(image.Values.ToArray())).Replace("-", string.Empty);
    }

    [Fact]
    public void UpdateScriptTransfersTheImageToTheStandIn()
    {
        string dir = Helpers.TempDir();
        // fw.hex is copied beside the script, which names it by its bare file name.
        File.Copy(Path.Combine(Helpers.OutputDir, "firmware.hex"), Path.Combine(dir, "fw.hex"));
        string script = IxsaTraTests.WriteScript(dir, "update", "xml", ("MAIN", new[] { "%a=", "Pa=", "Pe=2", "Sn=ALL", "Ig=", "Kg=", "De=", "Og=", "Qg=", "Th=fw.hex", "Vs=", "Ve=1" }));
        Updater updater;
        int port;
        using (Helpers.Child standIn = Helpers.StartStandIn(out port))
        using (updater = new Updater(port))
        {
            Exception fatal = updater.Run(script);

            Assert.Null(fatal);
            Assert.True(standIn.WaitLine(l => l.StartsWith("node 17: image 64 bytes")));
            // Two output lines of the device process must end with the hash of fw.hex's image,
            // which compares the transferred bytes rather than the file's text.
            Assert.Equal(2, standIn.Snapshot().Count(l => l.EndsWith(ImageSha256(Path.Combine(dir, "fw.hex")))));
        }
        // This runs after the link is closed; the handler's last reported progress must be 100.
        Assert.Equal(100, updater.Progress.Last());
        // The ID, type and options are read from the device process during the run.
        // ProductFilesLoadAndSaveBack shows 00A1B2C3 is a valid ID with option 3.
        Assert.Equal(("00A1B2C3", 1, 0, 3), (updater.Device.DeviceID, updater.Device.DeviceInfo.DevType, updater.Device.SoftOption, updater.Device.HardOption));
    }

    [Fact]
    public void FailedChecksReturnFromTheirSection()
    {
        string script = IxsaTraTests.WriteScript(Helpers.TempDir(), "checks", "xml",
            ("MAIN", new[] { "%a=", "Sn=MAIN", "Xs=A", "Xs=B", "Xs=C", "Xm=100" }),
            ("A", new[] { "Ke=1.01.00", "Xm=10", "Kd=1.01.00", "Xm=11" }),
            ("B", new[] { "Qi=3", "Xm=20", "Qn=1", "Xm=21" }),
            ("C", new[] { "Ue=", "Xm=30" }));
        int port;
        using (Helpers.StartStandIn(out port))
        using (var updater = new Updater(port))
        {
            Assert.Null(updater.Run(script));
            // Progress 10, 20, 100 means each section stops at the check that fails and the caller
            // goes on. In A, Xm=10 after Ke runs but Xm=11 after Kd does not. In B, Xm=20 runs but
            // Xm=21 does not. In C, Xm=30 never runs, while MAIN still reaches Xm=100.
            Assert.Equal(new[] { 10, 20, 100 }, updater.ScriptProgress);
        }
    }

    [Fact]
    public void DeviceTypeIsQueriedFromTheHostAndSet()
    {
        string dir = Helpers.TempDir();
        string script = IxsaTraTests.WriteScript(dir, "dev", "xml", ("MAIN", new[] { "%a=", "Sn=IO", "Dq=" }));
        int port;
        using (Helpers.Child standIn = Helpers.StartStandIn(out port))
        using (var updater = new Updater(port))
        {
            // Without this handler Dq= fails with GestProgNoDevCallBackException, as the refusal
            // test shows. The 2 returned here is what the device process reports as set on node
            // 17.
            updater.Gest.OnDeviceNumQuery += () => 2;

            Assert.Null(updater.Run(script));
            Assert.True(standIn.WaitLine(l => l == "node 17: 15 set to 0002"));
            Assert.Equal("NRR-200", updater.Device.DeviceInfo.SerialName);
        }
    }

    [Fact]
    public void StandInRefusalsEndInTheirException()
    {
        string dir = Helpers.TempDir();
        string nodes = Path.Combine(dir, "nodes.txt");
        // Given its own nodes file, the device process offers only node 16, with the ID 00DEAD00
        // that the ID list blacklists, so Ig= fails.
        File.WriteAllLines(nodes, new[] { "16 16=00DEAD00" });
        File.WriteAllLines(Path.Combine(dir, "text.hex"), new[] { "firmware" });
        File.WriteAllLines(Path.Combine(dir, "sum.hex"), new[] { ":0100000001FF" });
        // text.hex holds no hex record, sum.hex holds one record whose checksum does not match,
        // and empty.hex holds only an end-of-file record.
        File.WriteAllLines(Path.Combine(dir, "empty.hex"), new[] { ":00000001FF" });
        var cases = new (string Line, Type Expected)[]
        {
            ("Ig=", typeof(GestProgBlackListedIDException)),
            ("Th=missing.hex", typeof(GestProgFileLoadException)),
            ("Th=text.hex", typeof(GestProgMappingException)),
            ("Th=sum.hex", typeof(GestProgChecksumErrorException)),
            ("Th=empty.hex", typeof(GestProgFileEmptyException)),
            ("Dq=", typeof(GestProgNoDevCallBackException)),
            ("Ds=7", typeof(GestProgNotSupportedDeviceException)),
            ("Sn=NOPE", typeof(GestProgNodeErrorException)),
            ("%p=", typeof(GestProgInvalidInstructionErrorException)),
        };
        int port;
        using (Helpers.StartStandIn(out port, nodes))
        using (var updater = new Updater(port))
        {
            // One updater and one link serve every case in turn. Each case overwrites fault.xml,
            // so each one runs on the link as the previous case left it.
            foreach (var c in cases)
            {
                string script = IxsaTraTests.WriteScript(dir, "fault", "xml", ("MAIN", new[] { "%a=", "Sn=MAIN", c.Line }));
                Assert.IsType(c.Expected, updater.Run(script));
            }
        }
    }

    [Theory]
    [InlineData("Th=fw.hex", typeof(GestProgProgramException))]
    [InlineData("Kg=", typeof(GestProgUnknownResponseException))]
    [InlineData("Lu=", typeof(GestProgErasingException))]
    [InlineData("Pn=MAIN", typeof(GestProgNodeErrorException))]
    public void PeerAnswersEndInTheirException(string line, Type expected)
    {
        string dir = Helpers.TempDir();
        File.Copy(Path.Combine(Helpers.OutputDir, "firmware.hex"), Path.Combine(dir, "fw.hex"));
        string script = IxsaTraTests.WriteScript(dir, "peer", "xml", ("MAIN", new[] { "%a=", "Sn=MAIN", line }));
        // The peer echoes ACK_SYNC and acks PROGRAM. It NACKs standard record types up to
        // START_LIN_ADDRESS and BOOTEXT_ERASE, leaves PING unanswered, and answers anything else
        // as unknown. Each expected exception follows from how these answers meet the records that
        // the script line sends.
        using (var peer = new Peer(cmd =>
            cmd.CmdType == welreTia.UPDATER_CMD_ACK_SYNC ? welreTia.UPDATER_CMD_ACK_SYNC
            : cmd.CmdType == welreTia.UPDATER_CMD_PROGRAM ? welreTia.UPDATER_CMD_ACK
            : cmd.CmdType <= awIntelHexCmd.INTELHEX_RECORD_START_LIN_ADDRESS || cmd.CmdType == welreTia.UPDATER_CMD_BOOTEXT_ERASE ? welreTia.UPDATER_CMD_NACK
            : cmd.CmdType == welreTia.UPDATER_CMD_PING ? (byte?)null
            : welreTia.UPDATER_CMD_CMD_UNKNOWN))
        using (var updater = new Updater(peer.Port, product => { product.ProgramErrorMax = 2; product.PingTimeout = 50; }))
        {
            Assert.IsType(expected, updater.Run(script));
        }
    }

    [Fact]
    public void SilentPeerEndsInTimeouts()
    {
        string script = IxsaTraTests.WriteScript(Helpers.TempDir(), "silent", "xml", ("MAIN", new[] { "%a=" }));
        string selected = IxsaTraTests.WriteScript(Helpers.TempDir(), "silent", "xml", ("MAIN", new[] { "Sn=MAIN", "Zb=" }));
        using (var peer = new Peer(cmd => null))
        using (var updater = new Updater(peer.Port, product => { product.ComRetry = 2; product.BootLoaderTimeout = 100; product.BootCmdTimeout = 300; }))
        {
            Assert.IsType<GestProgBootLoaderTimeoutException>(updater.Run(script));
            // The script with only %a= fails on the boot loader timeout. The one that selects a
            // node and runs Zb= fails on the boot command timeout instead.
            Assert.IsType<GestProgBootCmdTimeoutException>(updater.Run(selected));
        }
    }

    [Fact]
    public void LateSyncAnswerIsNotTakenAsTheNextReply()
    {
        // The first ACK_SYNC answer comes half a BootLoaderTimeout after the second try ended;
        // the peer holds the reply to the first query after the sync until then.
        const int timeout = 500;
        string script = IxsaTraTests.WriteScript(Helpers.TempDir(), "late", "xml", ("MAIN", new[] { "%a=", "Sn=MAIN", "Kg=", "Ug=", "Rg=" }));
        var lateSent = new ManualResetEvent(false);
        int syncs = 0;
        Peer peer = null;
        using (peer = new Peer(cmd =>
        {
            if (cmd.CmdType != welreTia.UPDATER_CMD_ACK_SYNC)
            {
                // Replies to any other command wait until the late ACK_SYNC is out, up to 4 × 500
                // = 2000 ms, and then echo the command's own type. The late sync therefore reaches
                // the updater just before a reply it could be mistaken for.
                lateSent.WaitOne(4 * timeout);
                return cmd.CmdType;
            }
            // The second sync starts a thread that sends the late answer 750 ms later and then
            // signals lateSent. peer is read there only after the using statement has assigned it.
            if (++syncs == 2)
                new Thread(() => { Thread.Sleep(3 * timeout / 2); peer.Answer(welreTia.UPDATER_CMD_ACK_SYNC); lateSent.Set(); }) { IsBackground = true }.Start();
            // The first sync is left unanswered so that the updater tries again; the second is
            // answered at once.
            return syncs == 1 ? (byte?)null : welreTia.UPDATER_CMD_ACK_SYNC;
        }))
        using (var updater = new Updater(peer.Port, product => product.BootLoaderTimeout = timeout))
        {
            Assert.Null(updater.Run(script));
            // Exactly two sync queries means the late answer set off no further sync round.
            Assert.Equal(2, syncs);
        }
    }
}
