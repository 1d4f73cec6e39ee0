/*
 * Reads an arithmetic expression over complex numbers as text and returns its value.
 * Evaluate(string) first rewrites the text with ReSubstitute and splits it into tokens with ReTot,
 * appending an ESC character as the end marker. A recursive-descent parser then runs in three
 * levels: AddSubsMultDiv handles + - * /, Pow handles ^, and Token handles operands, parentheses,
 * signs, functions, bitwise operators and mode switches. These methods share a cursor over the
 * token array, which Advance moves; InsertOptor splices in implied operators, and ChangePattern
 * re-tokenizes the rest when the number base changes. Culture, imaginary letter, decimals, angle
 * mode and base are static fields of Global10, so a change made by one instance or expression is
 * seen by all of them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using ParseComplex_Csharp.Math10;
using Microsoft.VisualBasic;
public class ParseComplex
{

    /// <summary>
    /// Regex source for one number token, rebuilt by Initialize for the current culture and base;
    /// it is embedded in ReTot, so both must change together.
    /// </summary>
    string sNum;
    Regex ReNum;
    /// <summary>
    /// Tokenizer built in Initialize from alternatives whose order decides which named group a
    /// piece of text lands in.
    /// </summary>
    Regex ReTot;
    /// <summary>
    /// Finds text to rewrite before tokenizing; Substitute maps each hit to its replacement by
    /// position in Global10's parallel arrays.
    /// </summary>
    Regex ReSubstitute;
    /// <summary>
    /// Cursor state of the parser: m is always mc[iC], the token being looked at, so one instance
    /// can run only one evaluation at a time.
    /// </summary>
    Match m;
    /// <summary>
    /// Token array of the current expression; InsertOptor and ChangePattern grow or replace it
    /// during parsing, so its length is not fixed.
    /// </summary>
    Match[] mc;
    MatchCollection mc1;
    /// <summary>
    /// iC indexes mc; LP and RP count parentheses opened and closed, compared once parsing ends.
    /// </summary>
    int iC, LP, RP;
    string _signoDecimal;
    /// <summary>
    /// Degrees to radians (pi/180), applied by EvalFn to the argument of forward trig functions in
    /// degree mode.
    /// </summary>
    public const double degree2Radians = 0.01745329251994329577;
    /// <summary>
    /// Gradians to radians (pi/200), used the same way in gradian mode.
    /// </summary>
    public const double centesimal2Rad = 0.015707963267948967;
    /// <summary>
    /// Longer names come before names they start with, and Initialize adds a lookahead that refuses
    /// a match followed by a letter, so "sinh" is never read as "sin" followed by "h".
    /// </summary>
    public readonly string sImFn = "logtwo|logten|acosh|acoth|acsch|asech|asinh|atanh|floor|round|norm|conj|coth|csch|sech|acos|acot|acsc|asec|asin|atan|cosh|sign|sinh|sqrt|tanh|abs|cos|cot|csc|exp|log|sec|sin|sqr|tan|ln|re|im";
    /// <summary>
    /// Variable table that Evaluate(string) passes to the parser; callers fill it by name.
    /// </summary>
    public Dictionary<string, Complex> vars = new Dictionary<string, Complex>();
    /// <summary>
    /// Table in use for the current evaluation; Token looks variable names up here and throws for
    /// unknown ones.
    /// </summary>
    Dictionary<string, Complex> evalVars;
    public ParseComplex()
    {

        // Goes through the property setter, so the static culture is replaced and the regexes are
        // rebuilt.
        CultureInfo = new CultureInfo("en-US");
    }

    public ParseComplex(CultureInfo cultInfo)
    {

        CultureInfo = cultInfo;
    }

    /// <summary>
    /// Kept in Global10 rather than on the instance; the setter calls Initialize so number and
    /// separator patterns follow the new culture at once.
    /// </summary>
    public CultureInfo CultureInfo
    {
        get
        {
            return Global10.curCulture;
        }

        set
        {
            Global10.curCulture = value;
            Initialize();
        }
    }

    /// <summary>
    /// Only "i" and "j" are kept; any other value, such as "k", becomes "i". Initialize runs again
    /// afterwards, as the property setter does for the culture.
    /// </summary>
    public string Imaginary
    {
        get
        {
            return Global10.sImg;
        }

        set
        {
            if (value != "i" && value != "j")
                value = "i";
            Global10.sImg = value;
            Initialize();
        }
    }

    /// <summary>
    /// Values above 15 or below 0 are stored as 15, so 20 and -1 both give 15; unlike the other
    /// setters this one does not rebuild the regexes.
    /// </summary>
    public int decimals
    {
        get
        {
            return Global10.nDec;
        }

        set
        {
            if (value > 15 || value < 0)
                value = 15;
            Global10.nDec = value;
        }
    }

    /// <summary>
    /// Rebuilds every pattern from the current culture separators, base and substitution lists; it
    /// must run again after any of these changes.
    /// </summary>
    void Initialize()
    {
        _signoDecimal = CultureInfo.NumberFormat.NumberDecimalSeparator;
        string sGroup = CultureInfo.NumberFormat.NumberGroupSeparator;
        string sGroupRE = sGroup;
        // Asc 160 is the no-break space; the pattern then accepts either it or a plain space as a
        // group separator, while other separators are escaped so "," or "." match literally.
        if (Strings.Asc(sGroupRE) == 160)
            sGroupRE = "( |" + sGroupRE + ")";
        else
            sGroupRE = @"\" + sGroupRE;
        // Outside hex mode a number is either digits grouped in threes with an optional fraction,
        // as "1,234,567.5" in en-US, or a digit followed by digits and decimal separators, with an
        // optional exponent such as "e-3". In hex a number must start with a decimal digit ("0ff",
        // not "ff"), and (?!nd) backs off a trailing "a" before "nd", so "5and3" reads as 5,
        // "and", 3.
        if (Global10.curBase != Global10.Base.Hexadecimal)
            sNum = @"(?<num>((\d{1,3}((" + sGroupRE + @"\d{3})+(?!\d))(\" + _signoDecimal + "[0-9]+)?)|[\\d]{1}[\\" + _signoDecimal + @"\d]*)([eE](\s*)[-+]?[0-9]+)?)";
        else
            sNum = @"(?i)(?<num>\d[.0-9a-fA-F]*(?!nd))(?-i)";
        ReNum = new Regex(sNum);
        // Appended to word alternatives so a keyword followed by a letter or underscore is not
        // taken, e.g. "pie" is a variable, not pi.
        string sNo_ = @"(?![a-zA-Z_]+)";
        // "&dec" takes one or two digits, e.g. "&dec 4"; the other switches are &rad, &deg, &grad
        // and single letters for base or imaginary letter.
        string sMode = @"(?i)(?<mode>(&dec\s*(?<dec>\d{1,2})|&(rad|deg|grad|[hobdij])))(?-i)";
        // Numbers and the one-character operators share this alternative; parentheses sit outside
        // every named group, so Token tests them by m.Value.
        string sNumOp = @"(?i)(?<numop>" + sNum + @"|(?<op>[-+*/\^]))(?-i)|\(|\)";
        string sFn = @"(?i)(?<fn>" + sImFn + ")" + sNo_ + @"(?-i)";
        // Bitwise and logic operators, including "%" and the factorial "!", handled in Token's lop
        // branch.
        string sBool = @"(?i)(?<lop>\<\<|\>\>|nand|mod|and|nor|xor|not|or|%|!)" + sNo_ + @"(?-i)";
        // "e" is case-sensitive but "pi" matches in any case; since numbers are tried earlier, the
        // "e" in "2e3" stays part of the number.
        string sPi = @"(?<cnt>e|(?i)pi)" + sNo_;
        string sVar = @"(?<vars>[_a-zA-Z]\w*)+";
        // Catch-all for any other run of text, or a run of commas or dots; Token throws with the
        // position when it meets one.
        string sR = "(?<any>[^\\s←\\,\\.])+|(?<any>\\,|\\.)+";
        // \e is ESC (char 27), the end marker that Evaluate(string) appends; Token's final check
        // compares the first character with it.
        string sEnd = @"(?<end>\e)+";
        // Mode switches win over everything, then numbers and operators, functions, logic
        // operators, constants and variables, then the end marker and finally the catch-all.
        ReTot = new Regex(Strings.Join(new string[] { sMode, sNumOp, sFn, sBool, sPi, sVar, sEnd, sR }, "|"));
        // Case-insensitive; only the vSubstitute alternatives carry the no-letter lookahead, the
        // extended ones do not.
        ReSubstitute = new Regex(Strings.Join(Global10.vExtendSubstitute, "|") + "|(" + Strings.Join(Global10.vSubstitute, "|") + sNo_ + ")", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Parses whatever tokens are in mc, so a prior Evaluate(string) must have filled it. Any
    /// exception is rethrown as a plain Exception carrying only the message.
    /// </summary>
    public Complex Evaluate(Dictionary<string, Complex> vars)
    {
        Complex rslt;
        try
        {
            evalVars = vars;
            iC = 0;
            LP = 0;
            RP = 0;
            // The token list is never empty after Evaluate(string), since the ESC marker always
            // yields at least the end token.
            m = mc[0];
            rslt = AddSubsMultDiv();
            // Counts must agree, so "(2+3" fails here with the ')' message.
            if (!(LP == RP))
                throw new Exception(string.Format(Msg10.Num(101), "'('"));
            // When parsing stops early, tokens other than the end marker remain: "2 3" tokenizes
            // as 2, 3, ESC, parsing stops at iC 1, and 2 < 3 raises the error with "3" marked.
            if (iC + 1 < mc.Length)
                throw new Exception(Msg10.Num(102) + " " + errorAt(iC));
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return rslt;
    }

    /// <summary>
    /// An empty string raises message 100 at once; otherwise the text is rewritten, tokenized and
    /// evaluated with the public vars table.
    /// </summary>
    public Complex Evaluate(string expression)
    {
        Complex rslt;
        try
        {
            if (expression.Length == 0)
                throw new Exception(Msg10.Num(100));
            // Substitution runs before tokenizing, so ReTot only ever sees the replaced text.
            expression = ReSubstitute.Replace(expression, new MatchEvaluator(Substitute));
            // The ESC character becomes the end token that stops all parsing loops.
            mc1 = ReTot.Matches(expression + Strings.Chr(27).ToString());
            mc = new Match[mc1.Count];
            mc1.CopyTo(mc, 0);
            rslt = Evaluate(vars);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return rslt;
    }

    /// <summary>
    /// Returns the vSubstituteBy entry at the index of the matched text in vSubstitute. If no
    /// lookup finds it, l stays -1 and the final indexing throws.
    /// </summary>
    private string Substitute(Match ms)
    {
        int l;
        try
        {
            // An exact match is tried first, before any escaped or lower-case form.
            l = Array.IndexOf(Global10.vSubstitute, ms.Value);

            if (l == -1)
            {
                string s = Strings.LCase(ms.Value);
                // Single characters are stored regex-escaped in vSubstitute, hence the added
                // backslash; "**" is stored as \*\*.
                if (Strings.Len(ms.Value) == 1)
                    l = Array.IndexOf(Global10.vSubstitute, @"\" + ms.Value);
                else if (ms.Value == "**")
                    l = Array.IndexOf(Global10.vSubstitute, @"\*\*");
                else if (ms.Groups["cult"].Success)
                {
                    // A "cult" group switches the culture, which also rebuilds the regexes, and
                    // removes the matched text from the expression.
                    CultureInfo = new CultureInfo(ms.Groups["cult"].Value);
                    return "";
                }
                else
                    l = Array.IndexOf(Global10.vSubstitute, s);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return Global10.vSubstituteBy[l];
    }

    // Funcion AddSubsMultDiv
    private Complex AddSubsMultDiv()
    {
        // Products bind tighter than sums: each additive term is a chain of Pow results joined by
        // * and /, folded left to right. "2+3*4" gives total 2, then term 3*4 = 12, total 14;
        // "8-2-1" gives 6 and then 5.
        Complex total;
        try
        {
            Complex rslt;
            rslt = Pow();

            // Only '+' or '-' are ever assigned, since the loop is entered only on those tokens.
            char op_ = '+';
            char opMul;
            while (Strings.InStr("*/", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
            {
                opMul = m.Value[0];
                Advance();
                if (opMul == '*')
                    rslt *= Pow();
                else  // opMul es '/'
                    rslt /= Pow();
            }

            total = rslt;
            // Each pass reads the next term in full, including its own * and / chain, before
            // adding or subtracting it.
            while (Strings.InStr("-+", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
            {
                op_ = m.Value[0];
                Advance();
                rslt = Pow();
                while (Strings.InStr("*/", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                {
                    opMul = m.Value[0];
                    Advance();
                    if (opMul == '*')
                        rslt *= Pow();
                    else
                        rslt /= Pow();
                }

                if (op_ == '+')
                    total += rslt;
                else if (op_ == '-')
                    total -= rslt;
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return total;
    }

    // Funcion Pow
    private Complex Pow()
    {
        // Token returns a leading sign separately through sign, and it is applied after all
        // powers, so "-2^2" gives -(2^2) = -4.
        Complex rslt;
        int sign = 1;
        try
        {
            rslt = Token(ref sign);

            // Powers fold left to right: "2^3^2" is (2^3)^2 = 64.
            while (Strings.InStr("^", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
            {
                Advance();
                int expSign = 1;
                Complex exponent = Token(ref expSign);
                // The exponent's own sign applies to the exponent alone, so "2^-1" gives 0.5.
                if (expSign == -1)
                    exponent = -exponent;
                rslt = Complex.opPow(rslt, exponent);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        if (sign == -1)
            return -rslt;
        else
            return rslt;
    }

    // Funcion InsertOptor
    private void InsertOptor(string sOptor)
    {
        // Splices a synthetic operator token in at the cursor and points m at it, so the caller's
        // loop sees an operator that was implied. For "2x", tokens 2, x, ESC become 2, *, x, ESC
        // with m on "*".
        var ma = mc;
        mc = new Match[mc.Length + 1];
        if (ma is object)
            Array.Copy(ma, mc, Math.Min(mc.Length + 1, ma.Length));
        // Shifts the tokens from iC onward one place right; iC is at least 1 here, because every
        // caller has already advanced past an operand.
        for (int i = (mc.Length - 1); i >= (iC); i += -1)
            mc[i] = mc[i - 1];
        // The created Match has the "op" group and the operator as its value, which is all the
        // parsing loops inspect.
        m = Regex.Match(sOptor, "(?<op>[*\\^])");
        mc[iC] = m;
    }

    // Funcion Advance
    private void Advance()
    {
        // There is no bounds check; the end token must stop every loop before the cursor can run
        // past mc.
        iC += 1;
        m = mc[iC];
    }

    // Funcion Token
    private Complex Token(ref int sign)
    {
        // Starts as zero, so a token no branch handles, such as the end marker after a trailing
        // operator, gives zero.
        Complex rslt = Complex.zero;
        try
        {
            // Mode switches such as "&deg", "&h" or "&dec 4" may precede an operand; each changes
            // shared state and is consumed before the operand is read.
            while (m.Groups["mode"].Success)
            {
                // "&dec" writes the decimals count straight to Global10 without the 0..15 clamp
                // that the decimals property applies.
                if (m.Groups["dec"].Success)
                    Global10.nDec = int.Parse(m.Groups["dec"].Value);
                else
                {
                    switch (Strings.LCase(m.Value))
                    {
                        case "&rad":
                            {
                                Global10.angleMode = Global10.AngleModes.radians;
                                break;
                            }

                        case "&deg":
                            {
                                Global10.angleMode = Global10.AngleModes.degree;
                                break;
                            }

                        case "&h":
                            {
                                Global10.curBase = Global10.Base.Hexadecimal;
                                ChangePattern();
                                break;
                            }

                        case "&d":
                            {
                                Global10.curBase = Global10.Base.Decimal;
                                ChangePattern();
                                break;
                            }

                        case "&o":
                            {
                                Global10.curBase = Global10.Base.Octal;
                                ChangePattern();
                                break;
                            }

                        case "&b":
                            {
                                Global10.curBase = Global10.Base.Binary;
                                ChangePattern();
                                break;
                            }

                        case "&i":
                            {
                                Global10.sImg = "i";
                                break;
                            }

                        case "&j":
                            {
                                Global10.sImg = "j";
                                break;
                            }

                        case "&grad":
                            {
                                Global10.angleMode = Global10.AngleModes.gradian;
                                break;
                            }
                    }
                }

                Advance();
            }

            // After a closing parenthesis, a following function, imaginary letter or "(" gets an
            // implied "*", and a following number gets an implied "^". So "(2)(3)" gives 6,
            // "(1+1)i" gives 2i, and "(2)3" gives 2^3 = 8.
            if (m.Value == "(")
            {
                Advance();
                LP = LP + 1;
                rslt = AddSubsMultDiv();
                if (m.Value != ")")
                    throw new Exception(string.Format(Msg10.Num(101), "')'"));
                RP = RP + 1;
                Advance();
                if (!(!m.Groups["num"].Success && Strings.InStr(Imaginary + "(", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) <= 0) || m.Groups["fn"].Success)
                {
                    if (m.Groups["num"].Success)
                        InsertOptor("^");
                    else
                        InsertOptor("*");
                }
            }

            else if (m.Groups["num"].Success)
            {
                // Decimal base uses culture-aware double parsing; the other bases go through
                // TryParseHexDecOctBinBaseNum, and the result is converted from decimal to double.
                if (Global10.curBase == Global10.Base.Decimal)
                {
                    double db = 0;
                    if (!double.TryParse(m.Value, NumberStyles.Any, CultureInfo, out db))
                        throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
                    rslt = new Complex(db);
                }
                else
                {
                    decimal decNum = 0.0m;
                    if (!TryParseHexDecOctBinBaseNum(m.Value, ref decNum))
                        throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
                    rslt = new Complex((double)decNum);
                }

                Advance();
                // A variable, the imaginary letter or "(" right after a number implies
                // multiplication: "3i" is 3*i and "2(1+1)" is 4.
                if (m.Groups["vars"].Success || Strings.InStr(Imaginary + "(", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                    InsertOptor("*");
            }

            else
            {
                // Buscar si es variable
                if (m.Groups["vars"].Success)
                {
                    // The imaginary letter is matched as a variable name and mapped to i before
                    // any table lookup.
                    if (m.Value == Imaginary)
                        rslt = Complex.i;
                    else
                    {
                        // The message is only a line break and the marked expression.
                        if (!(evalVars.TryGetValue(m.Value, out rslt)))
                            throw new Exception("\r\n" + errorAt(iC));
                    }

                    Advance();
                    return rslt;
                }


                // Buscar si es constante
                else if (m.Groups["cnt"].Success)
                {
                    // Constants return at once, like variables, so no function, operator or mode
                    // check runs after them here.
                    if (m.Value == "e")
                        rslt = new Complex(Math.E);
                    else if (Strings.LCase(m.Value) == "pi")
                        rslt = new Complex(Math.PI);
                    Advance();
                    return rslt;
                }
                else if (Strings.InStr("-+", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                {
                    // A run of signs folds into one: each "-" flips it, so "--3" is 3 and "-+-3"
                    // is 3.
                    while (Strings.InStr("-+", m.Value, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                    {
                        if (m.Value == "-")
                            sign = -sign;
                        Advance();
                    }
                    // The same sign reference is passed on, so the folded sign travels up to Pow,
                    // which applies it after powers.
                    rslt = Token(ref sign);
                }
                else if (m.Groups["any"].Success)
                {
                    throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
                }
            }

            if (m.Groups["fn"].Success)
            {
                // The function token is kept because Advance moves m; its argument is one operand
                // read by Token, so "sin 2+1" is sin(2)+1; the argument keeps its own sign.
                var m_ = m;
                Advance();
                int argSign = 1;
                rslt = Token(ref argSign);
                if (argSign == -1)
                    rslt = -rslt;
                rslt = EvalFn(m_.Value, rslt);
            }

            else if (m.Groups["lop"].Success)
            {
                // Factorial needs a real, whole, non-negative operand (0! is 1); the loop multiplies
                // by every integer below it down to 2, so 5 gives 5*4*3*2 = 120.
                if (m.Value == "!")
                {
                    if (rslt == null || !rslt.IsReal())
                        throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
                    double ra = rslt.ToDouble();
                    if (ra != Math.Floor(ra) || ra < 0)
                        throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
                    ra = Math.Max(ra, 1);
                    for (int k = ((int)ra - 1); k >= (2); k += -1)
                        ra *= k;
                    rslt = new Complex(ra);
                    Advance();
                }
                else
                {
                    // The operand already read is the left side and one more Token is the right
                    // side, so "1<<2+1" is (1<<2)+1 = 5. Both sides must be real, and they are cut
                    // to long: "6 and 3" gives 2, "5.7 and 3" gives 1.
                    string FunOp = Strings.LCase(m.Value);
                    Advance();
                    double Re1 = 0;
                    // "not" ignores any left side, so as a prefix it works on zero left by the
                    // empty start: "not 0" gives ~0 = -1.
                    if (FunOp != "not")
                    {
                        if ((rslt.IsReal() == false))
                            throw new ArgumentOutOfRangeException();
                        Re1 = rslt.pRe.ToDouble;
                    }

                    double Re2 = 0;
                    int rightSign = 1;
                    // The right operand's sign is applied here, because Token only reports it.
                    var rightOperand = Token(ref rightSign);
                    if (rightSign == -1)
                        rightOperand = -rightOperand;
                    if (rightOperand.IsReal() == false)
                        throw new ArgumentOutOfRangeException();
                    Re2 = rightOperand.pRe.ToDouble;
                    // A name without a case leaves rslt as the left operand unchanged.
                    switch (FunOp)
                    {
                        case "<<":
                            {
                                rslt = new Complex((long)Re1 << (int)Re2);
                                break;
                            }

                        case ">>":
                            {
                                rslt = new Complex((long)Re1 >> (int)Re2);
                                break;
                            }

                        case "and":
                            {
                                rslt = new Complex((long)Re1 & (long)Re2);
                                break;
                            }

                        case "or":
                            {
                                rslt = new Complex((long)Re1 | (long)Re2);
                                break;
                            }

                        case "nor":
                            {
                                rslt = new Complex(~((long)Re1 | (long)Re2));
                                break;
                            }

                        case "xor":
                            {
                                rslt = new Complex((long)Re1 ^ (long)Re2);
                                break;
                            }

                        case "nand":
                            {
                                rslt = new Complex(~((long)Re1 & (long)Re2));
                                break;
                            }

                        case "not":
                            {
                                rslt = new Complex(~(long)Re2);
                                break;
                            }

                        case "%":
                        case "mod":
                            {
                                // "%" and "mod" use the double remainder, so fractions survive:
                                // "7.5 mod 2" gives 1.5.
                                rslt = new Complex(Re1 % Re2);
                                break;
                            }
                    }
                }
            }
            // A null result, which EvalFn gives for a name it has no case for, is an error unless
            // the cursor is on the end marker.
            if (rslt == null && !(m.Value[0] == Strings.Chr(27)))
            {
                throw new Exception(string.Format(Msg10.Num(5), errorAt(iC)));
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        // Mode switches after an operand are consumed here as well, so they take effect for the
        // tokens that follow.
        while (m.Groups["mode"].Success)
        {
            if (m.Groups["dec"].Success)
                Global10.nDec = int.Parse(m.Groups["dec"].Value);
            else
            {
                switch (Strings.LCase(m.Value))
                {
                    case "&rad":
                        {
                            Global10.angleMode = Global10.AngleModes.radians;
                            break;
                        }

                    case "&deg":
                        {
                            Global10.angleMode = Global10.AngleModes.degree;
                            break;
                        }

                    case "&h":
                        {
                            Global10.curBase = Global10.Base.Hexadecimal;
                            ChangePattern();
                            break;
                        }

                    case "&d":
                        {
                            Global10.curBase = Global10.Base.Decimal;
                            ChangePattern();
                            break;
                        }

                    case "&o":
                        {
                            Global10.curBase = Global10.Base.Octal;
                            ChangePattern();
                            break;
                        }

                    case "&b":
                        {
                            Global10.curBase = Global10.Base.Binary;
                            ChangePattern();
                            break;
                        }

                    case "&i":
                        {
                            Global10.sImg = "i";
                            break;
                        }

                    case "&j":
                        {
                            Global10.sImg = "j";
                            break;
                        }

                    case "&grad":
                        {
                            Global10.angleMode = Global10.AngleModes.gradian;
                            break;
                        }
                }
            }

            Advance();
        }

        return rslt;
    }

    // Funcion ChangePattern
    private void ChangePattern()
    {
        // Regexes are rebuilt for the new base, then everything from the cursor on is
        // re-tokenized, so the numbers after a base switch are read in that base.
        Initialize();
        string sAux = "";
        // The rest of the expression is rebuilt from token texts, so whitespace between tokens is
        // lost: "&h 0ff" becomes "&h0ff" plus the end marker and re-splits as "&h", "0ff", ESC.
        for (int i = iC; i < mc.Length; i++)
        {
            sAux = sAux + mc[i].Value;
        }

        // Tokens before iC are kept; only the tail of mc is replaced, and the array is resized to
        // the new count.
        if (sAux.Length > 0)
        {
            mc1 = Regex.Matches(sAux, ReTot.ToString());
            Array.Resize(ref mc, iC + mc1.Count);
            mc1.CopyTo(mc, iC);
        }
    }

    // Funcion errorAt
    private string errorAt(int iErr)
    {
        // Rebuilds the expression from token texts and brackets the token at iErr. For tokens 2,
        // +, $, ESC and iErr 2 the result is "2+ [ $ ] ".
        string sErr = "";
        try
        {
            int i = 0;
            for (i = 0; i <= iErr - 1; i++)
                sErr = sErr + mc[i].ToString();
            sErr = sErr + " [ " + mc[i].ToString() + " ] ";
            i = i + 1;
            // The loop ends before the last token, the end marker, so ESC is not shown.
            for (; i <= mc.Length - 2; i++)
                sErr = sErr + mc[i].ToString();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return sErr;
    }

    // Invocada en parseComplex.Evaluate y local
    public static Complex EvalFn(string fn, Complex cjoA)
    {
        // Forward trig functions take their argument in the current angle mode; inverse functions
        // and all others work in radians with no scaling. Dispatch goes by name length, then by
        // name, and a name with no case returns null.
        Complex rslt = null;
        try
        {
            fn = Strings.LCase(fn);
            bool bNoReal = false;
            // Only the six forward trig functions are scaled: sin 90 in degree mode becomes
            // sin(90*0.0174532...) = sin(pi/2) = 1.
            bool bAngle = Regex.IsMatch(fn, "^(sin|cos|tan|sec|csc|cot)$");
            if (bAngle && Global10.angleMode == Global10.AngleModes.degree)
                cjoA *= new Complex(degree2Radians);
            else if (bAngle && Global10.angleMode == Global10.AngleModes.gradian)
                cjoA *= new Complex(centesimal2Rad);

            switch (Strings.Len(fn))
            {
                case 6:
                    {
                        switch (fn)
                        {
                            case "logtwo":
                                {
                                    // Base-two logarithm by change of base, ln z / ln 2, so logtwo
                                    // 8 gives 3; logten works the same way with 10.
                                    rslt = Complex.opLn(cjoA) / Math.Log(2);
                                    break;
                                }

                            case "logten":
                                {
                                    rslt = Complex.opLn(cjoA) / Math.Log(10);
                                    break;
                                }
                        }
                        break;
                    }

                case 5:
                    {
                        switch (fn)
                        {
                            case "acosh":
                                {
                                    rslt = Complex.opACosH(cjoA);
                                    break;
                                }

                            case "acoth":
                                {
                                    rslt = Complex.opACotH(cjoA);
                                    break;
                                }

                            case "acsch":
                                {
                                    rslt = Complex.opACscH(cjoA);
                                    break;
                                }

                            case "asech":
                                {
                                    rslt = Complex.opASecH(cjoA);
                                    break;
                                }

                            case "asinh":
                                {
                                    rslt = Complex.opASinH(cjoA);
                                    break;
                                }

                            case "atanh":
                                {
                                    rslt = Complex.opAtanH(cjoA);
                                    break;
                                }

                            case "floor":
                                {
                                    // Uses the real part only; a nonzero imaginary part sets
                                    // bNoReal, which throws after the switch. The same holds for
                                    // round and sign.
                                    rslt = new Complex(Math.Floor(cjoA.pRe.ToDouble));
                                    if (!cjoA.pIm.IsZero())
                                        bNoReal = true;
                                    break;
                                }

                            case "round":
                                {
                                    // Math.Round with no mode rounds halves to even, so round 2.5
                                    // gives 2 and round 3.5 gives 4.
                                    rslt = new Complex(Math.Round(cjoA.pRe.ToDouble));
                                    if (!cjoA.pIm.IsZero())
                                        bNoReal = true;
                                    break;
                                }
                        }
                        break;
                    }

                case 4:
                    {
                        switch (fn)
                        {
                            case "coth":
                                {
                                    rslt = Complex.opCotH(cjoA);
                                    break;
                                }

                            case "csch":
                                {
                                    rslt = Complex.opCscH(cjoA);
                                    break;
                                }

                            case "sech":
                                {
                                    rslt = Complex.opSecH(cjoA);
                                    break;
                                }

                            case "acos":
                                {
                                    rslt = Complex.opACos(cjoA);
                                    break;
                                }

                            case "acot":
                                {
                                    // acot and acsc are computed as atan(1/z) and asin(1/z).
                                    rslt = Complex.opAtan(Complex.one / cjoA);
                                    break;
                                }

                            case "acsc":
                                {
                                    rslt = Complex.opASin(Complex.one / cjoA);
                                    break;
                                }

                            case "asec":
                                {
                                    rslt = Complex.opASec(cjoA);
                                    break;
                                }

                            case "asin":
                                {
                                    rslt = Complex.opASin(cjoA);
                                    break;
                                }

                            case "atan":
                                {
                                    rslt = Complex.opAtan(cjoA);
                                    break;
                                }

                            case "conj":
                                {
                                    rslt = Complex.opConjugate(cjoA);
                                    break;
                                }

                            case "cosh":
                                {
                                    rslt = Complex.opCosH(cjoA);
                                    break;
                                }

                            case "norm":
                                {
                                    rslt = new Complex(cjoA.opNorm(), 0.0);
                                    break;
                                }

                            case "sign":
                                {
                                    rslt = new Complex(Math.Sign(cjoA.pRe.ToDouble));
                                    if (!cjoA.pIm.IsZero())
                                        bNoReal = true;
                                    break;
                                }

                            case "sinh":
                                {
                                    rslt = Complex.opSinH(cjoA);
                                    break;
                                }

                            case "sqrt":
                                {
                                    // sqrt and sqr are both z raised to one half.
                                    rslt = Complex.opPow(cjoA, Complex.oneHalf);
                                    break;
                                }

                            case "tanh":
                                {
                                    rslt = Complex.opTanH(cjoA);
                                    break;
                                }
                        }
                        break;
                    }

                case 3:
                    {
                        switch (fn)
                        {
                            case "abs":
                                {
                                    rslt = cjoA.opAbs();
                                    break;
                                }

                            case "arg":
                                {
                                    rslt = Complex.opArg(cjoA);
                                    break;
                                }

                            case "cos":
                                {
                                    rslt = Complex.opCos(cjoA);
                                    break;
                                }

                            case "cot":
                                {
                                    rslt = Complex.opCot(cjoA);
                                    break;
                                }

                            case "csc":
                                {
                                    rslt = Complex.opCsc(cjoA);
                                    break;
                                }

                            case "exp":
                                {
                                    rslt = Complex.opExp(cjoA);
                                    break;
                                }

                            case "log":
                                {
                                    rslt = Complex.opLn(cjoA);
                                    break;
                                }

                            case "mod":
                                {
                                    rslt = new Complex(cjoA.opModulo(), 0.0);
                                    break;
                                }

                            case "sec":
                                {
                                    rslt = Complex.opSec(cjoA);
                                    break;
                                }

                            case "sin":
                                {
                                    rslt = Complex.opSin(cjoA);
                                    break;
                                }

                            case "sqr":
                                {
                                    rslt = Complex.opPow(cjoA, Complex.oneHalf);
                                    break;
                                }

                            case "tan":
                                {
                                    rslt = Complex.opTan(cjoA);
                                    break;
                                }
                        }
                        break;
                    }

                case 2:
                    {
                        switch (fn)
                        {
                            case "ln":
                                {
                                    rslt = Complex.opLn(cjoA);
                                    break;
                                }

                            case "im":
                                {
                                    // The imaginary part is kept as an imaginary number, not a
                                    // real one: im(3+4i) gives 4i, while re(3+4i) gives 3.
                                    rslt = new Complex(new Rational(0.0), cjoA.pIm);
                                    break;
                                }

                            case "re":
                                {
                                    rslt = new Complex(cjoA.pRe, new Rational(0.0));
                                    break;
                                }
                        }
                        break;
                    }
            }

            // Raised after the switch, so floor, round and sign of a non-real value all fail the
            // same way.
            if (bNoReal)
                throw new ArgumentOutOfRangeException();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return rslt;
    }

    // Funcion TryParseHexDecOctBinBaseNum
    private bool TryParseHexDecOctBinBaseNum(string str, ref decimal result)
    {
        // Reads a number text in the current base into a decimal. It returns false for any
        // character outside that base's digit set or for a second dot, leaving result unchanged;
        // letters count from 10, case-insensitive.
        long Num = 0;
        double NumSndPart = 0;
        string sExclude = "";
        long radix = 10;
        bool ret = false;
        string sPoint = ".";
        try
        {
            // Each base gets a class of disallowed characters and the radix used to accumulate
            // digits.
            switch (Global10.curBase)
            {
                case Global10.Base.Hexadecimal:
                    {
                        sExclude = "[^.0-9abcdef]";
                        radix = 16;
                        break;
                    }

                case Global10.Base.Decimal:
                    {
                        sExclude = "[^.0-9]";
                        radix = 10;
                        break;
                    }

                case Global10.Base.Octal:
                    {
                        sExclude = "[^.0-7]";
                        radix = 8;
                        break;
                    }

                case Global10.Base.Binary:
                    {
                        sExclude = "[^.01]";
                        radix = 2;
                        break;
                    }
            }
            // Eliminar prefijo
            str = str[0] == '&' ? Strings.Mid(str, 3) : str;

            // A leading "&" is dropped together with the letter after it (Mid is 1-based), so
            // "&h1f" is read as "1f" before validation.
            if (Regex.IsMatch(str, "(?i)" + sExclude + "(?-i)"))
                return ret;
            // InStr gives a 1-based position or 0; with no dot, nDot becomes the length so every
            // character is integer part, otherwise it becomes the 0-based index of the dot.
            long nDot = Strings.InStr(str, sPoint, Microsoft.VisualBasic.CompareMethod.Binary);
            if (nDot == 0)
                nDot = Strings.Len(str);
            else
            {
                // A second dot after the first makes the text invalid.
                if (nDot < Strings.Len(str) && Strings.InStr(Convert.ToInt32(nDot + 1), str, ".", Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                    return ret;
                nDot = nDot - 1;
            }

            long curNum = 0;
            // Integer digits are accumulated as Num*radix + digit and fraction digits as
            // digit/radix^k. Binary "101.1": Num = 5, fraction 1/2, result 5.5.
            for (int i = 0; i <= (Strings.Len(str) - 1); i++)
            {
                if (i != nDot)
                {
                    // Non-numeric characters map through Asc(upper) - 55, so 'A' (65) is 10 and
                    // 'F' is 15: hex "1f" is 1*16 + 15 = 31.
                    if (!long.TryParse(str.Substring(i, 1), out curNum))
                        curNum = Strings.Asc(Strings.UCase(str[i])) - 55;    // A = Chr(65)
                }

                // The dot's own position falls in neither branch, so its stale curNum is ignored.
                if (i < nDot)
                    Num = Num * radix + curNum;
                else if (i > nDot)
                    NumSndPart = NumSndPart + curNum / Math.Pow(radix, i - nDot);
            }

            // The integer part is exact in long; the fraction part goes through double before
            // conversion to decimal.
            result = Convert.ToDecimal(Num) + Convert.ToDecimal(NumSndPart);
            ret = true;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }

        return ret;
    }
}
