// Plain stand-in for the NORRORIO boards, which no machine here has: not a rebuild of their
// firmware. It listens on a loopback TCP port, answers the updater's reboot line, frames and acks
// with the project's own awNodeMsg classes, and answers every Intel HEX record by one rule:
// firmware records are stored (the image is printed after each transfer), a command with data
// sets the value held for its type and is ACKed, a command with none gets that value back (ACK
// for an action), and a type outside welreTia gets CMD_UNKNOWN.
// Usage: mono DeviceStandIn.exe PORT [NODES_FILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using awNodeMsg;
using ixsaTra.Global;

namespace DeviceStandIn
{
    class StandInNode
    {
        public awNodeMsgInterface Link = new awNodeMsgInterface();
        public Dictionary<byte, byte[]> Values = new Dictionary<byte, byte[]>();
        public SortedDictionary<uint, byte> Image = new SortedDictionary<uint, byte>();
        public uint UpperAddress;
    }

    static class Program
    {
        // The updater's reboot line and the answer it waits for (awVarCom).
        private const string REBOOT_LINE = "4275830784CTupd";
        private const string REBOOT_ANSWER = "CTupd4275830784\n";

        private static List<StandInNode> fNodes = new List<StandInNode>();
        private static volatile Stream fStream;

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DeviceStandIn PORT [NODES_FILE]");
                return 2;
            }
            string nodesFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInNodes.txt");
            foreach (string line in File.ReadAllLines(nodesFile).Where(l => l.Trim() != string.Empty && !l.StartsWith("#")))
            {
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                StandInNode node = new StandInNode();
                node.Link.MyNodeAddr = int.Parse(parts[0]);
                foreach (string pair in parts.Skip(1))
                {
                    string[] typeValue = pair.Split('=');
                    node.Values[Convert.ToByte(typeValue[0], 16)] = HexToBytes(typeValue[1]);
                }
                node.Link.SendDataToComHandler += (data, count) => { lock (fNodes) fStream.Write(data, 0, count); };
                node.Link.OnReceiveMsg += (src, data, count) => Answer(node, src, data, count);
                fNodes.Add(node);
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:{0}, {1} nodes", args[0], fNodes.Count);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new System.Threading.Thread(() => { using (client) Serve(client.GetStream()); }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Each connection is served on its own thread; the nodes answer on the one that spoke last.
        /// </summary>
        private static void Serve(Stream stream)
        {
            byte[] buffer = new byte[4096];
            StringBuilder text = new StringBuilder();
            int count;
            try
            {
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fStream = stream;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, count));
                    if (text.ToString().Contains(REBOOT_LINE))
                    {
                        Console.WriteLine("reboot line received");
                        byte[] answer = Encoding.ASCII.GetBytes(REBOOT_ANSWER);
                        lock (fNodes) fStream.Write(answer, 0, answer.Length);
                        text.Clear();
                    }
                    if (text.Length > REBOOT_LINE.Length)
                        text.Remove(0, text.Length - REBOOT_LINE.Length);
                    lock (fNodes)
                    {
                        foreach (StandInNode node in fNodes)
                            node.Link.DataReceiveDevice(buffer, count);
                    }
                }
            }
            catch (IOException) { }
        }

        private static void Answer(StandInNode node, int src, byte[] data, int count)
        {
            awIntelHexCmd cmd = new awIntelHexCmd();
            if (!awIntelHex.IntelHexCmdDecode(data, count, ref cmd))
                return;
            byte answerType = welreTia.UPDATER_CMD_ACK;
            byte[] answerData = new byte[0];
            byte[] value;
            if (cmd.CmdType <= awIntelHexCmd.INTELHEX_RECORD_START_LIN_ADDRESS)
            {
                Store(node, cmd);
            }
            else if (cmd.CmdType == welreTia.UPDATER_CMD_ACK_SYNC)
            {
                answerType = welreTia.UPDATER_CMD_ACK_SYNC;
            }
            else if (cmd.CmdType < welreTia.UPDATER_CMD_NOP || (cmd.CmdType > welreTia.UPDATER_CMD_PROGRAM_BOOST && cmd.CmdType != welreTia.UPDATER_CMD_END))
            {
                answerType = welreTia.UPDATER_CMD_CMD_UNKNOWN;
            }
            else if (cmd.DataSize > 0)
            {
                node.Values[cmd.CmdType] = cmd.Data.Take(cmd.DataSize).ToArray();
                Console.WriteLine("node {0}: {1:X2} set to {2}", node.Link.MyNodeAddr, cmd.CmdType, awUtilsConvert.ArrayByteHex2String(cmd.Data, cmd.DataSize));
            }
            else if (node.Values.TryGetValue(cmd.CmdType, out value))
            {
                answerType = cmd.CmdType;
                answerData = value;
            }
            else if (cmd.CmdType == welreTia.UPDATER_CMD_PROGRAM)
            {
                node.Image.Clear();
                node.UpperAddress = 0;
            }
            awIntelHexCmd answer = new awIntelHexCmd(answerType, 0, answerData, (byte)answerData.Length);
            byte[] bytes = new byte[0];
            int size = 0;
            awIntelHex.IntelHexCmdEncode(answer, ref bytes, ref size);
            node.Link.SendMessage(src, bytes, size);
        }

        /// <summary>
        /// Keeps the data of firmware records at their full address; EOF prints the image.
        /// </summary>
        private static void Store(StandInNode node, awIntelHexCmd cmd)
        {
            switch (cmd.CmdType)
            {
                case awIntelHexCmd.INTELHEX_RECORD_DATA:
                    for (int i = 0; i < cmd.DataSize; i++)
                        node.Image[node.UpperAddress + cmd.Address + (uint)i] = cmd.Data[i];
                    break;
                case awIntelHexCmd.INTELHEX_RECORD_SEG_ADDRESS:
                    node.UpperAddress = (uint)((cmd.Data[0] << 8 | cmd.Data[1]) << 4);
                    break;
                case awIntelHexCmd.INTELHEX_RECORD_LIN_ADDRESS:
                    node.UpperAddress = (uint)(cmd.Data[0] << 8 | cmd.Data[1]) << 16;
                    break;
                case awIntelHexCmd.INTELHEX_RECORD_EOF:
                    byte[] image = node.Image.Values.ToArray();
                    using (SHA256 sha = SHA256.Create())
                    {
                        Console.WriteLine("node {0}: image {1} bytes from {2:X8}, SHA-256 {3}", node.Link.MyNodeAddr, image.Length,
                            node.Image.Count > 0 ? node.Image.Keys.First() : 0, BitConverter.ToString(sha.ComputeHash(image)).Replace("-", string.Empty));
                    }
                    break;
            }
        }

        private static byte[] HexToBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }
    }
}
