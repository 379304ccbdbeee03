/*
 * Declares two int-backed enums, one for instruction kinds and one for sub-instruction kinds, each
 * numbered explicitly from zero without gaps.
 */
namespace ixsaTra.Process
{
    // INSTRUCTIONS
    public enum tInstruction
    {
        /// <summary>
        /// Zero is the enum's default value, so an unassigned tInstruction field or array element
        /// reads as INST_EMPTY.
        /// </summary>
        INST_EMPTY = 0,
        INST_SYNC = 1,
        INST_COMMENT = 2,
        INST_MESSAGE = 3,
        INST_WAIT = 4,
        INST_CHECKSUM_BOOTMINI = 5,
        INST_DEV = 6,
        INST_END = 7,
        INST_FLAG = 8,
        INST_GO = 9,
        INST_HARDWARE = 10,
        INST_ID = 11,
        INST_VERSION = 12,
        INST_LOAD_BOOT = 13,
        INST_MULTICAST = 14,
        INST_NOP = 15,
        INST_OPTION = 16,
        INST_PING_BOARD = 17,
        INST_DETECTEDOPTIONS = 18,
        INST_REVISION = 19,
        INST_SELECT = 20,
        INST_TRANSFERT = 21,
        INST_UPDATER = 22,
        INST_VALIDATE = 23,
        INST_EXECUTE = 24,
        INST_RESET = 25,
        /// <summary>
        /// Values end at 26; casting an int outside 0 to 26 to tInstruction raises no error and
        /// gives an unnamed value, which Enum.IsDefined can detect.
        /// </summary>
        INST_COM = 26,
    }

    // SUB_INSTRUCTION
    public enum tSubInstruction
    {
        // SUB INSTRUCTION
        SUBINST_NONE = 0,
        /// <summary>
        /// SUBINST_NONE, the zero above, is what an unassigned tSubInstruction holds; named kinds
        /// start at 1.
        /// </summary>
        SUBINST_PHILIPS = 1,
        SUBINST_EVNENIX = 2,
        SUBINST_FORCED = 3,
        SUBINST_PC = 4,
        SUBINST_MINI = 5,
        SUBINST_EXTENDED = 6,
        SUBINST_UNLOAD = 7,
        SUBINST_RAM = 8,
        SUBINST_DIFF = 9,
        SUBINST_EQUAL = 10,
        SUBINST_SET = 11,
        SUBINST_GET = 12,
        SUBINST_IGNORE = 13,
        SUBINST_PING_ALL_NODE = 14,
        SUBINST_PING_NODE = 15,
        SUBINST_CLEAR = 16,
        SUBINST_ISSET = 17,
        SUBINST_ISCLEAR = 18,
        SUBINST_FILE = 19,
        SUBINST_SECTION = 20,
        SUBINST_PROCESS = 21,
        SUBINST_PROGRESS = 22,
        SUBINST_NODE = 23,
        SUBINST_COMP = 24,
        SUBINST_INTELHEX = 25,
        SUBINST_BOOT_RESET = 26,
        SUBINST_HOT_RESET = 27,
        SUBINST_ADDRESS = 28,
        SUBINST_BOOTLOADER = 29,
        SUBINST_SLOT = 30,
        SUBINST_MULTI_BUILD = 31,
        SUBINST_MULTI_COMP = 32,
        SUBINST_MULTI_NODE = 33,
        SUBINST_MULTI_REV = 34,
        SUBINST_OPEN = 35,
        SUBINST_CLOSE = 36,
        /// <summary>
        /// Values end at 37; because each number is written out, inserting a member mid-list does
        /// not renumber the ones after it.
        /// </summary>
        SUBINST_QUERY = 37
    }
}
