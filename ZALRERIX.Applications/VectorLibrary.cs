using System;
namespace ZALRERIX.Applications
{
    /// <summary>
    /// Vector library for doing simple vector and matrix operations.
    /// </summary>
    public class VectorLibrary
    {
        /// <summary>
        /// Square root of vector.
        /// </summary>
        public static double[] Sqrt(double[] input)
        {
            // Negative elements give NaN, following Math.Sqrt.
            double[] res = new double[input.Length];
            for (int jr = 0; jr < input.Length; ++jr)
                res[jr] = Math.Sqrt(input[jr]);
            return res;
        }
        /// <summary>
        /// function return absolute value of each element of input vector.
        /// </summary>
        public static double[] Abs(double[] input)
        {
            double[] res = new double[input.Length];
            for (int jr = 0; jr < input.Length; ++jr)
                res[jr] = Math.Abs(input[jr]);
            return res;
        }
        /// <summary>
        /// Scale vector by a scalar..
        /// </summary>
        public static double[] Scale(double[] input, double scale)
        {
            double[] res = new double[input.Length];
            for (int jr = 0; jr < input.Length; ++jr)
                res[jr] = input[jr] * scale;
            return res;
        }
        /// <summary>
        /// Scale matrix by a scalar.
        /// </summary>
        public static double[][] Scale(double[][] m0, double scale)
        {
            // Assumes a non-empty rectangular matrix; an empty outer array throws on m0[0]. The
            // input is not modified.
            double[][] m = AllocateMatrix(m0.Length, m0[0].Length);

            for (int jr = 0; jr < m.Length; ++jr)
                for (int jc = 0; jc < m[0].Length; ++jc)
                    m[jr][jc] = m0[jr][jc] * scale;
            return m;
        }
        /// <summary>
        /// Element by element matrix addition.
        /// output=m0+m1
        /// </summary>
        public static double[][] Add(double[][] m0, double[][] m1)
        {
            // m1 must be at least as large as m0. The result takes m0's shape.
            double[][] m = AllocateMatrix(m0.Length, m0[0].Length);
            for (int jr = 0; jr < m.Length; ++jr)
                for (int jc = 0; jc < m[0].Length; ++jc)
                    m[jr][jc] = m0[jr][jc] + m1[jr][jc];
            return m;
        }
        /// <summary>
        /// Vector dot product.
        /// output=v0.v1
        /// </summary>
        public static double Dot(double[] v0, double[] v1)
        {
            double res = 0;
            // v1 must be at least as long as v0. Extra elements of v1 are ignored, and empty input
            // gives 0.
            for (int jr = 0; jr < v0.Length; ++jr)
                res += v0[jr] * v1[jr];
            return res;
        }
        /// <summary>
        /// Sum of all elements of a vector.
        /// </summary>
        public static double Sum(double[] v0)
        {
            double res = 0;
            for (int jr = 0; jr < v0.Length; ++jr)
                res += v0[jr];
            return res;
        }
        /// <summary>
        /// Element by element vector multiplication.
        /// output=v0.*v1
        /// </summary>
        public static double[] Mul(double[] v0, double[] v1)
        {
            // v1 must be at least as long as v0. The result has v0's length.
            double[] mulres = new double[v0.Length];
            for (int jr = 0; jr < v0.Length; ++jr)
                mulres[jr] = v0[jr] * v1[jr];
            return mulres;
        }
        /// <summary>
        /// Sum of squared vector elements.
        /// </summary>
        public static double SumSqr(double[] a)
        {
            double s = 0;
            for (int jr = 0; jr < a.Length; ++jr)
                s += a[jr] * a[jr];
            return s;
        }
        /// <summary>
        /// Square
        /// </summary>
        public static double[] Sqr(double[] input)
        {
            double[] sqrres = new double[input.Length];
            for (int jr = 0; jr < input.Length; ++jr)
                sqrres[jr] = Math.Pow(input[jr], 2);
            return sqrres;
        }
        /// <summary>
        /// element by element addition.
        /// </summary>
        public static double[] Summa(double[] a, double[] b)
        {
            double[] s = new double[a.Length];
            // b must be at least as long as a.
            for (int jr = 0; jr < a.Length; ++jr)
                s[jr] = a[jr] + b[jr];
            return s;
        }
        /// <summary>
        /// Vector dot product
        /// </summary>
        public static double MulRC(double[] v0, double[] v1)
        {
            double res = 0;
            // Gives the same result as Dot.
            for (int jr = 0; jr < v0.Length; ++jr)
                res += v0[jr] * v1[jr];
            return res;
        }
        /// <summary>
        /// matrix times vector.
        /// </summary>
        public static double[] MulMC(double[][] m, double[] v)
        {
            // New arrays are zero-filled, so += starts from 0. v needs at least m[0].Length
            // elements.
            double[] res = new double[m.Length];
            for (int jr = 0; jr < m.Length; ++jr)
                for (int jc = 0; jc < m[0].Length; ++jc)
                    res[jr] += m[jr][jc] * v[jc];
            return res;
        }
        /// <summary>
        /// matrix multiply with matrix.
        /// output =m0xm1
        /// </summary>
        public static double[][] MulMM(double[][] m0, double[][] m1)
        {
            // m1 must have m0[0].Length rows. For example, 2x3 times 3x4 gives 2x4. Loop order
            // does not change the result, and accumulation relies on the zero-filled allocation.
            double[][] res = AllocateMatrix(m0.Length, m1[0].Length);
            for (int c = 0; c < m1[0].Length; ++c)
                for (int r = 0; r < m0.Length; ++r)
                    for (int k = 0; k < m0[0].Length; ++k)
                        res[r][c] += m0[r][k] * m1[k][c];
            return res;
        }
        /// <summary>
        /// function returns a new matrix that is a transpose of input matrix.
        /// </summary>
        public static double[][] Transpose(double[][] m)
        {
            // Rows and columns swap: 2x3 becomes 3x2.
            double[][] res = AllocateMatrix(m[0].Length, m.Length);
            for (int jr = 0; jr < m.Length; ++jr)
                for (int i = 0; i < m[0].Length; ++i)
                    res[i][jr] = m[jr][i];
            return res;
        }
        /// <summary>
        /// Max value of vector.
        /// </summary>
        public static double Max(double[] input)
        {
            // Empty input returns double.MinValue. NaN elements never win, because comparisons
            // with NaN are false.
            double max = double.MinValue;
            for (int jr = 0; jr < input.Length; ++jr)
                if (input[jr] > max)
                    max = input[jr];
            return max;
        }
        /// <summary>
        /// Max of diagonal of a matrix.
        /// </summary>
        public static double MaxDiagonal(double[][] input)
        {
            double max = double.MinValue;
            // The diagonal length is the row count. Row jr must have at least jr + 1 elements.
            for (int jr = 0; jr < input.Length; ++jr)
                if (input[jr][jr] > max)
                    max = input[jr][jr];
            return max;
        }
        /// <summary>
        /// Allocate memory for a size*size array with ones on the diagonal.
        /// </summary>
        public static double[][] Unit(int size)
        {
            // AllocateMatrix zero-fills, so only the diagonal needs setting.
            double[][] m = AllocateMatrix(size, size);
            for (int r = 0; r < m.Length; ++r)
                for (int c = 0; c < m[0].Length; ++c)
                    if (r == c)
                        m[r][c] = 1;
            return m;
        }
        /// <summary>
        /// Allocate memory for a 2D matrix.
        /// </summary>
        private static double[][] AllocateMatrix(int i, int j)
        {
            // Rows are separate arrays, all of length j.
            double[][] res = new double[i][];
            for (int jr = 0; jr < i; ++jr)
                res[jr] = new double[j];
            return res;
        }
    }
}
