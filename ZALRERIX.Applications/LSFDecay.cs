/*
 * Fits a six-parameter piecewise-linear level curve to the first N samples of D by damped least
 * squares. Solve runs the loop: Function builds the model F from c, CalcFunction forms the
 * residuals f, CalcJacobi the derivatives J, and CalcMatrix and CalcVector form J^T J and J^T f,
 * which SolveNbyN solves with damping my added to the diagonal. All working arrays are fields that
 * each Solve call reallocates, so one instance cannot run two Solve calls at once.
 */
using System;

namespace ZALRERIX.Applications
{
    public class LSFDecay
    {
       
        private int N;


        private double[] F;      // vector containing values from function f
        private double[] Fnew;   // vector conrtaining values from function f for new parameter values
        private double[] f;
        /// <summary>
        /// One row per sample and one column per parameter, holding dF[i]/dc[j].
        /// </summary>
        private double[][] J;
        private double[][] matrix;
        private double[] vector;
        private double[] hlm;
        private double[] cnew;
        /// <summary>
        /// my is the damping added to the diagonal, and ny is the factor it grows by after a
        /// rejected step.
        /// </summary>
        private double my;
        private double rho;
        private double ny = 2.0;
        private double tau = 1.0;
        private double eps1 = 1e-8;
        private double eps2 = 1e-8;

        private bool found;
        SolveNbyN solve;
        private int nVariables;

        private object monitor = new object();

        public LSFDecay()
        {
            solve = new SolveNbyN();
        }
        public double[] Solve(double[] D, int nSamples, double[] c)
        {
            // Only the first 1000 samples are fitted, so D must hold at least N values.
            N = Math.Min(1000, nSamples);
            // c needs at least six entries, because Function and CalcJacobi use indices 0 to 5.
            nVariables = c.Length;
            hlm = new double[nVariables];
            cnew = new double[nVariables];
            matrix = new double[nVariables][];
            for (int i = 0; i < nVariables; i++)
            {
                matrix[i] = new double[nVariables];
            }
            vector = new double[nVariables];

            F = new double[N];
            Fnew = new double[N];
            f = new double[N];
            J = new double[N][];
            for (int i = 0; i < N; i++)
            {
                J[i] = new double[nVariables];
            }

           Function(c, F);
            CalcFunction(D, F, f);
            CalcJacobi(J, c);
            CalcMatrix(J,matrix);
            // vector is J^T f, the gradient of half the squared error, and matrix is J^T J.
            CalcVector(f, J, vector);
            found = VectorLibrary.Max(VectorLibrary.Abs(vector)) < eps1;
            // The damping starts at tau times the largest diagonal entry of J^T J, and its growth
            // factor at 2.
            my = tau * VectorLibrary.MaxDiagonal(matrix);
            ny = 2.0;

            found = false;
            int itNo = 0;
            // Each pass solves (J^T J + my·I) h = −J^T f for the step hlm, with at most 100
            // passes.
            while (!found && itNo < 100)
            {
                itNo++;
                double[] rhs = VectorLibrary.Scale(vector, -1.0);
                try
                {
                    solve.Solve(VectorLibrary.Add(matrix, VectorLibrary.Scale(VectorLibrary.Unit(vector.Length), my)), rhs, hlm);
                }
                catch (Exception exc)
                {
                    // A failed solve ends the fit, and the current c is returned.
                    Console.WriteLine(exc.Message);
                    itNo = 100;
                    break;
                }
                // Stops when the step is small next to the parameters. For example, if c has a
                // root sum of squares of 600 over 6 entries, the bound is 1e-8·100 + 1e-8 =
                // 1.01e-6 on sqrt(Σh²/6).
                if (Math.Sqrt(VectorLibrary.SumSqr(hlm) / hlm.Length) <= eps2*
                       (Math.Sqrt(VectorLibrary.SumSqr(c)) / c.Length) + eps2)
                   found = true;
                else
                {
                    cnew = VectorLibrary.Summa(c, hlm);
                    Function(cnew, Fnew);
                    // ErrorFunction overwrites the shared f and leaves Fnew's residuals in it. The
                    // accept branch recomputes f before CalcVector reads it.
                    rho = (ErrorFunction(D, F) - ErrorFunction(D, Fnew)) / L(my, hlm, vector);
                    if (rho > 0)
                    {
                        // Swapping the references lets c/cnew and F/Fnew trade buffers without
                        // copying.
                        double[] swap;
                        swap = c;
                        c = cnew;
                        cnew = swap;
                        swap = F;
                        F = Fnew;
                        Fnew = swap;
                       CalcFunction(D, F, f);
                        CalcJacobi(J, c);
                        CalcMatrix(J,matrix);
                        CalcVector(f, J, vector);
                       found = VectorLibrary.Max(VectorLibrary.Abs(vector)) <= eps1;
                        // A good step shrinks my. rho = 1 gives 1 − 1 = 0, which is clamped to
                        // 0.33333, cutting my to a third. rho = 0.5 leaves my unchanged, and rho =
                        // 0.25 gives 1 − (−0.5)³ = 1.125.
                        my = my * Math.Max(0.33333, 1 - Math.Pow(2 * rho - 1, 3));
                        ny = 2.0;
                    }
                    else
                    {
                        // Repeated rejections compound. Three in a row multiply my by 2, 4 and 8,
                        // so 64 in all, which shortens the step toward the gradient direction.
                        my = my * ny;
                        ny = ny * 2;
                    }
                }
            }

            // Returns c, the last accepted parameters (the start when no step was accepted).
            return c;
        }
        /// <summary>
        /// at given decay constants returns computed levels from PWL function
        /// </summary>
        /// <param name="c">
        /// constains decay constants for the PWL function
        /// </param>
        /// <param name="F">
        /// output computed levels
        /// </param>

