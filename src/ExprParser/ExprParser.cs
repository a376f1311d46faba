using System;
using System.Collections.Generic;
using ExprParser_implementation______;
using System.Linq;
using System.IO;

namespace ExprParser
{
    /// <summary>
    /// Невычисляющее выражение, полученное разбором строки: арифметическое или строковое.
    /// 
    /// Гайд по написанию:
    ///     1) Числовые литералы: знаки +, -, число
    ///     2) Строковые литералы: знак ", текст строки, знак " 
    ///     3) Операции: +, -, *, /, ^; подвыражения в скобках ( ) и [ ]
    /// </summary>
    public abstract class Expr
    {
        /// <summary>
        /// A freshly constructed NumberFormatInfo is culture-independent and uses '.' as the
        /// decimal separator. Numbers therefore print the same way on every machine.
        /// </summary>
        static Expr()
        {
            nfi = new System.Globalization.NumberFormatInfo();
        }

        /// <summary>
        /// Описывает параметры вывода дабл-значений в строку внутри выражения.
        /// </summary>
        public static System.Globalization.NumberFormatInfo nfi;

        /// <summary>
        /// Конструктор по умолчанию для класса Expr. Не создавать объекты явно.
        /// </summary>
        public Expr() { }

        #region Статические члены класса

        /// <summary>
        /// Разбирает подстроку text с позиции i1 по позицию i2 (нумерация с 1) в невычисляющее выражение.
        /// </summary>
        public static Expr FromString(string text, int i1, int i2)
        {
            var cb = new CoordBuilder();
            cb.Counter = new CoordCounter(i1);
            cb.Coords = new List<ExprCoord>();
            // An empty range, where i1 > i2, is reported as an empty expression rather than
            // parsed.
            if (cb.Counter.Value > i2)
                throw new EmptyExprException(text, cb.Counter.Value);

            // Only the first character may carry a sign. A leading + is dropped and a leading -
            // marks the first operand as subtracted; both are skipped, so the operand starts one
            // position later. A leading quote jumps straight past the closing quote, so the
            // literal's content is not scanned for operators.
            switch (text[cb.Counter.Value - 1])
            {
                case '+': cb.curr.Op = ArithOp.none; cb.Counter.Value++; cb.curr.StartPos = cb.Counter.Value; break;
                case '-': cb.curr.Op = ArithOp.minus; cb.Counter.Value++; cb.curr.StartPos = cb.Counter.Value; break;
                case '"': cb.curr.Op = ArithOp.none; cb.curr.StartPos = cb.Counter.Value; cb.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, cb.Counter.Value + 1, '"') + 1; break;
                // Any other first character must be a digit, a letter, an underscore or a
                // parenthesis. Anything else, such as a leading * or ^, is rejected at this
                // position.
                default: if (PABCSystem_implementation______.PABCSystem_implementation______.IsDigit(text[cb.Counter.Value - 1]) || PABCSystem_implementation______.PABCSystem_implementation______.IsLetter(text[cb.Counter.Value - 1]) || text[cb.Counter.Value - 1] == '_' || text[cb.Counter.Value - 1] == '(' || text[cb.Counter.Value - 1] == ')') { cb.curr.Op = ArithOp.none; cb.curr.StartPos = cb.Counter.Value; } else throw new InvalidCharException(text, cb.Counter.Value); break;
            }
            var push_op = new OpAccumulator(cb.PushOperator);
            while (true)
            {
                if (cb.Counter.Value == i2 + 1)
                    break;
                if (cb.Counter.Value > i2 + 1)
                    throw new ReadingOutOfRangeException(text, cb.Counter.Value);
                switch (text[cb.Counter.Value - 1])
                {
                    // Brackets and quotes are jumped over whole, to one past the matching closing
                    // character. This keeps operators inside a subexpression or a string literal
                    // from splitting the outer expression. For example, in a*(b+c) the + is never
                    // seen at this level.
                    case '(': cb.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, cb.Counter.Value + 1, ')') + 1; break;
                    case '"': cb.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, cb.Counter.Value + 1, '"') + 1; break;
                    case '[': cb.Counter.Value = ExprParser_implementation______.ExprParser_implementation______.FindNext(text, cb.Counter.Value + 1, ']') + 1; break;
                    // Each operator found here closes the current coordinate and starts the next
                    // one through cb.PushOperator. The scan does not advance the counter itself in
                    // these cases, so the accumulator is relied on to move past the operator
                    // character.
                    case '+': push_op(ArithOp.plus); break;
                    case '-': push_op(ArithOp.minus); break;
                    case '*': push_op(ArithOp.Multiply); break;
                    case '/': push_op(ArithOp.divide); break;
                    case '^': push_op(ArithOp.pow); break;
                    default: cb.Counter.Value++; break;
                }
            }

            // The last operand always runs to i2, because no operator follows it to close it.
            cb.curr.EndPos = i2;
            cb.Coords.Add(cb.curr);
            // Several coordinates mean at least one operator, and precedence is then resolved by
            // ParseOrderedOps. A lone negated operand is wrapped as a PlusExpr with only a
            // Negative part, so -5 becomes a sum with nothing added and 5 subtracted, printed as
            // (-5).
            return (cb.Coords.Count > 1) ? ExprParser_implementation______.ExprParser_implementation______.ParseOrderedOps(text, cb.Coords) : (cb.Coords[0].Op == ArithOp.minus) ? new PlusExpr { Negative = { ExprParser_implementation______.ExprParser_implementation______.GetSimpleExpr(text, cb.Coords[0]) } } : ExprParser_implementation______.ExprParser_implementation______.GetSimpleExpr(text, cb.Coords[0]);
        }

        /// <summary>
        /// Разбирает всю строку text в невычисляющее выражение.
        /// </summary>
        public static Expr FromString(string text)
        {
            // The whole string is the range 1..Length. An empty string gives 1 > 0 and so an
            // empty-expression error.
            return FromString(text, 1, text.Length);
        }

        #endregion
    }

    /// <summary>
    /// Невычисляющий числовой литерал. Одиночный токен без подвыражений.
    /// </summary>
    public class NLiteralExpr : Expr
    {
        internal NLiteralExpr(double val) { this.val = val; }

        /// <summary>
        /// Конструктор по умолчанию для класса NLiteralExpr. Не создавать объекты явно.
        /// </summary>
        protected internal NLiteralExpr() { }

        /// <summary>
        /// Значение числового токена
        /// </summary>
        internal double val;

        /// <summary>
        /// Возвращает значение литерала в виде строки.
        /// </summary>
        public override string ToString()
        {
            return val.ToString(nfi);
        }
    }

    /// <summary>
    /// Невычисляющий строковый литерал. Одиночный токен без подвыражений.
    /// </summary>
    public class SLiteralExpr : Expr
    {
        internal SLiteralExpr(string val) { this.val = val; }

        /// <summary>
        /// Конструктор по умолчанию для класса SLiteralExpr. Не создавать объекты явно.
        /// </summary>
        protected internal SLiteralExpr() { }

        /// <summary>
        /// Значение строкового токена
        /// </summary>
        internal string val = "";

        /// <summary>
        /// Возвращает строку литерала в кавычках.
        /// </summary>
        public override string ToString()
        {
            return string.Format("\"{0}\"", val);
        }
    }

    #region Complex

    /// <summary>
    /// Комплексное невычисляющее выражение, состоящее из подвыражений, которые соединяются операторами.
    /// </summary>
    public abstract class ComplexExpr : Expr
    {
        /// <summary>
        /// Positive holds the operands combined directly and Negative holds the inverted ones. Both
        /// start as empty lists and are never null after construction.
        /// </summary>
        internal List<Expr> Positive;
        internal List<Expr> Negative;

        public ComplexExpr()
        {
            Positive = new List<Expr>();
            Negative = new List<Expr>();
        }
    }

    /// <summary>
    /// Комплексное выражение с арифметическими сложением и вычитанием в качестве разделителей подвыражений. Содержит в себе список подвыражений к сложению и к вычитанию.
    /// </summary>
    public class PlusExpr : ComplexExpr
    {
        public override string ToString()
        {
            // Added terms are joined with + and subtracted terms with -, so Positive [a, b] and
            // Negative [c] print as (a+b-c), and with no subtracted terms as (a+b).
            return string.Format(Negative.Count == 0 ? "({0})" : "({0}-{1})", PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Positive, "+"), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Negative, "-"));
        }
    }

    /// <summary>
    /// Комплексное выражение с арифметическими умножением и делением в качестве разделителей подвыражений. Содержит в себе список подвыражений к умножению и к делению
    /// </summary>
    public class MltExpr : ComplexExpr
    {
        public override string ToString()
        {
            // Factors are joined with * and divisors with /, so Positive [a, b] and Negative [c]
            // print as (a*b/c), and with no divisors as (a*b).
            return string.Format(Negative.Count == 0 ? "({0})" : "({0}/{1})", PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Positive, "*"), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Negative, "/"));
        }
    }

    /// <summary>
    /// Комплексное выражение с арифметическим возведением в степень в качестве разделителей подвыражений. Содержит в себе список подвыражений в порядке возведения в степень.
    /// </summary>
    public class PowExpr : ComplexExpr
    {
        public override string ToString()
        {
            // Positive must hold at least the base. First() throws on an empty list, and the
            // remaining elements are joined as successive exponents, so a, b, c prints as (a^b^c).
            return string.Format("({0}^{1})", Positive.First(), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(Positive.Skip(1), "^"));
        }
    }

    #endregion

    #region Function, simple

    /// <summary>
    /// Функциональное выражение с именем функции и списком подвыражений-параметров.
    /// </summary>
    public class FuncExpr : Expr
    {
        internal string name = "";
        internal Expr[] par;

        protected internal Expr ParseArgument(string a)
        {
            return Expr.FromString(a);
        }

        internal FuncExpr(string name, params string[] par)
        {
            this.name = name;
            // Each argument string is parsed fully as its own expression, so a bad argument raises
            // the same parsing errors as a top-level expression.
            this.par = PABCSystem_implementation______.PABCSystem_implementation______.ConvertAll(par, ParseArgument);
        }

        /// <summary>
        /// Конструктор по умолчанию для класса FuncExpr. Не создавать объекты явно.
        /// </summary>
        protected internal FuncExpr() { }

        public override string ToString()
        {
            return string.Format("{0}({1})", name, PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(par, ","));
        }
    }

    /// <summary>
    /// Переменная
    /// </summary>
    public class VarExpr : Expr
    {
        internal string name = "";

        internal VarExpr(string name)
        { this.name = name; }

        /// <summary>
        /// Конструктор по умолчанию для класса VarExpr. Не создавать объекты явно.
        /// </summary>
        protected internal VarExpr() { }

        public override string ToString()
        {
            return name;
        }
    }

    #endregion
    #region Optimized Expr

    /// <summary>
    /// Абстрактная основа всех оптимизированных вычисляющих выражений.
    /// </summary>
    public abstract class OptExprBase : IOptExpr
    {
        /// <summary>
        /// This is the same culture-independent format as in Expr, so the optimized forms print
        /// numbers identically to the parsed forms.
        /// </summary>
        static OptExprBase()
        {
            nfi = new System.Globalization.NumberFormatInfo();
        }

        /// <summary>
        /// Загружает выражение из бинарного потока.
        /// </summary>
        public static OptExprBase Load(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
        {
            // Every node starts with a two-byte tag: first the kind (literal, plus, multiply,
            // power, function, variable), then the variant within that kind. These pairs must stay
            // in step with what each Save writes, or saved streams stop loading.
            byte a = br.ReadByte(), b = br.ReadByte();
            switch (a)
            {
                case 1:
                    switch (b)
                    {
                        // Tag 1/1 is followed by a double and tag 1/2 by a BinaryWriter
                        // length-prefixed string. Tag 1/3, null, carries no payload.
                        case 1: return new OptNLiteralExpr(br.ReadDouble());
                        case 2: return new OptSLiteralExpr(br.ReadString());
                        case 3: return new OptNullLiteralExpr();
                        default: throw new InvalidExprTException(a, b);
                    }
                case 2:
                    switch (b)
                    {
                        // Compound nodes read their own children from the same reader. The nvn,
                        // svn and ovn arrays are passed down so that variable nodes deeper in the
                        // tree receive them.
                        case 1: return new OptNNPlusExpr(br, nvn, svn, ovn);
                        case 2: return new OptSSPlusExpr(br, nvn, svn, ovn);
                        case 3: return new OptSOPlusExpr(br, nvn, svn, ovn);
                        case 4: return new OptOPlusExpr(br, nvn, svn, ovn);
                        default: throw new InvalidExprTException(a, b);
                    }
                case 3:
                    switch (b)
                    {
                        case 1: return new OptNNMltExpr(br, nvn, svn, ovn);
                        case 2: return new OptSNMltExpr(br, nvn, svn, ovn);
                        case 3: return new OptSOMltExpr(br, nvn, svn, ovn);
                        case 4: return new OptOMltExpr(br, nvn, svn, ovn);
                        default: throw new InvalidExprTException(a, b);
                    }
                case 4:
                    switch (b)
                    {
                        case 1: return new OptNPowExpr(br, nvn, svn, ovn);
                        case 2: return new OptOPowExpr(br, nvn, svn, ovn);
                        default: throw new InvalidExprTException(a, b);
                    }
                case 5:
                    // For functions the second byte selects the function type. Because of the as
                    // cast, a loaded object that is not an OptExprBase comes back as null instead
                    // of failing here.
                    return ExprParser_implementation______.ExprParser_implementation______.LoadFunc(br, b, nvn, svn, ovn) as OptExprBase;
                case 6:
                    switch (b)
                    {
                        // Variables are bound to the array matching their result type: numbers to
                        // nvn, strings to svn, objects to ovn.
                        case 1: return new OptNVarExpr(br, nvn);
                        case 2: return new OptSVarExpr(br, svn);
                        case 3: return new OptOVarExpr(br, ovn);
                        default: throw new InvalidExprTException(a, b);
                    }
                // An unknown kind byte, or an unknown variant inside a known kind, stops loading
                // with both bytes recorded.
                default: throw new InvalidExprTException(a, b);
            }
        }

        /// <summary>
        /// Описывает параметры вывода дабл-значений в строку внутри выражения.
        /// </summary>
        protected internal static System.Globalization.NumberFormatInfo nfi;

        /// <summary>
        /// Возвращает тип результата выражения.
        /// </summary>
        public abstract Type GetResType();

        /// <summary>
        /// Возвращает результат выражения.
        /// </summary>
        public abstract object GetRes();

        /// <summary>
        /// Конструктор по умолчанию для класса OptExprBase. Не создавать объекты явно.
        /// </summary>
        public OptExprBase() { }

        /// <summary>
        /// Возвращает действия, выполняющие вычисление выражения.
        /// </summary>
        public virtual IEnumerable<System.Action> GetCalc() { return new System.Action[] { }; }

        /// <summary>
        /// Оборачивает выражение в другое, проверяющее, что его результат численный; иначе вызывается ifnot.
        /// </summary>
        public static OptExprBase AsDefinitelyNumExpr(OptExprBase o, System.Action ifnot)
        {
            // A null ifnot is passed on as a null handler rather than wrapped.
            return new OptFunc_DeflyNum(new OptExprBase[] { o }, ifnot != null ? new ActionHandler(ifnot.Invoke) : null);
        }

        /// <summary>
        /// Оборачивает выражение в другое, возвращающее его результат как строку.
        /// </summary>
        public static OptExprBase AsStrExpr(OptExprBase o)
        {
            return new OptFunc_Str(new OptExprBase[] { o });
        }

        /// <summary>
        /// Преобразует объект в double. Для null возвращает 0.
        /// </summary>
        public static double ObjToNumUnsafe(object o)
        { return (o != null) ? (double)o : 0d; }

        /// <summary>
        /// Преобразует объект в double. Для null возвращает 0, для строки падает.
        /// </summary>
        public static double ObjToNum(object o)
        {
            double res = 0d;
            if (o != null)
            {
                // Strings are caught first so that they produce the library's own compiling error.
                // Other non-double values still fail in the cast below.
                if (o is string) throw new ExpectedNumValueException(o);
                res = (double)o;
            }
            return res;
        }

        /// <summary>
        /// Преобразует объект в string. Выводит null-значение как ""
        /// </summary>
        public static string ObjToStr(object o)
        {
            var res = "";
            // null prints as an empty string and a string passes through unchanged. Anything else
            // must be a boxed double, and it is printed with nfi.
            if (o == null) res = "";
            else if (o is string) res = o as string;
            else res = ((double)o).ToString(nfi);
            return res;
        }

        internal Type GetDebugType() { return this.GetType(); }

        internal Type DebugType { get { return this.GetDebugType(); } }

        /// <summary>
        /// Возвращает имена переменных выражения.
        /// </summary>
        public virtual IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            // The base node has no variables, so it always yields an empty sequence.
            int f = 0;
            var arr = new string[f];
            for (int i = 0; i < f; i++)
                arr[i] = "";
            return arr;
        }

        /// <summary>
        /// Фиксирует переменные выражения.
        /// </summary>
        public virtual IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            // The base node has nothing to fix and returns itself. The Unfix and FinalFix
            // overloads below behave the same way.
            return this;
        }

        /// <summary>
        /// Снимает фиксацию переменных выражения.
        /// </summary>
        public virtual IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            return this;
        }

        /// <summary>
        /// Окончательно фиксирует переменные выражения.
        /// </summary>
        public virtual IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return this;
        }

        /// <summary>
        /// Раскрывает выражение
        /// </summary>
        public virtual IOptExpr Openup() { return this; }

        /// <summary>
        /// Оптимизирует выражение
        /// </summary>
        public virtual IOptExpr Optimize() { return this; }

        /// <summary>
        /// Сохраняет выражение в бинарный поток.
        /// </summary>
        public virtual void Save(BinaryWriter bw)
        {
            // Every node that may be saved must override this. Otherwise saving a tree fails at
            // the first node that does not override it.
            throw new SaveNotImplementedException(this);
        }
    }

    /// <summary>
    /// Проекция на выражения, возвращающие результаты только численнного типа.
    /// </summary>
    public abstract class OptNExprBase : OptExprBase
    {
        /// <summary>
        /// Конструктор по умолчанию для класса OptNExprBase.
        /// </summary>
        public OptNExprBase() { }

        /// <summary>
        /// Результат численнного вычисляющего выражения
        /// </summary>
        public double res;

        public override object GetRes() { return res; }

        public override Type GetResType() { return typeof(double); }
    }

    /// <summary>
    /// Проекция на выражения, возвращающие результаты только строкового типа.
    /// </summary>
    public abstract class OptSExprBase : OptExprBase
    {
        /// <summary>
        /// Конструктор по умолчанию для класса OptSExprBase.
        /// </summary>
        public OptSExprBase() { }

        /// <summary>
        /// Результат строкового вычисляющего выражения
        /// </summary>
        public string res = "";

        public override object GetRes() { return res; }

        public override Type GetResType() { return typeof(string); }
    }

    /// <summary>
    /// Проекция на выражения, возвращающие результаты только объектного типа.
    /// </summary>
    public abstract class OptOExprBase : OptExprBase
    {
        /// <summary>
        /// Конструктор по умолчанию для класса OptOExprBase.
        /// </summary>
        public OptOExprBase() { }

        /// <summary>
        /// Результат объектного вычисляющего выражения
        /// </summary>
        public object res;

        public override object GetRes() { return res; }

        public override Type GetResType() { return typeof(object); }
    }

    /// <summary>
    /// Оптимизированное выражение, представляющее из себя числовой литерал.
    /// </summary>
    public class OptNLiteralExpr : OptNExprBase, IOptLiteralExpr
    {
        /// <summary>
        /// The literal is stored straight in res, so GetRes has nothing left to compute.
        /// </summary>
        public OptNLiteralExpr(double val) : base() { res = val; }

        /// <summary>
        /// Конструктор по умолчанию для класса OptNLiteralExpr. Не создавать объекты явно.
        /// </summary>
        protected internal OptNLiteralExpr() : base() { }

        /// <summary>
        /// Сохраняет выражение в бинарный поток.
        /// </summary>
        public override void Save(System.IO.BinaryWriter bw)
        {
            // Tag 1/1 is followed by the double value, which matches the first case in Load.
            bw.Write((byte)1);
            bw.Write((byte)1);
            bw.Write(res);
        }

        public override string ToString()
        {
            return this.res.ToString(nfi);
        }
    }

    /// <summary>
    /// Оптимизированное выражение, представляющее из себя строковый литерал.
    /// </summary>
    public class OptSLiteralExpr : OptSExprBase, IOptLiteralExpr
    {
        public OptSLiteralExpr(string val) : base() { res = val; }

        /// <summary>
        /// Конструктор по умолчанию для класса OptSLiteralExpr. Не создавать объекты явно.
        /// </summary>
        protected internal OptSLiteralExpr() : base() { }

        /// <summary>
        /// Сохраняет выражение в бинарный поток.
        /// </summary>
        public override void Save(System.IO.BinaryWriter bw)
        {
            // Tag 1/2 is followed by the string, length-prefixed by BinaryWriter.
            bw.Write((byte)1);
            bw.Write((byte)2);
            bw.Write(res);
        }

        public override string ToString()
        {
            // Strings of 100 characters or more show only their first 100 characters and the full
            // length. A 150-character string prints as "<first 100>..."[150]. A string of exactly
            // 100 characters also takes this form.
            return this.res.Length >= 100 ? string.Format("\"{0}...\"[{1}]", this.res.Substring(0, 100), this.res.Length) : string.Format("\"{0}\"", this.res);
        }
    }

    /// <summary>
    /// Оптимизированное выражение, представляющее из себя объектный литерал, к примеру NULL.
    /// </summary>
    public class OptNullLiteralExpr : OptOExprBase, IOptLiteralExpr
    {
        public OptNullLiteralExpr() : base() { res = null; }

        /// <summary>
        /// Сохраняет выражение в бинарный поток.
        /// </summary>
        public override void Save(System.IO.BinaryWriter bw)
        {
            // Tag 1/3 has no payload, because the value is always null.
            bw.Write((byte)1);
            bw.Write((byte)3);
        }

        public override string ToString()
        {
            return "null";
        }
    }
    #endregion
    #region Efficiently

    #region Efficiently API

    /// <summary>
    /// Структура для получения имен через GetVarNames
    /// </summary>
    public class VarNameSet
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        /// <summary>
        /// The arrays are stored as given and are not copied. Later changes to them are seen
        /// through this object.
        /// </summary>
        public VarNameSet(string[] _nn, string[] _ns, string[] _no)
        { NumNames = _nn; StrNames = _ns; ObjNames = _no; }

        protected internal VarNameSet() { }

        /// <summary>
        /// Both methods forward to GetVarNames with the stored arrays and give the same result.
        /// </summary>
        public IEnumerable<string> GetNumExprVarNames(OptNExprBase a)
        { return a.GetVarNames(NumNames, StrNames, ObjNames); }

        public IEnumerable<string> GetNumExprVarNamesCopy(OptNExprBase a)
        { return a.GetVarNames(NumNames, StrNames, ObjNames); }
    }

    /// <summary>
    /// Структура для использования в контексте FixVarExprs
    /// </summary>
    public class FixVarExprsApplier
    {
        public double[] NumValues;
        public string[] StrValues;
        public object[] ObjValues;
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        /// <summary>
        /// All six arrays are kept by reference, and FixExpr passes them to FixVarExprs in the same
        /// order.
        /// </summary>
        public FixVarExprsApplier(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        { NumValues = _sn; StrValues = _ss; ObjValues = _so; NumNames = _nn; StrNames = _ns; ObjNames = _no; }

        protected internal FixVarExprsApplier() { }

        public IOptExpr FixExpr(IOptExpr a)
        { return a.FixVarExprs(NumValues, StrValues, ObjValues, NumNames, StrNames, ObjNames); }
    }

    /// <summary>
    /// Структура для пользования в контексте UnFixVarExprs
    /// </summary>
    public class UnFixVarExprsApplier
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        /// <summary>
        /// The arrays are kept by reference and passed unchanged to UnFixVarExprs.
        /// </summary>
        public UnFixVarExprsApplier(string[] _nn, string[] _ns, string[] _no)
        { NumNames = _nn; StrNames = _ns; ObjNames = _no; }

        protected internal UnFixVarExprsApplier() { }

        public IOptExpr UnFixExpr(IOptExpr a)
        { return a.UnFixVarExprs(NumNames, StrNames, ObjNames); }
    }

    /// <summary>
    /// Структура для использования в контексте FinalFixVarExprs
    /// </summary>
    public class FinalFixVarExprsApplier
    {
        public double[] NumValues;
        public string[] StrValues;
        public object[] ObjValues;
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        /// <summary>
        /// The arrays are kept by reference and passed unchanged to FinalFixVarExprs.
        /// </summary>
        public FinalFixVarExprsApplier(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        { NumValues = _sn; StrValues = _ss; ObjValues = _so; NumNames = _nn; StrNames = _ns; ObjNames = _no; }

        protected internal FinalFixVarExprsApplier() { }

        public IOptExpr FinalFixExpr(IOptExpr a)
        { return a.FinalFixVarExprs(NumValues, StrValues, ObjValues, NumNames, StrNames, ObjNames); }
    }
    #endregion
    #endregion
}
