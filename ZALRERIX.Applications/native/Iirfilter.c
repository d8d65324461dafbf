/* Iirfilter.c: libIirfilter.so, a cascade of biquads for the C# Iirfilter wrapper (IIRFloat).
   Each section is y = b0*x + b1*x1 + b2*x2 - a1*y1 - a2*y2 (direct form I), five coefficients
   per section in the order a1, a2, b0, b1, b2 (a0 = 1 is neither passed nor used). */
#include <stdlib.h>

/* Zeroed memory: x1, x2, y1, y2 per section. */
double *IirFilter_Init(int nBiQuads)
{
    return calloc(4 * nBiQuads, sizeof(double));
}

void IirFilter_Free(double *state)
{
    free(state);
}

/* y = the cascade applied to length samples of x (y may be x); id is accepted and unused. */
void IirFilter_Filter(int length, const double *x, double *y, int nBiQuads, const double *bq,
                      double *state, int id)
{
    (void)id;
    for (int k = 0; k < nBiQuads; k++, bq += 5, state += 4, x = y)
    {
        double x1 = state[0], x2 = state[1], y1 = state[2], y2 = state[3];
        for (int i = 0; i < length; i++)
        {
            double in = x[i], out = bq[2] * in + bq[3] * x1 + bq[4] * x2 - bq[0] * y1 - bq[1] * y2;
            x2 = x1; x1 = in;
            y2 = y1; y1 = out;
            y[i] = out;
        }
        state[0] = x1; state[1] = x2; state[2] = y1; state[3] = y2;
    }
}
