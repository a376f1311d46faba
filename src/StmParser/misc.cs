/*
 * Script statements that move the mouse cursor, read its position and read keyboard state through
 * User32 calls. Each statement is built from a parsed parameter array whose operands start at
 * par[1], is written by Save, and is rebuilt by the matching Load. Optimize can replace a
 * statement with an OperConst* variant when its numeric operands turn out to be static. At run
 * time GetCalc yields the actions that evaluate the operands first and then Calc, which reads
 * their res values, so that order must be kept. Save tags use category 3, with kinds 1 to 4 for
 * the dynamic forms and 129 to 131 for the constant forms.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using ExprParser;

using static PABCSystem.PABCSystem;
using static MiscData;

namespace StmParser
{
  /// <summary>
  /// Moves the cursor to x and y, two numeric inputs that may still depend on script variables
  /// until Optimize shows them to be static.
  /// </summary>
  public class OperMousePos: OperStmBase
  {
    /// <summary>
    /// The import is public and static so that OperConstMousePos can call it as
    /// OperMousePos.SetCursorPos instead of declaring its own.
    /// </summary>
    [DllImport("User32.dll", CharSet = CharSet.Ansi)]
    public static extern void SetCursorPos(int x, int y);
    public InputNValue x,y;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperMousePos() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperMousePos();
      // Load reads x before y, the same order Save writes them after its two tag bytes; changing
      // one order without the other shifts every later field in the stream.
      res.x = InputNValue.Load(br);
      res.y = InputNValue.Load(br);
      return res;
    }
    
    public OperMousePos(StmBlock sb, string[] par): this()
    {
      // par[0] is not read here, so at least three entries are needed: x comes from par[1] and y
      // from par[2]. A two-entry array throws InsufficientOperParamCount.
      if (par.Length<3) throw new InsufficientOperParamCount(scr,3,par);
      x = new DInputNValue(par[1],sb);
      y = new DInputNValue(par[2],sb);
    }
    
    /// <summary>
    /// Both inputs are optimized first. When both are SInputNValue, their res values are converted
    /// with NumToInt and the whole statement becomes OperConstMousePos. Otherwise this statement is
    /// returned, keeping the optimized inputs.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      x = x.Optimize(nvn,svn);
      y = y.Optimize(nvn,svn);
      if (x is SInputNValue && y is SInputNValue)
        return new OperConstMousePos(NumToInt(x.res),NumToInt(y.res));
      else return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      // Category byte 3 followed by kind byte 1 marks a dynamic MousePos, as opposed to kind 129
      // for the constant form.
      bw.Write((byte)3);
      bw.Write((byte)1);
      x.Save(bw);
      y.Save(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      SetCursorPos(NumToInt(x.res),NumToInt(y.res));
    }
    /// <summary>
    /// The x and y actions come before Calc so that their res fields hold current values when
    /// SetCursorPos reads them.
    /// </summary>
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return x.GetCalc();
      yield return y.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public class OperGetKey: OperStmBase
  {
    [DllImport("User32.dll", CharSet = CharSet.Ansi)]
    public static extern byte GetKeyState(byte nVirtKey);
    /// <summary>
    /// KeyCode is a numeric input that is checked at run time to lie in 1 to 254. vname names the
    /// variable that receives the result, 1 or 0.
    /// </summary>
    public InputNValue KeyCode;
    public string vname;
    
    #region PreCompile
    public void InitDefaults()
    {
      // A null name would make BinaryWriter.Write(string) throw in Save, so it is replaced by an
      // empty string.
      if (vname==null) vname = "";
    }
    protected internal OperGetKey() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperGetKey();
      res.KeyCode = InputNValue.Load(br);
      res.vname = br.ReadString();
      return res;
    }
    
    public OperGetKey(StmBlock sb, string[] par): this()
    {
      if (par.Length<3) throw new InsufficientOperParamCount(scr,3,par);
      KeyCode = new DInputNValue(par[1],sb);
      vname = par[2];
    }
    
    /// <summary>
    /// For a static code, the range check runs once here, so an invalid constant fails during
    /// optimization and not at run time. For example, 65 becomes OperConstGetKey(65, vname), while
    /// 0 or 255 throws InvalidKeyCodeException.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      KeyCode = KeyCode.Optimize(nvn,svn);
      int k;
      if (KeyCode is SInputNValue)
      {
        k = NumToInt(KeyCode.res);
        // The bounds keep the value inside a byte so the cast to byte for GetKeyState cannot wrap.
        // 0 and 255 are excluded as well.
        if (k<1 || k>254)
          throw new InvalidKeyCodeException(scr,k);
        else return new OperConstGetKey((byte)k,vname);
      }
      else return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)2);
      KeyCode.Save(bw);
      bw.Write(vname);
    }
    /// <summary>
    /// The dynamic code is only known now, so the same 1 to 254 check is repeated before the byte
    /// cast. The variable is set to 1 when bit 128 of the returned state byte is set, and to 0
    /// otherwise.
    /// </summary>
    internal void Calc(ExecutingContext ec)
    {
      int k = NumToInt(KeyCode.res);
      if (k<1 || k>254)
        throw new InvalidKeyCodeException(scr,k);
      else
      {
        ec.SetVar(vname,(GetKeyState((byte)k)&128)==128?1d:0d);
      }
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return KeyCode.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  /// <summary>
  /// Mirrors OperGetKey in parsing, range checks and Save layout (kind 3 instead of 2). Calc tests
  /// bit 1 of the key state, the Win32 toggle bit, instead of bit 128.
  /// </summary>
  public class OperGetKeyTrigger: OperStmBase
  {
    [DllImport("User32.dll", CharSet = CharSet.Ansi)]
    public static extern byte GetKeyState(byte nVirtKey);
    public InputNValue KeyCode;
    public string vname;
    
    #region PreCompile
    public void InitDefaults()
    {
      if (vname==null) vname = "";
    }
    protected internal OperGetKeyTrigger() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperGetKeyTrigger();
      res.KeyCode = InputNValue.Load(br);
      res.vname = br.ReadString();
      return res;
    }
    
    public OperGetKeyTrigger(StmBlock sb, string[] par): this()
    {
      if (par.Length<3) throw new InsufficientOperParamCount(scr,3,par);
      KeyCode = new DInputNValue(par[1],sb);
      vname = par[2];
    }
    
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      KeyCode = KeyCode.Optimize(nvn,svn);
      int k;
      if (KeyCode is SInputNValue)
      {
        k = NumToInt(KeyCode.res);
        if (k<1 || k>254)
          throw new InvalidKeyCodeException(scr,k);
        else return new OperConstGetKeyTrigger((byte)k,vname);
      }
      else return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)3);
      KeyCode.Save(bw);
      bw.Write(vname);
    }
    internal void Calc(ExecutingContext ec)
    {
      int k = NumToInt(KeyCode.res);
      if (k<1 || k>254)
        throw new InvalidKeyCodeException(scr,k);
      else
      {
        // For example, a state byte of 0x81 sets the variable to 1 because its low bit is set,
        // while 0x80 sets it to 0.
        ec.SetVar(vname,(GetKeyState((byte)k)&1)==1?1d:0d);
      }
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return KeyCode.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public partial class OperGetMousePos: OperStmBase
  {
    /// <summary>
    /// Fills the Point at the given address. Calc passes the address of a local, so no managed
    /// object needs pinning.
    /// </summary>
    [DllImport("User32.dll", CharSet = CharSet.Ansi)]
    public static extern unsafe void GetCursorPos(Point* p);
    /// <summary>
    /// These are the names of the variables that receive the coordinates, not numeric inputs, so
    /// there is nothing to fold and the class has no Optimize override.
    /// </summary>
    public string x,y;
    
    #region PreCompile
    public void InitDefaults()
    {
      if (x==null) x = "";
      if (y==null) y = "";
    }
    protected internal OperGetMousePos() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperGetMousePos();
      res.x = br.ReadString();
      res.y = br.ReadString();
      return res;
    }
    
    public OperGetMousePos(StmBlock sb, string[] par): this()
    {
      if (par.Length<3) throw new InsufficientOperParamCount(scr,3,par);
      x = par[1];
      y = par[2];
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)4);
      bw.Write(x);
      bw.Write(y);
    }
    /// <summary>
    /// Only Calc is yielded because there are no operand inputs to evaluate beforehand.
    /// </summary>
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public partial class OperGetMousePos
  {
    internal unsafe void Calc(ExecutingContext ec)
    {
      var p = new Point();
      GetCursorPos(&p);
      // Coordinates come back as ints and are stored as doubles, because SetVar is used here for
      // numeric variables.
      ec.SetVar(x,(double)p.x);
      ec.SetVar(y,(double)p.y);
    }
  }
  
  /// <summary>
  /// MousePos with both coordinates known in advance.
  /// </summary>
  public class OperConstMousePos: OperStmBase
  {
    /// <summary>
    /// Coordinates are already converted with NumToInt by OperMousePos.Optimize. They are written
    /// as 32-bit ints and read back with ReadInt32 in the same x, y order.
    /// </summary>
    public int x,y;
    
    #region PreCompile
    protected internal OperConstMousePos() { }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperConstMousePos();
      res.x = br.ReadInt32();
      res.y = br.ReadInt32();
      return res;
    }
    
    public OperConstMousePos(int x, int y): this()
    {
      this.x = x;
      this.y = y;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)129);
      bw.Write(x);
      bw.Write(y);
    }
    /// <summary>
    /// No operands are evaluated and no conversion happens at run time; the stored ints go straight
    /// to the shared SetCursorPos import.
    /// </summary>
    internal void Calc(ExecutingContext ec)
    {
      OperMousePos.SetCursorPos(x,y);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  /// <summary>
  /// GetKey with a key code known in advance.
  /// </summary>
  public class OperConstGetKey: OperStmBase
  {
    /// <summary>
    /// The code was range-checked to 1 to 254 by OperGetKey.Optimize before construction. Load
    /// reads the byte back without repeating that check.
    /// </summary>
    public byte KeyCode;
    public string vname = "";
    
    #region PreCompile
    protected internal OperConstGetKey() { }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperConstGetKey();
      res.KeyCode = br.ReadByte();
      res.vname = br.ReadString();
      return res;
    }
    
    public OperConstGetKey(byte KeyCode, string vname): this()
    {
      this.KeyCode = KeyCode;
      this.vname = vname;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)130);
      bw.Write(KeyCode);
      bw.Write(vname);
    }
    internal void Calc(ExecutingContext ec)
    {
      // Uses OperGetKey's import and the same bit-128 test as OperGetKey.Calc, minus the range
      // check, since the byte was validated when the statement was built.
      ec.SetVar(vname,(OperGetKey.GetKeyState(KeyCode)&128)==128?1d:0d);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  /// <summary>
  /// GetKeyTrigger with a key code known in advance.
  /// </summary>
  public class OperConstGetKeyTrigger: OperStmBase
  {
    /// <summary>
    /// Built by OperGetKeyTrigger.Optimize from a code already checked to lie in 1 to 254.
    /// </summary>
    public byte KeyCode;
    public string vname = "";
    
    #region PreCompile
    protected internal OperConstGetKeyTrigger() { }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperConstGetKeyTrigger();
      res.KeyCode = br.ReadByte();
      res.vname = br.ReadString();
      return res;
    }
    
    public OperConstGetKeyTrigger(byte KeyCode, string vname): this()
    {
      this.KeyCode = KeyCode;
      this.vname = vname;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)3);
      bw.Write((byte)131);
      bw.Write(KeyCode);
      bw.Write(vname);
    }
    internal void Calc(ExecutingContext ec)
    {
      // Tests bit 1 of the state byte like OperGetKeyTrigger.Calc and writes 1 or 0 into vname.
      ec.SetVar(vname,(OperGetKeyTrigger.GetKeyState(KeyCode)&1)==1?1d:0d);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
}
