/*
 * Holds one Intel HEX record: its byte count, address, record type, data bytes and checksum, with
 * constants for the record types and frame sizes. Constructors fill the fields from a byte array
 * or a character string, then derive the checksum by encoding the record through awIntelHex and
 * checksumming those encoded bytes. Equality and the == operators go through
 * awIntelHex.IntelHexCompare, and ToString renders the record as a colon-prefixed line of
 * uppercase hex fields.
 */
using System;

using ixsaTra.Global;

namespace ixsaTra.Global
{
    class awIntelHexCmd
    {
        private UInt32 fAddress;
        private byte fCmdType;
        /// <summary>
        /// Always a 255-byte buffer from the constructor; only the first fDataSize bytes are
        /// meaningful, the rest keep whatever was there.
        /// </summary>
        private byte[] fData;
        private byte fDataSize;
        private byte fChecksum;

        public const byte INTELHEX_DELIMITER_START = 0x3A;

        public const int INTELHEX_MIN_FRAME_SIZE = 6;
        public const int INTELHEX_HEADER_SIZE = 5;
        public const int INTELHEX_MAX_DATA_SIZE = 255;

        public const byte INTELHEX_EMPTY_VALUE = 0xFF;

        public const byte INTELHEX_RECORD_DATA = 0x00;
        public const byte INTELHEX_RECORD_EOF = 0x01;
        public const byte INTELHEX_RECORD_SEG_ADDRESS = 0x02;
        public const byte INTELHEX_RECORD_START_SEG_ADDRESS = 0x03;
        public const byte INTELHEX_RECORD_LIN_ADDRESS = 0x04;
        public const byte INTELHEX_RECORD_START_LIN_ADDRESS = 0x05;

        /// <summary>
        /// The setters here only store values and never update Checksum, so call ComputeChecksum
        /// after changing Address, CmdType, Data or DataSize.
        /// </summary>
        public UInt32 Address
        {
            get
            {
                return fAddress;
            }
            set
            {
                fAddress = value;
            }
        }
        public byte CmdType
        {
            get
            {
                return fCmdType;
            }
            set
            {
                fCmdType = value;
            }
        }
        public byte[] Data
        {
            get
            {
                return fData;
            }
            set
            {
                fData = value;
            }
        }
        public byte DataSize
        {
            get
            {
                return fDataSize;
            }
            set
            {
                fDataSize = value;
            }
        }
        public byte Checksum
        {
            get
            {
                return fChecksum;
            }
            set
            {
                fChecksum = value;
            }
        }

        public awIntelHexCmd()
        {
            fAddress = 0;
            fCmdType = 0;
            // A byte-sized DataSize can be at most 255, so this buffer always holds every count
            // the constructors accept.
            fData = new byte[INTELHEX_MAX_DATA_SIZE];
            fDataSize = 0;
            fChecksum = 0;
        }
        public awIntelHexCmd(byte type, UInt32 addr, byte[] data, byte dataCount)
            : this()
        {
            fAddress = addr;
            fCmdType = type;
            fDataSize = dataCount;
            // The source array must hold at least dataCount bytes, otherwise BlockCopy throws
            // before the checksum is computed.
            Buffer.BlockCopy(data, 0, fData, 0, fDataSize);

            ComputeChecksum();
        }
        public awIntelHexCmd(byte type, UInt32 addr, string dataStr)
            : this()
        {
            fAddress = addr;
            fCmdType = type;
            // Integer division drops a trailing odd character, for example a five-character string
            // gives 5 / 2 = 2 data bytes.
            fDataSize = (byte)(dataStr.Length / 2);
            for (int i = 0; i < fDataSize; i++)
            {
                // Each byte comes from a pair of characters: the first one's Char2Int value is
                // shifted into the upper four bits and the second is added below it.
                fData[i] = (byte)((awUtilsConvert.Char2Int(dataStr[i * 2]) << 4) + awUtilsConvert.Char2Int(dataStr[i * 2 + 1]));
            }

            ComputeChecksum();
        }

        public awIntelHexCmd Clone()
        {
            awIntelHexCmd result = new awIntelHexCmd();

            result.fAddress = fAddress;
            result.fCmdType = fCmdType;
            // The array is cloned so the copy gets its own buffer and later edits to either record
            // do not affect the other.
            result.fData = (byte[])fData.Clone();
            result.fDataSize = fDataSize;
            result.fChecksum = fChecksum;

            return result;
        }

        public override bool Equals(System.Object obj)
        {
            // Проверка ссылок на то что объект существует
            if (obj == null)
            {
                return false;
            }

            if (!(obj is awIntelHexCmd))
            {
                return false;
            }

            // Equals agrees with == because it simply calls it once the type check passes.
            return this == (awIntelHexCmd)obj;
        }
        public static bool operator ==(awIntelHexCmd x, awIntelHexCmd y)
        {
            return awIntelHex.IntelHexCompare(x, y);
        }
        public static bool operator !=(awIntelHexCmd x, awIntelHexCmd y)
        {
            return !(x == y);
        }

        public override int GetHashCode()
        {
            // The data buffer is left out: == compares its contents, and the checksum covers them.
            return fAddress.GetHashCode() ^ fCmdType.GetHashCode() ^ fDataSize.GetHashCode() ^ fChecksum.GetHashCode();
        }

        // Вычислияет контрольную сумму пакета.
        public void ComputeChecksum()
        {
            int idx = 0;
            // Sized for the data plus INTELHEX_MIN_FRAME_SIZE; encoding writes from index 0 and
            // advances idx.
            byte[] bytes = new byte[fDataSize + INTELHEX_MIN_FRAME_SIZE];
            awIntelHex.IntelHexCmdEncode(this, ref bytes, ref idx);

            // The checksum is taken from the encoded current fields, which is why both
            // constructors call this only after every field is set.
            fChecksum = awIntelHex.IntelHexBinCmdChecksum(bytes);
        }

        public override string ToString()
        {
            string result = ":"; // INTELHEX_DELIMITER_START
            result += fDataSize.ToString("X2");
            // X4 pads to at least four digits; an address above 0xFFFF prints with more digits.
            result += fAddress.ToString("X4");
            result += fCmdType.ToString("X2");
            // Only the first fDataSize bytes of the buffer are written, not the whole 255-byte
            // array.
            result += awUtilsConvert.ArrayByteHex2String(fData, fDataSize);
            result += fChecksum.ToString("X2");

            return result;
        }
    }
}
