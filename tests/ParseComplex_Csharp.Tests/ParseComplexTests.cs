/*
 * Tests the parser end to end: the constructor resets the shared Global10 settings and builds a
 * fresh ParseComplex, and each test evaluates a string and compares either the text
 * ToStringComplex prints or the message of the thrown Exception. One test runs Module1.Main with
 * console input and output redirected to strings. Expressions such as &dec, &culture or &j change
 * settings while they run, so the reset keeps one test's settings out of the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ParseComplex_Csharp.Math10;
using Xunit;

// Global10 holds the base, angle mode, decimals, letter and culture for every parser: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ParseComplexTests
{
    readonly ParseComplex parser;

    public ParseComplexTests()
    {
        Global10.curBase = Global10.Base.Decimal;
        Global10.angleMode = Global10.AngleModes.radians;
        Global10.nDec = 15;
        Global10.sImg = "i";
        parser = new ParseComplex();
    }

    // Evaluates and prints the result the way Module1 does.
    string Eval(string expr)
    {
        return parser.Evaluate(expr).ToStringComplex(parser.decimals, parser.Imaginary, parser.CultureInfo);
    }

    [Fact]
    public void ProgramPrintsResultThenVariablesDemoAndNegativeExponentKeepsX()
    {
        var output = new StringWriter();
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        // Three input lines go to Main; the checks below expect 5 for 2+3 and 0.5 for 2^-x, which
        // means x still holds 1 there.
        Console.SetIn(new StringReader("2+3\n2^-x\ns\n"));
        Console.SetOut(output);
        try
        {
            Module1.Main();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        string text = output.ToString();
        Assert.Contains("5 (1 iterations, average time = ", text);
        Assert.Contains("x = 1" + Environment.NewLine + "y = 1600" + Environment.NewLine + "z = 1" + Environment.NewLine + "t = 4", text);
        Assert.Contains("0.5 (1 iterations", text);
        // Splitting on the text and taking one off the piece count counts how often it appears, so
        // each line must be printed exactly twice.
        Assert.Equal(2, text.Split("Eval. string = 0.495789773726116").Length - 1);
        Assert.Equal(2, text.Split("Eval. vars. = 0.495789773726116").Length - 1);
    }

    [Theory]
    // arithmetic and implied operators
    [InlineData("2+3*4-1", "13")]
    [InlineData("(2)3", "8")]
    [InlineData("3(4)", "12")]
    [InlineData("-2^2", "-4")]
    [InlineData("2^-1", "0.5")]
    [InlineData("(-2)^3", "-8")]
    // complex values and the imaginary letter
    [InlineData("(1+2i)(3-i)", "5+5i")]
    [InlineData("sqrt(-4)", "2i")]
    [InlineData("i^2", "-1")]
    [InlineData("exp(i*pi)", "-1")]
    [InlineData("conj(1+i)", "1-1i")]
    [InlineData("&j 2j", "2j")]
    // functions and angle modes
    [InlineData("sin(pi/2)", "1")]
    [InlineData("logten 100", "2")]
    [InlineData("acosh 2", "1.316957896924816")]
    [InlineData("cos -1", "0.54030230586814")]
    [InlineData("abs(3+4i)", "5")]
    [InlineData("norm(3+4i)", "25")]
    [InlineData("&deg sin 90", "1")]
    [InlineData("&grad sin 100", "1")]
    [InlineData("&deg sqrt 4", "2")]
    // operators, bases, decimals and cultures
    [InlineData("5!", "120")]
    [InlineData("0!", "1")]
    [InlineData("6 XOR 3", "5")]
    [InlineData("5 and -1", "5")]
    [InlineData("7 mod 3", "1")]
    [InlineData("&h 0ff", "255")]
    [InlineData("&o 17", "15")]
    [InlineData("&dec 3 1/3", "0.333")]
    [InlineData("&dec 99 1/3", "0.333333333333333")]
    [InlineData("1,234.5+1", "1235.5")]
    [InlineData("&culture es-ES 1,5+1", "2,5")]
    // aliases and constants
    [InlineData("√9", "3")]
    [InlineData("2*π", "6.283185307179586")]
    [InlineData("Pi", "3.141592653589793")]
    [InlineData("ARCSIN(1)", "1.570796326794896")]
    public void EvaluatesAsTheProgramPrints(string expr, string expected)
    {
        Assert.Equal(expected, Eval(expr));
    }

    [Theory]
    [InlineData("(2+3", "Missing a matching ')'.")]
    [InlineData("2 3", "n/a: missing an operator  2 [ 3 ] ")]
    [InlineData("#", "Found an unknown or illegal token:  [ #")]
    [InlineData("&o 19", "Found an unknown or illegal token: &o [ 19 ] ")]
    [InlineData("(0-3)!", "Found an unknown or illegal token: (0-3) [ ! ] ")]
    [InlineData("round(i)", "Specified argument was out of the range of valid values.")]
    public void ErrorsCarryTheirMessage(string expr, string message)
    {
        // StartsWith is used because the message may carry more text after the expected start.
        Assert.StartsWith(message, Assert.Throws<Exception>(() => parser.Evaluate(expr)).Message);
    }

    [Fact]
    public void EvaluateWithDictionaryReadsTheOnePassed()
    {
        parser.vars.Add("x", Complex.one);
        Assert.Equal(2, parser.Evaluate("x+1").ToDouble());
        // The dictionary overload reads x from the dictionary it is given, not from parser.vars,
        // so x is 5 and the result is 6.
        Assert.Equal(6, parser.Evaluate(new Dictionary<string, Complex> { { "x", new Complex(5) } }).ToDouble());
    }
}
