/*
 * Defines the string concatenation node of the expression tree, which holds an ordered list of
 * string terms with no subtracted part. It is loaded from and saved to a binary stream as a single
 * count followed by that many children. Openup splices nested string sums into one flat list.
 * Optimize drops empty literals and merges adjacent literal runs while keeping term order, since
 * concatenation is not commutative. The variable passes rewrite children in place through
 * TransformAllSubExprs. The helper classes carry name and value arrays into the matching
 * expression methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace ExprParser
{
    public class OptSSPlusExpr : OptSExprBase, IOptPlusExpr
    {
        
        /// <summary>
        /// Terms concatenated in list order; Calc appends their res values from first to last.
        /// </summary>
        public List<OptSExprBase> Positive;
        public void InitializeTerms() => Positive = new List<OptSExprBase>();

        /// <summary>
        /// The stream must be positioned at the term count, because the kind and tag bytes written
        /// by Save are not read here. Each child is loaded recursively and cast to a string
        /// expression.
        /// </summary>
        public OptSSPlusExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
        {
            InitializeTerms();
            int n = br.ReadInt32();
            for (var i = 1; i <= n; i++)
                Positive.Add((OptSExprBase)OptExprBase.Load(br, nvn, svn, ovn));
        }

        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive.Cast<OptExprBase>();
        }

        /// <summary>
        /// A concatenation has no subtracted terms, so callers that walk both sides of an
        /// IOptPlusExpr get an empty sequence here.
        /// </summary>
        public IEnumerable<OptExprBase> GetNegative()
        {
            return new OptExprBase[]{};
        }

        /// <summary>
        /// Names are returned in term order, and duplicates are kept.
        /// </summary>
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return Positive.SelectMany(elem => elem.GetVarNames(nn, ns, no));
        }

        /// <summary>
        /// Each child is replaced in place with f's result, cast with as, so a result that is not
        /// an OptSExprBase becomes null. The method returns this same node.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (var i = 0; i < Positive.Count; i++)
                Positive[i] = f(Positive[i]) as OptSExprBase;
            
            return this;
        }

        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(sub => sub.FixVarExprs(sn, ss, so, nn, ns, no));
        }

        public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(sub => sub.UnFixVarExprs(nn, ns, no));
        }

        public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return TransformAllSubExprs(sub => sub.FinalFixVarExprs(sn, ss, so, nn, ns, no));
        }

        protected internal IOptExpr OpenupOperand(IOptExpr expr) => expr.Openup();

        protected internal bool IsStrPlusExpr(OptSExprBase expr) => expr is IOptPlusExpr && expr is OptSExprBase;

        protected internal OptSSPlusExpr()
        {
            InitializeTerms();
        }

        /// <summary>
        /// Converts a spliced term through AsStrExpr before the cast, so that terms taken from a
        /// nested sum fit into the string term list.
        /// </summary>
        protected internal OptSExprBase ToStrSubExpr(OptExprBase expr) => OptExprBase.AsStrExpr(expr) as OptSExprBase;

        /// <summary>
        /// Children are opened up first. Any child that is both a plus expression and a string
        /// expression has its positive terms spliced in, in place and in order. Example: a + (b +
        /// c) becomes [a, b, c].
        /// </summary>
        public override IOptExpr Openup()
        {
            TransformAllSubExprs(sub => sub.Openup());
            if (Positive.Any(sub => sub is IOptPlusExpr && sub is OptSExprBase))
            {
                var res = new OptSSPlusExpr();
                foreach (var elem in Positive)
                {
                    var plusExpr = elem as IOptPlusExpr;
                    if (elem is OptSExprBase && plusExpr != null)
                        res.Positive.AddRange(plusExpr.GetPositive().Select(ToStrSubExpr));
                    else
                        res.Positive.Add(elem);
                }
                return res;
            }
            return this;
        }

        protected internal IOptExpr OptimizeOperand(IOptExpr expr) => expr.Optimize().Openup().Optimize();

        protected internal bool IsEmptyLiteral(OptSExprBase expr) => expr is IOptLiteralExpr && expr.res == "";

        protected internal bool IsLiteral(OptSExprBase expr) => expr is IOptLiteralExpr;

        /// <summary>
        /// Each child goes through optimize, open up, then optimize again before literals are
        /// examined. An empty literal adds nothing, so it is removed first.
        /// </summary>
        public override IOptExpr Optimize()
        {
            TransformAllSubExprs(sub => sub.Optimize().Openup().Optimize());
            Positive.RemoveAll(IsEmptyLiteral);
            // A single remaining term replaces the node.
            if (Positive.Count == 1)
                return Positive[0];
            else
            {
                var cnt = Positive.Count(IsLiteral);
                // Also true when the list is empty, which gives a literal built from an empty
                // StringBuilder. Example: ["a", "b"] gives the literal "ab".
                if (cnt == Positive.Count)
                {
                    var sb = new StringBuilder();
                    foreach (var elem in Positive)
                        sb.Append(elem.res);
                    return new OptSLiteralExpr(sb.ToString());
                }
                else if (cnt < 2)
                    return this;
                else
                {
                    // Only adjacent literals are merged, because reordering would change the text.
                    // Example: ["a", "b", x, "c", "d"] gives ["ab", x, "cd"]. With fewer than two
                    // literals the node is returned unchanged.
                    var res          = new OptSSPlusExpr();
                    var s            = new StringBuilder();
                    bool wasConstStr = false;
                    foreach (var elem in Positive)
                        if (elem is IOptLiteralExpr)
                        {
                            wasConstStr = true;
                            s.Append((elem as OptSLiteralExpr).res);
                        }
                        else
                        {
                            // A non-literal term ends the current run, so the run is flushed as
                            // one literal before the term is added.
                            if (wasConstStr)
                            {
                                wasConstStr = false;
                                if (s.Length != 0)
                                    res.Positive.Add(new OptSLiteralExpr(s.ToString()));
                                s.Clear();
                            }
                            res.Positive.Add(elem);
                        }
                    // A literal run at the end of the list has no following term to flush it, so
                    // it is emitted here.
                    if (wasConstStr)
                    {
                        if (s.Length != 0)
                            res.Positive.Add(new OptSLiteralExpr(s.ToString()));
                        s.Clear();
                    }
                    return res;
                }
            }
        }

        /// <summary>
        /// The calc enumerator is given this node through its node field.
        /// </summary>
        public override IEnumerable<Action> GetCalc()
        {
            var calc = new PositiveExprCalcEnumerator();
            calc.node = this;
            return calc;
        }

        /// <summary>
        /// The layout is kind byte, tag byte 2, the term count, then each child. The tag
        /// distinguishes this node from the numeric sum, which writes 1 after the same kind byte.
        /// </summary>
        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)ExprTreeKind.SExpr);
            bw.Write((byte)2);
            bw.Write(Positive.Count);
            foreach (var elem in Positive)
                elem.Save(bw);
        }

        /// <summary>
        /// Example: terms a and b print "(a+b)", and an empty node prints "()".
        /// </summary>
        public override string ToString()
        {
            return $"({Positive.JoinIntoString("+")})";
        }

        /// <summary>
        /// Starts from an empty string and appends each child's current res, so the children must
        /// be calculated first.
        /// </summary>
        internal void Calc()
        {
            res = "";
            for (var i = 0; i < Positive.Count; i++)
                res += Positive[i].res;
        }
        static OptSSPlusExpr()
        {
        }
    }

    /// <summary>
    /// Holds the three name arrays by reference and passes them to GetVarNames for any expression.
    /// </summary>
    public class VarNameCollector
    {
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeCollector()
        {
        }

        public VarNameCollector(string[] _nn, string[] _ns, string[] _no)
        {
            InitializeCollector();
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IEnumerable<string> CollectVarNames(OptExprBase expr) => expr.GetVarNames(NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal VarNameCollector()
        {
            InitializeCollector();
        }
        static VarNameCollector()
        {
        }
    }

    /// <summary>
    /// Holds the value and name arrays so that FixVarOperand can pass all six to FixVarExprs in one
    /// call.
    /// </summary>
    public class FixVarBinder
    {
        public double[] NumberValues;
        public string[] StringValues;
        public object[] ObjectValues;
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeBinder()
        {
        }

        public FixVarBinder(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            InitializeBinder();
            NumberValues = _sn;
            StringValues = _ss;
            ObjectValues = _so;
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IOptExpr FixVarOperand(IOptExpr expr) => expr.FixVarExprs(NumberValues, StringValues, ObjectValues, NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal FixVarBinder()
        {
            InitializeBinder();
        }
        static FixVarBinder()
        {
        }
    }

    /// <summary>
    /// Holds the three name arrays and passes them to UnFixVarExprs for each operand.
    /// </summary>
    public class UnFixVarBinder
    {
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeBinder()
        {
        }

        public UnFixVarBinder(string[] _nn, string[] _ns, string[] _no)
        {
            InitializeBinder();
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IOptExpr UnFixVarOperand(IOptExpr expr) => expr.UnFixVarExprs(NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal UnFixVarBinder()
        {
            InitializeBinder();
        }
        static UnFixVarBinder()
        {
        }
    }

    /// <summary>
    /// Holds the value and name arrays and passes all six to FinalFixVarExprs for each operand.
    /// </summary>
    public class FinalFixVarBinder
    {
        public double[] NumberValues;
        public string[] StringValues;
        public object[] ObjectValues;
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeBinder()
        {
        }

        public FinalFixVarBinder(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
        {
            InitializeBinder();
            NumberValues = _sn;
            StringValues = _ss;
            ObjectValues = _so;
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IOptExpr FinalFixVarOperand(IOptExpr expr) => expr.FinalFixVarExprs(NumberValues, StringValues, ObjectValues, NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal FinalFixVarBinder()
        {
            InitializeBinder();
        }
        static FinalFixVarBinder()
        {
        }
    }
}
