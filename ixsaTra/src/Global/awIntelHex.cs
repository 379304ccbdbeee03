using System;
using System.Globalization;

namespace ixsaTra.Global
{
    /// <summary>
    /// Intel HEX records in their binary form (0x3A, count, address high, address low, type,
    /// data, checksum) and their text line (":" then the same bytes in hex).
    /// </summary>
    static class awIntelHex
    {
        /// <summary>
        /// Equal when address, type, data and checksum are equal; two nulls are equal.
        /// </summary>
        public static bool IntelHexCompare(awIntelHexCmd x, awIntelHexCmd y)
        {
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return ReferenceEquals(x, y);
            }
            if (x.Address != y.Address || x.CmdType != y.CmdType || x.DataSize != y.DataSize || x.Checksum != y.Checksum)
            {
                return false;
            }
            for (int i = 0; i < x.DataSize; i++)
            {
                if (x.Data[i] != y.Data[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the binary record at idx, which ends just past it; bytes grows when too small.
        /// </summary>
        public static void IntelHexCmdEncode(awIntelHexCmd cmd, ref byte[] bytes, ref int idx)
        {
            if (bytes.Length < idx + cmd.DataSize + awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE)
            {
                Array.Resize(ref bytes, idx + cmd.DataSize + awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE);
            }
            bytes[idx++] = awIntelHexCmd.INTELHEX_DELIMITER_START;
            bytes[idx++] = cmd.DataSize;
            bytes[idx++] = (byte)(cmd.Address >> 8);
            bytes[idx++] = (byte)cmd.Address;
            bytes[idx++] = cmd.CmdType;
            Buffer.BlockCopy(cmd.Data, 0, bytes, idx, cmd.DataSize);
            idx += cmd.DataSize;
            bytes[idx++] = cmd.Checksum;
        }

        /// <summary>
        /// Two's complement of the sum of the bytes between the start delimiter and the checksum
        /// byte of a binary record.
        /// </summary>
        public static byte IntelHexBinCmdChecksum(byte[] bytes)
        {
            int sum = 0;
            for (int i = 1; i < bytes.Length - 1; i++)
            {
                sum += bytes[i];
            }
            return (byte)(-sum);
        }

        /// <summary>
        /// Reads one binary record; false when the bytes are no record or its checksum is wrong.
        /// </summary>
        public static bool IntelHexCmdDecode(byte[] bytes, int count, ref awIntelHexCmd cmd)
        {
            if (count < awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE || bytes[0] != awIntelHexCmd.INTELHEX_DELIMITER_START
                || count != bytes[1] + awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE)
            {
                return false;
            }
            byte[] data = new byte[bytes[1]];
            Buffer.BlockCopy(bytes, awIntelHexCmd.INTELHEX_HEADER_SIZE, data, 0, data.Length);
            cmd = new awIntelHexCmd(bytes[4], (UInt32)((bytes[2] << 8) | bytes[3]), data, bytes[1]);
            return cmd.Checksum == bytes[count - 1];
        }

        /// <summary>
        /// Reads one text line; false when it is no record. The checksum is taken as written, so
        /// the caller can compare it with ComputeChecksum.
        /// </summary>
        public static bool IntelHexStrCmdDecode(string line, ref awIntelHexCmd cmd)
        {
            line = line.Trim();
            if (line.Length < 1 + 2 * awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE - 2 || line[0] != (char)awIntelHexCmd.INTELHEX_DELIMITER_START || line.Length % 2 == 0)
            {
                return false;
            }
            byte[] bytes = new byte[(line.Length - 1) / 2 + 1];
            bytes[0] = awIntelHexCmd.INTELHEX_DELIMITER_START;
            for (int i = 1; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.Substring(2 * i - 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return false;
                }
            }
            if (bytes.Length != bytes[1] + awIntelHexCmd.INTELHEX_MIN_FRAME_SIZE)
            {
                return false;
            }
            IntelHexCmdDecode(bytes, bytes.Length, ref cmd);
            cmd.Checksum = bytes[bytes.Length - 1];
            return true;
        }
    }

    static class awUtilsConvert
    {
        /// <summary>
        /// Value of one hex digit ('0'-'9', 'A'-'F', 'a'-'f'); other characters give 0.
        /// </summary>
        public static int Char2Int(char c)
        {
            int value;
            return int.TryParse(c.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// The first count bytes in upper-case hex, two digits each.
        /// </summary>
        public static string ArrayByteHex2String(byte[] data, int count)
        {
            return BitConverter.ToString(data, 0, count).Replace("-", string.Empty);
        }
    }
}
