/*
 * Formats a named unsigned variable with an optional index list into three text forms: set, query
 * and response. A group joins the same form from each of its entries and skips null ones. Example
 * for name "ab", indices {1,2} and value 5: set gives "1,2,5ab", query gives "1,2,ab", and
 * response gives "ab1,2,5\r\n".
 */
using System;
using System.Collections.Generic;

namespace drameNia.Data
{
    public class VarsEntry : IVarsEntry
    {
        public string Name;
        public uint[] IndexList;
        public uint? Value;

        public VarsEntry(string name, uint[] indexList, uint? value)
        {
            Name = name;
            IndexList = indexList;
            Value = value;
        }

        /// <summary>
        /// Set needs both a value and a name, and the value is checked first.
        /// </summary>
        public string ToSetString()
        {
            if (!Value.HasValue)
            {
                throw new NullReferenceException("Variable value not defined");
            }

            if (string.IsNullOrEmpty(Name))
            {
                throw new Exception("Unnamed variable");
            }

            string rawData = string.Empty;
            if (IndexList != null)
            {
                foreach (var x in IndexList)
                {
                    // Each index is cast to int before printing, so an index above int.MaxValue,
                    // such as 4294967295, prints as a negative number like -1.
                    rawData += ((int)x).ToString() + ",";
                }
            }
            rawData += Value.ToString() + Name;

            return rawData;
        }

        public string ToQueryString()
        {
            // Query needs only the name. Value is ignored and may be null.
            if (string.IsNullOrEmpty(Name))
            {
                throw new Exception("Unnamed variable");
            }
            
            string rawData = string.Empty;
            if (IndexList != null)
            {
                foreach (var x in IndexList)
                {
                    rawData += ((int)x).ToString() + ",";
                }
            }
            rawData += Name;

            return rawData;
        }

        public string ToResponseString()
        {
            if (!Value.HasValue)
            {
                throw new NullReferenceException("Variable value not defined");
            }

            if (string.IsNullOrEmpty(Name))
            {
                throw new Exception("Unnamed variable");
            }

            string rawData = Name;
            if (IndexList != null)
            {
                foreach (var x in IndexList)
                {
                    rawData += ((int)x).ToString() + ",";
                }
            }
            // The value follows the last comma directly. With no indices the response is the name
            // then the value, such as "ab5\r\n".
            rawData += Value.ToString() + "\r\n";

            return rawData;
        }

    }

    public class VarsEntryGroup : IVarsEntry
    {
        /// <summary>
        /// This empty list serves the two-, three- and four-entry constructors. The array
        /// constructor replaces it with a new list copied from the array.
        /// </summary>
        public IList<VarsEntry> VarsEntryList = new List<VarsEntry>();

        public VarsEntryGroup(VarsEntry[] vars)
        {
            VarsEntryList = new List<VarsEntry>(vars);
        }

        public VarsEntryGroup(VarsEntry var1, VarsEntry var2)
        {
            // Null entries are accepted, and the formatters skip them.
            VarsEntryList.Add(var1);
            VarsEntryList.Add(var2);
        }

        public VarsEntryGroup(VarsEntry var1, VarsEntry var2, VarsEntry var3)
        {
            VarsEntryList.Add(var1);
            VarsEntryList.Add(var2);
            VarsEntryList.Add(var3);
        }

        public VarsEntryGroup(VarsEntry var1, VarsEntry var2, VarsEntry var3, VarsEntry var4)
        {
            VarsEntryList.Add(var1);
            VarsEntryList.Add(var2);
            VarsEntryList.Add(var3);
            VarsEntryList.Add(var4);
        }

        public string ToSetString()
        {
            string data = string.Empty;
            if (VarsEntryList != null && VarsEntryList.Count > 0)
            {
                foreach (var x in VarsEntryList)
                {
                    if (x != null)
                    {
                        // Entries are joined with no separator, and an entry without a value makes
                        // the whole call throw.
                        data += x.ToSetString();
                    }
                }
            }

            return data;
        }

        public string ToQueryString()
        {
            string data = string.Empty;
            if (VarsEntryList != null && VarsEntryList.Count > 0)
            {
                foreach (var x in VarsEntryList)
                {
                    if (x != null)
                    {
                        // Query strings have no terminator, so "1,a" followed by "b" gives "1,ab".
                        data += x.ToQueryString();
                    }
                }
            }

            return data;
        }

        public string ToResponseString()
        {
            string data = string.Empty;
            if (VarsEntryList != null && VarsEntryList.Count > 0)
            {
                foreach (var x in VarsEntryList)
                {
                    if (x != null)
                    {
                        data += x.ToResponseString();
                    }
                }
            }

            return data;
        }
    }
}
