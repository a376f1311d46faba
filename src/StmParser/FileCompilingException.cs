/*
 * Defines the exceptions raised while reading and checking script text, while running a script,
 * and while loading the precompiled binary form. The FileCompilingException family builds its
 * message with a common prefix, keeps the sending block when there is one, and starts with an
 * empty ExtraInfo dictionary. The classes derived from ExprParser.LoadException report a malformed
 * precompiled stream by the bad type byte or block id. Every class has a parameterless protected
 * internal constructor, and all but two also have a public constructor that formats a specific
 * message; the Init methods have empty bodies.
 */
using System;
using System.Collections.Generic;

namespace StmParser
{
    public abstract class FileCompilingException : Exception
    {
        /// <summary>
        /// This holds the sender only when it is an StmBlock; for any other sender the `as` cast
        /// leaves it null, although the sender's text still appears in the message.
        /// </summary>
        public StmBlock Sender;

        /// <summary>
        /// Each constructor of the base class replaces this with a new, empty dictionary.
        /// </summary>
        public Dictionary<string, object> ExtraInfo;

        public void ResetExtraInfo() => ExtraInfo = new Dictionary<string,object>();

        /// <summary>
        /// The prefix is joined to the text, so a sender whose ToString gives "X" and the text
        /// "label \"a\" not found" produce "Precompiling error in block X: label "a" not found". A
        /// null sender is formatted as an empty string, giving "Precompiling error in block : ...".
        /// </summary>
        public FileCompilingException(object Sender, string text, params KeyValuePair<string,object>[] d)
            : base(String.Format(@"Precompiling error in block {0}: ", Sender) + text)
        {
            ResetExtraInfo();
            this.Sender = Sender as StmBlock;
        }

        /// <summary>
        /// This constructor leaves Sender null and keeps Exception's default message.
        /// </summary>
        protected internal FileCompilingException()
        {
            ResetExtraInfo();
        }
    }

    public class UndefinedDirectiveNameException : FileCompilingException
    {
        public void InitDirectiveName() { }
        protected internal UndefinedDirectiveNameException() { InitDirectiveName(); }
        public UndefinedDirectiveNameException(object Sender, string name) : base(Sender, String.Format("unknown directive \"{0}\"", name)) { InitDirectiveName(); }
    }
    public class UndefinedOperNameException : FileCompilingException
    {
        public void InitOperName() { }
        protected internal UndefinedOperNameException() { InitOperName(); }
        public UndefinedOperNameException(object Sender, string name) : base(Sender, String.Format("unknown operator \"{0}\"", name)) { InitOperName(); }
    }
    public class RefFileNotFound : FileCompilingException
    {
        public void InitFileNotFound() { }
        protected internal RefFileNotFound() { InitFileNotFound(); }
        public RefFileNotFound(object Sender, string fname) : base(Sender, String.Format("file \"{0}\" not found", fname)) { InitFileNotFound(); }
    }
    public class InvalidLabelCharactersException : FileCompilingException
    {
        public void InitLabelCharacters() { }
        protected internal InvalidLabelCharactersException() { InitLabelCharacters(); }
        public InvalidLabelCharactersException(object Sender, string lbl, char ch) : base(Sender, String.Format("label \"{0}\" must not hold '{1}'", lbl, ch)) { InitLabelCharacters(); }
    }
    /// <summary>
    /// ExecutingContext.Push raises this at run time when the call stack outgrows its limit. The
    /// sender there is the Script, so Sender stays null and the script appears only in the message.
    /// </summary>
    public class RecursionTooBig : FileCompilingException
    {
        public void InitRecursion() { }
        protected internal RecursionTooBig() { InitRecursion(); }
        public RecursionTooBig(object Sender, int max) : base(Sender, String.Format("more than {0} nested calls", max)) { InitRecursion(); }
    }
    public class InsufficientOperParamCount : FileCompilingException
    {
        public void InitOperParamCount() { }
        protected internal InsufficientOperParamCount() { InitOperParamCount(); }
        /// <summary>
        /// par[0] is taken as the operator word, so par needs at least one element. For needed 3
        /// and par {"mov", "a"}, the message reads "mov needs 3 words, got 2".
        /// </summary>
        public InsufficientOperParamCount(object Sender, int needed, string[] par) : base(Sender, String.Format("{0} needs {1} words, got {2}", par[0], needed, par.Length)) { InitOperParamCount(); }
    }
    public class LabelNotFoundException : FileCompilingException
    {
        public void InitLabelNotFound() { }
        protected internal LabelNotFoundException() { InitLabelNotFound(); }
        public LabelNotFoundException(object Sender, string lbl) : base(Sender, String.Format("label \"{0}\" not found", lbl)) { InitLabelNotFound(); }
    }
    public class InvalidSleepLengthException : FileCompilingException
    {
        public void InitSleepLength() { }
        protected internal InvalidSleepLengthException() { InitSleepLength(); }
        public InvalidSleepLengthException(object Sender, int length) : base(Sender, String.Format("can not sleep {0} ms", length)) { InitSleepLength(); }
    }
    public class InvalidKeyCodeException : FileCompilingException
    {
        public void InitKeyCode() { }
        protected internal InvalidKeyCodeException() { InitKeyCode(); }
        /// <summary>
        /// The message states the accepted key codes as 1 through 254.
        /// </summary>
        public InvalidKeyCodeException(object Sender, int code) : base(Sender, String.Format("key code {0} is not in 1..254", code)) { InitKeyCode(); }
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
        public InvalidCompNameException(object Sender, string comp) : base(Sender, String.Format("comparison \"{0}\" is not =, < or >", comp)) { InitCompName(); }
    }
    public class InvalidUseStartPosException : FileCompilingException
    {
        public void InitUseStartPos() { }
        protected internal InvalidUseStartPosException() { InitUseStartPos(); }
    }

