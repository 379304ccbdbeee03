/*
 * Holds an update script as a list of named sections. It fills that list either by XML
 * deserialization or by parsing an INI-style text file, and it can write the list back as XML. The
 * source path is kept beside the sections and is copied into each section's FileName whenever it
 * is assigned. LoadFromXml assigns the path after loading, while LoadFromIni rebuilds the list
 * line by line and leaves the path as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using drameNia.Xml;

namespace ixsaTra.Process
{
    [XmlRoot("updater_script")]
    public class InstructionFile
    {
        private List<InstSection> fSections;

        private String fFilename;

        /// <summary>
        /// Each section is written as a repeated "section" element directly under the root, with no
        /// wrapping list element; assigning this property does not touch the sections' FileName.
        /// </summary>
        [XmlElement("section", typeof(InstSection), IsNullable = false)]
        public List<InstSection> Sections
        {
            get { return fSections; }
            set { fSections = value; }
        }

        /// <summary>
        /// Not serialized. Setting it copies the path into every section currently in the list, so
        /// assign it only once the sections it should reach are in place.
        /// </summary>
        [XmlIgnore]
        public String Filename
        {
            get
            {
                return fFilename;
            }
            set
            {
                fFilename = value;
                foreach (InstSection iSect in fSections)
                {
                    iSect.FileName = value;
                }
            }
        }

        public InstructionFile()
        {
            // The list must never be null, because the Filename setter iterates it.
            Sections = new List<InstSection>();
            fFilename = String.Empty;
        }

        public void LoadFromXml(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new InstructionFileLoadException(filename);
            }
            InstructionFile newInstructionFile = XMLSerDes<InstructionFile>.Load(filename);
            // Sections are replaced before Filename is set so that the path reaches the newly
            // loaded sections rather than the old ones.
            fSections = newInstructionFile.Sections;
            Filename = filename;
        }

        public void SaveToXml(String filename)
        {
            XMLSerDes<InstructionFile>.Save(this, filename);
        }

        public void LoadFromIni(string filename)
        {
            String tmpLine;
            int tmpLineNumber = 1;
            StreamReader rInstruction;
            InstSection tmpSection = null;
            string[] tmpPart = null;

            // The list is cleared before the existence check, so a missing or unreadable file
            // leaves no sections.
            fSections.Clear();

            if (!File.Exists(filename))
            {
                throw new InstructionFileLoadException(filename);
            }
            try
            {
                rInstruction = File.OpenText(filename);
            }
            catch
            {
                throw new InstructionFileLoadException(filename);
            }

            while ((tmpLine = rInstruction.ReadLine()) != null)
            {
                tmpLine = tmpLine.Trim();
                // After trimming, blank lines and lines starting with ';' are skipped, but
                // tmpLineNumber still counts them.
                if ((tmpLine.Length > 0) && (tmpLine[0] != ';'))
                {
                    String pattern = @"\[(.*)\]";
                    // Regex.Split keeps the captured group, so "[Main]" gives {"", "Main", ""} and
                    // is taken as a header, while a line without brackets yields one element. The
                    // match is greedy: "[a] x [b]" names a section "a] x [b".
                    tmpPart = Regex.Split(tmpLine, pattern);

                    if (tmpPart.Length > 1)
                    {
                        // A new header closes the section being built; the last section is added
                        // after the loop.
                        if (tmpSection != null)
                        {
                            fSections.Add(tmpSection);
                        }
                        tmpSection = new InstSection(tmpPart[1]);
                    }
                    else
                    {
                        // Instruction lines that come before the first header are ignored.
                        if (tmpSection != null)
                        {
                            try
                            {
                                tmpSection.InstList.Add(new Instruction(tmpLine));
                            }
                            catch
                            {
                                rInstruction.Close();
                                throw new InstructionFileInvalidInstructionException(filename, tmpLineNumber);
                            }
                        }
                    }
                }
                tmpLineNumber++;
            }
            if (tmpSection != null)
            {
                fSections.Add(tmpSection);
            }
            rInstruction.Close();
        }
    }

    class InstructionFileLoadException : Exception
    {
        private String fFilename;

        public String Filename
        {
            get
            {
                return fFilename;
            }
        }

        public InstructionFileLoadException()
        {
            fFilename = String.Empty;
        }

        public InstructionFileLoadException(String fileName)
        {
            fFilename = fileName;
        }
    }

    class InstructionFileInvalidInstructionException : Exception
    {
        private String fFilename;

        public String Filename
        {
            get
            {
                return fFilename;
            }
        }

        private int fLine;

        public int Line
        {
            get
            {
                return fLine;
            }
        }

        public InstructionFileInvalidInstructionException()
        {
            fFilename = String.Empty;
            fLine = 0;
        }

        public InstructionFileInvalidInstructionException(String file, int line)
        {
            fFilename = file;
            fLine = line;
        }
    }
}
