/*
 * Runs an update script one step per call to Process, as a state machine over a stack of sections.
 * sNEXT fetches the current instruction and itself handles waits, flag tests, calls into another
 * file or section, external programs and progress reports; any other instruction goes to
 * GestProcessInst. The remaining states poll that work, step to the next instruction or return
 * from the section. A caller builds it with a GestProcessInst, calls Init, then calls Process
 * until IsFinished is true and checks FatalException, where any exception thrown during a step
 * ends up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using drameNia.Time;

namespace ixsaTra.Process
{
    class ScriptProcessor
    {
        /// <summary>
        /// OnScriptProgress receives the operand of a PROGRESS instruction. OnExtProcessProgress is
        /// raised from the ProcProgress setter, which also runs on the external program's output
        /// reader threads, so its handlers cannot assume they run on the thread that calls Process.
        /// </summary>
        public delegate void ScriptProgressEvent(int Percentage);
        public event ScriptProgressEvent OnScriptProgress;
        public delegate void ExtProcessProgressEvent(ScriptProcessorExtProcessInfoProgress progressInfo);
        public event ExtProcessProgressEvent OnExtProcessProgress;
        public delegate void LogInfosEvent(String logMsg);
        public event LogInfosEvent OnLogInfos;

        private void LogInfos(String msg)
        {
            if (OnLogInfos != null)
            {
                OnLogInfos(msg);
            }
        }

        private InstStack Stack;
        private enum ScriptProcessorState: int
        {
            sIDLE = 0,
            sNEXT = 1,
            sPROCESS = 2,
            sWAIT_TIMER = 3,
            sSTEP_INST = 4,
            sRETURN = 5,
            sWAIT_EXT_PROCESS = 6,
            sEND = 7
        }

        /// <summary>
        /// Only Init and Process change it. Init leaves it at sNEXT, and sEND leads to sIDLE, where
        /// Process does nothing until Init is called again.
        /// </summary>
        private ScriptProcessorState State;

        /// <summary>
        /// Set at sEND or when a step throws; IsFinished reports it.
        /// </summary>
        private bool fFinished;
        private GestProcessInst fGestProcInst;
        private String fInitialSection;

        private Instruction fTmpInst;

        private int fProcProgress;

        private Exception fFatalException;

        /// <summary>
        /// Holds the external program from its launch in sNEXT until sWAIT_EXT_PROCESS waits for it
        /// and disposes it.
        /// </summary>
        private System.Diagnostics.Process extProc;

        /// <summary>
        /// Reset when a WAIT starts; its Milliseconds is then compared against TimerDelay.
        /// </summary>
        private UniversalTimer Timer;
        /// <summary>
        /// Bit mask that FLAG instructions set and test. Init does not clear it, so bits carry over
        /// between runs on the same instance.
        /// </summary>
        private int ScriptFlag;
        /// <summary>
        /// Length of the current WAIT in milliseconds.
        /// </summary>
        private int TimerDelay;

        private void SetFinished()
        {
            fFinished = true;
        }

        private void ResetFinished()
        {
            fFinished = false;
        }

        private int ProcProgress
        {
            get
            {
                return fProcProgress;
            }
            // Events fire only on a real change, so assigning the same value twice, such as 100,
            // raises one event.
            set
            {
                if (fProcProgress != value)
                {
                    fProcProgress = value;
                    if (OnExtProcessProgress != null)
                    {
                        OnExtProcessProgress(new ScriptProcessorExtProcessInfoProgress(fProcProgress));
                    }
                }
            }
        }

        public string InitialSection { get => fInitialSection; set => fInitialSection = value; }

        public Exception FatalException
        {
            get
            {
                return fFatalException;
            }
        }

        

        public ScriptProcessor()
        {
            fFatalException = null;
            Timer = new UniversalTimer();
            Stack = new InstStack();
            State = ScriptProcessorState.sIDLE;
            fFinished = false;
            TimerDelay = 0;
            ScriptFlag = 0;
            fProcProgress = 0;
            InitialSection = String.Empty;
        }

        public ScriptProcessor(GestProcessInst gest)
            : this()
        {
            fGestProcInst = gest;
        }

        /// <summary>
        /// Dereferences fGestProcInst, so the instance must come from the constructor that takes
        /// one. The working path becomes the script's directory with a trailing backslash, the
        /// stack is reset and the given section of the script is pushed, and then the state turns
        /// to sNEXT.
        /// </summary>
        public void Init(String scriptfilename, String section)
        {
            fInitialSection = section;
            fFatalException = null;
            fGestProcInst.CurrentPath = Path.GetDirectoryName(scriptfilename) + "\\";
            ResetFinished();

            State = ScriptProcessorState.sIDLE;
            Stack.Reset();
            Stack.Call(scriptfilename, fInitialSection);
            State = ScriptProcessorState.sNEXT;
        }

        /// <summary>
        /// Each call runs a single case of the state switch and returns. A WAIT or a
        /// GestProcessInst job is therefore polled across calls, while an external program blocks
        /// inside one call. Any exception, including the script exceptions thrown here, is stored
        /// in FatalException and sets the finished flag; State is left as it was.
        /// </summary>
        public void Process()
        {
            String pattern = @",";
            String[] tmpPart = null;

            try
            {
                switch (State)
                {
                    case ScriptProcessorState.sNEXT:
                        // A null instruction means the section has nothing at the current step,
                        // and control goes to sRETURN.
                        fTmpInst = Stack.GetCurrentInstruction();
                        if (fTmpInst != null)
                        {
                            LogInfos(fTmpInst.ToString());
                            String tmpPath;
                            ProcessStartInfo tmpProcessStart;
                            String tmpProcFileName, tmpProcArgs;

                            switch (fTmpInst.InstCode)
                            {
                                case tInstruction.INST_WAIT:
                                    try
                                    {
                                        // The operand is a decimal count of milliseconds. A
                                        // non-numeric operand becomes an invalid-operand error at
                                        // CurrentStep + 1, the 1-based step.
                                        TimerDelay = Convert.ToInt32(fTmpInst.Operand);
                                        ProcProgress = 0;

                                    }
                                    catch
                                    {
                                        throw new ScriptProcessorInvalidOperandException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                    }
                                    Timer.ResetTime();
                                    State = ScriptProcessorState.sWAIT_TIMER;
                                    break;
                                case tInstruction.INST_FLAG:
                                    int tmpFlagValue;
                                    try
                                    {
                                        // The operand is parsed as hexadecimal: "0A" gives 10,
                                        // which is bits 1 and 3.
                                        tmpFlagValue = Convert.ToInt32(fTmpInst.Operand, 16);
                                    }
                                    catch
                                    {
                                        throw new ScriptProcessorInvalidOperandException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                    }
                                    switch (fTmpInst.SubInstCode)
                                    {
                                        case tSubInstruction.SUBINST_SET:
                                            ScriptFlag |= tmpFlagValue;
                                            State = ScriptProcessorState.sSTEP_INST;
                                            break;
                                        case tSubInstruction.SUBINST_CLEAR:
                                            ScriptFlag &= ~tmpFlagValue;
                                            State = ScriptProcessorState.sSTEP_INST;
                                            break;
                                        case tSubInstruction.SUBINST_ISSET:
                                            // All of the operand's bits must be set. With
                                            // ScriptFlag 0x0E and operand 0x0A, 0x0E & 0x0A equals
                                            // 0x0A and the script steps on; with ScriptFlag 0x04
                                            // it goes to sRETURN instead.
                                            if ((ScriptFlag & tmpFlagValue) == tmpFlagValue)
                                            {
                                                State = ScriptProcessorState.sSTEP_INST;
                                            }
                                            else
                                            {
                                                State = ScriptProcessorState.sRETURN;
                                            }
                                            break;
                                        case tSubInstruction.SUBINST_ISCLEAR:
                                            // None of the operand's bits may be set: 0x04 & 0x0A
                                            // is 0, so ScriptFlag 0x04 passes a test of 0x0A.
                                            if ((ScriptFlag & tmpFlagValue) == 0)
                                            {
                                                State = ScriptProcessorState.sSTEP_INST;
                                            }
                                            else
                                            {
                                                State = ScriptProcessorState.sRETURN;
                                            }
                                            break;
                                        default:
                                            State = ScriptProcessorState.sEND;
                                            throw new ScriptProcessorInvalidInstructionException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                    }
                                    break;
                                case tInstruction.INST_EXECUTE:
                                    switch (fTmpInst.SubInstCode)
                                    {
                                        // The called file is resolved relative to the current
                                        // section's file and entered at the section name the run
                                        // started with. State stays sNEXT, so the next call
                                        // fetches whatever the stack now reports as current, and
                                        // CurrentPath follows the called file's directory.
                                        case tSubInstruction.SUBINST_FILE:
                                            tmpPath = Path.GetDirectoryName(Stack.GetCurrentSection().FileName);
                                            tmpPath += "\\" + fTmpInst.Operand;
                                            Stack.Call(tmpPath, fInitialSection);
                                            fGestProcInst.CurrentPath = Path.GetDirectoryName(tmpPath) + "\\";
                                            break;
                                        case tSubInstruction.SUBINST_SECTION:
                                            // Calls another section of the same file; State again
                                            // stays sNEXT.
                                            Stack.Call(Stack.GetCurrentSection().FileName, fTmpInst.Operand);
                                            break;
                                        case tSubInstruction.SUBINST_PROCESS:
                                            tmpProcessStart = new ProcessStartInfo();

                                            tmpProcFileName = String.Empty;
                                            tmpProcArgs = String.Empty;
                                            // The operand "bin\\tool.exe,-q" gives the program
                                            // "bin\\tool.exe" and the arguments "-q". Only the
                                            // first two comma-separated parts are used, so "a,b,c"
                                            // runs a with the argument b.
                                            tmpPart = Regex.Split(fTmpInst.Operand, pattern);
                                            if (tmpPart.Length > 0)
                                            {
                                                tmpProcFileName = tmpPart[0];
                                                if (tmpPart.Length > 1)
                                                {
                                                    tmpProcArgs = tmpPart[1];
                                                }
                                            }
                                            else
                                            {
                                                throw new ScriptProcessorInvalidOperandException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                            }
                                            try
                                            {
                                                ProcProgress = 0;
                                                // The working directory is the program's relative
                                                // directory under the script directory, so
                                                // "bin\\tool.exe" runs in <script dir>\bin.
                                                tmpProcessStart.WorkingDirectory = Path.Combine(Path.GetDirectoryName(Stack.GetCurrentSection().FileName), Path.GetDirectoryName(tmpProcFileName));
                                                tmpProcessStart.FileName = Path.GetFileName(tmpProcFileName);
                                                tmpProcessStart.Arguments = tmpProcArgs;
                                                // Redirecting the streams requires UseShellExecute
                                                // off. Output and error lines are read
                                                // asynchronously and drive the progress estimate.
                                                tmpProcessStart.UseShellExecute = false;
                                                tmpProcessStart.CreateNoWindow = true;
                                                tmpProcessStart.RedirectStandardOutput = true;
                                                tmpProcessStart.RedirectStandardInput = true;
                                                tmpProcessStart.RedirectStandardError = true;

                                                extProc = new System.Diagnostics.Process();
                                                extProc.StartInfo = tmpProcessStart;
                                                extProc.OutputDataReceived += new DataReceivedEventHandler(ExtProcOutputHandler);
                                                extProc.ErrorDataReceived += new DataReceivedEventHandler(ExtProcOutputHandler);

                                                extProc.Start();
                                                // Nothing is written to the program, so its input
                                                // ends at once instead of leaving it waiting.
                                                extProc.StandardInput.Close();
                                                extProc.BeginOutputReadLine();
                                                extProc.BeginErrorReadLine();

                                            }
                                            catch
                                            {
                                                // Any failure while setting up or starting the
                                                // program is reported with the working directory and
                                                // file name joined by a backslash.
                                                throw new ScriptProcessorInvalidProcessException(tmpProcessStart.WorkingDirectory + "\\" + tmpProcessStart.FileName);
                                            }
                                            State = ScriptProcessorState.sWAIT_EXT_PROCESS;
                                            break;
                                        case tSubInstruction.SUBINST_PROGRESS:
                                            if (OnScriptProgress != null)
                                            {
                                                // The operand is read as a decimal number; a
                                                // non-numeric value throws, and the outer catch
                                                // stores that exception.
                                                OnScriptProgress(Convert.ToInt32(fTmpInst.Operand, 10));
                                            }
                                            State = ScriptProcessorState.sSTEP_INST;
                                            break;
                                        default:
                                            State = ScriptProcessorState.sEND;
                                            throw new ScriptProcessorInvalidInstructionException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                    }
                                    break;
                                default:
                                    // If GestProcessInst is not Busy right after its first Process
                                    // call, the instruction counts as invalid.
                                    fGestProcInst.Instruction = fTmpInst;
                                    fGestProcInst.Process();
                                    if (fGestProcInst.Busy)
                                    {
                                        State = ScriptProcessorState.sPROCESS;
                                    }
                                    else
                                    {
                                        throw new ScriptProcessorInvalidInstructionException(Stack.GetCurrentSection().FileName, Stack.GetCurrentSection().SectionName, Stack.GetCurrentSection().CurrentStep + 1);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            State = ScriptProcessorState.sRETURN;
                        }
                        break;
                    case ScriptProcessorState.sPROCESS:
                        fGestProcInst.Process();
                        // Polled on each call until it is no longer Busy; a failed result goes to
                        // sRETURN rather than to the next instruction.
                        if (fGestProcInst.Busy == false)
                        {
                            if (fGestProcInst.Success)
                            {
                                State = ScriptProcessorState.sSTEP_INST;
                            }
                            else
                            {
                                State = ScriptProcessorState.sRETURN;
                            }
                        }
                        break;
                    case ScriptProcessorState.sWAIT_TIMER:
                        if (Timer.Milliseconds >= TimerDelay)
                        {
                            ProcProgress = 100;
                            State = ScriptProcessorState.sSTEP_INST;
                        }
                        else
                        {
                            if (TimerDelay > 0)
                            {
                                // Example: with TimerDelay 2000 and 500 ms elapsed, progress is
                                // 100 * 500 / 2000 = 25. The check on TimerDelay keeps the
                                // division away from zero.
                                ProcProgress = (100 * Timer.Milliseconds) / TimerDelay;
                            }
                        }
                        break;
                    case ScriptProcessorState.sSTEP_INST:
                        // When the section has no further instruction, it is left through sRETURN.
                        if (Stack.StepInstruction())
                        {
                            State = ScriptProcessorState.sNEXT;
                        }
                        else
                        {
                            State = ScriptProcessorState.sRETURN;
                        }
                        break;
                    case ScriptProcessorState.sRETURN:
                        if (Stack.Ret())
                        {
                            // After a return, the working path is set back to the directory of the
                            // section that is now current.
                            fGestProcInst.CurrentPath = Path.GetDirectoryName(Stack.GetCurrentSection().FileName) + "\\";
                            State = ScriptProcessorState.sNEXT;
                        }
                        else
                        {
                            State = ScriptProcessorState.sEND;
                        }
                        break;
                    case ScriptProcessorState.sWAIT_EXT_PROCESS:
                        // Blocks the calling thread until the program exits, while its output
                        // lines move progress on the reader threads. Exit code 0 continues the
                        // section; any other code goes to sRETURN.
                        extProc.WaitForExit();
                        ProcProgress = 100;
                        if (extProc.ExitCode == 0)
                        {
                            State = ScriptProcessorState.sSTEP_INST;
                        }
                        else
                        {
                            State = ScriptProcessorState.sRETURN;
                        }
                        extProc.Dispose();
                        break;
                    case ScriptProcessorState.sEND:
                        // Finishing sets the flag and parks the machine in sIDLE.
                        SetFinished();
                        State = ScriptProcessorState.sIDLE;
                        break;
                    case ScriptProcessorState.sIDLE:
                        break;
                    default:
                        State = ScriptProcessorState.sIDLE;
                        break;
                }
            }
            catch (Exception ex)
            {
                this.fFatalException = ex;
                SetFinished();
            }
            
        }

        public bool IsFinished()
        {
            return fFinished;
        }

        private void ExtProcOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Null data, which arrives when a stream ends, and empty lines leave progress
            // unchanged.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                // Each non-empty output line closes a quarter of the remaining gap to 100 using
                // integer math: 0, 25, 43, 57... so it tends toward 100 but stays below it until
                // exit sets it to 100. This runs on the process's two reader threads, which take
                // turns through the lock.
                lock (sendingProcess)
                {
                    ProcProgress += ((100 - ProcProgress) / 4);
                }
            }
        }
    }

    /// <summary>
    /// A fault at one step of a script: its file, section and 1-based step.
    /// </summary>
    abstract class ScriptProcessorStepException : Exception
    {
        private String fFileName;
        private String fSection;
        private int fInstNum;

        public String FileName { get { return fFileName; } }
        public String Section { get { return fSection; } }
        public int InstNum { get { return fInstNum; } }

        protected ScriptProcessorStepException(String fileName, String section, int instNum)
        {
            fFileName = fileName;
            fSection = section;
            fInstNum = instNum;
        }
    }

    /// <summary>
    /// Thrown for an instruction or subcode this processor cannot handle, or for one that
    /// GestProcessInst does not take up.
    /// </summary>
    class ScriptProcessorInvalidInstructionException : ScriptProcessorStepException
    {
        public ScriptProcessorInvalidInstructionException(String fileName, String section, int instNum)
            : base(fileName, section, instNum)
        {
        }
    }

    /// <summary>
    /// Thrown when the operand of a WAIT or FLAG instruction is not a valid number.
    /// </summary>
    class ScriptProcessorInvalidOperandException : ScriptProcessorStepException
    {
        public ScriptProcessorInvalidOperandException(String fileName, String section, int instNum)
            : base(fileName, section, instNum)
        {
        }
    }

    class ScriptProcessorInvalidProcessException : Exception
    {
        private String fFileName;

        public String FileName { get { return fFileName; } }

        /// <summary>
        /// Receives the working directory and file name, joined with a backslash, at the point of
        /// failure.
        /// </summary>
        public ScriptProcessorInvalidProcessException(String fileName)
        {
            fFileName = fileName;
        }
    }
}
