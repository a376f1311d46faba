/*
 * Lists an expression tree's Calc steps in post-order: enumerating a node walks each operand's
 * GetCalc steps recursively, then yields the node's own Calc delegate. Each subclass ties the walk
 * to one node type through its public node field and says which operands come first. Nothing runs
 * during the walk, because the steps are delegates handed to the caller. The walk is lazy, so node
 * is read only when enumeration starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ExprParser
{
	/// <summary>
	/// Calc steps of a node: its operands' steps in order, then the node's own Calc, so every
	/// operand has its result ready when the node reads it.
	/// </summary>
	public abstract class ExprCalcSequence : IEnumerable<Action>
	{
		/// <summary>
		/// The order returned here is the order in which the operands' steps run.
		/// </summary>
		protected abstract IEnumerable<OptExprBase> Operands();
		
		/// <summary>
		/// Returns the delegate without calling it; the caller runs it after every operand step
		/// yielded before it.
		/// </summary>
		protected abstract Action NodeCalc();
		
		public IEnumerator<Action> GetEnumerator()
		{
			// node must be set before enumeration starts; a null node fails here, not at
			// construction.
			foreach (var e in Operands())
				foreach (var a in e.GetCalc())
					yield return a;
			// A node with no operands yields only this step.
			yield return NodeCalc();
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	
	public class ConcatOptNExprCalcIterator : ExprCalcSequence
	{
		public OptNNPlusExpr node;
		/// <summary>
		/// Positive operands run before Negative ones; the explicit OptExprBase argument joins both
		/// lists as the base type.
		/// </summary>
		protected override IEnumerable<OptExprBase> Operands() { return System.Linq.Enumerable.Concat<OptExprBase>(node.Positive, node.Negative); }
		protected override Action NodeCalc() { return node.Calc; }
	}
	
	public class PositiveExprCalcEnumerator : ExprCalcSequence
	{
		public OptSSPlusExpr node;
		protected override IEnumerable<OptExprBase> Operands() { return node.Positive; }
		protected override Action NodeCalc() { return node.Calc; }
	}
	
	public class ConcatExprCalcEnumerator : ExprCalcSequence
	{
		public OptOMltExpr node;
		protected override IEnumerable<OptExprBase> Operands() { return System.Linq.Enumerable.Concat(node.Positive, node.Negative); }
		protected override Action NodeCalc() { return node.Calc; }
	}
	
	public class BaseAndPositiveCalcEnumerator : ExprCalcSequence
	{
		public OptSOMltExpr node;
		/// <summary>
		/// Exactly two operands, Base before Positive, rather than a list as in the other
		/// sequences.
		/// </summary>
		protected override IEnumerable<OptExprBase> Operands() { return new OptExprBase[] { node.Base, node.Positive }; }
		protected override Action NodeCalc() { return node.Calc; }
	}
	
	public class PositiveActionEnumerator : ExprCalcSequence
	{
		public OptNPowExpr node;
		protected override IEnumerable<OptExprBase> Operands() { return node.Positive; }
		protected override Action NodeCalc() { return node.Calc; }
	}
	
	public class PositiveCalcEnumerator : ExprCalcSequence
	{
		public OptOPowExpr node;
		protected override IEnumerable<OptExprBase> Operands() { return node.Positive; }
		protected override Action NodeCalc() { return node.Calc; }
	}
}
