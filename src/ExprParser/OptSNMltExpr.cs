/*
 * Represents a string Base repeated a number of times given by the numeric Positive, giving a
 * string result. Optimize and Calc apply the same rule: the count is rounded to a whole number,
 * must be finite and not negative, and the total length must fit in an int. Openup merges a
 * product-shaped Base, so only one string factor remains and the numeric factors join one
 * OptNNMltExpr. GetCalc runs the steps for Base and then Positive before Calc.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public class OptSNMltExpr : OptSExprBase, IOptMltExpr
	{
		public OptSExprBase Base;
		public OptNExprBase Positive;
		
		public
		
		void InitFields()
		{
			
		}

		public 
		
		OptSNMltExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
		{
			InitFields();
			
			Base = (OptSExprBase) OptExprBase.Load(br, nvn, svn, ovn);
			Positive = (OptNExprBase) OptExprBase.Load(br, nvn, svn, ovn);
			
		}
		
		protected internal
		
		OptSNMltExpr()
		{
			InitFields();
		}
		
		public 
		
		bool AnyNegative()
		{
			return false;
		}
		
		public 
		
		IEnumerable<OptExprBase> GetPositive()
		{
			// Base and the count are exposed as two positive factors, which lets an enclosing
			// Openup take this node apart.
			return new OptExprBase[]{Base, Positive};
		}
		
		public 
		
		IEnumerable<OptExprBase> GetNegative()
		{
			return new OptExprBase[]{};
		}
		
		public override
		
		IEnumerable<string> GetVarNames(
			string[] nn, string[] ns, string[] no
			)
		{
			return Base.GetVarNames(nn, ns, no).Concat(Positive.GetVarNames(nn, ns, no));
		}
		
		internal
		
		IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
		{
			// Both parts are replaced in place, and this same instance is returned.
			Base = f(Base) as OptSExprBase;
			Positive = f(Positive) as OptNExprBase;
			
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
		{
			this.TransformAllSubExprs(ne=> ne.Openup());
			var res = this;
			// When Base is itself a product, its positive factors are redistributed. The first
			// string factor becomes the new Base, and a second one throws. Numeric factors go into
			// the new count product, and anything else is converted by AsDefinitelyNumExpr or
			// throws. For example, (s*2)*3 becomes s*(2*3).
			if(this.Base is IOptMltExpr element)
			{
				res = new OptSNMltExpr();
				var posnew = new OptNNMltExpr();
				
				
				foreach(var e in element.GetPositive())
				{
					if(e is OptSExprBase)
					{
						if(res.Base == null)
						{
							res.Base = e as OptSExprBase;
						} else throw new CannotMltALotStringsException(null, new object[]{ null, null });
					} else 
					
					if(e is OptNExprBase)
						posnew.Positive.Add(e as OptNExprBase);
					else posnew.Positive.Add(OptExprBase.AsDefinitelyNumExpr(e, ()=>{ throw new CannotMltALotStringsException(null, new object[]{ null, null }); }) as OptNExprBase );
				}
				
				
				// A count that is already a numeric product is spliced in with its divisors; any
				// other count is added as one factor.
				if(this.Positive is OptNNMltExpr count_mlt)
				{
					posnew.Positive.AddRange(count_mlt.Positive);
					posnew.Negative.AddRange(count_mlt.Negative);
				}
				else posnew.Positive.Add(this.Positive);
				
				res.Positive = posnew;
			}
			
			return res;
		}
		
		public override
		
		IOptExpr Optimize()
		{
			// Each part is optimized, flattened and optimized again, so literals exposed by the
			// flattening are folded too.
			TransformAllSubExprs(a=>a.Optimize().Openup().Optimize());
			
			// When both parts are literals, the repetition is done now and the node becomes a
			// string literal.
			if(Base is IOptLiteralExpr && Positive is IOptLiteralExpr)
			{
				var x = Base.res;
				var d = Positive.res;
				
				if(double.IsNaN(d) || double.IsInfinity(d)) throw new CannotConvertToIntException(this, d);
				
				// Rounds half up to a whole count; for example 2.5 gives 3, 2.4 gives 2 and -1 gives -1.
				var c = (BigInteger)Math.Floor(d+0.5);
				// c is a BigInteger, so a huge count cannot overflow before the length check. For
				// example, a count of 3e9 on a one-character string gives a length over
				// int.MaxValue and throws.
				if(c < 0) throw new CanNotMltNegStringException(this, c);
				
				var len = c*x.Length;
				if(len > int.MaxValue) throw new TooBigStringException(this, len);
				
				var ans = new StringBuilder((int)len);
				
				// For an empty string the length check passes even for a huge count. Setting cnt
				// to 0 avoids converting such a count to int, which would throw. For example, "ab"
				// with d=2.6 gives c=3 and "ababab".
				var cnt = x.Length == 0 ? 0 : (int)c;
				for(int i = 1; i <= cnt; i++)
					ans.Append(x);
				return new OptSLiteralExpr(ans.ToString());
				
			}
			else if(Positive is IOptLiteralExpr && Positive.res == 1) return Base;
			return this;
		}
		
		public override
		
		IEnumerable<Action> GetCalc() 
		{
			foreach(var a in Base.GetCalc()) yield return a;
			foreach(var a in Positive.GetCalc()) yield return a;
			
			yield return Calc;
		}
		
		public override
		
		void Save(BinaryWriter bw)
		{
			// Two leading bytes mark the node kind. The reading constructor then loads Base first
			// and the count second, matching this order.
			bw.Write((byte) 3);//СЛЕДИТЬ ЗА ИЗМЕНЕНИЯМИ
			bw.Write((byte) 2);
			Base.Save(bw);
			Positive.Save(bw);
		}
		
		public override
		
		string ToString()
		{
			return $"({Base}*{Positive})";
		}
		
		
		internal void Calc()
		{
			// This is the same rule as the literal branch of Optimize, applied to the children's
			// results at run time. The two must stay in step.
			var x = Base.res;
			var d = Positive.res;
			
			if(double.IsNaN(d) || double.IsInfinity(d)) throw new CannotConvertToIntException(this, d);
			
			var c = (BigInteger)Math.Floor(d+0.5);
			if(c < 0) throw new CanNotMltNegStringException(this, c);
			
			var len = c*x.Length;
			if(len > int.MaxValue) throw new TooBigStringException(this, len);
			
			var ans = new StringBuilder((int)len);
			
			
			var cnt = x.Length == 0 ? 0 : (int)c;
			for(int i = 1; i <= cnt; i++)
				ans.Append(x);
			
			res = ans.ToString();
		}
	}
}
