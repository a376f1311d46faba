using System.Collections.Generic;

namespace StmParser
{
    /// <summary>
    /// Контекст выполнения инструкций - включает все переменные и локальные статические адресса
    /// </summary>
    public class ExecutingContext
    {
        /// <summary>
        /// Скрипт в котором выполняется контекст
        /// </summary>
        public Script scr;

        /// <summary>
        /// Текущий исполняемый Stm-блок
        /// </summary>
        public StmBlock curr;

        /// <summary>
        /// Максимальный размер CallStack
        /// </summary>
        public int max_recursion;

        /// <summary>
        /// Стек вложенного состояния вызова
        /// </summary>
        public Stack<StmBlock> CallStack;

        /// <summary>
        /// Следующее состояние скрипта
        /// </summary>
        public StmBlock next;

        #region Variables

        /// <summary>
        /// Словарь хранящихся имён переменных содержащих строчные значения
        /// </summary>
        public Dictionary<string, string> StringVars;

        /// <summary>
        /// Словарь хранящихся имён переменных содержащих числовые значения
        /// </summary>
        public Dictionary<string, double> NumberVars;

        #endregion

        /// <summary>
        /// This gives a fresh context: no pending returns and no variables.
        /// </summary>
        public void InitCollections()
        {
            CallStack = new Stack<StmBlock>();
            StringVars = new Dictionary<string, string>();
            NumberVars = new Dictionary<string, double>();
        }

        /// <param name="scr">Скрипт исполнения</param>
        /// <param name="entry_point">Точка исполнения - текущая инструкция</param>
        /// <param name="max_recursion">Максимальная вложенность вызовов</param>
        public ExecutingContext(Script scr, StmBlock entry_point, int max_recursion)
        {
            InitCollections();
            this.scr = scr;
            this.curr = entry_point;
            this.max_recursion = max_recursion;
        }

        protected internal ExecutingContext()
        {
            InitCollections();
        }

        /// <summary>
        /// Получение адреса возврата из CallStack
        /// </summary>
        /// <param name="bl">Последний при вызове - кошерность сего не проверяется</param>
        public bool Pop(ref StmBlock bl)
        {
            var res = CallStack.Count > 0;
            if (res) bl = CallStack.Pop(); else bl = null;
            return res;
        }

        /// <summary>
        /// Выполняет следующую инструкцию или следует по адресу возврата и выполняет инструкцию - выполнение команд приостанавливается до вызова этого метода
        /// </summary>
        /// <returns>False, если выполнение завершено</returns>
        public bool ExecuteNext()
        {
            // A null current block means the chain has ended. Execution goes on at the return
            // address, or stops if the stack is empty.
            if (curr == null) return Pop(ref curr);
            // next is saved before Execute runs, so that a statement can replace it through the
            // context to jump or call.
            next = curr.next;
            // A block left empty by optimization (one that held only Return) runs nothing.
            curr.Execute?.Invoke(this);
            curr = next;
            return true;
        }

        /// <summary>
        /// Устанавливает значение переменной в контексте
        /// </summary>
        /// <param name="vname">Имя переменной</param>
        /// <param name="val">Значение - может принимать значения double, string и все то, что равно null</param>
        public void SetVar(string vname, object val)
        {
            // A variable lives in only one of the two dictionaries, so the other entry is removed.
            // Any other value, null included, deletes the variable.
            if (val is double vald)
            {
                StringVars.Remove(vname);
                NumberVars[vname] = vald;
            }
            else if (val is string vals)
            {
                NumberVars.Remove(vname);
                StringVars[vname] = vals;
            }
            else
            {
                NumberVars.Remove(vname);
                StringVars.Remove(vname);
            }
        }

        #region Состояние

        /// <summary>
        /// Складывает состояние (результат выполнения ICallOper) на стек состояний
        /// </summary>
        public void Push(StmBlock bl)
        {
            CallStack.Push(bl);
            // The check happens after the push, so depth max_recursion is allowed and one more
            // throws.
            if (CallStack.Count > max_recursion)
                throw new RecursionTooBig(scr, max_recursion);
        }

        #endregion
    }
}
