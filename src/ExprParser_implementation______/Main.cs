/*
 * Turns expression text into a node tree using 1-based positions, so each character index
 * subtracts 1. GetSimpleExpr sorts one operand span into a bracketed group, a string literal with
 * an optional cut, a number, a variable or a function call. ParseOrderedOps then groups
 * operator/operand pairs into power, product and sum nodes. SmartSplit, FindNext and SmartCheckAll
 * scan text while stepping over quoted and bracketed parts. LoadFunc rebuilds a saved function
 * node from a reader by its type byte.
 */
using System.Linq;

namespace ExprParser_implementation______
{
	[ExprParserHelperAttribute]
	public static class ExprParser_implementation______
	{
		/// <summary>
		/// Type bytes 1 to 6 each pick a function node built from the reader and the three value
		/// arrays; any other byte throws InvalidFuncTException.
		/// </summary>
		public static ExprParser.IOptFuncExpr LoadFunc(System.IO.BinaryReader br, byte t, double[] nvn, string[] svn, object[] ovn)
		{
			switch (t)
			{
				case 1:
					return new OptFunc_Length(br, nvn, svn, ovn);
				case 2:
					return new OptFunc_Num(br, nvn, svn, ovn);
				case 3:
					return new OptFunc_Ord(br, nvn, svn, ovn);
				case 4:
					return new OptFunc_DeflyNum(br, nvn, svn, ovn);
				case 5:
					return new OptFunc_Str(br, nvn, svn, ovn);
				case 6:
					return new OptFunc_CutStr(br, nvn, svn, ovn);
			}
			throw new ExprParser.InvalidFuncTException(t);
		}
		
		/// <summary>
		/// Splits at each str outside quotes and parentheses into at most c parts; e.g. "a,(b,c),d"
		/// with "," scans i=2 and i=8, and the slices give "a", "(b,c)", "d".
		/// </summary>
		public static string[] SmartSplit(this string self, string str = " ", int c = -1)
		{
			if (self == "" || c == 0)
				return new string[1] { "" };
			else if (c == 1)
				return new string[1] { self };
			else
			{
				// c becomes the number of separators to collect; the default -1 turns into -2,
				// which Count never reaches, so there is no limit.
				c--;
				var str_ind_lst = new System.Collections.Generic.List<int>();
				for (var i = 1; i + str.Length - 1 < self.Length; i++)
				{
					if (self[i - 1] == '"')
						i = FindNext(self, i + 1, '"');
					else if (self[i - 1] == '(')
						i = FindNext(self, i + 1, ')');
					else if (PABCSystem_implementation______.PABCSystem_implementation______.To(1, str.Length).All(j => str[j - 1] == self[i + j - 2]))
					{
						str_ind_lst.Add(i);
						if (str_ind_lst.Count == c)
							break;
					}
				}
				if (str_ind_lst.Count == 0)
					return new string[1] { self };
				else
				{
					// Slices between separator positions: the first part ends before the first
					// one, and each later part starts str.Length characters past a separator.
					var res = new string[str_ind_lst.Count + 1];
					res[0] = self.Substring(0, str_ind_lst[0] - 1);
					for (var i = 0; i <= str_ind_lst.Count - 2; i++)
						res[i+1] = self.Substring(str_ind_lst[i] + str.Length - 1, str_ind_lst[i + 1] - str_ind_lst[i] - str.Length);
					res[res.Length - 1] = self.Substring(str_ind_lst[str_ind_lst.Count - 1] + str.Length - 1);
					return res;
				}
			}
		}
		
		/// <summary>
		/// Returns the 1-based position of ch at or after from, recursing over nested (), "" and []
		/// groups; ch is tested first, so a quote closes rather than nests when searching for '"'.
		/// </summary>
		public static int FindNext(string self, int from, char ch)
		{
			var orig_from = from;
			while (true)
			{
				if (from > self.Length)
					throw new ExprParser.CorrespondingCharNotFoundException(self, ch, orig_from);
				if (self[from - 1] == ch)
					return from;
				else if (self[from - 1] == '(')
					from = FindNext(self, from + 1, ')');
				else if (self[from - 1] == '"')
					from = FindNext(self, from + 1, '"');
				else if (self[from - 1] == '[')
					from = FindNext(self, from + 1, ']');
				// After a nested group returns its closer, this steps past it.
				from++;
			}
		}
		
