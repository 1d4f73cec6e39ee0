/*
 * Holds shared, mutable static settings and lookup tables for parsing math expressions: regex
 * substitution tables, number base, decimal count, imaginary-unit symbol, culture and angle mode.
 * All fields are static, so every caller shares them and any change applies globally.
 */
using System;
using System.Globalization;
namespace ParseComplex_Csharp
{
    namespace Math10
    {
        public class Global10
        {
            #region Constructor

            /// <summary>
            /// The constructor does nothing, because all state is static and instances carry none.
            /// </summary>
            public Global10()
            {

            }
            #endregion
            public enum AngleModes : int { radians, degree, gradian };
            /// <summary>
            /// Entries are regular-expression patterns (escaped brackets, a named group cult) that
            /// pair by index with vSubstituteBy, e.g. "÷" at index 5 maps to "/" and "²" at index
            /// 10 maps to "^2".
            /// </summary>
            public static string[] vSubstitute = { @"\[", @"\]", @"\{", @"\}", ":", "÷", "–", '\u000B'.ToString(), '½'.ToString(), '¾'.ToString(), '²'.ToString(), '³'.ToString(), '−'.ToString(), 'π'.ToString(), "〖", "〗", '⅞'.ToString(), '\u0006'.ToString(), "П", '⁹'.ToString(), '⁸'.ToString(), '⁷'.ToString(), '⁶'.ToString(), '⁵'.ToString(), '⁴'.ToString(), '³'.ToString(), '²'.ToString(), '¹'.ToString(), '°'.ToString(), '·'.ToString(), "−", "×", "arcsin", "arccos", "arctan", @"\*\*", "arccot", "arccsc", "arcsec", "√",@"&culture\s*(?<cult>[\-a-z0-9]+)" };
            public static string[] vSubstituteBy = { "(", ")", "{", "}", "/", "/", "-", "(1/4)", "(1/2)", "(3/4)", "^2", "^3", "-", "PI", "(", ")", "(7/8)", "-", "(PI)", "^9", "^8", "^7", "^6", "^5", "^4", "^3", "^2", "^1", "^0", "*", "-", "*", "asin", "acos", "atan", "^", "acot", "acsc", "asec", "sqr" };
            /// <summary>
            /// A stricter culture pattern: two letters, a hyphen, then a four-letter script plus
            /// region, two letters or three digits, captured in group cult.
            /// </summary>
            public static string[] vExtendSubstitute = { @"&culture\s*(?<cult>[a-z]{2}\-([a-z]{4}\-[a-z]{2}|[a-z]{2}|\d{3}))" };

            #region	Other

            public enum Base : int { Hexadecimal, Decimal, Octal, Binary };
            /// <summary>
            /// Starts as Decimal and is shared by all callers.
            /// </summary>
            public static Base curBase = Base.Decimal;
            public static int nDec = 15;
            public static string sImg = "i";
            /// <summary>
            /// Starts as en-US, a fixed culture rather than the machine's current culture.
            /// </summary>
            public static CultureInfo curCulture = new CultureInfo("en-US");
            #endregion

            #region	Settings

            // Set up basic settings
            public static AngleModes angleMode = AngleModes.radians;


            #endregion
        }


    }
}
