using System;
namespace ParseComplex_Csharp
{
    namespace Math10
    {
        /// <summary>
        /// One part, real or imaginary, of a Complex; it holds the value as a double.
        /// </summary>
        public class Rational
        {
            #region Constructor

            public Rational(double value)
            {
                ToDouble = value;
            }
            #endregion

            public double ToDouble { get; }

            public bool IsZero()
            {
                return ToDouble == 0.0;
            }
        }


    }
}
