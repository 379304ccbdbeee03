/*
 * Splits received text into records with a regular expression. AddData appends incoming text to a
 * leftover buffer, and Extract passes each match, trimmed, to OnDataReady. After that only the
 * text following the last match is kept. With the default pattern a record is the shortest run
 * ending in CRLF, so "a\r\nb" yields "a" and keeps "b" for the next call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace drameNia.Data
{
    public class DataParser
    {
        public const string DEFAULT_PATTERN = ".*?\\r\\n";

        private string fRegExPattern;
        private Regex fRegEx;
        private int fMatchCount = 0;
        private int fRemainingDataOffset = 0;
        private string fRemainingData = string.Empty;

        public DataReadyFlag OnReadyFlag;
        public DataReceiveHandler OnDataReady;

        private Queue<string> fDataQueue = new Queue<string>();

        public DataParser()
        {
            SetPattern(DEFAULT_PATTERN);
            Init();
        }
        public DataParser(string pattern)
        {
            SetPattern(pattern);
            Init();
        }

        public void SetPattern(string pattern)
        {
            fRegExPattern = pattern;
            // Text already buffered is kept, and the next Extract applies the new pattern to it.
            fRegEx = new Regex(fRegExPattern);
        }

        private void Init()
        {
            fMatchCount = 0;
            fRemainingDataOffset = 0;
            fRemainingData = string.Empty;
        }

        public void AddData(string receivedData)
        {
            fRemainingData += receivedData;

            Extract();
        }

        public void Extract()
        {
            if (fRemainingData.Length > 0)
            {
                MatchCollection matches = fRegEx.Matches(fRemainingData);
                fMatchCount = matches.Count;
                if (fMatchCount > 0)
                {
                    // With no OnDataReady handler, matches are only counted and the buffer is left
                    // whole, so the same text is matched again on the next call.
                    if (OnDataReady != null)
                    {
                        foreach (Match match in matches)
                        {
                            OnDataReady(match.Value.Trim());
                        }
                        // Example: buffer "a\r\nb\r\nc" has its last match "b\r\n" at index 3 with
                        // length 3, so the offset is 6 and "c" remains.
                        fRemainingDataOffset = matches[matches.Count - 1].Index + matches[matches.Count - 1].Length;
                        fRemainingData = fRemainingData.Substring(fRemainingDataOffset);
                    }
                }
            }
        }

        public int GetExtractedCount()
        {
            return fMatchCount;
        }

        /// <summary>
        /// When the latest Extract found no match, this gives 0 instead of the offset left from an
        /// earlier cut.
        /// </summary>
        public int GetExtractOffset()
        {
            if (GetExtractedCount() > 0)
            {
                return fRemainingDataOffset;
            }
            else
            {
                return 0;
            }
        }

        public string GetRemainingData()
        {
            if (fRemainingData.Length == 0)
            {
                return "";
            }
            else
            {
                return fRemainingData;
            }
        }
    }
}
