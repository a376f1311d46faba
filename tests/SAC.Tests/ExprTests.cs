/*
 * Each expression goes from parsed text to OptExprWrapper and is calculated against fresh
 * variables x=7 and s="hello". The theories run every case three ways: plain, optimized knowing
 * nothing, and optimized knowing the variable types. All three must give the same text, or throw
 * the same error type with the same words. Other tests check the printed form and how literals
 * fold.
 */
using System;
using System.Collections.Generic;
using ExprParser;
using Xunit;

public class ExprTests
{
    /// <summary>
    /// Built anew for each call, so a calculation cannot leave values behind for the next one.
    /// </summary>
    static Dictionary<string, double> Nums() => new Dictionary<string, double> { { "x", 7 } };
    static Dictionary<string, string> Strs() => new Dictionary<string, string> { { "s", "hello" } };

    // As ExprStm joins an expression: parsed, converted, calculated with the script's variables.
    static object Calc(string text) => OptExprWrapper.FromExpr(Expr.FromString(text), null).Calc(Nums(), Strs());

    // As an input value of a statement joins it: optimized first, knowing nothing, or that x holds
    // a number and s a string.
    static object Optimized(string text, bool typed)
    {
        var w = OptExprWrapper.FromExpr(Expr.FromString(text), null);
        w.Optimize(typed ? new List<string> { "x" } : new List<string>(), typed ? new List<string> { "s" } : new List<string>());
        return w.Calc(Nums(), Strs());
    }

    [Fact]
    public void AssignmentExpressionUsesVariablesAndPrecedence()
    {
        // Traced: 4^2=16, 3*16=48, 2+48=50, 50-7=43.
        Assert.Equal(43.0, Calc("2+3*4^2-x"));
    }

    /// <summary>
    /// Cases to note: 2^3^2 groups left, (2^3)^2=64 rather than 512. (0-x)^(0-1)^(0-1) is
    /// ((-7)^-1)^-1=-7. An unknown variable gives "". CutStr(s,4,1) is expected to give the indices
    /// 1 through 4 of "hello". An empty string times a count past the int range still gives "".
    /// </summary>
    [Theory]
    [InlineData("1.5", "1.5")]
    [InlineData("10/4", "2.5")]
    [InlineData("2^3^2", "64")]
    [InlineData("(2+3)*4", "20")]
    [InlineData("-5", "-5")]
    [InlineData("-(2+3)", "-5")]
    [InlineData("x", "7")]
    [InlineData("s", "hello")]
    [InlineData("unset", "")]
    [InlineData("s+\"!\"+x", "hello!7")]
    [InlineData("\"ab\"*3", "ababab")]
    [InlineData("s*2", "hellohello")]
    [InlineData("Length(s)", "5")]
    [InlineData("Num(\"12.5\")", "12.5")]
    [InlineData("Ord(\"A\")", "65")]
    [InlineData("DeflyNum(x)", "7")]
    [InlineData("Str(x)+Str(1.5)", "71.5")]
    [InlineData("CutStr(s,4,1)", "ello")]
    [InlineData("s[1..3]", "ell")]
    [InlineData("\"text\"[0..1]", "te")]
    [InlineData("null+1", "1")]
    [InlineData("nan", "NaN")]
    [InlineData("inf", "Infinity")]
    [InlineData("(0-x)^2^0.5", "7")]
    [InlineData("DeflyNum(0-x)^2^0.5", "7")]
    [InlineData("(0-x)^(0-1)^(0-1)", "-7")]
    [InlineData("\"\"*10000000000", "")]
    public void FormsGiveTheirValue(string text, string expected)
    {
        // ObjToStr turns results into text, so a number 7.0 and the text "7" compare alike.
        Assert.Equal(expected, OptExprBase.ObjToStr(Calc(text)));
        Assert.Equal(expected, OptExprBase.ObjToStr(Optimized(text, false)));
        // Knowing that x is a number and s a string may change how the expression is built, but
        // never its value.
        Assert.Equal(expected, OptExprBase.ObjToStr(Optimized(text, true)));
    }

