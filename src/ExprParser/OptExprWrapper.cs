/*
 * Wraps a compiled expression tree together with the variable slots it is evaluated against, so it
 * can be loaded, saved, re-optimized and run. Variables sit in three pairs of arrays, names and
 * values, for numeric, string and object kinds, paired by index. StartCalc fills the value arrays
 * from dictionaries and then runs MainCalcProc, one delegate combining the actions the root's
 * GetCalc yields. Re-optimizing rebinds the tree to freshly sized arrays and replaces all of this
 * state together. The three subclasses differ only in the static type of the root and how its
 * result is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser {
  
  public abstract class OptExprWrapper 
  {
    
    /// <summary>
    /// Combined from the root's GetCalc actions in the order they are yielded. It is null when that
    /// sequence is empty, because Delegate.Combine over no delegates returns null, and StartCalc
    /// checks for that.
    /// </summary>
    public MainCalcDelegate MainCalcProc;
    
    /// <summary>
    /// n_vars_names[i] names the variable whose value StartCalc writes into n_vars[i]. The s_ and
    /// o_ arrays pair by index in the same way.
    /// </summary>
    public string[] n_vars_names;
    
    public string[] s_vars_names;
    
    public string[] o_vars_names;
    
    /// <summary>
    /// StartCalc writes into these arrays element by element and never replaces them. Only Load,
    /// OptBase and FinalOptBase assign new arrays, and each does so together with binding the tree
    /// to those arrays.
    /// </summary>
    public double[] n_vars;
    
    public string[] s_vars;
    
    public object[] o_vars;
    
    public abstract OptExprBase GetMain();
    
    public abstract void Optimize(List<string> nvn, List<string> svn);
    
    public abstract void FinalOptimize(List<string> nvn, List<string> svn);
    
    public abstract object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars);
    
    /// <summary>
    /// Reads the layout Save writes: three count-prefixed name lists (numeric, string, object),
    /// then the tree. Values are not stored. The value arrays are created here with defaults (0,
    /// empty string, null), and the same instances passed to OptExprBase.Load are kept on the
    /// wrapper.
    /// </summary>
    public static OptExprWrapper Load(System.IO.BinaryReader br) {
      OptExprWrapper res;
      string[] n_vars_names;
      string[] s_vars_names;
      string[] o_vars_names;
      double[] n_vars;
      string[] s_vars;
      object[] o_vars;
      OptExprBase me;
      n_vars_names = PABCSystem.PABCSystem.ArrFill<string>(br.ReadInt32(), "");
      for (var i = 0; i < n_vars_names.Length; i++) {
        n_vars_names[i] = br.ReadString();
      }
      s_vars_names = PABCSystem.PABCSystem.ArrFill<string>(br.ReadInt32(), "");
      for (var i = 0; i < s_vars_names.Length; i++) {
        s_vars_names[i] = br.ReadString();
      }
      o_vars_names = PABCSystem.PABCSystem.ArrFill<string>(br.ReadInt32(), "");
      for (var i = 0; i < o_vars_names.Length; i++) {
        o_vars_names[i] = br.ReadString();
      }
      n_vars = PABCSystem.PABCSystem.ArrFill<double>(n_vars_names.Length, 0d);
      s_vars = PABCSystem.PABCSystem.ArrFill<string>(s_vars_names.Length, "");
      o_vars = PABCSystem.PABCSystem.ArrFill<object>(o_vars_names.Length, null);
      me = OptExprBase.Load(br, n_vars, s_vars, o_vars);
      // The root's runtime type picks the wrapper: numeric first, then string, otherwise the
      // object wrapper.
      if (me is OptNExprBase) {
        res = new OptNExprWrapper(me as OptNExprBase);
      } else {
        if (me is OptSExprBase) {
          res = new OptSExprWrapper(me as OptSExprBase);
        } else {
          res = new OptOExprWrapper(me as OptOExprBase);
        }
      }
      res.n_vars_names = n_vars_names;
      res.s_vars_names = s_vars_names;
      res.o_vars_names = o_vars_names;
      res.n_vars = n_vars;
      res.s_vars = s_vars;
      res.o_vars = o_vars;
      res.MainCalcProc = (Delegate.Combine(me.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action) != null ? new MainCalcDelegate((Delegate.Combine(me.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action).Invoke) : null;
      return res;
    }
    
    public static OptExprWrapper FromExpr(Expr e, System.Func<OptExprBase, OptExprBase> conv) {
      return ExprParser_implementation______.OptConverter.GetOptExprWrapper(e, conv);
    }
    
    /// <summary>
    /// Re-optimizes the tree for a new split of variables. Names in nvn become numeric, names in
    /// svn become string, and every other name the tree reports becomes an object variable.
    /// Example: a tree using x, s and z, with nvn = [x] and svn = [s], gives n = [x], s = [s], o =
    /// [z]. After binding, the tree goes through Optimize, Openup, Optimize. All six arrays and
    /// MainCalcProc are then replaced, so values held in the old arrays are not carried over.
    /// </summary>
    protected internal OptExprBase OptBase(OptExprBase me, List<string> nvn, List<string> svn) {
      OptExprBase res;
      IOptExpr fe;
      List<string> new_nvn;
      List<string> new_svn;
      List<string> new_ovn;
      double[] n_vars;
      string[] s_vars;
      object[] o_vars;
      string[] new_nvn_arr;
      string[] new_svn_arr;
      string[] new_ovn_arr;
      // Unfixing needs the current name arrays, so it must run before those fields are overwritten
      // further down.
      fe = me.UnFixVarExprs(this.n_vars_names, this.s_vars_names, this.o_vars_names);
      new_nvn = new List<string>();
      new_svn = new List<string>();
      new_ovn = new List<string>();
      foreach (var vn in fe.GetVarNames(null, null, null)) {
        // nvn is checked first, so a name listed in both nvn and svn becomes numeric.
        if (nvn.Contains(vn)) {
          new_nvn.Add(vn);
        } else {
          if (svn.Contains(vn)) {
            new_svn.Add(vn);
          } else {
            new_ovn.Add(vn);
          }
        }
      }
      n_vars = PABCSystem.PABCSystem.ArrFill<double>(new_nvn.Count, 0d);
      s_vars = PABCSystem.PABCSystem.ArrFill<string>(new_svn.Count, "");
      o_vars = PABCSystem.PABCSystem.ArrFill<object>(new_ovn.Count, null);
      new_nvn_arr = new_nvn.ToArray();
      new_svn_arr = new_svn.ToArray();
      new_ovn_arr = new_ovn.ToArray();
      // Names are collected into the new arrays in the order GetVarNames yields them, and binding
      // receives those same arrays.
      fe = fe.FixVarExprs(n_vars, s_vars, o_vars, new_nvn_arr, new_svn_arr, new_ovn_arr);
      fe = fe.Optimize().Openup().Optimize();
      res = (OptExprBase)fe;
      this.n_vars_names = new_nvn_arr;
      this.s_vars_names = new_svn_arr;
      this.o_vars_names = new_ovn_arr;
      this.n_vars = n_vars;
      this.s_vars = s_vars;
      this.o_vars = o_vars;
      this.MainCalcProc = (Delegate.Combine(fe.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action) != null ? new MainCalcDelegate((Delegate.Combine(fe.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action).Invoke) : null;
      return res;
    }
    
    /// <summary>
    /// Same steps and same state replacement as OptBase, except that variables are bound with
    /// FinalFixVarExprs instead of FixVarExprs.
    /// </summary>
    protected internal OptExprBase FinalOptBase(OptExprBase me, List<string> nvn, List<string> svn) {
      OptExprBase res;
      IOptExpr fe;
      List<string> new_nvn;
      List<string> new_svn;
      List<string> new_ovn;
      double[] n_vars;
      string[] s_vars;
      object[] o_vars;
      string[] new_nvn_arr;
      string[] new_svn_arr;
      string[] new_ovn_arr;
      fe = me.UnFixVarExprs(this.n_vars_names, this.s_vars_names, this.o_vars_names);
      new_nvn = new List<string>();
      new_svn = new List<string>();
      new_ovn = new List<string>();
      foreach (var vn in fe.GetVarNames(null, null, null)) {
        if (nvn.Contains(vn)) {
          new_nvn.Add(vn);
        } else {
          if (svn.Contains(vn)) {
            new_svn.Add(vn);
          } else {
            new_ovn.Add(vn);
          }
        }
      }
      n_vars = PABCSystem.PABCSystem.ArrFill<double>(new_nvn.Count, 0d);
      s_vars = PABCSystem.PABCSystem.ArrFill<string>(new_svn.Count, "");
      o_vars = PABCSystem.PABCSystem.ArrFill<object>(new_ovn.Count, null);
      new_nvn_arr = new_nvn.ToArray();
      new_svn_arr = new_svn.ToArray();
      new_ovn_arr = new_ovn.ToArray();
      fe = fe.FinalFixVarExprs(n_vars, s_vars, o_vars, new_nvn_arr, new_svn_arr, new_ovn_arr);
      fe = fe.Optimize().Openup().Optimize();
      res = (OptExprBase)fe;
      this.n_vars_names = new_nvn_arr;
      this.s_vars_names = new_svn_arr;
      this.o_vars_names = new_ovn_arr;
      this.n_vars = n_vars;
      this.s_vars = s_vars;
      this.o_vars = o_vars;
      this.MainCalcProc = (Delegate.Combine(fe.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action) != null ? new MainCalcDelegate((Delegate.Combine(fe.GetCalc().Select<Action, Delegate>(a => a).ToArray()) as Action).Invoke) : null;
      return res;
    }
    
    /// <summary>
    /// Copies caller values into the slot arrays by name, then runs MainCalcProc; the subclasses
    /// read the result from the root afterwards. A name missing from the dictionaries gets 0 or an
    /// empty string, so every slot is rewritten on each call. Example: n_vars_names = [x, y] with
    /// {x: 2} leaves n_vars = [2, 0].
    /// </summary>
    protected internal void StartCalc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      string vn;
      for (var i = 0; i < this.n_vars_names.Length; i++) {
        vn = this.n_vars_names[i];
        if (n_vars.ContainsKey(vn)) {
          this.n_vars[i] = n_vars[vn];
        } else {
          this.n_vars[i] = 0d;
        }
      }
      for (var i = 0; i < this.s_vars_names.Length; i++) {
        vn = this.s_vars_names[i];
        if (s_vars.ContainsKey(vn)) {
          this.s_vars[i] = s_vars[vn];
        } else {
          this.s_vars[i] = "";
        }
      }
      // An object variable takes the boxed double if the name is in n_vars, otherwise the string
      // from s_vars, otherwise null.
      for (var i = 0; i < this.o_vars_names.Length; i++) {
        vn = this.o_vars_names[i];
        if (n_vars.ContainsKey(vn)) {
          this.o_vars[i] = n_vars[vn];
        } else {
          if (s_vars.ContainsKey(vn)) {
            this.o_vars[i] = s_vars[vn];
          } else {
            this.o_vars[i] = null;
          }
        }
      }
      if (this.MainCalcProc != null) this.MainCalcProc();
    }
    
    /// <summary>
    /// Writes exactly what Load reads back: each name list as an Int32 count followed by
    /// BinaryWriter strings, in numeric, string, object order, then the root's own Save. Variable
    /// values are not written.
    /// </summary>
    public void Save(System.IO.BinaryWriter bw) {
      bw.Write(this.n_vars_names.Length);
      foreach (var name in this.n_vars_names) {
        bw.Write(name);
      }
      bw.Write(this.s_vars_names.Length);
      foreach (var name in this.s_vars_names) {
        bw.Write(name);
      }
      bw.Write(this.o_vars_names.Length);
      foreach (var name in this.o_vars_names) {
        bw.Write(name);
      }
      GetMain().Save(bw);
    }
  }
  
  public class OptNExprWrapper : OptExprWrapper {
    
    public OptNExprBase Main;
    
    public OptNExprWrapper(OptNExprBase Main) {
      this.Main = Main;
    }
    
    protected internal OptNExprWrapper() {
    }
    
    public override OptExprBase GetMain() {
      return this.Main;
    }
    
    /// <summary>
    /// The cast requires the optimized root to still be an OptNExprBase. Otherwise it throws
    /// InvalidCastException and Main keeps the old root, even though OptBase has already replaced
    /// the arrays and MainCalcProc.
    /// </summary>
    public override void Optimize(List<string> nvn, List<string> svn) {
      this.Main = (OptNExprBase)this.OptBase(this.Main, nvn, svn);
    }
    
    public override void FinalOptimize(List<string> nvn, List<string> svn) {
      this.Main = (OptNExprBase)this.FinalOptBase(this.Main, nvn, svn);
    }
    
    /// <summary>
    /// Returns Main.res as it stands after the combined actions have run.
    /// </summary>
    public double CalcN(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      this.StartCalc(n_vars, s_vars);
      return Main.res;
    }
    
    public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      return this.CalcN(n_vars, s_vars);
    }
    
    public override string ToString() {
      return this.Main.ToString();
    }
  }
  
  /// <summary>
  /// String counterpart of OptNExprWrapper: the same steps, with the root cast to OptSExprBase and
  /// the result read as a string.
  /// </summary>
  public class OptSExprWrapper : OptExprWrapper {
    
    public OptSExprBase Main;
    
    public OptSExprWrapper(OptSExprBase Main) {
      this.Main = Main;
    }
    
    protected internal OptSExprWrapper() {
    }
    
    public override OptExprBase GetMain() {
      return this.Main;
    }
    
    public override void Optimize(List<string> nvn, List<string> svn) {
      this.Main = (OptSExprBase)this.OptBase(this.Main, nvn, svn);
    }
    
    public override void FinalOptimize(List<string> nvn, List<string> svn) {
      this.Main = (OptSExprBase)this.FinalOptBase(this.Main, nvn, svn);
    }
    
    public string CalcS(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      this.StartCalc(n_vars, s_vars);
      return Main.res;
    }
    
    public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      return this.CalcS(n_vars, s_vars);
    }
    
    public override string ToString() {
      return this.Main.ToString();
    }
  }
  
  /// <summary>
  /// Main is typed OptExprBase here, so optimization may turn the root into any kind without a
  /// cast. The result is read through GetRes.
  /// </summary>
  public class OptOExprWrapper : OptExprWrapper {
    
    public OptExprBase Main;
    
    public OptOExprWrapper(OptOExprBase Main) {
      this.Main = Main;
    }
    
    protected internal OptOExprWrapper() {
    }
    
    public override OptExprBase GetMain() {
      return this.Main;
    }
    
    public override void Optimize(List<string> nvn, List<string> svn) {
      this.Main = this.OptBase(this.Main, nvn, svn);
    }
    
    public override void FinalOptimize(List<string> nvn, List<string> svn) {
      this.Main = this.FinalOptBase(this.Main, nvn, svn);
    }
    
    public override object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars) {
      this.StartCalc(n_vars, s_vars);
      return Main.GetRes();
    }
    
    public override string ToString() {
      return this.Main.ToString();
    }
  }
}
