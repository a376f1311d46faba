/*
 * Represents a numeric product and quotient: the result is every Positive factor multiplied
 * together, then divided by every Negative factor. Openup flattens nested products into one level,
 * and Optimize folds literal factors. Both of them, and the three variable passes, first rewrite
 * each factor through TransformAllSubExprs. GetCalc yields every factor's steps before this node's
 * Calc, so Calc reads res values that are already computed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public class OptNNMltExpr : OptNExprBase, IOptMltExpr
	{
		public List<OptNExprBase> Positive;
		public List<OptNExprBase> Negative;
		
		public
		
		void InitLists()
		{
			Positive = new List<OptNExprBase>();
			Negative = new List<OptNExprBase>();
		}
		
		
		public
		
		OptNNMltExpr( BinaryReader br, double[] nvn, string[] svn, object[] ovn) 
		{InitLists (); 
			
			// Each count is an Int32 written before its factors, so the order must match Save. A
			// count of zero or less adds no factors.
			var posCount = br.ReadInt32();
			for (int i = 1; i <= posCount; i++)
				Positive.Add((OptNExprBase)OptExprBase.Load(br, nvn, svn, ovn));
			
			var negCount = br.ReadInt32();
			for (int i = 1; i <= negCount; i++)
				Negative.Add((OptNExprBase)OptExprBase.Load(br, nvn, svn, ovn));
			
		}
		
		protected internal
		
		OptNNMltExpr()
		{
			InitLists();
		}
		
		public
		
		bool AnyNegative() 
		{
			return Negative.Any();
		}
		
		public
		
		IEnumerable<OptExprBase> GetPositive() 
		{
			return Positive.Select((OptNExprBase a)=> a as OptExprBase);
		}
		
		public
		
		IEnumerable<OptExprBase> GetNegative() 
		{
			return Negative.Select((OptNExprBase a)=> a as OptExprBase);
		}
		
		
		public override
		
		IEnumerable<string> GetVarNames(
			string[] nn, string[] ns, string[] no
			)
		{
			VarNameSet names = new VarNameSet(nn, ns, no);
			
				// Names from both lists are joined by Concat and are not deduplicated.
				return Positive.SelectMany(names.GetNumExprVarNames).Concat(Negative.SelectMany(names.GetNumExprVarNamesCopy));
			
		}
		
		
		internal
		
		IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
		{
			// Replaces each factor in place and returns this same instance, so this node is
			// changed rather than copied.
			for (int i = 0; i < Positive.Count; i++)
				Positive[i] = f(Positive[i]) as OptNExprBase;
			
			for (int i = 0; i < Negative.Count; i++)
				Negative[i] = f(Negative[i]) as OptNExprBase;
			
			return this;
		}
		
		public override
		
		IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(ne=> ne.FixVarExprs(sn, ss, so, nn, ns, no));
			
		}
		
		public override
		
		IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(ne=> ne.UnFixVarExprs(nn, ns, no));
			
		}
		
		public override
		
		IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
		{
			return this.TransformAllSubExprs(ne=> ne.FinalFixVarExprs(sn, ss, so, nn, ns, no));
			
		}
		
		public override
		
		IOptExpr Openup()
		{TransformAllSubExprs(a=>a.Openup());
			// A new node is built only when some factor is a product. A nested OptNNMltExpr under
			// Positive adds its lists unchanged. Under Negative its lists swap, because dividing
			// by a/b is multiplying by b/a. For example, x/(a/b) becomes x*b/a. Any other
			// IOptMltExpr is kept as a single factor.
			if(Positive.Concat(Negative).Any(a=>a is IOptMltExpr))
			{var res = new OptNNMltExpr();
				
				
				foreach(var a in Positive)
				{
					if(a is OptNNMltExpr nested)
					{
						
						res.Positive.AddRange(nested.Positive);
						res.Negative.AddRange(nested.Negative);
					}
					else
					res.Positive.Add(a);
				}
				
				foreach(var a in Negative)
				{
					if(a is OptNNMltExpr  nested)
					{
						
						res.Negative.AddRange(nested.Positive);
						res.Positive.AddRange(nested.Negative);
					}
					else
					res.Negative.Add(a);
				}
				
				
				return res;
			}else return this;
		}
		
		public override
		
		IOptExpr Optimize()
		{
			// Each factor is optimized, flattened and optimized again, so literals exposed by the
			// flattening also get folded.
			TransformAllSubExprs(a=>a.Optimize().Openup().Optimize());
			
			
			// Literal factors equal to 1 do not change the result and are removed from both lists.
			Positive.RemoveAll(a=> a is IOptLiteralExpr && a.res == 1);
			Negative.RemoveAll(a=> a is IOptLiteralExpr && a.res == 1);
			// A single remaining positive factor with no divisors replaces the whole node. For
			// example, 2*1 becomes just 2.
			if(Positive.Count == 1 && Negative.Count == 0)
			{
				return Positive[0];
				
			}else
			{
				var posct = Positive.Count(a=>a is IOptLiteralExpr);
				var negct = Negative.Count(a=>a is IOptLiteralExpr);
				// When every factor is a literal, the whole node folds to one literal. For
				// example, 6*2/4 gives 3. If both lists are empty (as with 1/1), the result is 1.
				if(posct == Positive.Count && negct == Negative.Count)
				{
					var ans = new OptNLiteralExpr(1);
					
					
					foreach(var a in Positive)
						ans.res *= a.res;
					foreach(var a in Negative)
						ans.res /= a.res;
					
					return ans;
				} else
				
				if(posct < 2 && negct == 0) return this;
				
				else {
					// Otherwise all literals fold into one multiplier that is appended last, and
					// non-literals keep their order. For example, x/2 gives x*0.5, and x*2*3/6
					// gives just x, because a multiplier of 1 is left out.
					var res = new OptNNMltExpr();
					var mlt = 1d;
					
					foreach(var a in Positive)
						if(a is IOptLiteralExpr) mlt*= a.res;
						else res.Positive.Add(a);
					
					foreach(var a in Negative)
						if(a is IOptLiteralExpr) mlt/= a.res;
						else res.Negative.Add(a);
					
					if(mlt != 1) res.Positive.Add( new OptNLiteralExpr(mlt));
					
					return res;
				}
			}
		}
		
		public override
		
		IEnumerable<Action> GetCalc() 
		{
			foreach(var p in Positive) foreach(var a in p.GetCalc()) yield return a;
			
			foreach(var p in Negative) foreach(var a in p.GetCalc()) yield return a;
			
			yield return Calc;
		}
		
		public override
		
		void Save(BinaryWriter bw)
		{
			// Two leading bytes mark the node kind. The reading constructor starts at the first
			// count, so these bytes must be consumed before it is called.
			bw.Write((byte) 3);//СЛЕДИТЬ ЗА ИЗМЕНЕНИЯМИ
			bw.Write((byte) 1);
			
			bw.Write(Positive.Count);
			foreach(var p in Positive) p.Save(bw);
			
			bw.Write(Negative.Count);
			foreach(var p in Negative) p.Save(bw);
		}
		
		public override
		
		string ToString()
		{
			// With no positive factors the text starts with 1, as in (1/a/b). Otherwise it looks
			// like (a*b/c).
			return Positive.Any() ? $"({Positive.JoinToString("*")}{Negative.Select(a=>$"/{a}").JoinToString("")})" : $"(1{Negative.Select(a=>$"/{a}").JoinToString("")})";
		}
		
		internal void Calc()
		{
			// Starting at 1 makes an empty product equal 1. Dividing by a zero factor follows
			// double rules and gives infinity or NaN.
			res = 1;
			for(int i =0; i < Positive.Count; i++) res*= Positive[i].res;
			for(int i =0; i < Negative.Count; i++) res/= Negative[i].res;
		}
		
	}
}