    [Theory]
    [InlineData("a+b", "(a+b)")]
    [InlineData("a*b", "(a*b)")]
    [InlineData("a+b-c*d/e", "(a+b-(c*d/e))")]
    public void PrintedExpressionReadsBackTheSame(string text, string printed)
    {
        // Each group is put in parentheses: the additive chain stays in one group and the product
        // c*d/e nests inside it.
        Assert.Equal(printed, Expr.FromString(text).ToString());
        // Reading the printed form back prints it unchanged.
        Assert.Equal(printed, Expr.FromString(printed).ToString());
    }

    [Fact]
    public void LiteralsFoldToOneLiteralAndVariablesStay()
    {
        var w = OptExprWrapper.FromExpr(Expr.FromString("Str(2+3*4)+\"-\"+Length(\"abc\")"), null);
        w.Optimize(new List<string>(), new List<string>());
        // Str(2+3*4) is "14" and Length("abc") is 3, so the whole sum is known ahead and folds to
        // the single literal "14-3".
        Assert.IsType<OptSLiteralExpr>(w.GetMain());
        Assert.Equal("14-3", w.Calc(Nums(), Strs()));

        var v = OptExprWrapper.FromExpr(Expr.FromString("x*2+1"), null);
        v.Optimize(new List<string>(), new List<string>());
        // x is unknown when optimizing, so the expression stays computed; with x=7 it gives
        // 7*2+1=15.
        Assert.IsNotAssignableFrom<IOptLiteralExpr>(v.GetMain());
        Assert.Equal(15.0, v.Calc(Nums(), Strs()));
    }

    /// <summary>
    /// s*(1-x) gives 1-7=-6, so the message must carry -6. s[1..9] runs past the five letters of
    /// "hello". Num("x") is a type error, not a parse error.
    /// </summary>
    [Theory]
    [InlineData("(1+2", typeof(CorrespondingCharNotFoundException), "')'")]
    [InlineData("\"abc", typeof(CorrespondingCharNotFoundException), "'\"'")]
    [InlineData("*3", typeof(InvalidCharException), "'*'")]
    [InlineData("", typeof(EmptyExprException), "empty")]
    [InlineData("a b", typeof(CanNotParseException), "a b")]
    [InlineData("Foo(1)", typeof(UnknownFunctionNameException), "Foo")]
    [InlineData("Length(s,s)", typeof(InvalidFuncParamCountException), "got 2")]
    [InlineData("Length(1)", typeof(InvalidFuncParamTypesException), "Length")]
    [InlineData("\"a\"-\"b\"", typeof(CannotSubStringExprException), "subtract")]
    [InlineData("s/2", typeof(CannotDivStringExprException), "divide")]
    [InlineData("\"ab\"*(0-2)", typeof(CanNotMltNegStringException), "-2")]
    [InlineData("s*(1-x)", typeof(CanNotMltNegStringException), "-6")]
    [InlineData("\"ab\"*(0-1)", typeof(CanNotMltNegStringException), "-1")]
    [InlineData("s[0-1..1]", typeof(CutOutOfRangeException), "-1..1")]
    [InlineData("s[1..9]", typeof(CutOutOfRangeException), "1..9")]
    [InlineData("Num(\"x\")", typeof(InvalidFuncParamTypesException), "Num")]
    public void MistakesRaiseTheirOwnError(string text, Type error, string named)
    {
        // The error must be the same whether it shows up while optimizing or while calculating.
        foreach (var e in new[] { Record.Exception(() => Calc(text)), Record.Exception(() => Optimized(text, false)), Record.Exception(() => Optimized(text, true)) })
        {
            Assert.IsType(error, e);
            Assert.Contains(named, e.Message);
        }
    }
}
