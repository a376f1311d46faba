/*
 * Models a string expression Base repeated a number of times given by Positive, and exposes itself
 * as a product whose only factors are those two children. Openup flattens a Base that is itself a
 * product into an OptSNMltExpr holding one string factor and an OptNNMltExpr count of numeric
 * multipliers and divisors. Optimize rewrites to OptSNMltExpr when the count is numeric, or folds
 * literal counts. Calc turns the count into a non-negative integer and builds the repeated string.
 * Load and Save read and write Base then Positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Numerics;
using System.IO;

namespace ExprParser
{
    public class OptSOMltExpr : OptSExprBase, IOptMltExpr 
    {
        public OptSExprBase Base;
        public OptExprBase Positive;

        public void Init()
        {
        }

        /// <summary>
        /// Base is read before Positive, the same order Save writes them; the direct cast throws
        /// InvalidCastException if the first loaded node is not an OptSExprBase.
        /// </summary>
        public OptSOMltExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
        {
            Init();
            Base = (OptSExprBase)OptExprBase.Load(br, nvn, svn, ovn);
            Positive = OptExprBase.Load(br, nvn, svn, ovn);
        }

        #region IOptMltExpr Members

        /// <summary>
        /// This product has no divisors, so GetNegative is empty and GetPositive yields exactly
        /// Base and Positive.
        /// </summary>
        public bool AnyNegative()
        {
            return false;
        }

        public IEnumerable<OptExprBase> GetPositive()
        {
            return new OptExprBase[] { Base, Positive };
        }

        public IEnumerable<OptExprBase> GetNegative()
        {
            return new OptExprBase[0];
        }

        #endregion

        /// <summary>
        /// Base's names come first, then Positive's; a variable used in both children appears
        /// twice, since nothing removes duplicates.
        /// </summary>
        public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
        {
            return Base.GetVarNames(nn, ns, no).Concat(Positive.GetVarNames(nn, ns, no));
        }

        /// <summary>
        /// Replaces both children in place and returns this node; because of the as casts, a result
        /// of the wrong type becomes null instead of throwing.
        /// </summary>
        internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
        {
            this.Base = f(Base) as OptSExprBase;
            this.Positive = f(Positive) as OptExprBase;
            return this;
        }

        /// <summary>
        /// The fix, unfix and final-fix passes all mutate this node's children and return the same
        /// instance.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return this.TransformAllSubExprs(expr => expr.FixVarExprs(sn, ss, so, nn, ns, no));
        }

        public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
        {
            return this.TransformAllSubExprs(expr => expr.UnFixVarExprs(nn, ns, no));
        }

        public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
        {
            return this.TransformAllSubExprs(expr => expr.FinalFixVarExprs(sn, ss, so, nn, ns, no));
        }

        public override IOptExpr Openup()
        {
            // Children are opened first, so a product nested inside Base is already flattened
            // before its factors are read.
            this.TransformAllSubExprs(expr => expr.Openup());
            if (this.Base is IOptMltExpr)
            {
                var base_mlt = this.Base as IOptMltExpr;
                {
                    // Example: Base = s*2/4 with Positive 3 gives res.Base = s, count positives
                    // [2, 3] and negatives [4]. If no factor is a string expression, res.Base
                    // stays null.
                    var res = new OptSNMltExpr();
                    var count = new OptNNMltExpr();
                    res.Positive = count;
                    foreach (var mult in base_mlt.GetPositive())
                    {
                        if (mult is OptSExprBase)
                        {
                            if (res.Base == null)
                            {
                                res.Base = mult as OptSExprBase;
                            }
                            else
                            {
                                // Only one string factor may appear; a second one throws.
                                throw new CannotMltALotStringsException(this, res.Base, mult);
                            }
                        }
                        else if (mult is OptNExprBase)
                        {
                            count.Positive.Add(mult as OptNExprBase);
                        }
                        else
                        {
                            // A factor that is neither string nor numeric is converted to a
                            // numeric expression, and the callback throws if that fails.
                            count.Positive.Add(OptExprBase.AsDefinitelyNumExpr(mult, () =>
                            {
                                throw new CannotMltALotStringsException(null, null, null);
                            }) as OptNExprBase);
                        }
                    }

                    foreach (var div in base_mlt.GetNegative())
                    {
                        if (div is OptSExprBase)
                        {
                            // A string divisor has no meaning, so any string in the denominator
                            // throws.
                            throw new CannotDivStringExprException(this, base_mlt.GetPositive(), base_mlt.GetNegative());
                        }
                        else if (div is OptNExprBase)
                        {
                            count.Negative.Add(div as OptNExprBase);
                        }
                        else
                        {
                            count.Negative.Add(OptExprBase.AsDefinitelyNumExpr(div, () =>
                            {
                                throw new CannotDivStringExprException(null, null, null);
                            }) as OptNExprBase);
                        }
                    }

                    // When Positive is itself a product, its factors merge into the count, so
                    // (s*a)*(b/c) becomes s*(a*b/c); AddRange enumerates at once, so conversion
                    // failures throw here.
                    if (this.Positive is IOptMltExpr)
                    {
                        var count_mlt = this.Positive as IOptMltExpr;
                        count.Positive.AddRange(count_mlt.GetPositive().Select(pc =>
                        {
                            return OptExprBase.AsDefinitelyNumExpr(pc, () =>
                            {
                                throw new CannotMltALotStringsException(null, null);
                            }) as OptNExprBase;
                        }));
                        count.Negative.AddRange(count_mlt.GetNegative().Select(pc =>
                        {
                            return OptExprBase.AsDefinitelyNumExpr(pc, () =>
                            {
                                throw new CannotDivStringExprException(null, null, null);
                            }) as OptNExprBase;
                        }));
                    }
                    else
                    {
                        // Otherwise Positive joins the count as a single numeric factor.
                        count.Positive.Add(OptExprBase.AsDefinitelyNumExpr(this.Positive, () =>
                        {
                            throw new CannotMltALotStringsException(null, null);
                        }) as OptNExprBase);
                    }

                    return res;
                }
            }
            else
            {
                return this;
            }
        }

        public override IOptExpr Optimize()
        {
            this.TransformAllSubExprs(expr =>
            {
                // Each child is optimized, opened and optimized again, so constants produced by
                // opening get folded.
                return expr.Optimize().Openup().Optimize();
            });
            // A string count cannot repeat a string.
            if (this.Positive is OptSExprBase)
                throw new CannotMltALotStringsException(this, this.Base, this.Positive);
            else if (this.Positive is OptNExprBase)
            {
                // A numeric count is handed to OptSNMltExpr, and that node's Optimize result
                // replaces this one.
                OptSNMltExpr repeat = new OptSNMltExpr();
                repeat.Base = this.Base;
                repeat.Positive = this.Positive as OptNExprBase;
                return repeat.Optimize();
            }
            else if (this.Positive is IOptLiteralExpr)
            {
                // For a literal count, 0 yields an empty string literal and 1 yields Base itself;
                // any other value keeps this node.
                var value = OptExprBase.ObjToNum((this.Positive as OptExprBase).GetRes());
                if (value == 0)
                {
                    return new OptSLiteralExpr("");
                }
                else if (value == 1)
                {
                    return this.Base;
                }
                else return this;
            }
            return this;
        }

        public override IEnumerable<Action> GetCalc()
        {
            // Calc reads Base.res and Positive.GetRes(), so both children need their results
            // before it runs.
            var calc = new BaseAndPositiveCalcEnumerator();
            calc.node = this;
            return calc;
        }

        #region Constructors
        public override void Save(BinaryWriter bw)
        {
            // Writes two tag bytes, then the children in the order the BinaryReader constructor
            // reads them.
            bw.Write((byte)3);
            bw.Write((byte)3);
            this.Base.Save(bw);
            this.Positive.Save(bw);
        }

        protected internal OptSOMltExpr()
        {
            Init();
        }

        #endregion
        #region Helpers

        public override string ToString()
        {
            return $"({Base}*{Positive})";
        }

        internal void Calc()
        {
            var str = Base.res;
            var count = Positive.GetRes();
            // A null count gives an empty result rather than an error.
            if (count == null)
            {
                this.res = "";
                return;
            }
            else if (count is string)
            {
                throw new CannotMltALotStringsException(this, Base, count);
            }

            // This is an unboxing cast, so a count boxed as any type other than double throws
            // InvalidCastException.
            double d = (double)count;
            if (double.IsNaN(d) || double.IsInfinity(d))
                throw new CannotConvertToIntException(this, d);

            // Adds 0.5 before rounding down, so 2.5 gives 3 and 2.4 gives 2; a count of -0.3 becomes
            // 0 and is accepted, -1 stays -1.
            var bigint = new BigInteger(Math.Floor(d + 0.5)); // Округление к ближайшему integer 
            // Example: a count of -1.2 rounds to -1 and throws here.
            if (bigint < 0)
                throw new CanNotMltNegStringException(this, bigint);
            // Example: Base "abc" with a count of 1e9 gives a total of 3e9, which exceeds
            // int.MaxValue and throws.
            var total = bigint * str.Length;
            if (total >= int.MaxValue)
                throw new TooBigStringException(this, total);
            var sb = new StringBuilder((int)total);
            // The cast is safe only because total passed the check; an empty Base repeats nothing,
            // whatever its count.
            int repeats = str.Length == 0 ? 0 : (int)bigint;
            // Example: Base "ab" with count 2.6 rounds to 3, giving "ababab" in a builder sized 6.
            for (int i = 1; i <= repeats; i++)
            {
                sb.Append(str);
            }

            this.res = sb.ToString();
        }

        #endregion
    }
}