		/// <summary>
		/// First pass folds each run of ^-linked operands, including the base before the first ^,
		/// into a PowExpr; second pass folds * and / runs into an MltExpr. E.g. a+b*c^d becomes
		/// Plus(a, Mlt(b, Pow(c,d))).
		/// </summary>
		public static ExprParser.ComplexExpr ParseOrderedOps(string text, System.Collections.Generic.List<ExprCoord> cl)
		{
			var res_lst = new System.Collections.Generic.LinkedList<System.Tuple<ArithOp, ExprParser.Expr>>(cl.Select(ec => System.Tuple.Create(ec.Op, GetSimpleExpr(text, ec))));
			var in_run = false;
			var buf_lst = new System.Collections.Generic.List<System.Tuple<ArithOp, ExprParser.Expr>>();
			for (var res_lst_enm = res_lst.First.Next; res_lst_enm != null; res_lst_enm = res_lst_enm.Next)
				if (in_run)
				{
					if (res_lst_enm.Value.Item1 == ArithOp.pow)
						buf_lst.Add(res_lst_enm.Value);
					else
					{
						in_run = false;
						var buf_expr = new ExprParser.PowExpr();
						buf_expr.Positive.AddRange(buf_lst.Select(t => t.Item2));
						// The folded node takes the place of the run and keeps the operator that
						// linked the run's first operand to what came before it.
						res_lst.AddBefore(res_lst_enm, System.Tuple.Create(buf_lst[0].Item1, (ExprParser.Expr)buf_expr));
						foreach (var el in buf_lst)
							res_lst.Remove(el);
						buf_lst.Clear();
					}
				}
				else
				{
					if (res_lst_enm.Value.Item1 == ArithOp.pow)
					{
						in_run = true;
						buf_lst.Add(res_lst_enm.Previous.Value);
						buf_lst.Add(res_lst_enm.Value);
					}
				}
			
			// A run that reaches the end of the list is closed here and appended, since it was the
			// tail.
			if (in_run)
			{
				in_run = false;
				var buf_expr = new ExprParser.PowExpr();
				buf_expr.Positive.AddRange(buf_lst.Select(t => t.Item2));
				res_lst.AddLast(System.Tuple.Create(buf_lst[0].Item1, (ExprParser.Expr)buf_expr));
				foreach (var el in buf_lst)
					res_lst.Remove(el);
				buf_lst.Clear();
			}
			
			for (var res_lst_enm = res_lst.First.Next; res_lst_enm != null; res_lst_enm = res_lst_enm.Next)
				if (in_run)
				{
					if (res_lst_enm.Value.Item1 == ArithOp.Multiply || res_lst_enm.Value.Item1 == ArithOp.divide)
						buf_lst.Add(res_lst_enm.Value);
					else
					{
						in_run = false;
						var buf_expr = new ExprParser.MltExpr();
						// The first operand is always positive, because its operator links the
						// whole product outward; later operands split by * and /.
						buf_expr.Positive.Add(buf_lst.First().Item2);
						buf_expr.Positive.AddRange(buf_lst.Skip(1).Where(t => t.Item1 == ArithOp.Multiply).Select(t => t.Item2));
						buf_expr.Negative.AddRange(buf_lst.Skip(1).Where(t => t.Item1 == ArithOp.divide).Select(t => t.Item2));
						res_lst.AddBefore(res_lst_enm, System.Tuple.Create(buf_lst[0].Item1, (ExprParser.Expr)buf_expr));
						foreach (var el in buf_lst)
							res_lst.Remove(el);
						buf_lst.Clear();
					}
				}
				else
				{
					if (res_lst_enm.Value.Item1 == ArithOp.Multiply || res_lst_enm.Value.Item1 == ArithOp.divide)
					{
						in_run = true;
						buf_lst.Add(res_lst_enm.Previous.Value);
						buf_lst.Add(res_lst_enm.Value);
					}
				}
			
			if (in_run)
			{
				var buf_expr = new ExprParser.MltExpr();
				buf_expr.Positive.Add(buf_lst.First().Item2);
				buf_expr.Positive.AddRange(buf_lst.Skip(1).Where(t => t.Item1 == ArithOp.Multiply).Select(t => t.Item2));
				buf_expr.Negative.AddRange(buf_lst.Skip(1).Where(t => t.Item1 == ArithOp.divide).Select(t => t.Item2));
				res_lst.AddLast(System.Tuple.Create(buf_lst[0].Item1, (ExprParser.Expr)buf_expr));
				foreach (var el in buf_lst)
					res_lst.Remove(el);
				buf_lst.Clear();
			}
			
			if (res_lst.Count == 1)
				return res_lst.First.Value.Item2 as ExprParser.ComplexExpr;
			else if (res_lst.All(t => t.Item1 > ArithOp.minus))
			{
				var buf_expr = new ExprParser.MltExpr();
				for (var res_lst_enm = res_lst.First; res_lst_enm != null; res_lst_enm = res_lst_enm.Next)
					if (res_lst_enm.Value.Item1 == ArithOp.divide)
						buf_expr.Negative.Add(res_lst_enm.Value.Item2);
					else
						buf_expr.Positive.Add(res_lst_enm.Value.Item2);
				
				return buf_expr;
			}
			else
			{
				// Otherwise a sum: minus operands go negative and all others, including the first,
				// go positive.
				var buf_expr = new ExprParser.PlusExpr();
				for (var res_lst_enm = res_lst.First; res_lst_enm != null; res_lst_enm = res_lst_enm.Next)
					if (res_lst_enm.Value.Item1 == ArithOp.minus)
						buf_expr.Negative.Add(res_lst_enm.Value.Item2);
					else
						buf_expr.Positive.Add(res_lst_enm.Value.Item2);
				
				return buf_expr;
			}
		}
		
