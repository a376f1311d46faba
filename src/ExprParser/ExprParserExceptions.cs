using System;
using System.Collections.Generic;

namespace ExprParser
{
    #region Parsing Excs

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
    }

    /// <summary>
    /// Вызывается если встречены два выражения, а не одно
    /// </summary>
    public class ExtraCharsException : ExprParsingException
    {
        protected internal ExtraCharsException() { }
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
    }

    /// <summary>
    /// Выражение не удалось разобрать
    /// </summary>
    public class CanNotParseException : ExprParsingException
    {
        protected internal CanNotParseException() { }
    }

    /// <summary>
    /// Вызывается при неверном использовании StrCut
    /// </summary>
    public class InvalidUseOfStrCut : ExprParsingException
    {
        protected internal InvalidUseOfStrCut() { }
    }

    /// <summary>
    /// Вызывается если встречена неверная переменная
    /// </summary>
    public class InvalidVarException : ExprParsingException
    {
        protected internal InvalidVarException() { }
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
    }

    /// <summary>
    /// Вызывается если встретился вызов функции с неподходящим числом параметров
    /// </summary>
    public class InvalidFuncParamCountException : ExprCompilingException
    {
        protected internal InvalidFuncParamCountException() { }
    }

    /// <summary>
    /// Вызывается если встретился вызов функции с неподходящим типом параметров
    /// </summary>
    public class InvalidFuncParamTypesException : ExprCompilingException
    {
        protected internal InvalidFuncParamTypesException() { }
    }

    /// <summary>
    /// Вызывается если пытаетесь вычитать строки
    /// </summary>
    public class CannotSubStringExprException : ExprCompilingException
    {
        protected internal CannotSubStringExprException() { }
    }

    /// <summary>
    /// Вызывается если пытаетесь делить строки
    /// </summary>
    public class CannotDivStringExprException : ExprCompilingException
    {
        protected internal CannotDivStringExprException() { }
    }

    /// <summary>
    /// Вызывается если пытаетесь перемножить строку на строку
    /// </summary>
    public class CannotMltALotStringsException : ExprCompilingException
    {
        protected internal CannotMltALotStringsException() { }
    }

    /// <summary>
    /// Вызывается если пытаетесь возвести строку в степень
    /// </summary>
    public class CannotPowStringException : ExprCompilingException
    {
        protected internal CannotPowStringException() { }
    }

    /// <summary>
    /// Вызывается если строка слишком большая
    /// </summary>
    public class TooBigStringException : ExprCompilingException
    {
        protected internal TooBigStringException() { }
    }

    /// <summary>
    /// Вызывается если пытаетесь умножить строку на отрицательное число
    /// </summary>
    public class CanNotMltNegStringException : ExprCompilingException
    {
        protected internal CanNotMltNegStringException() { }
    }

    /// <summary>
    /// Вызывается если функции нужно численное значение, а выдали строку
    /// </summary>
    public class ExpectedNumValueException : ExprCompilingException
    {
        protected internal ExpectedNumValueException() { }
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
    }

    #endregion

    #region Loading Excs

    /// <summary>
    /// Ошибка при загрузке exprt
    /// </summary>
    public abstract class LoadException : InnerException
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
    }

    #endregion
}
