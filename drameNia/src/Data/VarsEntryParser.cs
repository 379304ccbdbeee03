/*
 * Parses one line into a VarsEntry using three regular expressions: one for the name, one for each
 * index with its trailing comma, and one for the value. A name at the start means the name,
 * indices and value follow in that order. A name further in means indices, then value, then name.
 * A name placed right after the last index gives an entry with no value. Empty text, no name, a
 * bad index, or text that fits neither layout gives null.
 */
using System;
using System.Text.RegularExpressions;

namespace drameNia.Data
{
    public class VarsEntryParser
    {
        /// <summary>
        /// These instance formats start equal to the constants below, and the three-argument
        /// constructor replaces them.
        /// </summary>
        public readonly string CommandFormat = "[a-zA-Z*&$#]+";
        public readonly string IndexListFormat = "[\\d]+,";
        public readonly string ValueFormat = "[\\d]+";
        
        public const string DefaultCommandFormat = "[a-zA-Z*&$#]+";
        public const string DefaultIndexListFormat = "[\\d]+,";
        public const string DefaultValueFormat = "[\\d]+";

        public VarsEntryParser()
        {
        }

        public VarsEntryParser(string commandFormat, string indexListFormat, string valueFormat)
        {
            CommandFormat = commandFormat;
            IndexListFormat = indexListFormat;
            ValueFormat = valueFormat;
        }

        public VarsEntry Parse(string rawData)
        {
            return ParseData(rawData, CommandFormat, IndexListFormat, ValueFormat);
        }

        public static VarsEntry ParseData(string rawData)
        {
            return ParseData(rawData, DefaultCommandFormat, DefaultIndexListFormat, DefaultValueFormat);
        }

        public static VarsEntry ParseData(string rawData, string commandFormat, string indexListFormat, string valueFormat)
        {
            if (!string.IsNullOrEmpty(rawData))
            {
                var cmdMatch = Regex.Match(rawData, commandFormat);

                if (cmdMatch.Success)
                {
                    string cmdString = cmdMatch.ToString();
                    int cmdIndex = cmdMatch.Index;

                    // Indices are searched across the whole line, including any text after the
                    // name.
                    var matches = Regex.Matches(rawData, indexListFormat);
                    int commaIndex = 0;
                    uint[] indexList = null;

                    if (matches.Count > 0)
                    {
                        indexList = new uint[matches.Count];
                        var i = 0;
                        for (; i < matches.Count; i++)
                        {
                            // Each match has its last character, the comma, cut off before
                            // parsing. An index too large for uint makes the whole parse return
                            // null.
                            if (!uint.TryParse(matches[i].ToString().Substring(0, matches[i].Length - 1), out indexList[i]))
                            {
                                return null;
                            }
                        }
                        // The loop leaves i equal to the match count, so stepping back points at
                        // the last index.
                        i--;
                        commaIndex = matches[i].Index + matches[i].Length;
                    }
                    else
                    {
                        // With no indices, the value search starts right after the name.
                        commaIndex = cmdMatch.Index + cmdMatch.Length;
                    }

                    if (cmdIndex == 0)
                    {
                        // Nothing may be left after the name and indices. So "ab" and "ab1," give
                        // null, while "ab1,2,5" gives name "ab", indices {1,2} and value 5.
                        if (commaIndex == 0 || commaIndex >= rawData.Length)
                        {
                            return null;
                        }

                        cmdMatch = Regex.Match(rawData.Substring(commaIndex), valueFormat);

                        if (cmdMatch.Success)
                        {
                            string valString = cmdMatch.ToString();
                            uint value;

                            if (uint.TryParse(valString, out value))
                            {
                                return new VarsEntry(cmdString, indexList, value);
                            }
                        }
                    }
                    else
                    {
                        // Example: in "1,2,ab" the indices end at 4, where the name starts, so the
                        // entry has no value.
                        if (commaIndex == cmdIndex)
                        {
                            return new VarsEntry(cmdString, indexList, null);
                        }
                        // This also rejects an unindexed line such as "5ab", because without
                        // indices the start point is the end of the name.
                        if (commaIndex > cmdIndex)
                        {
                            return null;
                        }

                        // Example: in "1,2,5ab" the search starts at 4, and "5ab" yields the value
                        // 5.
                        cmdMatch = Regex.Match(rawData.Substring(commaIndex), valueFormat);

                        if (cmdMatch.Success)
                        {
                            string valString = cmdMatch.ToString();
                            uint value;

                            if (uint.TryParse(valString, out value))
                            {
                                return new VarsEntry(cmdString, indexList, value);
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
