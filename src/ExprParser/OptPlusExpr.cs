/*
 * Defines the numeric sum node of an optimisable expression tree, which holds one list of terms
 * that are added and one list that are subtracted. A node is read from a binary stream by the
 * constructor and written back by Save in the same count-then-children layout. Openup splices
 * nested numeric sums into one flat node, and Optimize drops zero literals and folds literal terms
 * into a single constant. The Fix, UnFix and FinalFix passes and Openup all go through
 * TransformAllSubExprs, which rewrites the child lists in place. The helper classes hold name and
 * value arrays and forward them to the matching expression method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ExprParser
{
    public class OptNNPlusExpr : OptNExprBase, IOptPlusExpr
    {
        
        /// <summary>
        /// Terms that are added into the result; Calc sums their res values.
        /// </summary>
        public List<OptNExprBase> Positive;
        /// <summary>
        /// Terms that are subtracted; ToString prints each one with a leading minus sign.
        /// </summary>
        public List<OptNExprBase> Negative;

        /// <summary>
        /// Both constructors call this first, so the two lists are never null once a node exists.
        /// </summary>
        public void InitializeTerms()
        {
            Positive = new List<OptNExprBase>();
            Negative = new List<OptNExprBase>();
        }

        /// <summary>
        /// The stream must be positioned at the positive count: the kind byte and tag byte that
        /// Save writes first are not read here, so the caller must already have consumed them.
        /// </summary>
        public OptNNPlusExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
        {
            InitializeTerms();
            // Each child is loaded recursively and cast, so a child that is not a numeric
            // expression throws InvalidCastException. A count of zero or less adds no children.
            int n = br.ReadInt32();
            for (var i = 1; i <= n; i++)
                Positive.Add((OptNExprBase)OptExprBase.Load(br, nvn, svn, ovn));
            
            int m = br.ReadInt32();
            for (var i = 1; i <= m; i++)
                Negative.Add((OptNExprBase)OptExprBase.Load(br, nvn, svn, ovn));
        }

        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive.Cast<OptExprBase>();
        }

        public IEnumerable<OptExprBase> GetNegative()
        {
            return Negative.Cast<OptExprBase>();
        }

        /// <summary>
        /// Positive names come first, then negative names; duplicates are not removed.
        /// </summary>
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return Positive.SelectMany(elem => elem.GetVarNames(nn, ns, no)).Concat(Negative.SelectMany(elem => elem.GetVarNames(nn, ns, no)));
        }

        /// <summary>
        /// Replaces every child in place with f's result and returns this node itself. The result
        /// is cast with as, so a result that is not an OptNExprBase is stored as null.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (var i = 0; i < Positive.Count; i++)
                Positive[i] = f(Positive[i]) as OptNExprBase;
            
            for (var i = 0; i < Negative.Count; i++)
                Negative[i] = f(Negative[i]) as OptNExprBase;
            
            return this;
        }

        /// <summary>
        /// Mutates the children and returns the same node, so callers should use the return value
        /// only as a handle to this node.
        /// </summary>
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

        protected internal bool IsPlusExpr(OptNExprBase expr) => expr is IOptPlusExpr;

        protected internal OptNNPlusExpr()
        {
            InitializeTerms();
        }

        /// <summary>
        /// Children are opened up first, so nested sums are already flat when they are spliced in.
        /// Example: a - (b - c) becomes Positive [a, c], Negative [b].
        /// </summary>
        public override IOptExpr Openup()
        {
            TransformAllSubExprs(sub => sub.Openup());
            if (Positive.Concat(Negative).Any(sub => sub is IOptPlusExpr))
            {
                var res = new OptNNPlusExpr();
                foreach (var elem in Positive)
                {
                    // Only OptNNPlusExpr children are spliced. Another IOptPlusExpr child still
                    // triggers building a new node but is kept as one term.
                    var nested = elem as OptNNPlusExpr;
                    if (nested != null)
                    {
                        res.Positive.AddRange(nested.Positive);
                        res.Negative.AddRange(nested.Negative);
                    }
                    else
                        res.Positive.Add(elem);
                }
                foreach (var elem in Negative)
                {
                    var nested = elem as OptNNPlusExpr;
                    // A subtracted sum flips signs: its positive terms become negative and its
                    // negative terms become positive.
                    if (nested != null)
                    {
                        res.Negative.AddRange(nested.Positive);
                        res.Positive.AddRange(nested.Negative);
                    }
                    else
                        res.Negative.Add(elem);
                }
                return res;
            }
            return this;
        }

        protected internal IOptExpr OptimizeOperand(IOptExpr expr) => expr.Optimize().Openup().Optimize();

        protected internal bool IsZeroLiteralPositive(OptNExprBase expr) => expr is IOptLiteralExpr && expr.res == 0;

        protected internal bool IsZeroLiteralNegative(OptNExprBase expr) => expr is IOptLiteralExpr && expr.res == 0;

        protected internal bool IsLiteral(OptNExprBase expr) => expr is IOptLiteralExpr;

        /// <summary>
        /// Each child goes through optimize, open up, then optimize again, so the literal checks
        /// below see children already reduced to literals where possible.
        /// </summary>
        public override IOptExpr Optimize()
        {
            TransformAllSubExprs(sub => sub.Optimize().Openup().Optimize());
            // Adding or subtracting a zero literal changes nothing, so such terms are dropped
            // before counting.
            Positive.RemoveAll(IsZeroLiteralPositive);
            Negative.RemoveAll(IsZeroLiteralNegative);
            // A lone added term replaces the whole sum. A lone subtracted term keeps the node,
            // because the minus sign must be kept.
            if (Positive.Count == 1 && Negative.Count == 0)
                return Positive[0];
            else
            {
                var all = Positive.Concat(Negative);
                var cnt = all.Count(IsLiteral);
                // This case also covers both lists being empty, for example after every term was a
                // zero literal. The new literal then gets nothing added to it. Example: Positive
                // [2, 3], Negative [1] gives a literal of 4.
                if (cnt == Positive.Count + Negative.Count)
                {
                    var res = new OptNLiteralExpr();
                    foreach (var elem in Positive)
                        res.res += elem.res;
                    foreach (var elem in Negative)
                        res.res -= elem.res;
                    return res;
                }
                else if (cnt < 2)
                    return this;
                else
                {
                    // Two or more literals mixed with other terms fold into one constant. Example:
                    // Positive [x, 2, 3], Negative [1, y] gives Positive [x, 4], Negative [y].
                    // With fewer than two literals there is nothing to fold, so this node is
                    // returned unchanged.
                    var res = new OptNNPlusExpr();
                    double d = 0;
                    foreach (var elem in Positive)
                        if (elem is IOptLiteralExpr)
                            d += elem.res;
                        else
                            res.Positive.Add(elem);
                    foreach (var elem in Negative)
                        if (elem is IOptLiteralExpr)
                            d -= elem.res;
                        else
                            res.Negative.Add(elem);
                    // A folded total of zero adds no term. Example: Positive [x, 2], Negative [2]
                    // leaves a new node with Positive [x] alone.
                    if (d != 0)
                        res.Positive.Add(new OptNLiteralExpr(d));
                    return res;
                }
            }
        }

        /// <summary>
        /// The calc iterator is given this node through its node field.
        /// </summary>
        public override IEnumerable<Action> GetCalc()
        {
            var calc = new ConcatOptNExprCalcIterator();
            calc.node = this;
            return calc;
        }

        /// <summary>
        /// The layout is kind byte, tag byte 1, then the positive count and children, then the
        /// negative count and children. After the two leading bytes it matches what the stream
        /// constructor reads.
        /// </summary>
        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)ExprTreeKind.SExpr);
            bw.Write((byte)1);
            bw.Write(Positive.Count);
            foreach (var elem in Positive)
                elem.Save(bw);
            bw.Write(Negative.Count);
            foreach (var elem in Negative)
                elem.Save(bw);
        }

        protected internal string NegatedString(OptNExprBase expr)
        {
            return "-" + expr;
        }

        /// <summary>
        /// Example: Positive [a, b], Negative [c] prints "(a+b-c)". With no positive terms it
        /// prints "(-c)".
        /// </summary>
        public override string ToString()
        {
            return $"({Positive.JoinIntoString("+")}{Negative.Select(NegatedString).JoinIntoString("")})";
        }

        /// <summary>
        /// Reads each child's res as it stands, so the children must be calculated before this is
        /// called. An empty node yields 0.
        /// </summary>
        public void Calc()
        {
            res = 0;
            for (var i = 0; i < Positive.Count; i++)
                res += Positive[i].res;
            for (var i = 0; i < Negative.Count; i++)
                res -= Negative[i].res;
        }
        static OptNNPlusExpr()
        {
        }
    }

    /// <summary>
    /// Stores the three name arrays by reference and passes them to GetVarNames for each string
    /// expression given.
    /// </summary>
    public class SumVarNameCollector
    {
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeCollector()
        {
        }

        public SumVarNameCollector(string[] _nn, string[] _ns, string[] _no)
        {
            InitializeCollector();
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IEnumerable<string> CollectVarNames(OptSExprBase expr) => expr.GetVarNames(NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal SumVarNameCollector()
        {
            InitializeCollector();
        }
        static SumVarNameCollector()
        {
        }
    }

    /// <summary>
    /// Stores the value and name arrays by reference so that a single operand call can pass all six
    /// to FixVarExprs.
    /// </summary>
    public class SumFixVarBinder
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

        public SumFixVarBinder(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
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

        protected internal SumFixVarBinder()
        {
            InitializeBinder();
        }
        static SumFixVarBinder()
        {
        }
    }

    /// <summary>
    /// Stores the three name arrays and passes them to UnFixVarExprs for each operand.
    /// </summary>
    public class SumUnFixVarBinder
    {
        public string[] NumberVarNames;
        public string[] StringVarNames;
        public string[] ObjectVarNames;
        public void InitializeBinder()
        {
        }

        public SumUnFixVarBinder(string[] _nn, string[] _ns, string[] _no)
        {
            InitializeBinder();
            NumberVarNames = _nn;
            StringVarNames = _ns;
            ObjectVarNames = _no;
        }

        public IOptExpr UnFixVarOperand(IOptExpr expr) => expr.UnFixVarExprs(NumberVarNames, StringVarNames, ObjectVarNames);

        protected internal SumUnFixVarBinder()
        {
            InitializeBinder();
        }
        static SumUnFixVarBinder()
        {
        }
    }

    /// <summary>
    /// Stores the value and name arrays and passes all six to FinalFixVarExprs for each operand.
    /// </summary>
    public class SumFinalFixVarBinder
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

        public SumFinalFixVarBinder(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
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

        protected internal SumFinalFixVarBinder()
        {
            InitializeBinder();
        }
        static SumFinalFixVarBinder()
        {
        }
    }
}
