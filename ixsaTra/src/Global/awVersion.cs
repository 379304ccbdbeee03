/*
 * Holds a version made of major, minor and build bytes plus a beta flag, and converts it to and
 * from two text forms: a dotted string such as "1.02.03b" and an eight-digit hexadecimal string
 * such as "01020301". The dotted form is also the only XML attribute, because the separate byte
 * properties are excluded from XML serialization. Equality and hashing use all four values. Both
 * parsing methods leave the fields unchanged when the input does not have the shape they expect.
 */
using System;
using System.Xml.Serialization;

namespace ixsaTra.Global
{
    [Serializable]
    public class awVersion
    {
        // Private data
        byte fMajorVersion;
        byte fMinorVersion;
        byte fBuildVersion;
        bool fBeta;

        public awVersion()
        {
            fMajorVersion = 0;
            fMinorVersion = 0;
            fBuildVersion = 0;
            fBeta = false;
        }

        /// <summary>
        /// Runs the default constructor first, so a string that SetVersion cannot parse yields
        /// 0.00.00, not beta.
        /// </summary>
        public awVersion(string version)
            : this()
        {
            SetVersion(version);
        }

        public awVersion(byte majorVersion, byte minorVersion, byte buildVersion, bool beta) :
            this()
        {
            fMajorVersion = majorVersion;
            fMinorVersion = minorVersion;
            fBuildVersion = buildVersion;
            fBeta = beta;
        }

        /// <summary>
        /// A memberwise copy is a full copy here because every field is a byte or a bool.
        /// </summary>
        public awVersion Clone()
        {
            return (awVersion)this.MemberwiseClone();
        }

        [XmlIgnore]
        public byte MajorVersion
        {
            get
            {
                return fMajorVersion;
            }
            set
            {
                fMajorVersion = value;
            }
        }

        [XmlIgnore]
        public byte MinorVersion
        {
            get
            {
                return fMinorVersion;
            }
            set
            {
                fMinorVersion = value;
            }
        }

        [XmlIgnore]
        public byte BuildVersion
        {
            get
            {
                return fBuildVersion;
            }
            set
            {
                fBuildVersion = value;
            }
        }

        [XmlIgnore]
        public bool Beta
        {
            get
            {
                return fBeta;
            }
            set
            {
                fBeta = value;
            }
        }

        /// <summary>
        /// XmlSerializer writes only this member, and it round-trips through GetVersion and
        /// SetVersion: reading "1.02.03b" restores 1, 2, 3 and beta.
        /// </summary>
        [XmlAttribute("awVersion")]
        public string XmlVersion
        {
            get
            {
                return GetVersion();
            }
            set
            {
                SetVersion(value);
            }
        }
        
        public override bool Equals(object obj)
        {
            if (obj is awVersion)
            {
                return this == ((awVersion)obj);
            }
            return false;
        }
        
        /// <summary>
        /// Two nulls are equal, and one null against a non-null is not; otherwise all four fields
        /// must match. Equals delegates to this operator.
        /// </summary>
        public static bool operator == (awVersion x, awVersion y)
        {
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return ReferenceEquals(x, y);
            }
            if (x.MajorVersion == y.MajorVersion &&
                x.MinorVersion == y.MinorVersion &&
                x.BuildVersion == y.BuildVersion &&
                x.Beta == y.Beta)
            {
                return true;
            }
            return false;
        }
        
        public static bool operator != (awVersion x, awVersion y)
        {
            return !(x == y);
        }
        
        /// <summary>
        /// XORs the byte values with the flag's hash, which agrees with == because equal versions
        /// have equal fields.
        /// </summary>
        public override int GetHashCode()
        {
            return fMajorVersion.GetHashCode() ^
                fMinorVersion.GetHashCode() ^
                fBuildVersion.GetHashCode() ^
                fBeta.GetHashCode();
        }

        public void SetVersion(string version)
        {
            string regexString = @"(\d+)\.(\d+).(\d+)([b]?)";

            // Because the pattern has capture groups, Split puts the captured text into the
            // result. "1.02.03b" gives "", "1", "02", "03", "b", "". Without the suffix the fourth
            // group is an empty string, so a match still gives at least six entries. With no
            // match, Split returns only the input and the fields stay unchanged.
            string[] splitVer = System.Text.RegularExpressions.Regex.Split(version, regexString);

            if (splitVer.Length >= 6)
            {
                // Convert.ToByte throws for numbers above 255. Only the first match in the string
                // is used.
                fMajorVersion = Convert.ToByte(splitVer[1]);
                fMinorVersion = Convert.ToByte(splitVer[2]);
                fBuildVersion = Convert.ToByte(splitVer[3]);
                if (splitVer[4] == "b")
                {
                    fBeta = true;
                }
                else
                {
                    fBeta = false;
                }
            }
        }

        public string GetVersion()
        {
            // Minor and build are padded to two digits, so 1, 2, 3 gives "1.02.03".
            string ver = string.Format("{0:D}.{1:D2}.{2:D2}", fMajorVersion, fMinorVersion, fBuildVersion);

            if (fBeta == true)
            {
                ver += "b";
            }

            return ver;
        }
        
        public void SetHexStrVersion(string hexVersion)
        {
            string hexByte = string.Empty;
            
            // Input shorter than eight characters leaves the fields untouched, and characters
            // after the eighth are ignored. Each pair is parsed as base 16 and throws on non-hex
            // digits.
            if (hexVersion.Length >= 8)
            {
                hexByte = String.Concat(hexVersion[0], hexVersion[1]);
                fMajorVersion = Convert.ToByte(hexByte, 16);
                hexByte = String.Concat(hexVersion[2], hexVersion[3]);
                fMinorVersion = Convert.ToByte(hexByte, 16);
                hexByte = String.Concat(hexVersion[4], hexVersion[5]);
                fBuildVersion = Convert.ToByte(hexByte, 16);
                hexByte = String.Concat(hexVersion[6], hexVersion[7]);
                
                // Any pair other than "00" marks beta, so "010203FF" gives 1.02.03b, while
                // GetHexStrVersion writes "01" for beta.
                if(hexByte == "00")
                {
                    fBeta = false;
                }
                else
                {
                    fBeta = true;
                }
            }
        }
        
        public string GetHexStrVersion()
        {
            // Each field becomes two uppercase hex digits, so 1, 2, 10 with beta gives "01020A01".
            string hexVersion = this.fMajorVersion.ToString("X2") + this.fMinorVersion.ToString("X2") + this.fBuildVersion.ToString("X2");
            
            if(this.fBeta == true)
            {
                hexVersion += "01";
            }
            else
            {
                hexVersion += "00";
            }
                        
            return hexVersion;
        }
    }
}
