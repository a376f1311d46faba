using System;
using System.Collections.Generic;

namespace ExprParser
{
    #region Parsing Excs

    /// <summary>
    /// Ошибка при разборе выражения.
    /// </summary>
    public abstract class ExprParsingException : Exception
    {
        public ExprParsingException(string text)
            : base("Parsing exception: " + text) { }

        protected internal ExprParsingException() { }
    }

    /// <summary>
    /// Вызывается если разбор вышел за границы выражения
    /// </summary>
    public class ReadingOutOfRangeException : ExprParsingException
    {
        public ReadingOutOfRangeException(string text, int pos)
            : base(string.Format("reading past the end at position {0} in \"{1}\"", pos, text)) { }
    }

    /// <summary>
    /// Вызывается если не найден парный символ (закрывающая скобка или кавычка)
    /// </summary>
    public class CorrespondingCharNotFoundException : ExprParsingException
    {
        /// <summary>
        /// This is reported when a bracket or quote has no matching closing character within the
        /// expression's range.
        /// </summary>
        protected internal CorrespondingCharNotFoundException() { }
        public CorrespondingCharNotFoundException(string text, char ch, int from)
            : base(string.Format("no closing '{0}' found from position {1} in \"{2}\"", ch, from, text)) { }
    }

    /// <summary>
    /// Вызывается если встречен неподходящий символ
    /// </summary>
    public class InvalidCharException : ExprParsingException
    {
        /// <summary>
        /// This is raised by Expr.FromString when the first character of an operand cannot start
        /// one.
        /// </summary>
        protected internal InvalidCharException() { }
        public InvalidCharException(string text, int pos)
            : base(string.Format("invalid character '{0}' at position {1} in \"{2}\"", text[pos - 1], pos, text)) { }
    }

    /// <summary>
    /// Вызывается если встречены два выражения, а не одно
    /// </summary>
    public class ExtraCharsException : ExprParsingException
    {
        protected internal ExtraCharsException() { }
        public ExtraCharsException(string text, int i1, int i2, int pos)
            : base(string.Format("extra characters after position {0} in \"{1}\" (part {2}..{3})", pos, text, i1, i2)) { }
    }

    /// <summary>
    /// Встречена пустая строка
    /// </summary>
    public class EmptyExprException : ExprParsingException
    {
        /// <summary>
        /// This is raised when the range to parse is empty, including the whole of an empty string.
        /// </summary>
        protected internal EmptyExprException() { }
        public EmptyExprException(string text, int pos)
            : base(string.Format("empty expression at position {0} in \"{1}\"", pos, text)) { }
    }

    /// <summary>
    /// Выражение не удалось разобрать
    /// </summary>
    public class CanNotParseException : ExprParsingException
    {
        protected internal CanNotParseException() { }
        public CanNotParseException(string text)
            : base(string.Format("can not parse \"{0}\"", text)) { }
    }

    /// <summary>
    /// Вызывается при неверном использовании StrCut
    /// </summary>
    public class InvalidUseOfStrCut : ExprParsingException
    {
        protected internal InvalidUseOfStrCut() { }
        public InvalidUseOfStrCut(string text)
            : base(string.Format("a cut needs [from..to] in \"{0}\"", text)) { }
    }

    /// <summary>
    /// Вызывается если встречена неверная переменная
    /// </summary>
    public class InvalidVarException : ExprParsingException
    {
        protected internal InvalidVarException() { }
        public InvalidVarException(string name, string why)
            : base(string.Format("invalid variable \"{0}\": {1}", name, why)) { }
    }

    #endregion

    #region Compiling Excs

    /// <summary>
    /// Ошибка при компиляции выражения.
    /// </summary>
    public abstract class ExprCompilingException : Exception
    {
        /// <summary>
        /// Кто отправитель
        /// </summary>
        public object Sender;

        /// <summary>
        /// Дополнительная информация о результатах
        /// </summary>
        public Dictionary<string, object> ExtraInfo = new Dictionary<string, object>();

