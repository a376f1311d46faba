// Stand-in for the PascalABC.NET runtime (PABCSystem), which no package registry serves.
// It holds only the members that SAC calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PABCSystem
{
    public static class PABCSystem
    {
        static readonly System.Random rnd = new System.Random();

        public static T[] ArrFill<T>(int n, T x) => Enumerable.Repeat(x, n).ToArray();

        public static bool TryStrToFloat(string s, ref double res) =>
            s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out res);

        public static bool TryStrToInt(string s, ref int res) => int.TryParse(s, out res);

        public static bool __TypeCheckAndAssignForIsMatch<T>(object o, ref T res)
        {
            if (!(o is T t)) return false;
            res = t;
            return true;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            var c = a;
            a = b;
            b = c;
        }

        public static double Random()
        {
            lock (rnd) return rnd.NextDouble();
        }

        public static void Sleep(int ms) => System.Threading.Thread.Sleep(ms);

        public static void Halt()
        {
            Console.Out.Flush();
            Environment.Exit(0);
        }

        /// <summary>
        /// Passes the object to Console.Write, so a list or array prints as its type name, whereas
        /// PascalABC.NET's Write prints its elements in brackets.
        /// </summary>
        public static void Write(object o) => Console.Write(o);

        public static void Writeln(object o) => Console.WriteLine(o);

        public static void WritelnFormat(string format, params object[] args) => Console.WriteLine(format, args);

        public static void Readln() => Console.ReadLine();

        /// <summary>
        /// At the end of the input there is nothing left to answer with, so it throws instead of
        /// returning.
        /// </summary>
        public static string ReadlnString(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine() ?? throw new System.IO.EndOfStreamException("End of input");
        }

        public static List<T> Lst<T>(params T[] items) => new List<T>(items);

        public static int Ceil(double x) => (int)Math.Ceiling(x);

        public static int Min(int a, int b) => Math.Min(a, b);

        public static char ChrAnsi(byte b) => (char)b;

        public static IEnumerable<T> SeqGen<T>(int n, Func<int, T> f) => Enumerable.Range(0, n).Select(f);

        public static string ahd(char c, int n) => n > 0 ? new string(c, n) : "";
    }
}

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        public static bool IsDigit(char c) => char.IsDigit(c);

        public static bool IsLetter(char c) => char.IsLetter(c);

        public static IEnumerable<int> To(int from, int to) => Enumerable.Range(from, Math.Max(0, to - from + 1));

        public static void Deconstruct<T>(T self, ref T res) => res = self;

        public static void RemoveLast<T>(List<T> l) => l.RemoveAt(l.Count - 1);

        public static string JoinIntoString<T>(this IEnumerable<T> self, string delim) => string.Join(delim, self);

        public static string JoinToString<T>(this IEnumerable<T> self, string delim) => string.Join(delim, self);

        public static IEnumerable<Tuple<int, T>> Numerate<T>(this IEnumerable<T> self, int from) =>
            self.Select((x, i) => Tuple.Create(from + i, x));

        public static string Remove(this string self, params string[] parts) =>
            parts.Aggregate(self, (s, p) => s.Replace(p, ""));

        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> self, int n)
        {
            var l = self.ToList();
            return l.Take(l.Count - n);
        }

        public static IEnumerable<T> Sorted<T>(this IEnumerable<T> self) => self.OrderBy(x => x);

        public static int IndexOf<T>(this T[] self, T x) => Array.IndexOf(self, x);

        public static TR[] ConvertAll<T, TR>(this T[] self, Func<T, TR> f) => self.Select(f).ToArray();
    }
}
