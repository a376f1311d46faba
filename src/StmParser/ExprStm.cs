using System;
using System.Collections.Generic;

using ExprParser;
using ExprParser_implementation______;
using System.IO;

namespace StmParser
{
    /// <summary>
    /// Встроенная математическая операция
    /// </summary>
    public sealed class ExprStm : StmBase
    {
        public string v_name;
        public OptExprWrapper Expression;
        
        public void InitVarName() 
        { 
            if(v_name == null) v_name = "";
        }

        protected internal ExprStm()
        {
            InitVarName();
        }

        /// <summary>
        /// Загружает из потока и создаёт с ним ExprStm
        /// </summary>
        /// <param name="sbs">Скрипт содержащий данную операцию - необходим для вычисления ссылок</param>
        public static ExprStm Load(BinaryReader br, StmBlock[] sbs)
        {
            var res = new ExprStm();
            res.v_name = br.ReadString();
            res.Expression = OptExprWrapper.Load(br);
            return res;
        }

        /// <summary>
        /// Создаёт операцию обращения к встроенному выражению с заданным текстом
        /// Вызывает предварительный анализ выражения и связывает с result
        /// </summary>
        public ExprStm(StmBlock sb, string text)
        {
            InitVarName();
            // The text is split at the first '='. The left side is the variable name and the right
            // side is the expression.
            var arr = text.SmartSplit("=", 2);
            v_name = arr[0];
            Expression = OptExprWrapper.FromExpr(Expr.FromString(arr[1]), null);
        }

        internal void Calc(ExecutingContext ec)
        {
            ec.SetVar(v_name,
                Expression.Calc(ec.NumberVars, ec.StringVars));
        }

        #region Save & Load


        public override IEnumerable<Action<ExecutingContext>> GetCalc()
        {
            return new Action<ExecutingContext>[] { Calc };
        }

        /// <summary>
        /// The type tag 0 marks an ExprStm in the binary form. The reader has to use the same tag
        /// and field order.
        /// </summary>
        public override void Save(System.IO.BinaryWriter bw)
        {
            bw.Write((byte)0);
            bw.Write(v_name);
            Expression.Save(bw);
        }

        #endregion
    }
}
