/*
 * Models a product whose operands are not fixed to numbers or strings, kept as a list of factors
 * to multiply by and a list to divide by. Variable fixing and opening-up are pushed down to every
 * factor through one in-place rewriter. Openup splices nested products into this one. Optimize
 * reduces the node to a string-repetition node, an all-numeric product node, or a product with its
 * numeric literals folded into one constant. Calc evaluates it at run time, giving a repeated
 * string when a factor yields a string and a double otherwise. Save and the reading constructor
 * share a count-then-children layout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using PABCSystem_implementation______;
using System.IO;

namespace ExprParser
{
    public class OptOMltExpr : OptOExprBase, IOptMltExpr
    {
        /// <summary>
        /// Positive holds the factors that are multiplied and Negative the factors that divide, so
        /// Positive [a, b] with Negative [c] means a*b/c.
        /// </summary>
        public List<OptExprBase> Positive;
        public List<OptExprBase> Negative;
        
        /// <summary>
        /// Replaces both lists with new empty ones rather than clearing them, so a list obtained
        /// earlier through GetPositive or GetNegative keeps its contents.
        /// </summary>
        public void ResetLists() { Positive = new List<OptExprBase>(); Negative = new List<OptExprBase>(); }
        
        /// <summary>
        /// Reads a positive count and that many factors, then a negative count and its factors, in
        /// the order Save writes them after its two leading bytes; nvn, svn and ovn are handed to
        /// each Load call.
        /// </summary>
        public OptOMltExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn) : this()
        {
            var posCount = br.ReadInt32();
            // The loop runs from 1 to the count, so a count of zero or less reads no factors.
            for (int i=1;i<=posCount;i++)
            Positive.Add(Load(br,nvn,svn,ovn));
            var negCount = br.ReadInt32();
            for (int i=1;i<=negCount;i++)
            Negative.Add(Load(br,nvn,svn,ovn));
        }
        
        /// <summary>
        /// Starts with empty lists, which Openup and Optimize rely on when they build a fresh node
        /// and add factors to it.
        /// </summary>
        protected internal OptOMltExpr() { Positive = new List<OptExprBase>(); Negative = new List<OptExprBase>(); }
        
        public bool AnyNegative() => Negative.Any();
        
        /// <summary>
        /// Both getters return the live lists, which Openup reads to splice a nested product's
        /// factors into its parent.
        /// </summary>
        public IEnumerable<OptExprBase> GetPositive() => Positive;
        
        public IEnumerable<OptExprBase> GetNegative() => Negative;
        
        /// <summary>
        /// Lists the names from every positive factor first, then from every negative factor,
        /// keeping duplicates.
        /// </summary>
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no) => Positive.SelectMany((e) => e.GetVarNames(nn, ns, no)).Concat(Negative.SelectMany((e) => e.GetVarNames(nn, ns, no)));
        
        /// <summary>
        /// Replaces each factor in place with f's result and returns this same node; a result that
        /// is not an OptExprBase is stored as null by the as cast.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (int i = 0; i <= Positive.Count - 1; i += 1)
            Positive[i] = f(Positive[i]) as OptExprBase;
            for (int i = 0; i <= Negative.Count - 1; i += 1)
            Negative[i] = f(Negative[i]) as OptExprBase;
            return this;
        }
        
        /// <summary>
        /// FixVarExprs, UnFixVarExprs and FinalFixVarExprs all rewrite the factors in place and
        /// return this node itself.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no) => TransformAllSubExprs((e) => e.FixVarExprs(sn, ss, so, nn, ns, no));
        
        public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no) => TransformAllSubExprs((e) => e.UnFixVarExprs(nn, ns, no));
        
        public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no) => TransformAllSubExprs((e) => e.FinalFixVarExprs(sn, ss, so, nn, ns, no));
        
        protected internal IOptExpr OpenupSubExpr(IOptExpr expr)
        {
            return expr.Openup();
        }
        
        protected internal bool IsMultiplyExpr(OptExprBase expr)
        {
            return expr is IOptMltExpr;
        }
        
        public override IOptExpr Openup()
        {
            // Children are opened first, so any nested product is already flat and splicing one
            // level below is enough.
            TransformAllSubExprs(OpenupSubExpr);
            // When no factor is itself a product, the node is returned unchanged.
            if (Positive.Concat(Negative).Any(IsMultiplyExpr))
            {
                var res = new OptOMltExpr();
                foreach (OptExprBase e in Positive)
                {
                    if (e is IOptMltExpr nested)
                    {
                        res.Positive.AddRange(nested.GetPositive());
                        res.Negative.AddRange(nested.GetNegative());
                    }
                    else
                    res.Positive.Add(e);
                }
                foreach (OptExprBase e in Negative)
                {
                    // Dividing by a nested product inverts it, so a/(b/c) becomes Positive [a, c]
                    // and Negative [b].
                    if (e is IOptMltExpr nested)
                    {
                        res.Negative.AddRange(nested.GetPositive());
                        res.Positive.AddRange(nested.GetNegative());
                    }
                    else
                    res.Negative.Add(e);
                }
                return res;
            }
            return this;
        }
        
        protected internal IOptExpr OptimizeOpenupSubExpr(IOptExpr expr)
        {
            // Each factor is optimized, flattened, then optimized again, so factors exposed by
            // flattening are simplified too.
            return expr.Optimize().Openup().Optimize();
        }
        
        protected internal bool IsUnitPositive(OptExprBase expr)
        {
            // True for a non-string literal whose value ObjToNumUnsafe gives as 1; IsUnitNegative
            // applies the same test to divisors, so x*1/1 keeps only x.
            return expr is OptSExprBase == false && expr is IOptLiteralExpr && ObjToNumUnsafe(expr.GetRes()) == 1;
        }
        
        protected internal bool IsUnitNegative(OptExprBase expr)
        {
            return expr is OptSExprBase == false && expr is IOptLiteralExpr && ObjToNumUnsafe(expr.GetRes()) == 1;
        }
        
        protected internal bool IsStringExpr(OptExprBase expr)
        {
            return expr is OptSExprBase;
        }
        
        protected internal bool IsStringExprForError(OptExprBase expr)
        {
            return expr is OptSExprBase;
        }
        
        protected internal bool IsNumericExpr(OptExprBase expr)
        {
            return expr is OptNExprBase;
        }
        
        protected internal OptNExprBase AsNumericExpr(OptExprBase expr)
        {
            return expr as OptNExprBase;
        }
        
        protected internal OptNExprBase AsNumericExprNegative(OptExprBase expr)
        {
            return expr as OptNExprBase;
        }
        
        protected internal bool IsLiteralExpr(OptExprBase expr)
        {
            return expr is IOptLiteralExpr;
        }
        
        public override IOptExpr Optimize()
        {
            TransformAllSubExprs(OptimizeOpenupSubExpr);
            // Multiplying or dividing by 1 changes nothing, so those literals are dropped first.
            Positive.RemoveAll(IsUnitPositive);
            Negative.RemoveAll(IsUnitNegative);
            // A single remaining factor replaces the whole node, so x*1 becomes plain x.
            if (Positive.Count == 1 && Negative.Count == 0)
            {
                return Positive[0];
            }
            // all is a lazy concatenation, so each count below reads the lists as they are at that
            // moment.
            var all = Positive.Concat(Negative);
            {
                var str_count = all.Count(IsStringExpr);
                // A product may hold at most one string operand; two or more raise an error naming
                // each of them.
                if (str_count > 1) throw new CannotMltALotStringsException(this, all.Where(IsStringExprForError));
                if (str_count == 1)
                {
                    // A string operand cannot be divided by anything.
                    if (Negative.Any()) throw new CannotDivStringExprException(this, Positive, Negative);
                    // The string becomes the base and every other factor goes into a new product
                    // used as the repeat count, so "ab"*n*2 gives base "ab" with count n*2.
                    var repeat = new OptSOMltExpr();
                    var count = new OptOMltExpr();
                    foreach (OptExprBase e in Positive)
                    {
                        if (e is OptSExprBase str)
                        {
                            repeat.Base = str;
                        }
                        else
                        count.Positive.Add(e);
                    }
                    repeat.Positive = count;
                    return repeat.Optimize();
                }
            }
            // When every factor is numeric, including when both lists are empty, the work is
            // handed to OptNNMltExpr.
            if (all.All(IsNumericExpr))
            {
                var res = new OptNNMltExpr();
                res.Positive = Positive.ConvertAll<OptNExprBase>(AsNumericExpr);
                res.Negative = Negative.ConvertAll<OptNExprBase>(AsNumericExprNegative);
                return res.Optimize();
            }
            // With fewer than two literals there is nothing to fold, so the node is kept as it is.
            if (all.Count(IsLiteralExpr) < 2) return this;
            var pos = new OptOMltExpr();
            // Folds numeric literals into one constant: [2, x, 3] divided by [4] gives num 1.5 and
            // the result Positive [x, 1.5].
            double num = 1;
            foreach (OptExprBase e in Positive)
            {
                if (e is OptNLiteralExpr num_lit)
                {
                    num *= num_lit.res;
                }
                else
                if (e is OptNullLiteralExpr)
                {
                    // A null literal counts as zero: as a factor it multiplies by zero, and as a
                    // divisor it divides by zero, giving infinity or NaN.
                    num *= 0;
                }
                else
                pos.Positive.Add(e);
            }
            foreach (OptExprBase e in Negative)
            {
                if (e is OptNLiteralExpr num_lit)
                {
                    num /= num_lit.res;
                }
                else
                if (e is OptNullLiteralExpr)
                {
                    num /= 0;
                }
                else
                pos.Negative.Add(e);
            }
            // No constant is added when the literals multiply to exactly 1. A NaN collapses the
            // whole node to a NaN literal, while an infinity is kept as a factor.
            if (num != 1)
            {
                if (double.IsNaN(num))
                {
                    return new OptNLiteralExpr(double.NaN);
                }
                pos.Positive.Add(new OptNLiteralExpr(num));
            }
            return pos;
        }
        
        public override IEnumerable<Action> GetCalc() => new ConcatExprCalcEnumerator { node = this };
        
        public override void Save(BinaryWriter bw)
        {
            // Writes two leading bytes, then the positive count and factors, then the negative
            // count and factors.
            bw.Write((byte)3);
            bw.Write((byte)4);
            bw.Write(Positive.Count);
            foreach (OptExprBase e in Positive)
            e.Save(bw);
            bw.Write(Negative.Count);
            foreach (OptExprBase e in Negative)
            e.Save(bw);
        }
        
        protected internal string FormatDivisor(OptExprBase g)
        {
            return "/" + g.ToString();
        }
        
        protected internal string FormatDivisorEmpty(OptExprBase g)
        {
            return "/" + g.ToString();
        }
        
        public override string ToString()
        {
            // Positive factors are joined with "*" and each divisor is appended as "/x". With no
            // positive factors, a leading 1 is written, giving "(1/x)".
            return !Positive.Any() ? string.Format("(1{0})", Negative.Select(FormatDivisorEmpty).JoinIntoString<string>("")) : string.Format("({0}{1})", Positive.JoinIntoString("*"), Negative.Select(FormatDivisor).JoinIntoString<string>(""));
        }
        
        protected internal bool IsStringResult(OptExprBase expr)
        {
            return expr.GetRes() is string;
        }
        
        protected internal object GetResultObject(OptExprBase expr)
        {
            return expr.GetRes();
        }
        
        protected internal bool IsStringValue(object value)
        {
            return value is string;
        }
        
        /// <summary>
        /// Stores the evaluated product in res. It takes the string path if any factor's current
        /// value is a string, otherwise the numeric path.
        /// </summary>
        internal void Calc()
        {
            if (Positive.Concat(Negative).Any(IsStringResult))
            {
                // A string result cannot be divided, so any divisor is an error before any work is
                // done.
                if (Negative.Any()) throw new CannotDivStringExprException(this, Positive, Negative);
                var num = 1.0;
                string str = null;
                for (int i = 0, loopTo = Positive.Count - 1; i <= loopTo; i += 1)
                {
                    var value = Positive[i].GetRes();
                    if (value is string s)
                    {
                        if (str == null)
                        {
                            str = s;
                        }
                        else
                        {
                            // A second string value is an error, reported with every string value
                            // among the positive factors.
                            throw new CannotMltALotStringsException(this, Positive.Select(GetResultObject).Where(IsStringValue));
                        }
                    }
                    else
                    if (value is null)
                    {
                        // A null factor makes the whole result an empty string at once, without
                        // looking at later factors.
                        res = "";
                        return;
                    }
                    else
                    num *= (double)(value);
                }
                if (double.IsNaN(num) || double.IsInfinity(num)) throw new CannotConvertToIntException(this, num);
                // Adding 0.5 before rounding down rounds half up: 2.5 gives 3 repeats, 2.4 gives
                // 2 and -1 gives -1.
                var cnt = new BigInteger(Math.Floor(num + 0.5));
                // A count that rounds below zero cannot repeat a string.
                if (cnt < 0) throw new CanNotMltNegStringException(this, cnt);
                var len = cnt * str.Length;
                // The total length is checked before it is used as the StringBuilder capacity; 3
                // repeats of "ab" give 6.
                if (len > int.MaxValue) throw new TooBigStringException(this, len);
                var sb = new StringBuilder((int)len);
                // An empty string skips the loop whatever the count, leaving the result empty.
                for (int i = 1, loopTo1 = str.Length == 0 ? 0 : (int)cnt; i <= loopTo1; i += 1)
                sb.Append(str);

                res = sb.ToString();
            }
            else
            {
                double num = 1;
                for (int i = 0, loopTo = Positive.Count - 1; i <= loopTo; i += 1)
                {
                    var value = Positive[i].GetRes();
                    if (value is null)
                    {
                        num *= 0;
                        continue;
                    }
                    // The unboxing cast needs a boxed double; a value boxed as another numeric
                    // type throws InvalidCastException.
                    num *= (double)(value);
                }
                for (int i = 0, loopTo1 = Negative.Count - 1; i <= loopTo1; i += 1)
                {
                    var value = Negative[i].GetRes();
                    if (value is null)
                    {
                        // Dividing by a null value divides by zero, giving plus or minus infinity,
                        // or NaN when num is already zero.
                        num /= 0;
                        continue;
                    }
                    num /= (double)(value);
                }
                res = num;
            }
        }
    }
}