    /// <summary>
    /// Reports a block index read from a precompiled stream that is not below the number of blocks.
    /// For example, id 7 with 5 blocks gives "block id 7 is not below 5".
    /// </summary>
    public class InvalidStmBlIdException : ExprParser.LoadException 
    {
        public void InitStmBlId() { }
        protected internal InvalidStmBlIdException() { InitStmBlId(); }
        public InvalidStmBlIdException(int id, int count) : base(String.Format("block id {0} is not below {1}", id, count)) { InitStmBlId(); }
    }
    public class InvalidComprTException : ExprParser.LoadException 
    {
        public void InitComprT() { }
        protected internal InvalidComprTException() { InitComprT(); }
        public InvalidComprTException(byte t) : base(String.Format("invalid comparison type {0}", t)) { InitComprT(); }
    }
    public class InvalidInpTException : ExprParser.LoadException 
    {
        public void InitInpT() { }
        protected internal InvalidInpTException() { InitInpT(); }
        public InvalidInpTException(byte t) : base(String.Format("invalid input value type {0}", t)) { InitInpT(); }
    }
    public class InvalidBlRefTException : ExprParser.LoadException 
    {
        public void InitBlRefT() { }
        protected internal InvalidBlRefTException() { InitBlRefT(); }
        public InvalidBlRefTException(byte t) : base(String.Format("invalid block reference type {0}", t)) { InitBlRefT(); }
    }
    public class InvalidStmTException : ExprParser.LoadException 
    {
        public void InitStmT() { }
        protected internal InvalidStmTException() { InitStmT(); }
        public InvalidStmTException(byte t) : base(String.Format("invalid statement type {0}", t)) { InitStmT(); }
    }
    /// <summary>
    /// Both bytes appear in the message, separated by a slash, as in "invalid operator type 2/9".
    /// </summary>
    public class InvalidOperTException : ExprParser.LoadException 
    {
        public void InitOperT() { }
        protected internal InvalidOperTException() { InitOperT(); }
        public InvalidOperTException(byte a, byte b) : base(String.Format("invalid operator type {0}/{1}", a, b)) { InitOperT(); }
    }
    public class InvalidDrctTException : ExprParser.LoadException 
    {
        public void InitDrctT() { }
        protected internal InvalidDrctTException() { InitDrctT(); }
        public InvalidDrctTException(byte a, byte b) : base(String.Format("invalid directive type {0}/{1}", a, b)) { InitDrctT(); }
    }
}
