using System;

namespace ZALRERIX.Applications
{
    /// <summary>
    /// Solves the linear system a x = b by Gaussian elimination with partial pivoting. a and b
    /// are left unchanged; a zero pivot (a singular matrix) throws.
    /// </summary>
    public class SolveNbyN
    {
        public void Solve(double[][] a, double[] b, double[] x)
        {
            int n = b.Length;
            // Work on an augmented copy [a | b].
            double[][] m = new double[n][];
            for (int i = 0; i < n; i++)
            {
                m[i] = new double[n + 1];
                Array.Copy(a[i], m[i], n);
                m[i][n] = b[i];
            }
            for (int k = 0; k < n; k++)
            {
                // The row with the largest magnitude in column k becomes the pivot row.
                int p = k;
                for (int i = k + 1; i < n; i++)
                    if (Math.Abs(m[i][k]) > Math.Abs(m[p][k]))
                        p = i;
                if (m[p][k] == 0.0)
                    throw new ArithmeticException("SolveNbyN: singular matrix");
                double[] swap = m[k]; m[k] = m[p]; m[p] = swap;
                for (int i = k + 1; i < n; i++)
                {
                    double factor = m[i][k] / m[k][k];
                    for (int j = k; j <= n; j++)
                        m[i][j] -= factor * m[k][j];
                }
            }
            // Back substitution.
            for (int i = n - 1; i >= 0; i--)
            {
                double sum = m[i][n];
                for (int j = i + 1; j < n; j++)
                    sum -= m[i][j] * x[j];
                x[i] = sum / m[i][i];
            }
        }
    }
}