        public ExprCompilingException(object Sender, string text, params KeyValuePair<string, object>[] d)
            : base(string.Format("Compiling exception in [> {0} <]: ", Sender) + text)
        {
            this.Sender = Sender;
            // The keys go into a Dictionary, so a duplicate key among the extra pairs throws
            // ArgumentException while the exception itself is being built.
            foreach (var a in d) ExtraInfo.Add(a.Key, a.Value);
        }

        /// <summary>
        /// The parameterless constructor is only reachable from this assembly or from derived
        /// types. It leaves Sender null and ExtraInfo empty.
        /// </summary>
        protected internal ExprCompilingException() { }
    }

    /// <summary>
    /// Вызывается если встретилось неизвестное имя функции
    /// </summary>
    public class UnknownFunctionNameException : ExprCompilingException
    {
        /// <summary>
        /// This is reported when a function name cannot be resolved while compiling.
        /// </summary>
        protected internal UnknownFunctionNameException() { }
        public UnknownFunctionNameException(object Sender, string name)
            : base(Sender, string.Format("unknown function \"{0}\"", name)) { }
    }

    /// <summary>
    /// Вызывается если встретился вызов функции с неподходящим числом параметров
    /// </summary>
    public class InvalidFuncParamCountException : ExprCompilingException
    {
        protected internal InvalidFuncParamCountException() { }
        public InvalidFuncParamCountException(object Sender, string name, int expected, int got)
            : base(Sender, string.Format("function {0} takes {1} parameter(s), got {2}", name, expected, got)) { }
    }

    /// <summary>
    /// Вызывается если встретился вызов функции с неподходящим типом параметров
    /// </summary>
    public class InvalidFuncParamTypesException : ExprCompilingException
    {
        protected internal InvalidFuncParamTypesException() { }
        public InvalidFuncParamTypesException(object Sender, string name, int index, Type expected, Type got)
            : base(Sender, string.Format("parameter {0} of function {1} must be {2}, got {3}", index, name, expected, got?.ToString() ?? "null")) { }
    }

    /// <summary>
    /// Вызывается если пытаетесь вычитать строки
    /// </summary>
    public class CannotSubStringExprException : ExprCompilingException
    {
        protected internal CannotSubStringExprException() { }
        public CannotSubStringExprException(object Sender, IEnumerable<OptExprBase> negative)
            : base(Sender, string.Format("can not subtract strings: {0}", negative == null ? "" : string.Join(", ", negative))) { }
    }

    /// <summary>
    /// Вызывается если пытаетесь делить строки
    /// </summary>
    public class CannotDivStringExprException : ExprCompilingException
    {
        protected internal CannotDivStringExprException() { }
        public CannotDivStringExprException(object Sender, IEnumerable<OptExprBase> positive, IEnumerable<OptExprBase> negative)
            : base(Sender, string.Format("can not divide strings: {0} / {1}", positive == null ? "" : string.Join(", ", positive), negative == null ? "" : string.Join(", ", negative))) { }
    }

    /// <summary>
    /// Вызывается если пытаетесь перемножить строку на строку
    /// </summary>
    public class CannotMltALotStringsException : ExprCompilingException
    {
        protected internal CannotMltALotStringsException() { }
        public CannotMltALotStringsException(object Sender, params object[] strings)
            : base(Sender, string.Format("can not multiply a string by a string: {0}", strings == null ? "" : string.Join(", ", strings))) { }
    }

    /// <summary>
    /// Вызывается если пытаетесь возвести строку в степень
    /// </summary>
    public class CannotPowStringException : ExprCompilingException
    {
        protected internal CannotPowStringException() { }
        public CannotPowStringException(object Sender)
            : base(Sender, "can not raise a string to a power") { }
    }

    /// <summary>
    /// Вызывается если строка слишком большая
    /// </summary>
    public class TooBigStringException : ExprCompilingException
    {
        protected internal TooBigStringException() { }
        public TooBigStringException(object Sender, System.Numerics.BigInteger length)
            : base(Sender, string.Format("string of length {0} is too big", length)) { }
    }

    /// <summary>
    /// Вызывается если пытаетесь умножить строку на отрицательное число
    /// </summary>
    public class CanNotMltNegStringException : ExprCompilingException
    {
        protected internal CanNotMltNegStringException() { }
        public CanNotMltNegStringException(object Sender, System.Numerics.BigInteger count)
            : base(Sender, string.Format("can not repeat a string {0} times", count)) { }
    }

