/*
 * Models one script instruction as an instruction code, a sub-code and a text operand. A single
 * static table converts between that model and short text codes. LoadFromString parses text such
 * as "Ds=5" into the three parts, and ToString writes them back in the same shape. The StrCode
 * property does the same table lookup in both directions, so XML stores the short code in a "code"
 * attribute beside an "operand" attribute. Every lookup walks the table from the top and takes the
 * first match; text with no row raises InstructionInvalidException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using drameNia;

namespace ixsaTra.Process
{
    /// <summary>
    /// Instruction holds the offending text when one is given; it stays empty when thrown from the
    /// StrCode getter, which has no text to report.
    /// </summary>
    class InstructionInvalidException : Exception
    {
        private String fInstruction = String.Empty;

        public String Instruction
        {
            get { return fInstruction; }
        }

        public InstructionInvalidException() : base()
        {
        }
        public InstructionInvalidException(String inst) : base()
        {
            fInstruction = inst;
        }
    }

    /// <summary>
    /// One table row: an instruction code, its sub-code and the short text that stands for that
    /// pair.
    /// </summary>
    public class InstCodeStr
    {
        public tInstruction InstCode;
        public tSubInstruction SubInstCode;
        public String Str;
        public InstCodeStr(tInstruction instcode, tSubInstruction subinstcode, String str)
        {
            Str = str;
            InstCode = instcode;
            SubInstCode = subinstcode;
        }
    }

    /// <summary>
    /// The XML names below fix the file format: renaming the properties is harmless, but changing
    /// "code", "operand" or any table string stops existing files from loading.
    /// </summary>
    [Serializable]
    public class Instruction
    {
        public Instruction()
        {
            fInstCode = tInstruction.INST_EMPTY;
            fSubInstCode = tSubInstruction.SUBINST_NONE;
            fOperand = String.Empty;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then overwrites its defaults; the operand is
        /// kept exactly as given, untrimmed.
        /// </summary>
        public Instruction(tInstruction inst, tSubInstruction subinst, String operand) : this()
        {
            fInstCode = inst;
            fSubInstCode = subinst;
            fOperand = operand;
        }

        /// <summary>
        /// Does not chain to this(), but the field initializers already give the empty defaults;
        /// unknown text throws, so no instance results.
        /// </summary>
        public Instruction(String str)
        {
            LoadFromString(str);
        }

        private tInstruction fInstCode = tInstruction.INST_EMPTY;
        private tSubInstruction fSubInstCode = tSubInstruction.SUBINST_NONE;
        private String fOperand = String.Empty;

        public const string OPERAND_ALL = "ALL";

        /// <summary>
        /// Searched in order, so the first row wins in both directions; "Ds", for example, maps to
        /// INST_DEV with SUBINST_SET. The empty-string row matches a new Instruction, and any new
        /// instruction needs a row here before it can be parsed, printed or serialized.
        /// </summary>
        static private List<InstCodeStr> InstCode2StrList = new List<InstCodeStr>
        {
            new InstCodeStr(tInstruction.INST_EMPTY,tSubInstruction.SUBINST_NONE,""),
            new InstCodeStr(tInstruction.INST_SYNC,tSubInstruction.SUBINST_PHILIPS,"%p"),
            new InstCodeStr(tInstruction.INST_SYNC,tSubInstruction.SUBINST_EVNENIX,"%a"),
            new InstCodeStr(tInstruction.INST_MESSAGE,tSubInstruction.SUBINST_PC,"#p"),
            new InstCodeStr(tInstruction.INST_WAIT,tSubInstruction.SUBINST_NONE,"$"),
            new InstCodeStr(tInstruction.INST_CHECKSUM_BOOTMINI,tSubInstruction.SUBINST_DIFF,"Cd"),
            new InstCodeStr(tInstruction.INST_CHECKSUM_BOOTMINI,tSubInstruction.SUBINST_EQUAL,"Ce"),
            new InstCodeStr(tInstruction.INST_CHECKSUM_BOOTMINI,tSubInstruction.SUBINST_FORCED,"Cf"),
            new InstCodeStr(tInstruction.INST_CHECKSUM_BOOTMINI,tSubInstruction.SUBINST_GET,"Cg"),
            new InstCodeStr(tInstruction.INST_DEV,tSubInstruction.SUBINST_EQUAL,"De"),
            new InstCodeStr(tInstruction.INST_DEV,tSubInstruction.SUBINST_QUERY,"Dq"),
            new InstCodeStr(tInstruction.INST_DEV,tSubInstruction.SUBINST_SET,"Ds"),
            new InstCodeStr(tInstruction.INST_END,tSubInstruction.SUBINST_NONE,"E"),
            new InstCodeStr(tInstruction.INST_FLAG,tSubInstruction.SUBINST_CLEAR,"Fc"),
            new InstCodeStr(tInstruction.INST_FLAG,tSubInstruction.SUBINST_SET,"Fs"),
            new InstCodeStr(tInstruction.INST_FLAG,tSubInstruction.SUBINST_ISSET,"Fi"),
            new InstCodeStr(tInstruction.INST_FLAG,tSubInstruction.SUBINST_ISCLEAR,"Fn"),
            new InstCodeStr(tInstruction.INST_GO,tSubInstruction.SUBINST_ADDRESS,"Ga"),
            new InstCodeStr(tInstruction.INST_GO,tSubInstruction.SUBINST_BOOTLOADER,"Gb"),
            new InstCodeStr(tInstruction.INST_GO,tSubInstruction.SUBINST_SLOT,"Gs"),
            new InstCodeStr(tInstruction.INST_GO,tSubInstruction.SUBINST_MINI,"Gm"),
            new InstCodeStr(tInstruction.INST_ID,tSubInstruction.SUBINST_DIFF,"Id"),
            new InstCodeStr(tInstruction.INST_ID,tSubInstruction.SUBINST_EQUAL,"Ie"),
            new InstCodeStr(tInstruction.INST_ID,tSubInstruction.SUBINST_GET,"Ig"),
            new InstCodeStr(tInstruction.INST_ID,tSubInstruction.SUBINST_IGNORE,"Ii"),
            new InstCodeStr(tInstruction.INST_VERSION,tSubInstruction.SUBINST_DIFF,"Kd"),
            new InstCodeStr(tInstruction.INST_VERSION,tSubInstruction.SUBINST_EQUAL,"Ke"),
            new InstCodeStr(tInstruction.INST_VERSION,tSubInstruction.SUBINST_FORCED,"Kf"),
            new InstCodeStr(tInstruction.INST_VERSION,tSubInstruction.SUBINST_GET,"Kg"),
            new InstCodeStr(tInstruction.INST_LOAD_BOOT,tSubInstruction.SUBINST_EXTENDED,"Le"),
            new InstCodeStr(tInstruction.INST_LOAD_BOOT,tSubInstruction.SUBINST_MINI,"Lm"),
            new InstCodeStr(tInstruction.INST_LOAD_BOOT,tSubInstruction.SUBINST_RAM,"Lr"),
            new InstCodeStr(tInstruction.INST_LOAD_BOOT,tSubInstruction.SUBINST_UNLOAD,"Lu"),
            new InstCodeStr(tInstruction.INST_MULTICAST,tSubInstruction.SUBINST_MULTI_BUILD,"Mb"),
            new InstCodeStr(tInstruction.INST_MULTICAST,tSubInstruction.SUBINST_MULTI_COMP,"Mc"),
            new InstCodeStr(tInstruction.INST_MULTICAST,tSubInstruction.SUBINST_MULTI_NODE,"Mn"),
            new InstCodeStr(tInstruction.INST_MULTICAST,tSubInstruction.SUBINST_MULTI_REV,"Mr"),
            new InstCodeStr(tInstruction.INST_NOP,tSubInstruction.SUBINST_NONE,"N"),
            new InstCodeStr(tInstruction.INST_OPTION,tSubInstruction.SUBINST_GET,"Og"),
            new InstCodeStr(tInstruction.INST_OPTION,tSubInstruction.SUBINST_SET,"Os"),
            new InstCodeStr(tInstruction.INST_PING_BOARD,tSubInstruction.SUBINST_PING_ALL_NODE,"Pa"),
            new InstCodeStr(tInstruction.INST_PING_BOARD,tSubInstruction.SUBINST_DIFF,"Pd"),
            new InstCodeStr(tInstruction.INST_PING_BOARD,tSubInstruction.SUBINST_EQUAL,"Pe"),
            new InstCodeStr(tInstruction.INST_PING_BOARD,tSubInstruction.SUBINST_FORCED,"Pf"),
            new InstCodeStr(tInstruction.INST_PING_BOARD,tSubInstruction.SUBINST_PING_NODE,"Pn"),
            new InstCodeStr(tInstruction.INST_DETECTEDOPTIONS,tSubInstruction.SUBINST_GET,"Qg"),
            new InstCodeStr(tInstruction.INST_DETECTEDOPTIONS,tSubInstruction.SUBINST_ISSET,"Qi"),
            new InstCodeStr(tInstruction.INST_DETECTEDOPTIONS,tSubInstruction.SUBINST_ISCLEAR,"Qn"),
            new InstCodeStr(tInstruction.INST_REVISION,tSubInstruction.SUBINST_DIFF,"Rd"),
            new InstCodeStr(tInstruction.INST_REVISION,tSubInstruction.SUBINST_EQUAL,"Re"),
            new InstCodeStr(tInstruction.INST_REVISION,tSubInstruction.SUBINST_FORCED,"Rf"),
            new InstCodeStr(tInstruction.INST_REVISION,tSubInstruction.SUBINST_GET,"Rg"),
            new InstCodeStr(tInstruction.INST_SELECT,tSubInstruction.SUBINST_COMP,"Sc"),
            new InstCodeStr(tInstruction.INST_SELECT,tSubInstruction.SUBINST_NODE,"Sn"),
            new InstCodeStr(tInstruction.INST_TRANSFERT,tSubInstruction.SUBINST_INTELHEX,"Th"),
            new InstCodeStr(tInstruction.INST_UPDATER,tSubInstruction.SUBINST_DIFF,"Ud"),
            new InstCodeStr(tInstruction.INST_UPDATER,tSubInstruction.SUBINST_EQUAL,"Ue"),
            new InstCodeStr(tInstruction.INST_UPDATER,tSubInstruction.SUBINST_GET,"Ug"),
            new InstCodeStr(tInstruction.INST_UPDATER,tSubInstruction.SUBINST_SET,"Us"),
            new InstCodeStr(tInstruction.INST_VALIDATE,tSubInstruction.SUBINST_SET,"Vs"),
            new InstCodeStr(tInstruction.INST_VALIDATE,tSubInstruction.SUBINST_DIFF,"Vd"),
            new InstCodeStr(tInstruction.INST_VALIDATE,tSubInstruction.SUBINST_EQUAL,"Ve"),
            new InstCodeStr(tInstruction.INST_EXECUTE,tSubInstruction.SUBINST_FILE,"Xf"),
            new InstCodeStr(tInstruction.INST_EXECUTE,tSubInstruction.SUBINST_PROCESS,"Xp"),
            new InstCodeStr(tInstruction.INST_EXECUTE,tSubInstruction.SUBINST_SECTION,"Xs"),
            new InstCodeStr(tInstruction.INST_EXECUTE,tSubInstruction.SUBINST_PROGRESS,"Xm"),
            new InstCodeStr(tInstruction.INST_COM,tSubInstruction.SUBINST_CLOSE,"Yc"),
            new InstCodeStr(tInstruction.INST_COM,tSubInstruction.SUBINST_OPEN,"Yo"),
            new InstCodeStr(tInstruction.INST_COM,tSubInstruction.SUBINST_SET,"Ys"),
            new InstCodeStr(tInstruction.INST_RESET,tSubInstruction.SUBINST_BOOT_RESET,"Zb"),
            new InstCodeStr(tInstruction.INST_RESET,tSubInstruction.SUBINST_HOT_RESET,"Zh"),
        };

        /// <summary>
        /// Kept out of XML; the pair travels through StrCode instead.
        /// </summary>
        [XmlIgnore]
        public tInstruction InstCode
        {
            get { return fInstCode; }
            set { fInstCode = value; }
        }
        [XmlIgnore]
        public tSubInstruction SubInstCode
        {
            get { return fSubInstCode; }
            set { fSubInstCode = value; }
        }
        [XmlAttribute("code")]
        public String StrCode
        {
            // A code pair with no row throws with empty text instead of returning a default, which
            // also makes XML serialization of that object fail.
            get
            {
                foreach (InstCodeStr str in InstCode2StrList)
                {
                    if (str.InstCode == fInstCode && str.SubInstCode == fSubInstCode)
                    {
                        return str.Str;
                    }
                }
                throw new InstructionInvalidException();
            }
            set
            {
                // Surrounding whitespace is dropped, so " Ds " reads as "Ds", but case still
                // matters and "ds" throws; a null value throws from Trim before any lookup.
                value = value.Trim();
                foreach (InstCodeStr str in InstCode2StrList)
                {
                    if (str.Str == value)
                    {
                        fInstCode = str.InstCode;
                        fSubInstCode = str.SubInstCode;
                        return;
                    }
                }
                throw new InstructionInvalidException(value);
            }
        }
        [XmlAttribute("operand")]
        public String Operand
        {
            get { return fOperand; }
            set { fOperand = value; }
        }

        /// <summary>
        /// Regex.Split places the two capture groups after the text preceding the match, so "Ds=5"
        /// gives ["", "Ds", "5", ""]: index 1 is the code and index 2 the operand.
        /// </summary>
        public void LoadFromString(String str)
        {
            bool isSet = false;
            string instStr = string.Empty;
            string[] splitStr = null;

            // The code part is lazy, so it ends at the first equals sign and an operand may hold
            // others.
            string pattern = @"(\W*\D+?)\d*\s*=(.*)";
            splitStr = Regex.Split(str, pattern);

            // Text with no match comes back whole as the only element, so isSet stays false and
            // the method throws.
            if (splitStr.Length > 1)
            {
                // Digits between code and equals sign fall to \d* and are dropped, so "Ds3 = x"
                // still yields code "Ds"; digits before the code stay in index 0 and are ignored.
                instStr = splitStr[1].Trim();
                foreach (InstCodeStr str2 in InstCode2StrList)
                {
                    if (str2.Str == instStr)
                    {
                        fInstCode = str2.InstCode;
                        fSubInstCode = str2.SubInstCode;
                        isSet = true;
                        break;
                    }
                }
                // Fields change only once the code is recognized; on failure the previous values
                // remain and the exception carries the whole input.
                if (isSet)
                {
                    if (splitStr.Length > 2)
                    {
                        // Trimmed, so "Xf= a=b " yields the operand "a=b".
                        fOperand = splitStr[2].Trim();
                    }
                    else
                    {
                        fOperand = string.Empty;
                    }
                }
            }

            if (!isSet)
            {
                throw new InstructionInvalidException(str);
            }
        }

        /// <summary>
        /// Writes the short code, "=" and the untrimmed operand, so INST_DEV/SUBINST_SET with "5"
        /// becomes "Ds=5", which LoadFromString reads back to the same parts when the operand has
        /// no outer spaces. A pair missing from the table writes only "=" and the operand, where
        /// StrCode would throw.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;

            foreach (InstCodeStr val in InstCode2StrList)
            {
                if (val.InstCode == fInstCode && val.SubInstCode == fSubInstCode)
                {
                    str += val.Str;
                    break;
                }
            }

            str += "=" + fOperand;
            return str;
        }
    }
}