		public static ExprParser.Expr GetSimpleExpr(string text, ExprCoord ec)
		{
			return GetSimpleExpr(text, ec.StartPos, ec.EndPos);
		}
		
		/// <summary>
		/// si1..si2 is an inclusive 1-based span; an empty span throws EmptyExprException.
		/// </summary>
		public static ExprParser.Expr GetSimpleExpr(string text, int si1, int si2)
		{
			if (si1 > si2)
				throw new ExprParser.EmptyExprException(text, si1);
			else if (text[si1 - 1] == '(')
				if (text[si2 - 1] == ']')
				{
					var j = FindNext(text, si1 + 1, ')');
					
					var source = text.Substring(si1 - 1, j - si1 + 1);
					var bounds = SmartSplit(text.Substring(j + 1, si2 - j - 2), "..");
					if (bounds.Length != 2)
						throw new ExprParser.InvalidUseOfStrCut(text);
					return new ExprParser.FuncExpr("cutstr", source, bounds[0], bounds[1]);
				}
				else
					return ExprParser.Expr.FromString(text, si1 + 1, si2 - 1);
			else if (text[si1 - 1] == '"')
			{
				var j = FindNext(text, si1 + 1, '"');
				// text[j] is the character right after the closing quote, so this checks whether a
				// cut follows.
				if (j != si2 && text[j + 1 - 1] == '[')
				{
					if (FindNext(text, j + 2, ']') != si2)
						throw new ExprParser.ExtraCharsException(text, si1, si2, FindNext(text, j + 2, ']'));
					var source = text.Substring(si1 - 1, j - si1 + 1);
					var bounds = SmartSplit(text.Substring(j + 1, si2 - j - 2), "..");
					if (bounds.Length != 2)
						throw new ExprParser.InvalidUseOfStrCut(text);
					return new ExprParser.FuncExpr("cutstr", source, bounds[0], bounds[1]);
				}
				else
				{
					if (j != si2)
						throw new ExprParser.ExtraCharsException(text, si1, si2, j);
					// The literal is the text between the quotes, taken as it stands.
					return new ExprParser.SLiteralExpr(text.Substring(si1, si2 - si1 - 1));
				}
			}
			else
			{
				var str = text.Substring(si1 - 1, si2 - si1 + 1);
				// Only digits and a decimal point are allowed with invariant formatting, so a sign
				// or spaces make this fail.
				if (double.TryParse(str, System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.NumberFormatInfo(), out var d))
					return new ExprParser.NLiteralExpr(d);
				else if (SmartCheckAll(str, ch => char.IsLetter(ch) || char.IsDigit(ch), '_', '[', '.'))
					return new ExprParser.VarExpr(str);
				else if (!SmartCheckAll(str, ch => ch != '(') && FindNext(str, FindNext(str, 1, '(') + 1, ')') == si2 - si1 + 1)
				{
					var open = FindNext(str, 1, '(');
					return new ExprParser.FuncExpr(str.Substring(0, open - 1), SmartSplit(str.Substring(open, str.Length - open - 1), ","));
				}
				else
					throw new ExprParser.CanNotParseException(str);
			}
		}
		
		/// <summary>
		/// Для каждого символа в строке применяется f, a так же проверяется, является ли этот символ одним из указанных разрешённых, или это скобка и скобки
		/// </summary>
		public static bool SmartCheckAll(string self, System.Func<char, bool> f, params char[] allowed_chars)
		{
			// An empty string gives true.
			var res = true;
			for (var i = 1; i <= self.Length; i++)
			{
				if (!(f(self[i - 1]) || allowed_chars.Contains(self[i - 1])))
				{
					res = false;
					break;
				}
				// A group's opener must pass the test, but its inner characters and closer are
				// skipped.
				if (self[i - 1] == '(')
					i = FindNext(self, i + 1, ')');
				else if (self[i - 1] == '"')
					i = FindNext(self, i + 1, '"');
				else if (self[i - 1] == '[')
					i = FindNext(self, i + 1, ']');
			}
			return res;
		}
	}
	
	public class ExprParserHelperAttribute : System.Attribute
	{
	}
}
