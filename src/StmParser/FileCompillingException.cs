using System;
using System.Collections.Generic;

namespace StmParser
{
    /// <summary>
    /// This is the base for errors raised while script files are read or prepared. The message
    /// names the block given as Sender.
    /// </summary>
    public abstract class FileCompilingException : Exception
    {
        public StmBlock Sender;

        /// <summary>
        /// This is a dictionary for extra error details. It is replaced with an empty one in every
        /// constructor.
        /// </summary>
        public Dictionary<string, object> ExtraInfo;

        public void ResetExtraInfo() => ExtraInfo = new Dictionary<string,object>();

        /// <summary>
        /// The values passed in d are not stored in ExtraInfo, which stays empty.
        /// </summary>
        public FileCompilingException(object Sender, string text, params KeyValuePair<string,object>[] d)
            : base(String.Format(@"Precompiling error in block {0}: ", Sender) + text)
        {
            ResetExtraInfo();
            Source = Source;
        }

        protected internal FileCompilingException()
        {
            ResetExtraInfo();
        }
    }

    public class UndefinedDirectiveNameException : FileCompilingException
    {
        public void InitDirectiveName() { }
        protected internal UndefinedDirectiveNameException() { InitDirectiveName(); }
    }
    public class UndefinedOperNameException : FileCompilingException
    {
        public void InitOperName() { }
        protected internal UndefinedOperNameException() { InitOperName(); }
    }
    public class RefFileNotFound : FileCompilingException
    {
        public void InitFileNotFound() { }
        protected internal RefFileNotFound() { InitFileNotFound(); }
    }
    public class InvalidLabelCharactersException : FileCompilingException
    {
        public void InitLabelCharacters() { }
        protected internal InvalidLabelCharactersException() { InitLabelCharacters(); }
    }
    public class RecursionTooBig : FileCompilingException
    {
        public void InitRecursion() { }
        protected internal RecursionTooBig() { InitRecursion(); }
    }
    public class InsufficientOperParamCount : FileCompilingException
    {
        public void InitOperParamCount() { }
        protected internal InsufficientOperParamCount() { InitOperParamCount(); }
    }
    public class LabelNotFoundException : FileCompilingException
    {
        public void InitLabelNotFound() { }
        protected internal LabelNotFoundException() { InitLabelNotFound(); }
    }
    public class InvalidSleepLengthException : FileCompilingException
    {
        public void InitSleepLength() { }
        protected internal InvalidSleepLengthException() { InitSleepLength(); }
    }
    public class InvalidKeyCodeException : FileCompilingException
    {
        public void InitKeyCode() { }
        protected internal InvalidKeyCodeException() { InitKeyCode(); }
    }
    public class InvalidMouseKeyCodeException : FileCompilingException
    {
        public void InitMouseKeyCode() { }
        protected internal InvalidMouseKeyCodeException() { InitMouseKeyCode(); }
    }
    public class InvalidCompNameException : FileCompilingException
    {
        public void InitCompName() { }
        protected internal InvalidCompNameException() { InitCompName(); }
    }
    public class InvalidUseStartPosException : FileCompilingException
    {
        public void InitUseStartPos() { }
        protected internal InvalidUseStartPosException() { InitUseStartPos(); }
    }

    /// <summary>
    /// These errors come from ExprParser.LoadException rather than FileCompilingException, because
    /// they are raised while a precompiled binary script is being read.
    /// </summary>
    public class InvalidStmBlIdException : ExprParser.LoadException 
    {
        public void InitStmBlId() { }
        protected internal InvalidStmBlIdException() { InitStmBlId(); }
    }
    public class InvalidComprTException : ExprParser.LoadException 
    {
        public void InitComprT() { }
        protected internal InvalidComprTException() { InitComprT(); }
    }
    public class InvalidInpTException : ExprParser.LoadException 
    {
        public void InitInpT() { }
        protected internal InvalidInpTException() { InitInpT(); }
    }
    public class InvalidBlRefTException : ExprParser.LoadException 
    {
        public void InitBlRefT() { }
        protected internal InvalidBlRefTException() { InitBlRefT(); }
    }
    public class InvalidStmTException : ExprParser.LoadException 
    {
        public void InitStmT() { }
        protected internal InvalidStmTException() { InitStmT(); }
    }
    public class InvalidOperTException : ExprParser.LoadException 
    {
        public void InitOperT() { }
        protected internal InvalidOperTException() { InitOperT(); }
    }
    public class InvalidDrctTException : ExprParser.LoadException 
    {
        public void InitDrctT() { }
        protected internal InvalidDrctTException() { InitDrctT(); }
    }
}
