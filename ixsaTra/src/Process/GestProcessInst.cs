/*
 * Runs one script instruction at a time against the device's nodes by turning it into a lazy
 * sequence of steps and advancing that sequence on each Process() call. Run maps the instruction
 * code and sub-code to a sequence; most instructions finish in a single step through Once, while
 * Sync, Ping, Go and Transfer yield between tries or hex records so the caller can keep polling.
 * Every exchange with the device goes through SelectDest, which picks one address, the multicast
 * group or broadcast from the current node selection. SendAndCheck then drains stale input, sends,
 * waits for the expected number of replies, and CheckReplies sorts those replies. Results reach
 * the caller through Success, the node and device state in fDevice, and the message, progress and
 * ID events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using ixsaTra.DevCom;
using ixsaTra.Global;
using drameNia.Time;

namespace ixsaTra.Process
{
    /// <summary>
    /// Runs every script instruction that ScriptProcessor hands on, as device commands through
    /// GestProg's helpers. The first Process() accepts the instruction (Busy), the next ones run
    /// it; long ones (sync, ping, transfers) give control back between tries and records.
    /// </summary>
    class GestProcessInst : GestProg
    {
        /// <summary>
        /// One shared empty payload; commands built from it carry a data size of zero.
        /// </summary>
        private static readonly byte[] NO_DATA = new byte[0];

        public override event MessageEvent OnMessage;
        public override event ProgressEvent OnProgress;

        public delegate int DeviceNumQueryEvent();
        /// <summary>
        /// Asks the host which device type to set (Dq).
        /// </summary>
        public event DeviceNumQueryEvent OnDeviceNumQuery;
        public delegate void DeviceIdEvent(string deviceId);
        /// <summary>
        /// Raised with the ID a node reports, before the empty and blacklist checks, so handlers
        /// also see IDs that are about to be rejected.
        /// </summary>
        public event DeviceIdEvent OnDeviceId;

        /// <summary>
        /// Null when no instruction is in progress; otherwise the iterator that the next Process()
        /// call advances.
        /// </summary>
        private IEnumerator<bool> fSteps;
        /// <summary>
        /// Once a multicast build has run, SelectDest sends to several nodes by the multicast group
        /// instead of by broadcast. Nothing in this class sets it back to false, and Reset does not
        /// clear it.
        /// </summary>
        private bool fMulticastBuilt;

        public GestProcessInst(UpdaterComInterface comBuffer, Device device, GestProgParameters parameters)
            : base(comBuffer, device, parameters)
        {
        }

        public override void Reset()
        {
            base.Reset();
            // Dropping the iterator makes the next Process() call build a new sequence from
            // Instruction instead of resuming the old one.
            fSteps = null;
        }

        public override void Process()
        {
            // The first call only builds the sequence; iterator bodies run lazily, so no command
            // is sent until the following call reaches MoveNext. When Run returns null, nothing
            // starts and Busy keeps its value.
            if (fSteps == null)
            {
                IEnumerable<bool> steps = Run(Instruction);
                if (steps != null)
                {
                    fSteps = steps.GetEnumerator();
                    Busy = true;
                }
                return;
            }
            try
            {
                // MoveNext returns false once the sequence ends, which clears Busy. A Once
                // instruction therefore completes on the second call, and a Sync with three
                // failing tries stays busy across several calls until it ends or throws.
                Busy = fSteps.MoveNext();
            }
            catch
            {
                // Busy is cleared before rethrowing, so a failing instruction does not leave the
                // caller waiting on it.
                Busy = false;
                throw;
            }
        }

        #region Instructions
        /// <summary>
        /// The steps of an instruction, or null for one this handler does not run.
        /// </summary>
        private IEnumerable<bool> Run(Instruction inst)
        {
            // The operand is trimmed once here, so each handler below compares and parses it
            // without surrounding spaces.
            string op = inst.Operand.Trim();
            tSubInstruction sub = inst.SubInstCode;
            // Run is not an iterator, so checks made here (such as a sync with the wrong sub-code)
            // throw on the first Process() call, before any command goes out.
            switch (inst.InstCode)
            {
                case tInstruction.INST_SYNC:
                    if (sub == tSubInstruction.SUBINST_EVNENIX)
                        return Sync();
                    throw new GestProgInvalidInstructionErrorException(inst.ToString());
                case tInstruction.INST_MESSAGE:
                    // Only raises the event; nothing is sent to the device, and the step always
                    // succeeds.
                    return Once(() => { if (OnMessage != null) OnMessage(new GestProgInfoMessage(op)); return true; });
                case tInstruction.INST_NOP:
                    return Once(() => Action(welreTia.UPDATER_CMD_NOP, 0, NO_DATA, null));
                case tInstruction.INST_END:
                    return Once(() => Action(welreTia.UPDATER_CMD_END, 0, NO_DATA, null));
                case tInstruction.INST_RESET:
                    return Once(() => Action(sub == tSubInstruction.SUBINST_HOT_RESET ? welreTia.UPDATER_CMD_HOT_RESET : welreTia.UPDATER_CMD_RESET, 0, NO_DATA, null));
                case tInstruction.INST_PING_BOARD:
                    return Ping(sub, op);
                case tInstruction.INST_SELECT:
                    return Once(() => Select(sub, op));
                case tInstruction.INST_DEV:
                    return Once(() => Dev(sub, op));
                case tInstruction.INST_ID:
                    return Once(() => Id(sub, op));
                case tInstruction.INST_VERSION:
                    // Version and updater both send the operand as a hex version string; an empty
                    // operand stands for the device's update version (see VersionHex).
                    return Once(() => Value(welreTia.UPDATER_CMD_VERSION, sub, VersionHex(op), () => new GestProgUpdateFailureErrorException(), null));
                case tInstruction.INST_UPDATER:
                    return Once(() => Value(welreTia.UPDATER_CMD_VERSION_UPDATE, sub, VersionHex(op), null, null));
                case tInstruction.INST_REVISION:
                    return Once(() => Value(welreTia.UPDATER_CMD_REVISION, sub, DecimalHex(op, 1), () => new GestProgRevisionErrorException(), null));
                case tInstruction.INST_CHECKSUM_BOOTMINI:
                    return Once(() => Value(welreTia.UPDATER_CMD_BOOTEXT_CHECKSUM, sub, Hex(op, 2), () => new GestProgInvalidBootMiniCRCException(), null));
                case tInstruction.INST_OPTION:
                    // With no operand, the device's ValidOption is sent as four hex digits, two
                    // bytes. In g mode the reply, read as hex, is kept as the device's SoftOption.
                    return Once(() => Value(welreTia.UPDATER_CMD_OPTION, sub, op == String.Empty ? fDevice.ValidOption.ToString("X4") : Hex(op, 2), null,
                        v => fDevice.SoftOption = Convert.ToInt32(v, 16)));
                case tInstruction.INST_DETECTEDOPTIONS:
                    return Once(() => DetectedOptions(sub, op));
                case tInstruction.INST_VALIDATE:
                    // In s mode the validate command carries the byte 1, and a NACK throws; other
                    // sub-codes read the value and compare it with the decimal operand as one
                    // byte.
                    if (sub == tSubInstruction.SUBINST_SET)
                        return Once(() => Action(welreTia.UPDATER_CMD_VALIDATE, 0, new byte[] { 1 }, () => new GestProgUpdateFailureErrorException()));
                    return Once(() => Value(welreTia.UPDATER_CMD_VALIDATE, sub, DecimalHex(op, 1), null, null));
                case tInstruction.INST_TRANSFERT:
                    // Program transfers accept up to ProgramErrorMax NACKs per record before
                    // throwing.
                    return Transfer(welreTia.UPDATER_CMD_PROGRAM, 0, op, () => new GestProgErasingException(), fParameters.ProgramErrorMax, () => new GestProgProgramException());
                case tInstruction.INST_LOAD_BOOT:
                    if (sub == tSubInstruction.SUBINST_UNLOAD)
                        return Once(() => Action(welreTia.UPDATER_CMD_BOOTEXT_ERASE, 0, NO_DATA, () => new GestProgErasingException()));
                    // The start address picks the boot area: 0 for extended, 1 for mini, 2 for any
                    // other sub-code. A maxNack of 0 makes the first NACK on any record throw.
                    return Transfer(welreTia.UPDATER_CMD_BOOTEXT_LOAD, (UInt32)(sub == tSubInstruction.SUBINST_EXTENDED ? 0 : sub == tSubInstruction.SUBINST_MINI ? 1 : 2),
                        op, () => new GestProgBootLoaderFlashWriteErrorException(), 0, () => new GestProgBootLoaderFlashWriteErrorException());
                case tInstruction.INST_GO:
                    return Go(sub, op);
                case tInstruction.INST_MULTICAST:
                    return Once(() => Multicast(sub, op));
                case tInstruction.INST_COM:
                    return Once(() => Com(sub, op));
            }
            // Codes not listed here yield no sequence, and Process() then starts nothing.
            return null;
        }

        private IEnumerable<bool> Once(Func<bool> step)
        {
            // Runs on the first MoveNext, not when Once is called, and ends the sequence in that
            // same call.
            Success = step();
            yield break;
        }

        /// <summary>
        /// Broadcasts ACK_SYNC until one comes back: ComRetry tries, BootLoaderTimeout apart.
        /// </summary>
        private IEnumerable<bool> Sync()
        {
            // With a ComRetry of 0 the loop never runs and the timeout exception is thrown on the
            // first step.
            for (int i = 0; i < fParameters.ComRetry; i++)
            {
                Drain();
                SelectMsgDestBroadcast();
                SendCommand(new awIntelHexCmd(welreTia.UPDATER_CMD_ACK_SYNC, 0, NO_DATA, 0));
                // Every node hears the broadcast: their answers are all taken in, so none comes
                // late to the next command.
                InitReceiveCmd(fDevice.Nodes.Count);
                WaitReplies(fParameters.BootLoaderTimeout);
                // One ACK_SYNC is enough; replies from other nodes are not required here.
                if (CountCmdType(welreTia.UPDATER_CMD_ACK_SYNC) > 0)
                {
                    // After more than one broadcast, the answers still owed to the others are let
                    // in and dropped.
                    if (i > 0)
                    {
                        Thread.Sleep(fParameters.BootLoaderTimeout);
                        Drain();
                    }
                    Success = true;
                    yield break;
                }
                // Gives control back to the caller between tries; the next Process() call starts
                // the next try.
                yield return true;
            }
            throw new GestProgBootLoaderTimeoutException();
        }

        private IEnumerable<bool> Ping(tSubInstruction sub, string op)
        {
            // EQUAL and DIFF only count nodes already marked present and send nothing; the operand
            // is parsed as a decimal number of nodes.
            NodeList nodes = fDevice.Nodes;
            switch (sub)
            {
                case tSubInstruction.SUBINST_EQUAL:
                    Success = nodes.GetNbPresentNode() == Convert.ToInt32(op);
                    yield break;
                case tSubInstruction.SUBINST_DIFF:
                    Success = nodes.GetNbPresentNode() != Convert.ToInt32(op);
                    yield break;
                case tSubInstruction.SUBINST_PING_NODE:
                    Node node = nodes.GetNodeById(op);
                    if (node == null)
                        throw new GestProgNodeErrorException(op);
                    // A node already marked present needs no ping, so the loop can run zero times.
                    // Each try is one addressed ping expecting one reply, followed by a yield.
                    for (int i = 0; i < fParameters.NbPingRetry && !node.Present; i++)
                    {
                        node.Present = PingOnce(node.Address, 1).Count > 0;
                        yield return true;
                    }
                    if (!node.Present)
                        throw new GestProgNodeErrorException(op);
                    Success = true;
                    yield break;
                default:
                    // Presence is cleared first so that only nodes answering in this round count.
                    // Rounds stop early once every node has answered.
                    nodes.SetNodesPresence(false);
                    for (int i = 0; i < fParameters.NbPingRetry && nodes.GetNbPresentNode() < nodes.Count; i++)
                    {
                        foreach (awIntelHexMsg msg in PingOnce(awNodeMsg.awNodeLayer.BROADCAST_ADDRESS, nodes.Count))
                        {
                            // Replies from addresses not in the node list are ignored.
                            Node answering = nodes.GetNodeByAddress(msg.SrcAddr);
                            if (answering != null)
                                answering.Present = true;
                        }
                        yield return true;
                    }
                    // Only PING_ALL_NODE treats silence as an error; other sub-codes reaching here
                    // just report failure through Success.
                    if (nodes.GetNbPresentNode() == 0 && sub == tSubInstruction.SUBINST_PING_ALL_NODE)
                        throw new GestProgNoNodeErrorException();
                    Success = nodes.GetNbPresentNode() > 0;
                    yield break;
            }
        }

        private List<awIntelHexMsg> PingOnce(int addr, int nbNode)
        {
            // Stale replies are drained first, so only answers to this ping end up in
            // RcvCommandList.
            Drain();
            SelectMsgDestAddr(addr);
            SendCommand(new awIntelHexCmd(welreTia.UPDATER_CMD_PING, 0, NO_DATA, 0));
            InitReceiveCmd(nbNode);
            WaitReplies(fParameters.PingTimeout);
            // Returns whatever arrived before PingTimeout, possibly fewer than nbNode replies or
            // none.
            return RcvCommandList;
        }

        private bool Select(tSubInstruction sub, string op)
        {
            NodeList nodes = fDevice.Nodes;
            if (sub == tSubInstruction.SUBINST_NODE)
            {
                // Selecting all replaces the whole selection with exactly the nodes marked
                // present, so nodes that did not answer the last ping stay out.
                if (op == Instruction.OPERAND_ALL)
                {
                    nodes.ClearSelectedNode();
                    nodes.FindAll(n => n.Present).ForEach(n => n.Selected = true);
                    return true;
                }
                if (nodes.GetNodeById(op) == null)
                    throw new GestProgNodeErrorException(op);
                // An unknown node ID throws before the selection changes, so the previous
                // selection is kept.
                nodes.SelectOneNode(op);
                return true;
            }
            // Any other sub-code selects a component by ID across all nodes and then tells the
            // selected destination which component number to use.
            Comp comp = nodes.GetComponentById(op);
            if (comp == null)
                throw new GestProgNodeErrorException(op);
            nodes.SelectComponent(op);
            // The cast keeps only the low eight bits of the component number; 260, for example, is
            // sent as 4.
            return Action(welreTia.UPDATER_CMD_COMPONENT, 0, new byte[] { (byte)comp.Number }, null);
        }

        private bool Dev(tSubInstruction sub, string op)
        {
            int devType;
            if (sub == tSubInstruction.SUBINST_EQUAL)
            {
                // EQUAL reads the device type from the node instead of setting it; only the first
                // reply is parsed, as hex.
                List<string> values = Query(welreTia.UPDATER_CMD_DEV);
                if (values == null || values.Count == 0)
                    return false;
                devType = Convert.ToInt32(values[0], 16);
                if (!fDevice.IsDeviceCompatible(devType))
                    throw new GestProgNotSupportedDeviceException();
                fDevice.LoadDeviceInfo(devType);
                return true;
            }
            if (sub == tSubInstruction.SUBINST_QUERY)
            {
                if (OnDeviceNumQuery == null)
                    throw new GestProgNoDevCallBackException();
                // QUERY takes the type from the host callback; any other sub-code parses the
                // operand as a decimal type number.
                devType = OnDeviceNumQuery();
            }
            else
            {
                devType = Convert.ToInt32(op);
            }
            if (!fDevice.IsDeviceCompatible(devType))
                throw new GestProgNotSupportedDeviceException();
            // The type goes out as two bytes, big-endian: 18 becomes "0012" and then {0x00, 0x12}.
            // Device info is loaded only after the node ACKs.
            if (!Action(welreTia.UPDATER_CMD_DEV, 0, Bytes(devType.ToString("X4")), () => new GestProgSetDeviceNotAllowedException()))
                return false;
            fDevice.LoadDeviceInfo(devType);
            return true;
        }

        private bool Id(tSubInstruction sub, string op)
        {
            if (sub == tSubInstruction.SUBINST_IGNORE)
            {
                // IGNORE asks no node and leaves the ID check to the device object.
                fDevice.ForceValidId();
                return true;
            }
            List<string> values = Query(welreTia.UPDATER_CMD_ID);
            if (values == null || values.Count == 0)
                return false;
            // Only the first reply is kept as the device ID; the other replies still take part in
            // the comparison below.
            fDevice.DeviceID = values[0];
            if (OnDeviceId != null)
                OnDeviceId(values[0]);
            if (values[0] == String.Empty)
                throw new GestProgInvalidIDException();
            if (fDevice.BlackListedID)
                throw new GestProgBlackListedIDException();
            // The operand is upper-cased because reply values are hex strings built from the data
            // bytes and are compared exactly.
            return sub == tSubInstruction.SUBINST_GET || Compare(sub, values, op.ToUpperInvariant(), null);
        }

        private bool DetectedOptions(tSubInstruction sub, string op)
        {
            List<string> values = Query(welreTia.UPDATER_CMD_DETECTED_OPTIONS);
            if (values == null || values.Count == 0)
                return false;
            // The first reply, read as hex, is stored as HardOption before any test, so GET and
            // both checks leave it updated.
            fDevice.HardOption = Convert.ToInt32(values[0], 16);
            if (sub == tSubInstruction.SUBINST_GET)
                return true;
            int mask = Convert.ToInt32(op, 16);
            // ISSET needs every bit of the mask set; any other sub-code needs none set. With
            // HardOption 0x0A and mask 0x02, ISSET gives true and the other gives false.
            return sub == tSubInstruction.SUBINST_ISSET ? (fDevice.HardOption & mask) == mask : (fDevice.HardOption & mask) == 0;
        }

        private IEnumerable<bool> Go(tSubInstruction sub, string op)
        {
            if (sub == tSubInstruction.SUBINST_ADDRESS || sub == tSubInstruction.SUBINST_SLOT)
            {
                // An address operand is hex and a slot operand is decimal: "1F00" jumps to 0x1F00,
                // while "3" picks slot 3.
                int address = sub == tSubInstruction.SUBINST_ADDRESS ? Convert.ToInt32(op, 16) : Convert.ToInt32(op);
                Success = Action(sub == tSubInstruction.SUBINST_ADDRESS ? welreTia.UPDATER_CMD_GO_ADDRESS : welreTia.UPDATER_CMD_GO_SLOT,
                    (UInt32)address, NO_DATA, () => new GestProgBootLoaderGoException(address));
                yield break;
            }
            // Otherwise the node is told to enter its boot loader (1 for mini, 0 for the other
            // kind). On a NACK the steps end without syncing.
            if (!Action(welreTia.UPDATER_CMD_BOOTLOADER, 0, new byte[] { (byte)(sub == tSubInstruction.SUBINST_MINI ? 1 : 0) }, null))
                yield break;
            // The boot loader is synced the same way as a sync instruction, with a yield between
            // tries, and that sync sets Success.
            foreach (bool step in Sync())
                yield return step;
        }

        private bool Multicast(tSubInstruction sub, string op)
        {
            List<Node> selected = fDevice.Nodes.FindAll(n => n.Selected);
            if (sub == tSubInstruction.SUBINST_MULTI_BUILD)
            {
                // Set before the build is sent, so later commands to several nodes target the
                // multicast group even if this build is NACKed.
                fMulticastBuilt = true;
                // The build announces the group size to the multicast destination: with three
                // nodes selected it sends the byte 3 and expects ACKs.
                SelectMsgDestMulticast(selected.Count);
                return SendAndCheck(welreTia.UPDATER_CMD_MULTICAST, 0, new byte[] { (byte)selected.Count }, welreTia.UPDATER_CMD_ACK, null) != null;
            }
            foreach (Node node in selected)
            {
                // Enrolment walks the selected nodes one by one. COMP skips nodes that lack the
                // operand's component, and REV (below) skips nodes whose revision is not the
                // operand as one decimal byte.
                if (sub == tSubInstruction.SUBINST_MULTI_COMP && node.Components.GetComponentById(op) == null)
                    continue;
                SelectMsgDestAddr(node.Address);
                if (sub == tSubInstruction.SUBINST_MULTI_REV)
                {
                    List<string> revision = SendAndCheck(welreTia.UPDATER_CMD_REVISION, 0, NO_DATA, welreTia.UPDATER_CMD_REVISION, null);
                    if (revision == null || revision.Count == 0 || revision[0] != DecimalHex(op, 1))
                        continue;
                }
                // Each remaining node is addressed alone and sent the byte 1; the first NACK stops
                // the loop and reports failure.
                if (SendAndCheck(welreTia.UPDATER_CMD_MULTICAST, 0, new byte[] { 1 }, welreTia.UPDATER_CMD_ACK, null) == null)
                    return false;
            }
            return true;
        }

        private bool Com(tSubInstruction sub, string op)
        {
            switch (sub)
            {
                case tSubInstruction.SUBINST_OPEN:
                    fComBuffer.Open();
                    break;
                case tSubInstruction.SUBINST_CLOSE:
                    fComBuffer.Close();
                    break;
                default:
                    if (op == String.Empty)
                    {
                        // An empty operand falls back to the user's own port settings; a named one
                        // must match a DeviceComSettings entry exactly by name.
                        fComBuffer.Settings = fParameters.UserComSettings;
                        break;
                    }
                    NamedUniversalPortSettings settings = fParameters.DeviceComSettings.Find(s => s.Name == op);
                    if (settings == null)
                        throw new GestProgInvalidComInterfaceException();
                    fComBuffer.Settings = settings;
                    // Named settings also change the address this side uses on the bus.
                    fComBuffer.MyNodeAddr = settings.NodeAddr;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sends the start command, then each record of the .hex file in order, each ACKed: a NACK
        /// is resent up to maxNack times, a silent node up to TransErrorMax times.
        /// </summary>
        private IEnumerable<bool> Transfer(byte startCmd, UInt32 startAddr, string file, Func<Exception> startNack, int maxNack, Func<Exception> recordNack)
        {
            // The file is read and checked before the start command, so a missing or bad file
            // fails before anything is sent. The file name is appended to CurrentPath with no
            // separator added.
            List<awIntelHexCmd> records = LoadHexFile(CurrentPath + file);
            // Both callers pass a startNack, so a NACK to the start command throws instead of
            // ending the steps quietly.
            if (!Action(startCmd, startAddr, NO_DATA, startNack))
                yield break;
            for (int i = 0; i < records.Count; i++)
            {
                int nbNack = 0;
                int nbSilent = 0;
                List<string> answer;
                do
                {
                    // The destination is chosen again for every send, so it follows any change to
                    // the selection or multicast state.
                    SelectDest();
                    try
                    {
                        answer = SendAndCheck(records[i], welreTia.UPDATER_CMD_ACK, null);
                        // Counted only on NACK: with maxNack 3, the fourth NACK for the same
                        // record throws. Both counters restart at zero for each record.
                        if (answer == null && ++nbNack > maxNack)
                            throw recordNack();
                    }
                    catch (GestProgBootCmdTimeoutException)
                    {
                        // A timeout leaves answer null, so the same record is sent again, until
                        // TransErrorMax silent tries have been exceeded.
                        answer = null;
                        if (++nbSilent > fParameters.TransErrorMax)
                            throw new GestProgTransmitionException();
                    }
                }
                while (answer == null);
                if (OnProgress != null)
                    OnProgress(new GestProgInfoProgress((i + 1) * 100 / records.Count));
                yield return true;
            }
            // Reached only after every record was ACKed; a thrown exception leaves Success
            // untouched.
            Success = true;
        }

        private List<awIntelHexCmd> LoadHexFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new GestProgFileLoadException(fileName);
            List<awIntelHexCmd> records = new List<awIntelHexCmd>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                // Blank lines are skipped; every other line must decode as an Intel HEX record.
                if (line.Trim() == String.Empty)
                    continue;
                awIntelHexCmd record = new awIntelHexCmd();
                if (!awIntelHex.IntelHexStrCmdDecode(line, ref record))
                    throw new GestProgMappingException(fileName);
                byte checksum = record.Checksum;
                // The checksum stored in the line is compared with one computed from the decoded
                // fields, so corrupted records are rejected before any transfer starts.
                record.ComputeChecksum();
                if (record.Checksum != checksum)
                    throw new GestProgChecksumErrorException(fileName);
                records.Add(record);
            }
            // A file holding only non-data records, such as an end record, counts as empty.
            if (!records.Exists(r => r.CmdType == awIntelHexCmd.INTELHEX_RECORD_DATA))
                throw new GestProgFileEmptyException(fileName);
            return records;
        }
        #endregion

        #region Commands
        /// <summary>
        /// One rule for the value families: g keeps the value, e and d compare it with the operand,
        /// f throws when it differs, s sends the operand.
        /// </summary>
        private bool Value(byte type, tSubInstruction sub, string operandHex, Func<Exception> failure, Action<string> keep)
        {
            // s sends the operand as bytes, so an empty operand sends a command with no data.
            if (sub == tSubInstruction.SUBINST_SET)
                return Action(type, 0, Bytes(operandHex), null);
            List<string> values = Query(type);
            // A NACK, or no reply at all, gives false for every mode other than s.
            if (values == null || values.Count == 0)
                return false;
            if (sub == tSubInstruction.SUBINST_GET)
            {
                if (keep != null)
                    keep(values[0]);
                return true;
            }
            return Compare(sub, values, operandHex, failure);
        }

        private bool Compare(tSubInstruction sub, List<string> values, string operandHex, Func<Exception> failure)
        {
            // Every node must report the same value: replies "0102" and "0102" against "0102" are
            // equal, but "0102" and "0103" are not.
            bool equal = values.TrueForAll(v => v == operandHex);
            if (sub == tSubInstruction.SUBINST_FORCED && !equal)
                throw failure();
            // Any sub-code other than DIFF and FORCED (e.g. e) returns plain equality.
            return sub == tSubInstruction.SUBINST_DIFF ? !equal : equal;
        }

        /// <summary>
        /// Sends a command to the selected nodes; true when every one ACKs. A NACK gives false, or
        /// the exception nack makes.
        /// </summary>
        private bool Action(byte type, UInt32 addr, byte[] data, Func<Exception> nack)
        {
            SelectDest();
            return SendAndCheck(type, addr, data, welreTia.UPDATER_CMD_ACK, nack) != null;
        }

        /// <summary>
        /// Queries the selected nodes; their values in hex, or null on a NACK.
        /// </summary>
        private List<string> Query(byte type)
        {
            SelectDest();
            return SendAndCheck(type, 0, NO_DATA, type, null);
        }

        private List<string> SendAndCheck(byte type, UInt32 addr, byte[] data, byte expected, Func<Exception> nack)
        {
            // The data size comes from the array length, so each payload goes out whole.
            return SendAndCheck(new awIntelHexCmd(type, addr, data, (byte)data.Length), expected, nack);
        }

        private List<string> SendAndCheck(awIntelHexCmd cmd, byte expected, Func<Exception> nack)
        {
            Drain();
            SendCommand(cmd);
            // An address below MULTICAST_ADDRESS is a single node and owes one reply; a multicast
            // or broadcast destination owes one reply per selected node.
            InitReceiveCmd(GetMsgDestAddr() < awNodeMsg.awNodeLayer.MULTICAST_ADDRESS ? 1 : fDevice.Nodes.GetNbSelectedNode());
            // The loop has no limit of its own; it ends only when ReceiveCmd returns true or
            // throws.
            while (!ReceiveCmd()) { }
            return CheckReplies(expected, nack);
        }

        /// <summary>
        /// The replies' values in hex when all are of the expected type; null on a NACK, or the
        /// exception nack makes.
        /// </summary>
        private List<string> CheckReplies(byte expected, Func<Exception> nack)
        {
            // An unknown-command reply outranks a NACK, which in turn outranks the type check, so
            // a mix of replies is judged by the worst one.
            if (CountCmdType(welreTia.UPDATER_CMD_CMD_UNKNOWN) > 0)
                throw new GestProgUnknownResponseException();
            if (CountCmdType(welreTia.UPDATER_CMD_NACK) > 0)
            {
                if (nack != null)
                    throw nack();
                return null;
            }
            // Every reply must be of the expected type; a single reply of another kind throws.
            if (CountCmdType(expected) != RcvCommandList.Count)
                throw new GestProgInvalidResponseException();
            // Each reply's data bytes become one hex string, in the order the replies arrived.
            return RcvCommandList.ConvertAll(m => awUtilsConvert.ArrayByteHex2String(m.IntelHexCmd.Data, m.IntelHexCmd.DataSize));
        }

        /// <summary>
        /// One selected node: its address; several: the multicast group once built, else broadcast.
        /// </summary>
        private void SelectDest()
        {
            // With nothing selected, the count is zero and the command goes to the group or
            // broadcast expecting zero replies.
            int nbSelected = fDevice.Nodes.GetNbSelectedNode();
            if (nbSelected == 1)
                SelectMsgDestAddr(fDevice.Nodes.GetSelectedNode().Address);
            else if (fMulticastBuilt)
                SelectMsgDestMulticast(nbSelected);
            else
                SelectMsgDestBroadcast(nbSelected);
        }

        /// <summary>
        /// Collects replies until all came or timeout ms passed.
        /// </summary>
        private bool WaitReplies(int timeout)
        {
            UniversalTimer timer = new UniversalTimer();
            // Polls without sleeping until ReceiveCmd reports all replies or the time runs out.
            // Callers ignore the result and count the replies themselves.
            while (timer.Milliseconds < timeout)
            {
                if (ReceiveCmd())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Drops late replies to an earlier command.
        /// </summary>
        private void Drain()
        {
            awIntelHexMsg msg = null;
            // Non-blocking reads until the buffer is empty; the messages are discarded.
            while (fComBuffer.ReceiveHexCmdNoWait(ref msg)) { }
        }
        #endregion

        #region Operands
        private string VersionHex(string op)
        {
            // The operand is given as a version and is turned into its hex form by awVersion.
            return op == String.Empty ? fDevice.UpdateVersion.GetHexStrVersion() : new awVersion(op).GetHexStrVersion();
        }

        private static string DecimalHex(string op, int size)
        {
            // A decimal operand is written as hex zero-padded to size bytes: "12" with size 1
            // gives "0C". Larger values keep all their digits, so "300" with size 1 gives "12C".
            return op == String.Empty ? String.Empty : Convert.ToInt64(op).ToString("X" + size * 2);
        }

        private static string Hex(string op, int size)
        {
            // A hex operand is only normalised: "1a" with size 2 gives "001A".
            return op == String.Empty ? String.Empty : Convert.ToInt64(op, 16).ToString("X" + size * 2);
        }

        private static byte[] Bytes(string hex)
        {
            // Two hex digits make one byte, and an odd final digit is dropped: "0012" gives {0x00,
            // 0x12}, "123" gives {0x12}, and an empty string gives no bytes.
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            return bytes;
        }
        #endregion
    }
}