        private void Function(double[] c, double[] F)
        {
            
            // Level c[2] holds up to breakpoint c[3], falls linearly to c[1] at c[4] and then to
            // c[0] at c[5], and stays c[0] after that. If two breakpoints are equal, the segment
            // between them matches no i, so no division by zero occurs.
            for (int i = 0; i < N; i++)
            {
                if (i < c[3])
                {
                    F[i] = c[2];
                }
                else if (i < c[4])
                {
                    
                    double t1 = c[3];
                    double t2 = c[4];
                    double l1 = c[2];
                    double l2 = c[1];
                    // Line through (t1, l1) and (t2, l2). With t1 = 10, t2 = 20, l1 = 80 and l2 =
                    // 60, i = 15 gives (300 + 600 − 1600)/(−10) = 70, halfway between the two
                    // levels.
                    F[i] = ((l1 - l2) * i + t1 * l2 - l1 * t2) / (t1 - t2);

                }
                else if (i < c[5])
                {
                    double t1 = c[4];
                    double t2 = c[5];
                    double l1 = c[1];
                    double l2 = c[0];
                    F[i] = ((l1 - l2) * i + t1 * l2 - l1 * t2) / (t1 - t2);
                }
                else
                {
                    F[i] = c[0];
                }
            }
        }

        /// <summary>
        /// compute error between desired and computed levels
        /// </summary>
        /// <param name="D">
        /// desired levels
        /// </param>
        /// <param name="F">
        /// computed levels
        /// </param>
        /// <param name="f">
        /// error
        /// </param>
        private void CalcFunction(double[] D, double[] F, double[] f)
        {
            for (int i = 0; i < N; i++)
            {
                
                f[i] = F[i] - D[i];
            }
        }
      
