namespace awNodeMsg.Private
{
    /// <summary>
    /// CRC-8 of the node frames: polynomial 0x07, initial value 0, not reflected, no final XOR.
    /// </summary>
    public static class awCrc
    {
        private const byte CRC_8_POLYNOMIAL = 0x07;

        public static byte CRC_8_Compute(byte[] data, uint count)
        {
            byte crc = 0;
            for (uint i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ CRC_8_POLYNOMIAL) : (byte)(crc << 1);
                }
            }
            return crc;
        }
    }
}
