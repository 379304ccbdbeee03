/*
 * Defines one-byte command codes with the UPDATER_CMD_ prefix as compile-time constants in a
 * static class that holds nothing else. Because they are const, each value is copied into the code
 * that uses it when that code is compiled, so changing a value means rebuilding every caller.
 */
namespace ixsaTra.Global
{
    /// <summary>
    /// With no access modifier, the class is internal, so these codes are visible only inside this
    /// assembly.
    /// </summary>
    static class welreTia
    {
        /// <summary>
        /// Values run without gaps or duplicates from 0x10 here to 0x31 at PROGRAM_BOOST; the blank
        /// lines group them but do not skip any numbers.
        /// </summary>
        public const byte UPDATER_CMD_NOP         = 0x10;
        public const byte UPDATER_CMD_ACK_SYNC    = 0x11;

        public const byte UPDATER_CMD_NACK        = 0x12;
        public const byte UPDATER_CMD_CMD_UNKNOWN = 0x13;
        public const byte UPDATER_CMD_ACK         = 0x14;

        public const byte UPDATER_CMD_DEV              = 0x15;
        public const byte UPDATER_CMD_ID               = 0x16;
        public const byte UPDATER_CMD_VERSION          = 0x17;
        public const byte UPDATER_CMD_BOOTEXT_LOAD     = 0x18;
        public const byte UPDATER_CMD_BOOTEXT_CHECKSUM = 0x19;

        public const byte UPDATER_CMD_VERSION_UPDATE = 0x1A;

        public const byte UPDATER_CMD_BOARD            = 0x1B;
        public const byte UPDATER_CMD_COMPONENT        = 0x1C;
        public const byte UPDATER_CMD_PROGRAM          = 0x1D;
        public const byte UPDATER_CMD_VALIDATE         = 0x1E;

        public const byte UPDATER_CMD_VERSION_BOOT_MINI = 0x1F;

        public const byte UPDATER_CMD_RESET             = 0x20;
        public const byte UPDATER_CMD_PING              = 0x21;
        public const byte UPDATER_CMD_OPTION            = 0x22;
        public const byte UPDATER_CMD_MESSAGE           = 0x23;
        public const byte UPDATER_CMD_PROGRESS_MAX      = 0x24;
        public const byte UPDATER_CMD_PROGRESS_POS      = 0x25;
        public const byte UPDATER_CMD_REVISION          = 0x26;
        public const byte UPDATER_CMD_BOOTLOADER        = 0x27;
        public const byte UPDATER_CMD_BOOTEXT_ERASE     = 0x28;
        public const byte UPDATER_CMD_SET_PIN_STATE     = 0x29;
        public const byte UPDATER_CMD_GET_PIN_STATE     = 0x2A;
        public const byte UPDATER_CMD_DETECTED_OPTIONS  = 0x2B;
        public const byte UPDATER_CMD_HOT_RESET         = 0x2C;
        public const byte UPDATER_CMD_MULTICAST         = 0x2D;

        public const byte UPDATER_CMD_GO_ADDRESS        = 0x2E;
        public const byte UPDATER_CMD_GO_SLOT           = 0x2F;
        public const byte UPDATER_CMD_CHECK_COMP        = 0x30;
        public const byte UPDATER_CMD_PROGRAM_BOOST     = 0x31;

        /// <summary>
        /// END stands apart at 0x7F, well above the 0x10 to 0x31 run, so that run can grow up to
        /// 0x7E before it reaches this value.
        /// </summary>
        public const byte UPDATER_CMD_END               = 0x7F;

    }
}
