using System;
using System.Globalization;
using Num = System.Numerics.Complex;
namespace ParseComplex_Csharp
{
    namespace Math10
    {
        /// <summary>
        /// A complex value made of two Rational parts; the math is handed to System.Numerics.Complex.
        /// Instances are never changed once made, so shared ones such as one or i are safe to store.
        /// </summary>
        public class Complex
        {
            #region Constructor

            public Complex(double re) : this(re, 0.0)
            {

            }

            public Complex(double re, double im) : this(new Rational(re), new Rational(im))
            {

            }

            public Complex(Rational re, Rational im)
            {
                pRe = re;
                pIm = im;
            }

            Complex(Num c) : this(c.Real, c.Imaginary)
            {

            }
            #endregion

            public Rational pRe { get; }
            public Rational pIm { get; }
            public static readonly Complex zero = new Complex(0.0);
            public static readonly Complex one = new Complex(1.0);
            public static readonly Complex i = new Complex(0.0, 1.0);
            public static readonly Complex oneHalf = new Complex(0.5);

            Num N => new Num(pRe.ToDouble, pIm.ToDouble);

            #region Operators

            public static Complex operator +(Complex a, Complex b) => new Complex(a.N + b.N);
            public static Complex operator -(Complex a, Complex b) => new Complex(a.N - b.N);
            public static Complex operator *(Complex a, Complex b) => new Complex(a.N * b.N);
            public static Complex operator /(Complex a, Complex b) => new Complex(a.N / b.N);
            public static Complex operator /(Complex a, double b) => new Complex(a.N / b);
            // Subtracting from zero keeps a zero part positive, so -4 stays on the real axis.
            public static Complex operator -(Complex a) => zero - a;
            #endregion

            public bool IsReal() => pIm.IsZero();
            public double ToDouble() => pRe.ToDouble;
            public double opModulo() => N.Magnitude;
            public double opNorm() => N.Magnitude * N.Magnitude;
            public Complex opAbs() => new Complex(opModulo());

            #region Functions

            public static Complex opPow(Complex a, Complex b)
            {
                // A real base with a real exponent that needs no complex root keeps the exact real result.
                double x = a.ToDouble(), y = b.ToDouble();
                if (a.IsReal() && b.IsReal() && (x >= 0 || y == Math.Floor(y)))
                    return new Complex(Math.Pow(x, y));
                return new Complex(Num.Pow(a.N, b.N));
            }

            public static Complex opExp(Complex a) => new Complex(Num.Exp(a.N));
            public static Complex opLn(Complex a) => new Complex(Num.Log(a.N));
            public static Complex opSin(Complex a) => new Complex(Num.Sin(a.N));
            public static Complex opCos(Complex a) => new Complex(Num.Cos(a.N));
            public static Complex opTan(Complex a) => new Complex(Num.Tan(a.N));
            public static Complex opSec(Complex a) => one / opCos(a);
            public static Complex opCsc(Complex a) => one / opSin(a);
            public static Complex opCot(Complex a) => opCos(a) / opSin(a);
            public static Complex opSinH(Complex a) => new Complex(Num.Sinh(a.N));
            public static Complex opCosH(Complex a) => new Complex(Num.Cosh(a.N));
            public static Complex opTanH(Complex a) => new Complex(Num.Tanh(a.N));
            public static Complex opSecH(Complex a) => one / opCosH(a);
            public static Complex opCscH(Complex a) => one / opSinH(a);
            public static Complex opCotH(Complex a) => opCosH(a) / opSinH(a);
            public static Complex opASin(Complex a) => new Complex(Num.Asin(a.N));
            public static Complex opACos(Complex a) => new Complex(Num.Acos(a.N));
            public static Complex opAtan(Complex a) => new Complex(Num.Atan(a.N));
            public static Complex opASec(Complex a) => opACos(one / a);
            // asinh z = ln(z + sqrt(z^2 + 1)), acosh z = ln(z + sqrt(z + 1) sqrt(z - 1)), atanh z = ln((1 + z) / (1 - z)) / 2
            public static Complex opASinH(Complex a) => new Complex(Num.Log(a.N + Num.Sqrt(a.N * a.N + 1)));
            public static Complex opACosH(Complex a) => new Complex(Num.Log(a.N + Num.Sqrt(a.N + 1) * Num.Sqrt(a.N - 1)));
            public static Complex opAtanH(Complex a) => new Complex(Num.Log((1 + a.N) / (1 - a.N)) / 2);
            public static Complex opACotH(Complex a) => opAtanH(one / a);
            public static Complex opACscH(Complex a) => opASinH(one / a);
            public static Complex opASecH(Complex a) => opACosH(one / a);
            public static Complex opConjugate(Complex a) => new Complex(Num.Conjugate(a.N));
            public static Complex opArg(Complex a) => new Complex(a.N.Phase);
            #endregion

            /// <summary>
            /// Each part is rounded to decimals places (at most 15, what Math.Round takes); a zero part
            /// is left out and the imaginary one carries the letter, as in 5+5i, 2i or 2,5.
            /// </summary>
            public string ToStringComplex(int decimals, string imaginary, CultureInfo culture)
            {
                double re = Math.Round(pRe.ToDouble, Math.Min(decimals, 15));
                double im = Math.Round(pIm.ToDouble, Math.Min(decimals, 15));
                if (im == 0)
                    return (re == 0 ? 0.0 : re).ToString(culture);
                string sIm = im.ToString(culture) + imaginary;
                if (re == 0)
                    return sIm;
                return re.ToString(culture) + (im > 0 ? "+" : "") + sIm;
            }

            public override string ToString()
            {
                return ToStringComplex(Global10.nDec, Global10.sImg, Global10.curCulture);
            }
        }


    }
}
