/*
 * Maps exceptions raised during an update to user-facing text taken from the application's
 * resource strings. GetMessage is the only public entry, and it delegates to GetDefineMessage,
 * which tests the exception against a fixed sequence of types. Each test also matches subclasses,
 * so the first test the exception passes decides the text. Types that carry a file name, section
 * or instruction text use the resource ending in 2, formatted with those values, when that text is
 * not empty, and the resource ending in 1 otherwise. An exception that no test matches is retried
 * through its InnerException, and an empty string is returned when the chain ends without a match.
 */
using System;
using ixsaTra.Process;
using ixsaTra.Properties;

namespace ixsaTra.Main
{
    public static class UpdaterException
    {
        /// <summary>
        /// Each branch returns at once, so at most one resource is chosen for each level of the
        /// exception chain.
        /// </summary>
        private static String GetDefineMessage(Exception ex)
        {
            if (ex is ScriptProcessorInvalidInstructionException)
            {
                ScriptProcessorInvalidInstructionException e = ex as ScriptProcessorInvalidInstructionException;
                // A null FileName is not equal to String.Empty, so it takes the formatted branch,
                // where String.Format renders the null argument as empty text.
                if (e.FileName != String.Empty)
                    return String.Format(Resources.InvalidInstructionNumExceptionMsg2, e.FileName,
                        e.Section, e.InstNum);

                // Used when the exception was built without a file name, so no location can be
                // shown.
                return Resources.InvalidInstructionNumExceptionMsg1;
            }
            // Operand errors carry the same file, section and instruction number as invalid
            // instructions, and format them in the same argument order.
            if (ex is ScriptProcessorInvalidOperandException)
            {
                ScriptProcessorInvalidOperandException e = ex as ScriptProcessorInvalidOperandException;

                if (e.FileName != String.Empty)
                    return String.Format(Resources.InvalidOperandNumExceptionMsg2, e.FileName,
                        e.Section, e.InstNum);

                return Resources.InvalidOperandNumExceptionMsg1;
            }
            if (ex is ScriptProcessorInvalidProcessException)
            {
                ScriptProcessorInvalidProcessException e = ex as ScriptProcessorInvalidProcessException;

                // Process errors carry only a file name, so only one argument is formatted.
                if (e.FileName != String.Empty)
                    return String.Format(Resources.InvalidProcessExceptionMsg2, e.FileName);

                return Resources.InvalidProcessExceptionMsg1;
            }
            if (ex is InstStackSectionException)
            {
                InstStackSectionException e = ex as InstStackSectionException;

                // Unlike the other formatted messages, this one passes the section as argument 0
                // and the file name as argument 1.
                if (e.FileName != String.Empty)
                    return String.Format(Resources.LoadInstructionSectionExceptionMsg2, e.Section, e.FileName);

                return Resources.LoadInstructionSectionExceptionMsg1;
            }
            if (ex is InstructionFileLoadException)
            {
                InstructionFileLoadException e = ex as InstructionFileLoadException;

                if (e.Filename != String.Empty)
                    return String.Format(Resources.LoadInstructionFileExceptionMsg2, e.Filename);

                return Resources.LoadInstructionFileExceptionMsg1;
            }
            if (ex is InstructionInvalidException)
            {
                InstructionInvalidException e = ex as InstructionInvalidException;

                // Here the check is on the instruction text rather than on a file name.
                if (e.Instruction != String.Empty)
                    return String.Format(Resources.InvalidInstructionExceptionMsg2, e.Instruction);

                return Resources.InvalidInstructionExceptionMsg1;
            }
            if (ex is DeviceLoadException)
            {
                DeviceLoadException e = ex as DeviceLoadException;

                if (e.FileName != String.Empty)
                    return String.Format(Resources.LoadDeviceFileExceptionMsg2, e.FileName);

                return Resources.LoadDeviceFileExceptionMsg1;
            }
            if (ex is GestProgFileLoadException)
            {
                GestProgFileLoadException e = ex as GestProgFileLoadException;

                if (e.Filename != String.Empty)
                    return String.Format(Resources.LoadFileExceptionMsg2, e.Filename);

                return Resources.LoadFileExceptionMsg1;
            }
            // Types tested without a block carry no extra data into the message, so their single
            // resource text is returned as is.
            if (ex is GestProgTransmitionException)
                return Resources.TransmitionExceptionMsg1;
            if (ex is GestProgMappingException)
            {
                GestProgMappingException e = ex as GestProgMappingException;

                if (e.Filename != String.Empty)
                    return String.Format(Resources.MappingExceptionMsg2, e.Filename);

                return Resources.MappingExceptionMsg1;
            }
            if (ex is GestProgErasingException)
                return Resources.ErasingExceptionMsg1;
            if (ex is GestProgInvalidResponseException)
                return Resources.InvalidResponseExceptionMsg1;
            if (ex is GestProgFileEmptyException)
            {
                GestProgFileEmptyException e = ex as GestProgFileEmptyException;

                if (e.Filename != String.Empty)
                    return String.Format(Resources.FileEmptyExceptionMsg2, e.Filename);

                return Resources.FileEmptyExceptionMsg1;
            }
            if (ex is GestProgProgramException)
                return Resources.ProgramExceptionMsg1;

            if (ex is GestProgUnknownResponseException)
                return Resources.UnknownResponseExceptionMsg1;
            if (ex is GestProgRevisionErrorException)
                return Resources.RevisionErrorExceptionMsg1;
            if (ex is GestProgChecksumErrorException)
            {
                GestProgChecksumErrorException e = ex as GestProgChecksumErrorException;

                if (e.Filename != String.Empty)
                    return String.Format(Resources.ChecksumErrorExceptionMsg2, e.Filename);

                return Resources.ChecksumErrorExceptionMsg1;
            }
            if (ex is GestProgUpdateFailureErrorException)
                return Resources.UpdateFailureErrorExceptionMsg1;
            if (ex is GestProgInvalidInstructionErrorException)
            {
                GestProgInvalidInstructionErrorException e = ex as GestProgInvalidInstructionErrorException;

                if (e.InstructionStr != String.Empty)
                    return String.Format(Resources.InvalidInstructionErrorExceptionMsg2, e.InstructionStr);

                return Resources.InvalidInstructionErrorExceptionMsg1;
            }
            if (ex is GestProgNoNodeErrorException)
                return Resources.NoNodeErrorExceptionMsg1;
            if (ex is GestProgNodeErrorException)
                return Resources.NoNodeErrorExceptionMsg1;
            if (ex is GestProgNotSupportedDeviceException)
                return Resources.NotSupportedDeviceExceptionMsg1;

            if (ex is GestProgSetDeviceNotAllowedException)
                return Resources.SetDeviceNotAllowedException1;
            if (ex is GestProgInvalidIDException)
                return Resources.InvalidIDExceptionMsg1;
            if (ex is GestProgBlackListedIDException)
                return Resources.BlackListedIDExceptionMsg1;

            if (ex is GestProgInvalidBootMiniCRCException)
                return Resources.InvalidBootMiniCRCExceptionMsg1;

            if (ex is GestProgInvalidComInterfaceException)
                return Resources.InvalidComInterfaceExceptionMsg1;

            if (ex is GestProgBootLoaderFlashWriteErrorException)
                return Resources.BootLoaderFlashWriteErrorExceptionMsg1;

            if (ex is GestProgBootLoaderGoException)
            {
                GestProgBootLoaderGoException e = ex as GestProgBootLoaderGoException;
                // The only formatted message without a fallback: Address is passed as argument 0
                // of the resource in every case.
                return String.Format(Resources.BootLoaderGoExceptionMsg1, e.Address);
            }

            if (ex is GestProgBootLoaderTimeoutException)
                return Resources.BootLoaderTimeoutExceptionMsg1;

            if (ex is GestProgBootCmdTimeoutException)
                return Resources.BootCmdTimeoutExceptionMsg1;

            if (ex is GestProgNoDevCallBackException)
                return Resources.BootCmdNoDevCallBackExceptionMsg1;

            if (ex is VersionInfoLoadException)
            {
                VersionInfoLoadException e = ex as VersionInfoLoadException;

                if (e.FileName != String.Empty)
                    return String.Format(Resources.LoadVersionFileExceptionMsg2, e.FileName);

                return Resources.LoadVersionFileExceptionMsg1;
            }

            // The recursion through GetMessage walks the inner chain one level per call. For
            // example, an unrecognised wrapper around a DeviceLoadException built with "dev.xml"
            // yields LoadDeviceFileExceptionMsg2 formatted with "dev.xml".
            if (ex.InnerException != null)
                return GetMessage(ex.InnerException);

            // Not recognised: an empty string, so the caller can try its own table.
            return String.Empty;
        }

        /// <summary>
        /// An empty return means none of the known types appears anywhere in the exception's inner
        /// chain, so callers must check for it before showing the text.
        /// </summary>
        public static String GetMessage(System.Exception ex)
        {
            return GetDefineMessage(ex);
        }


    }
}
