/*
 * Defines expression-tree nodes for function calls with numeric or string results, and for
 * variables at three stages: looked up by name, bound to an index in a shared value array, and
 * turned back into a name. Function nodes keep their arguments in par and apply each pass (fix,
 * unfix, final fix, open up, optimize) by replacing every child in place and returning themselves.
 * Fixing turns an UnOptVarExpr name into a typed node that reads source[id] from the caller's
 * array, and unfixing maps id back through the same name list, so both passes need the same name
 * lists. Optimize folds a call into a literal once all its children are literals. Save writes a
 * child count and then the children, and the stream constructors read them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PABCSystem;

namespace ExprParser
{
    /// <summary>
    /// Base for function calls whose result is numeric. Subclasses supply the expected argument
    /// types and the parameter check; this class handles the children, the passes, folding and
    /// saving.
    /// </summary>
    public abstract class OptNFuncExpr : OptNExprBase, IOptFuncExpr
    {
        /// <summary>
        /// Used only for display, in ToString and in the exceptions thrown by CheckParamsBase.
        /// </summary>
        public String name;
        /// <summary>
        /// Arguments in call order. Save, ToString and CheckParamsBase all follow this order, and
        /// every pass overwrites these entries.
        /// </summary>
        public OptExprBase[] par;

        /// <summary>
        /// GetTps gives the expected type for each argument position. CheckParams runs in Optimize
        /// after the children are optimized, and it can call CheckParamsBase to check the count and
        /// the types.
        /// </summary>
        public abstract Type[] GetTps(); public abstract void CheckParams();
        public void EnsureName() { if (String.IsNullOrEmpty(name)) name = ""; }

        /// <summary>
        /// The name is not read from the stream; the caller supplies it. The Int32 count comes
        /// first, then that many children. Each child gets the same three arrays, so loaded
        /// variables bind to them.
        /// </summary>
        public OptNFuncExpr(BinaryReader br, String name, Double[] nvn, String[] svn, Object[] ovn)
        {
            EnsureName();
            this.name = name;
            par = new OptExprBase[br.ReadInt32()];
            for (Int32 i = 0; i < par.Length; i++)
            par[i] = OptExprBase.Load(br, nvn, svn, ovn);
        }
        protected internal OptNFuncExpr()
        { EnsureName(); }
        /// <summary>
        /// Concatenates the children's names in argument order and keeps duplicates, so f(x,x)
        /// yields x twice.
        /// </summary>
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return par.SelectMany(a => a.GetVarNames(nn, ns, no)); }

        /// <summary>
        /// Mutates this node and returns it, so the parent's slot keeps the same object. The `as`
        /// cast stores null when f returns an IOptExpr that is not an OptExprBase.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (Int32 i = 0; i < par.Length; i++)
                par[i] = f(par[i]) as OptExprBase;
            return this;
        }

        /// <summary>
        /// The three fix passes only rewrite the children; the call node itself stays as it is.
        /// </summary>
        public override IOptExpr FixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.FixVarExprs(sn, ss, so, nn, ns, no)); }
        public override IOptExpr UnFixVarExprs(String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.UnFixVarExprs(nn, ns, no)); }
        public override IOptExpr FinalFixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.FinalFixVarExprs(sn, ss, so, nn, ns, no)); }

        protected internal IOptExpr OpenupArg(IOptExpr a) { return a.Openup(); }
        public override IOptExpr Openup() { return TransformAllSubExprs(OpenupArg); }
        /// <summary>
        /// After the child is opened up it gets a second Optimize, so the opened-up form can fold
        /// further.
        /// </summary>
        protected internal IOptExpr OptimizeArg(IOptExpr a) { return a.Optimize().Openup().Optimize(); }
        protected internal Boolean IsLiteralArg(OptExprBase a) { return a is IOptLiteralExpr; }
        protected internal IEnumerable<Action> GetArgCalcs(OptExprBase a) { return a.GetCalc(); }
        /// <summary>
        /// Flattens the children's actions in argument order. This base class adds no action for
        /// the call itself.
        /// </summary>
        public override IEnumerable<Action> GetCalc()
        { return par.SelectMany(GetArgCalcs); }

        public override IOptExpr Optimize()
        {
            // Children are optimized first so that CheckParams sees their final result types,
            // which may differ from the types before fixing or folding.
            TransformAllSubExprs(OptimizeArg); CheckParams();
            // All is true on an empty array, so a call with zero arguments always folds into a
            // literal.
            if (par.All(IsLiteralArg))
            { // Запихнуть в результат значения детей
                var e = new OptNLiteralExpr();
                // Runs every action that GetCalc yields, then copies this node's res into the new
                // literal. The literal replaces this node in the parent through
                // TransformAllSubExprs.
                foreach (var t in GetCalc()) t();
                e.res = res;
                return e;
            }
            else return this;
        }



        public override void Save(BinaryWriter bw)
        {
            // Count() on the array yields an Int32, so this matches the ReadInt32 in the stream
            // constructor. Neither the name nor a type tag is written here.
            bw.Write(par.Count());
            foreach (var p in par) p.Save(bw);
        }

        public override String ToString()
        {
            // For a call named f over a numeric variable with id 0 and a string variable with id
            // 2, this gives "f(num_var#0,str_var#2)".
            return String.Format("{0}({1})", name, par.JoinIntoString(","));
        }

        /// <summary>Проверяет 1) количество 2) типы параметров</summary>
        protected internal void CheckParamsBase()
        { var ts = GetTps(); if (par.Length != ts.Length)
            throw new InvalidFuncParamCountException(this, name, ts.Length, par.Length);
        // An argument of type Object passes for any expected type. Any other mismatch throws, with
        // the index of the first bad argument.
        for (Int32 i = 0; i < ts.Length; i++) if (par[i].GetResType() != ts[i] && par[i].GetResType() != typeof(Object))
            throw new InvalidFuncParamTypesException(this, name, i, ts[i], par[i].GetResType()); }

        static OptNFuncExpr()
        {
        }
    }

    /// <summary>
    /// Holds the three name lists so that CollectVarNames can be passed as a one-argument delegate.
    /// </summary>
    public class SubExprNameCollector
    {
        public String[] NumNames;
        public String[] StrNames;
        public String[] ObjNames;

        public void Initialize()
        {
        }

        public SubExprNameCollector(String[] _nn, String[] _ns, String[] _no)
        {
            Initialize();
            NumNames = _nn;
            StrNames = _ns;
            ObjNames = _no;
        }
        /// <summary>
        /// Returns exactly what GetVarNames returns for a, with duplicates and in the same order.
        /// </summary>
        public IEnumerable<String> CollectVarNames(OptExprBase a)
        { return a.GetVarNames(NumNames, StrNames, ObjNames); }
        protected internal SubExprNameCollector()
        {
            Initialize();
        }

        static SubExprNameCollector()
        {
        }
    }
    /// <summary>
    /// Holds the arguments of FixVarExprs so that FixArg can be passed as a one-argument delegate.
    /// The source arrays are stored as given, so fixed nodes read the caller's arrays.
    /// </summary>
    public class VarFixer
    {
        public Double[] NumSource;
        public String[] StrSource;
        public Object[] ObjSource;
        public String[] NumNames;
        public String[] StrNames;
        public String[] ObjNames;

        public void Initialize()
        {
        }

        public VarFixer(Double[] _sn, String[] _ss, Object[] _so, String[] _nn, String[] _ns, String[] _no)
        {
            Initialize();
            NumSource = _sn;
            StrSource = _ss;
            ObjSource = _so;
            NumNames = _nn;
            StrNames = _ns;
            ObjNames = _no;
        }
        public IOptExpr FixArg(IOptExpr a)
        { return a.FixVarExprs(NumSource, StrSource, ObjSource, NumNames, StrNames, ObjNames); }
        protected internal VarFixer()
        {
            Initialize();
        }

        static VarFixer()
        {
        }
    }
    /// <summary>
    /// Holds the name lists for UnFixVarExprs so that UnfixArg works as a one-argument delegate.
    /// </summary>
    public class VarUnfixer
    {
        public String[] NumNames;
        public String[] StrNames;
        public String[] ObjNames;

        public void Initialize()
        {
        }

        public VarUnfixer(String[] _nn, String[] _ns, String[] _no)
        {
            Initialize();
            NumNames = _nn;
            StrNames = _ns;
            ObjNames = _no;
        }
        public IOptExpr UnfixArg(IOptExpr a)
        { return a.UnFixVarExprs(NumNames, StrNames, ObjNames); }
        protected internal VarUnfixer()
        {
            Initialize();
        }

        static VarUnfixer()
        {
        }
    }
    /// <summary>
    /// Same as VarFixer but calls FinalFixVarExprs, which turns names found in no list into null
    /// literals instead of object variables.
    /// </summary>
    public class VarFinalFixer
    {
        public Double[] NumSource;
        public String[] StrSource;
        public Object[] ObjSource;
        public String[] NumNames;
        public String[] StrNames;
        public String[] ObjNames;

        public void Initialize()
        {
        }

        public VarFinalFixer(Double[] _sn, String[] _ss, Object[] _so, String[] _nn, String[] _ns, String[] _no)
        {
            Initialize();
            NumSource = _sn;
            StrSource = _ss;
            ObjSource = _so;
            NumNames = _nn;
            StrNames = _ns;
            ObjNames = _no;
        }
        public IOptExpr FinalFixArg(IOptExpr a)
        { return a.FinalFixVarExprs(NumSource, StrSource, ObjSource, NumNames, StrNames, ObjNames); }
        protected internal VarFinalFixer()
        {
            Initialize();
        }

        static VarFinalFixer()
        {
        }
    }
    /// <summary>
    /// String-result counterpart of OptNFuncExpr. The logic is identical, except that folding
    /// produces an OptSLiteralExpr.
    /// </summary>
    public abstract class OptSFuncExpr : OptSExprBase, IOptFuncExpr
    {
        public String name;
        public OptExprBase[] par;

        public abstract Type[] GetTps(); public abstract void CheckParams();
        public void EnsureName() { if (String.IsNullOrEmpty(name)) name = ""; }

        /// <summary>
        /// Reads the Int32 argument count and then the children, in the order Save writes them.
        /// </summary>
        public OptSFuncExpr(BinaryReader br, String name, Double[] nvn, String[] svn, Object[] ovn)
        {
            EnsureName();
            this.name = name;
            par = new OptExprBase[br.ReadInt32()];
            for (Int32 i = 0; i < par.Length; i++)
            par[i] = OptExprBase.Load(br, nvn, svn, ovn);
        }
        protected internal OptSFuncExpr()
        { EnsureName(); }
        /// <summary>Проверяет 1) количество 2) типы параметров</summary>
        protected internal void CheckParamsBase()
        { var ts = GetTps(); if (par.Length != ts.Length)
            throw new InvalidFuncParamCountException(this, name, ts.Length, par.Length);
        // An argument of type Object passes for any expected type. Any other mismatch throws
        // InvalidFuncParamTypesException.
        for (Int32 i = 0; i < ts.Length; i++) if (par[i].GetResType() != ts[i] && par[i].GetResType() != typeof(Object))
            throw new InvalidFuncParamTypesException(this, name, i, ts[i], par[i].GetResType()); }
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return par.SelectMany(a => a.GetVarNames(nn, ns, no)); }

        /// <summary>
        /// Replaces each child in place and returns this. A result that is not an OptExprBase is
        /// stored as null.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            for (Int32 i = 0; i < par.Length; i++)
                par[i] = f(par[i]) as OptExprBase;
            return this;
        }

        public override IOptExpr FixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.FixVarExprs(sn, ss, so, nn, ns, no)); }
        public override IOptExpr UnFixVarExprs(String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.UnFixVarExprs(nn, ns, no)); }
        public override IOptExpr FinalFixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        { return TransformAllSubExprs(a => a.FinalFixVarExprs(sn, ss, so, nn, ns, no)); }

        protected internal IOptExpr OpenupArg(IOptExpr a) { return a.Openup(); }
        public override IOptExpr Openup() { return TransformAllSubExprs(OpenupArg); }
        /// <summary>
        /// The opened-up child gets a second Optimize so it can fold further.
        /// </summary>
        protected internal IOptExpr OptimizeArg(IOptExpr a) { return a.Optimize().Openup().Optimize(); }
        protected internal Boolean IsLiteralArg(OptExprBase a) { return a is IOptLiteralExpr; }
        protected internal IEnumerable<Action> GetArgCalcs(OptExprBase a) { return a.GetCalc(); }
        public override IEnumerable<Action> GetCalc()
        { return par.SelectMany(GetArgCalcs); }

        /// <summary>
        /// Optimizes the children before CheckParams. When every child is a literal, including the
        /// case of no arguments, the call collapses into an OptSLiteralExpr holding res.
        /// </summary>
        public override IOptExpr Optimize()
        {
            TransformAllSubExprs(OptimizeArg); CheckParams();
            if (par.All(IsLiteralArg))
            { // Запихнуть в результат значения детей
                var e = new OptSLiteralExpr();
                foreach (var t in GetCalc()) t();
                e.res = res;
                return e;
            }
            else return this;
        }



        public override void Save(BinaryWriter bw)
        {
            // Writes the Int32 child count and then each child; the name is not saved.
            bw.Write(par.Count());
            foreach (var p in par) p.Save(bw);
        }

        public override String ToString()
        {
            return String.Format("{0}({1})", name, par.JoinIntoString(","));
        }

        static OptSFuncExpr()
        {
        }
    }
    /// <summary>Неоптимизированная переменная</summary>
    public class UnOptVarExpr : OptOExprBase, IOptVarExpr
    {
        /// <summary>
        /// The variable name, kept until a fix pass resolves it to a typed index.
        /// </summary>
        public String name;

        public void EnsureName() { if (String.IsNullOrEmpty(name)) name = ""; }

        public UnOptVarExpr(String name)
        { EnsureName(); this.name = name; }
        /// <summary>
        /// Reports its own name whatever lists are passed.
        /// </summary>
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return new[] { name }; }
        /// <summary>
        /// Lookup order is numeric, then string, then object, so a name found in more than one list
        /// binds to the first. A name in neither nn nor ns always becomes an object variable, with
        /// the id that no.IndexOf returns.
        /// </summary>
        public override IOptExpr FixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        {
            if (nn.Contains(name)) return new OptNVarExpr() { source = sn, id = nn.IndexOf(name) };
            else if (ns.Contains(name)) return new OptSVarExpr() { source = ss, id = ns.IndexOf(name) };
            else return new OptOVarExpr() { source = so, id = no.IndexOf(name) };
        }
        /// <summary>
        /// Same lookup as FixVarExprs, but a name found in none of the three lists becomes an
        /// OptNullLiteralExpr.
        /// </summary>
        public override IOptExpr FinalFixVarExprs(Double[] sn, String[] ss, Object[] so, String[] nn, String[] ns, String[] no)
        {
            if (nn.Contains(name)) return new OptNVarExpr() { source = sn, id = nn.IndexOf(name) };
            else if (ns.Contains(name)) return new OptSVarExpr() { source = ss, id = ns.IndexOf(name) };
            else if (no.Contains(name)) return new OptOVarExpr() { source = so, id = no.IndexOf(name) };
            return new OptNullLiteralExpr();
        }
        protected internal UnOptVarExpr() { EnsureName(); }
        public override String ToString()
        {
            // No index exists before fixing, so the node prints a placeholder instead of an id.
            return "var#?";
        }

        static UnOptVarExpr()
        {
        }
    }

    /// <summary>Оптимизированная числовая переменная</summary>
    public class OptNVarExpr : OptNExprBase, IOptVarExpr
    {
        /// <summary>
        /// Shared value array, not a copy. Calc reads source[id] each time it runs, so changes to
        /// the array after fixing show up in the result.
        /// </summary>
        public Double[] source = null;
        /// <summary>
        /// Position of the variable, used both in source and in the numeric name list passed to
        /// GetVarNames and UnFixVarExprs.
        /// </summary>
        public Int32 id = 0;

        public void Initialize()
        {
        }

        /// <summary>
        /// Reads only the id. The two tag bytes written by Save are not read here.
        /// </summary>
        public OptNVarExpr(BinaryReader br, Double[] nvn)
        { Initialize(); source = nvn; id = br.ReadInt32(); }
        /// <summary>
        /// Maps id back to its name, so nn must be the list the node was fixed against.
        /// </summary>
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return new[] { nn[id] }; }
        /// <summary>
        /// The numeric variant wraps the name node with AsDefinitelyNumExpr, the string variant
        /// with AsStrExpr, and the object variant returns it bare.
        /// </summary>
        public override IOptExpr UnFixVarExprs(String[] nn, String[] ns, String[] no)
        { return OptExprBase.AsDefinitelyNumExpr(new UnOptVarExpr(nn[id]), null); }
        /// <summary>
        /// With source = {2.5, 7} and id = 1, res becomes 7.
        /// </summary>
        public void Calc() { res = source[id]; }
        public override IEnumerable<Action> GetCalc() { return new[] { new Action(Calc) }; }
        /// <summary>
        /// Tag 6 is followed by the kind (1 numeric, 2 string, 3 object) and then the Int32 id.
        /// </summary>
        public override void Save(BinaryWriter bw)
        { bw.Write((Byte)6); bw.Write((Byte)1); bw.Write(id); }
        protected internal OptNVarExpr()
        {
            Initialize();
        }
        public override String ToString()
        {
            return String.Format("num_var#{0}", id);
        }

        static OptNVarExpr()
        {
        }
    }
    /// <summary>Оптимизированная строковая переменная</summary>
    public class OptSVarExpr : OptSExprBase, IOptVarExpr
    {
        /// <summary>
        /// Shared string array; Calc reads source[id] at the time it runs.
        /// </summary>
        public String[] source = null;
        public Int32 id = 0;

        public void Initialize()
        {
        }

        public OptSVarExpr(BinaryReader br, String[] svn)
        { Initialize(); source = svn; id = br.ReadInt32(); }
        /// <summary>
        /// Maps id back through ns, so ns must be the list used when fixing.
        /// </summary>
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return new[] { ns[id] }; }
        public override IOptExpr UnFixVarExprs(String[] nn, String[] ns, String[] no)
        { return OptExprBase.AsStrExpr(new UnOptVarExpr(ns[id])); }
        public void Calc() { res = source[id]; }
        public override IEnumerable<Action> GetCalc() { return new[] { new Action(Calc) }; }
        /// <summary>
        /// Tag 6, kind 2 for a string variable, then the id.
        /// </summary>
        public override void Save(BinaryWriter bw)
        { bw.Write((Byte)6); bw.Write((Byte)2); bw.Write(id); }
        protected internal OptSVarExpr()
        {
            Initialize();
        }
        public override String ToString()
        {
            return String.Format("str_var#{0}", id);
        }

        static OptSVarExpr()
        {
        }
    }
    /// <summary>Оптимизированная ссылочная переменная</summary>
    public class OptOVarExpr : OptOExprBase, IOptVarExpr
    {
        /// <summary>
        /// Shared object array; Calc reads source[id] each time it runs.
        /// </summary>
        public Object[] source = null;
        public Int32 id = 0;

        public void Initialize()
        {
        }

        public OptOVarExpr(BinaryReader br, Object[] ovn)
        { Initialize(); source = ovn; id = br.ReadInt32(); }
        /// <summary>
        /// Maps id back through no, so no must be the list used when fixing.
        /// </summary>
        public override IEnumerable<String> GetVarNames(String[] nn, String[] ns, String[] no)
        { return new[] { no[id] }; }
        public override IOptExpr UnFixVarExprs(String[] nn, String[] ns, String[] no)
        { return new UnOptVarExpr(no[id]); }
        public void Calc() { res = source[id]; }
        public override IEnumerable<Action> GetCalc() { return new[] { new Action(Calc) }; }
        /// <summary>
        /// Tag 6, kind 3 for an object variable, then the id.
        /// </summary>
        public override void Save(BinaryWriter bw)
        { bw.Write((Byte)6); bw.Write((Byte)3); bw.Write(id); }
        protected internal OptOVarExpr()
        {
            Initialize();
        }
        public override String ToString()
        {
            return String.Format("obj_var#{0}", id);
        }

        static OptOVarExpr()
        {
        }
    }
}