        /// <summary>
        /// computes derivatives of computed levels w.r.t decay constants
        /// </summary>
        /// <param name="J"></param>
        /// <param name="c"></param>
        private void CalcJacobi(double[][] J,double[] c)
        {
           
            // Each row must follow Function branch for branch. The level columns are the linear
            // weights of the segment's two end levels, and the breakpoint columns are nonzero only
            // in sloped segments.
            for (int i = 0; i < N; i++)
            {
                if (i < c[3])
                {
                    J[i][0] = 0.0;
                    J[i][1] = 0.0;
                    J[i][2] = 1.0;
                    J[i][3] = 0.0;
                    J[i][4] = 0.0;
                    J[i][5] = 0.0;
                }
                else if (i < c[4])
                {
                   
                    double t1 = c[3];
                    double t2 = c[4];
                    double l1 = c[2];
                    double l2 = c[1];
                    J[i][0] = 0.0;
                    // At i = t1 this weight is 0 and column 2's is 1, matching F = l1 there.
                    J[i][1] = (-i + t1) / (t1 - t2);
                    J[i][2] = (i - t2) / (t1 - t2);
                    J[i][3] = (l1 - l2) * (-i + t2) / (t1 - t2) / (t1 - t2);
                    J[i][4] = (l1 - l2) * (i - t1) / (t1 - t2) / (t1 - t2);
                    J[i][5] = 0.0;

                }
                else if (i < c[5])
                {
                    double t1 = c[4];
                    double t2 = c[5];
                    double l1 = c[1];
                    double l2 = c[0];
                    J[i][0] = (-i + t1) / (t1 - t2);
                    J[i][1] = (i - t2) / (t1 - t2);
                    J[i][2] = 0.0;
                    J[i][3] = 0.0;
                    J[i][4] = (l1 - l2) * (-i + t2) / (t1 - t2) / (t1 - t2);
                    J[i][5] = (l1 - l2) * (i - t1) / (t1 - t2) / (t1 - t2);
                }
                else
                {
                    J[i][0] = 1.0;
                    J[i][1] = 0.0;
                    J[i][2] = 0.0;
                    J[i][3] = 0.0;
                    J[i][4] = 0.0;
                    J[i][5] = 0.0;
                }
            }
        }

        /// <summary>
        /// Zeroed first because the same matrix is reused across iterations. The fill then costs
        /// N·nVariables² products.
        /// </summary>
        private void CalcMatrix(double[][] J,double[][] matrix)
        {
            
            for (int i = 0; i < nVariables; i++)
            {
                for (int j = 0; j < nVariables; j++)
                {
                    matrix[i][j] = 0.0;
                }
            }

            for (int i = 0; i < nVariables; i++)
            {
                for (int j = 0; j < nVariables; j++)
                {
                    for (int k = 0; k < N; k++)
                    {
                        matrix[i][j] = matrix[i][j] + J[k][i] * J[k][j];
                  
                    }
                }
            }
        }


        /// <summary>
        /// Zeroed before summing because vector is reused. Each entry is Σ J[j][i]·f[j].
        /// </summary>
        private void CalcVector(double[] f,double[][] J,double[] vector)
        {
            for (int i = 0; i < nVariables; i++)
            {
                vector[i] = 0;
            }
            for (int i = 0; i < nVariables; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    vector[i] = vector[i] + J[j][i] * f[j];
                }
            }
        }

        /// <summary>
        /// Returns the plain sum of squared residuals. It also overwrites the shared field f as a
        /// side effect.
        /// </summary>
        private double ErrorFunction(double[] D, double[] F)
        {
            CalcFunction(D, F, f);
            double ss = 0;
            for (int i = 0; i < N; i++)
            {
                ss += f[i] * f[i];
            }
            return ss; 
        }

        /// <summary>
        /// Predicted decrease of the linear model, 0.5·h·(my·h − g). It is positive whenever h
        /// solves the damped system.
        /// </summary>
        private double L(double my,double[] hlm,double[] vector)
        {
            double[] t = VectorLibrary.Scale(hlm, my);
            t = VectorLibrary.Summa(t, VectorLibrary.Scale(vector, -1.0));
            return  0.5 * VectorLibrary.Dot(hlm, t);
        }

    }
}
