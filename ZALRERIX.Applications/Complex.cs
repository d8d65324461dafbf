/*
 * Arithmetic on complex numbers held as public re and im doubles. Every operation builds and
 * returns a new Complex and leaves its operands unchanged. The mixed overloads lift a double d to
 * d + 0i. Division multiplies by the divisor's conjugate and divides by its squared magnitude.
 */
namespace ZALRERIX.Applications
{
    public class Complex
    {
        public double re, im;
        public Complex(double re, double im)
        {
            this.re = re;
            this.im = im;
        }

        //Returns the conjugate of the given complex
        public static Complex Conjugate(Complex c)
        {
            return new Complex(c.re, -c.im);
        }

        //Returns the square of the absolute value
        public static double AbsSqr(Complex c)
        {
            return ((c.re * c.re) + (c.im * c.im));
        }

        public static Complex Add(Complex c1, Complex c2)
        {
            return new Complex(c1.re + c2.re, c1.im + c2.im);
        }
        public static Complex Add(double d, Complex c)
        {
            return Add(new Complex(d, 0), c);
        }
        /// <summary>
        /// Addition commutes, so the operands can be swapped to reuse Add(double, Complex).
        /// </summary>
        public static Complex Add(Complex c, double d)
        {
            return Add(d,c);
        }


        public static Complex Sub(Complex c1, Complex c2)
        {
            return new Complex(c1.re - c2.re, c1.im - c2.im);
        }
        public static Complex Sub(double d, Complex c)
        {
            return Sub(new Complex(d, 0), c);
        }
        /// <summary>
        /// Subtraction does not commute, so this overload builds c − d directly instead of calling
        /// Sub(double, Complex).
        /// </summary>
        public static Complex Sub(Complex c, double d)
        {
            return Sub(c, new Complex(d, 0));
        }


        public static Complex Chs(Complex c)
        {
            return new Complex(-c.re, -c.im);
        }

        public static Complex Mul(Complex c1, Complex c2) 
        {
            return new Complex((c1.re * c2.re) - (c1.im * c2.im), (c1.re * c2.im) + (c1.im * c2.re));
        }
        public static Complex Mul(double d, Complex c)
        {
            return new Complex(c.re*d, c.im*d);
        }
        public static Complex Mul(Complex c, double d)
        {
            return new Complex(c.re * d, c.im * d);
        }

        public static Complex Div(Complex c1, Complex c2)
        {
            // Example: (1 + 2i) / (1 + 1i) gives (1 + 2i)(1 − 1i) = 3 + 1i, which divided by 2
            // gives 1.5 + 0.5i. A zero divisor yields infinite or NaN parts, not an exception.
            return Div(Mul(c1, Conjugate(c2)), ((c2.re * c2.re) + c2.im * c2.im));
        } 
        public static Complex Div(double d, Complex c)
        {
            return Div(Mul(Conjugate(c), d), ((c.re * c.re) + (c.im * c.im)));
        }
        public static Complex Div(Complex c, double d)
        {
            return new Complex(c.re / d, c.im / d);
        }
    }
}