    /// <summary>
    /// Вызывается если функции нужно численное значение, а выдали строку
    /// </summary>
    public class ExpectedNumValueException : ExprCompilingException
    {
        protected internal ExpectedNumValueException() { }
        public ExpectedNumValueException(object Sender)
            : base(Sender, "expected a number, got a string") { }
    }

    /// <summary>
    /// Вызывается если почему-то нельзя перевести дабл в инт
    /// </summary>
    public class CannotConvertToIntException : ExprCompilingException
    {
        /// <summary>
        /// This is reported when a double cannot be used where an integer is required.
        /// </summary>
        protected internal CannotConvertToIntException() { }
        public CannotConvertToIntException(object Sender, double value)
            : base(Sender, string.Format("can not convert {0} to an integer", value.ToString(System.Globalization.CultureInfo.InvariantCulture))) { }

        public CannotConvertToIntException(object Sender, System.Numerics.BigInteger value)
            : base(Sender, string.Format("can not convert {0} to an integer", value)) { }
    }

    /// <summary>
    /// Вызывается при попытке взять подстроку строки за её границами
    /// </summary>
    public class CutOutOfRangeException : ExprCompilingException
    {
        /// <summary>
        /// This is reported when a substring would start or end outside the source string.
        /// </summary>
        protected internal CutOutOfRangeException() { }
        public CutOutOfRangeException(object Sender, string text, System.Numerics.BigInteger from, System.Numerics.BigInteger to)
            : base(Sender, string.Format("cut {0}..{1} is out of range of \"{2}\" (length {3})", from, to, text, text.Length)) { }
    }

    /// <summary>
    /// Вызывается если узел не умеет сохраняться
    /// </summary>
    public class SaveNotImplementedException : ExprCompilingException
    {
        public SaveNotImplementedException(object Sender)
            : base(Sender, string.Format("{0} can not be saved", Sender?.GetType())) { }
    }

    /// <summary>
    /// Вызывается если в степени встретилось деление
    /// </summary>
    public class UnexpectedNegativePow : ExprCompilingException
    {
        public UnexpectedNegativePow(PowExpr e)
            : base(e, "a power can not hold divided parts") { }
    }

    /// <summary>
    /// Вызывается если встретилось выражение неизвестного типа
    /// </summary>
    public class UnexpectedExprTypeException : ExprCompilingException
    {
        public UnexpectedExprTypeException(Expr e, Type t)
            : base(e, string.Format("unexpected expression type {0}", t?.ToString() ?? "null")) { }
    }

    #endregion

    #region Loading Excs

    /// <summary>
    /// Ошибка при загрузке exprt
    /// </summary>
    public abstract class LoadException : ExprCompilingException
    {
        public LoadException(string text, params KeyValuePair<string, object>[] d)
            : base(null, string.Format("LoadException: {0}", text), d) { }

        /// <summary>
        /// This constructor is reachable only inside the assembly or from subclasses. The same
        /// holds for every parameterless constructor in this file.
        /// </summary>
        protected internal LoadException() { }
    }

    /// <summary>
    /// Вызывается если при чтении exprt мы встретили неподходящий символ
    /// </summary>
    public class InvalidExprTException : LoadException
    {
        /// <summary>
        /// This is raised by OptExprBase.Load when the kind byte, or the variant byte inside a
        /// known kind, is not recognised. Both bytes are passed along.
        /// </summary>
        protected internal InvalidExprTException() { }
        public InvalidExprTException(byte a, byte b)
            : base(string.Format("invalid expression type {0}/{1}", a, b)) { }
    }

    /// <summary>
    /// Вызывается если при чтении exprt мы встретили неподходящий функтип
    /// </summary>
    public class InvalidFuncTException : LoadException
    {
        /// <summary>
        /// This is reported for an unknown function-type byte, which is the second byte after the
        /// function kind tag.
        /// </summary>
        protected internal InvalidFuncTException() { }
        public InvalidFuncTException(byte t)
            : base(string.Format("invalid function type {0}", t)) { }
    }

    #endregion
}
