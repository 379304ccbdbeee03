/*
 * Holds a value tied to one declared Type. Data accepts only an object of exactly that type.
 * DataString converts text into the type with Convert.ChangeType, and changing DataType converts
 * the current text to the new type. Conversions out cover only uint and string: ConvertTo throws
 * for any other target, and TryConvertTo turns any exception into false. Every public property is
 * XmlIgnore, so XML serialization writes none of the value.
 */
using System;
using System.Xml.Serialization;

namespace drameNia.Data
{
    [Serializable]
    public class FixedTypeValue
    {
        [XmlIgnore]
        private object fData;
        [XmlIgnore]
        private Type fDataType;

        [XmlIgnore]
        public object Data
        {
            get { return fData; }
            set { SetData(value); }
        }

        [XmlIgnore]
        public string DataString
        {
            get { if (fData == null) { return string.Empty; } return fData.ToString(); }
            set { SetDataString(value); }
        }

        [XmlIgnore]
        public Type DataType
        {
            get { return fDataType; }
            set { SetDataType(value); }
        }
        
        public FixedTypeValue(Type dataType) : this()
        {
            fDataType = dataType;
        }
        public FixedTypeValue() { }

        private void SetData(object value)
        {
            // The match is exact, so a boxed int is rejected when the declared type is long.
            if(fDataType != value.GetType())
            {
                throw new Exception("Type mismatch: " + fDataType.ToString() + " and " + value.GetType().ToString());
            }
            fData = value;
        }
        private void SetDataString(string value)
        {
            // Empty or null text resets the value to the type's default: an empty string for
            // string, and Activator.CreateInstance otherwise, such as 0 for uint.
            if (string.IsNullOrEmpty(value))
            {
                if (fDataType != null)
                {
                    if (fDataType == typeof(string))
                    {
                        fData = string.Empty;
                    }
                    else
                    {
                        fData = Activator.CreateInstance(fDataType);
                    }
                }
                else
                {
                    // With no declared type, the text is stored as given.
                    fData = value;
                }
            }
            else
            {
                if (fDataType != null)
                {
                    // Example: "12" with type uint stores 12u, while "abc" makes
                    // Convert.ChangeType throw and leaves the old value in place.
                    fData = Convert.ChangeType(value, fDataType);
                }
                else
                {
                    fData = value;
                }
            }
        }

        private void SetDataType(Type value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Undefined data type");
            }

            fDataType = value;

            // The current value is converted through its text. Example: 5u becomes "5" when the
            // type changes to string, and an empty value becomes the new type's default.
            SetDataString(DataString);
        }

        public override string ToString()
        {
            return DataString;
        }

        public uint ToUint()
        {
            if (fDataType == typeof(uint))
            {
                return (uint)fData;
            }
            if (fDataType == typeof(string))
            {
                uint iValue;
                // A string value converts only when it parses as uint, so "42" gives 42 while "-1"
                // or "abc" fall through to the throw.
                if (uint.TryParse((string)fData, out iValue))
                {
                    return iValue;
                }
            }
            throw new Exception(ToString() + ": Cannot typecast from " + fDataType + " to " + typeof(uint).ToString() + ".");
        }

        public object ConvertTo(Type returnType)
        {
            if (returnType == typeof(uint))
            {
                return ToUint();
            }

            if (returnType == typeof(string))
            {
                return ToString();
            }

            throw new Exception(ToString() + ": Cannot typecast from " + fDataType + " to " + returnType.ToString() + ".");
        }

        public bool TryConvertTo(Type returnType, out object result)
        {
            try
            {
                // Any exception from ConvertTo or ToUint is caught, and result is set to null.
                result = ConvertTo(returnType);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
    }
}
