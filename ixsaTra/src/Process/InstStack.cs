using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    class InstStackSectionException : Exception
    {
        private String fSection;
        private String fFileName;

        public String Section { get { return fSection; } }
        public String FileName { get { return fFileName; } }

        public InstStackSectionException(String section, String fileName)
        {
            fSection = section;
            fFileName = fileName;
        }
    }

    /// <summary>
    /// A named list of instructions of one script file. CurrentStep, the 0-based index of the
    /// instruction to run, is runtime state.
    /// </summary>
    [Serializable]
    public class InstSection
    {
        private String fSectionName;
        private String fFileName;
        private List<Instruction> fInstList;
        private int fCurrentStep;

        [XmlAttribute(XmlDefinitions.SectionName)]
        public String SectionName
        {
            get { return fSectionName; }
            set { fSectionName = value; }
        }

        [XmlAttribute(XmlDefinitions.SectionFileName)]
        public String FileName
        {
            get { return fFileName; }
            set { fFileName = value; }
        }

        [XmlArray(XmlDefinitions.InstructionList)]
        public List<Instruction> InstList
        {
            get { return fInstList; }
            set { fInstList = value; }
        }

        [XmlIgnore]
        public int CurrentStep
        {
            get { return fCurrentStep; }
            set { fCurrentStep = value; }
        }

        public InstSection()
        {
            fSectionName = String.Empty;
            fFileName = String.Empty;
            fInstList = new List<Instruction>();
            fCurrentStep = 0;
        }

        public InstSection(String sectionName)
            : this()
        {
            fSectionName = sectionName;
        }
    }

    /// <summary>
    /// Call stack of the script sections being run. A call enters a section at its first
    /// instruction; a return goes back to the caller, after its call instruction.
    /// </summary>
    class InstStack
    {
        private const string INI_EXTENSION = ".ini";

        private Stack<InstSection> fStack;

        public InstStack()
        {
            fStack = new Stack<InstSection>();
        }

        public void Reset()
        {
            fStack.Clear();
        }

        /// <summary>
        /// Loads the file (INI by its extension, else XML) and enters the named section.
        /// </summary>
        public void Call(String fileName, String section)
        {
            InstructionFile file = new InstructionFile();
            if (String.Equals(Path.GetExtension(fileName), INI_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                file.LoadFromIni(fileName);
                file.Filename = fileName;
            }
            else
            {
                file.LoadFromXml(fileName);
            }

            InstSection found = file.Sections.Find(s => s.SectionName == section);
            if (found == null)
            {
                throw new InstStackSectionException(section, fileName);
            }
            found.CurrentStep = 0;
            fStack.Push(found);
        }

        public InstSection GetCurrentSection()
        {
            return fStack.Count > 0 ? fStack.Peek() : null;
        }

        /// <summary>
        /// The instruction at the current step, or null past the end of the section.
        /// </summary>
        public Instruction GetCurrentInstruction()
        {
            InstSection section = GetCurrentSection();
            if (section == null || section.CurrentStep >= section.InstList.Count)
            {
                return null;
            }
            return section.InstList[section.CurrentStep];
        }

        /// <summary>
        /// Moves to the next instruction; false when the section has none left.
        /// </summary>
        public bool StepInstruction()
        {
            InstSection section = GetCurrentSection();
            if (section == null)
            {
                return false;
            }
            section.CurrentStep++;
            return section.CurrentStep < section.InstList.Count;
        }

        /// <summary>
        /// Leaves the current section; false when it was the last one on the stack.
        /// </summary>
        public bool Ret()
        {
            if (fStack.Count > 0)
            {
                fStack.Pop();
            }
            if (fStack.Count == 0)
            {
                return false;
            }
            fStack.Peek().CurrentStep++;
            return true;
        }
    }
}
