/* Detectors.c: libDetectors.so, the level detectors for the C# Detectors wrapper. Samples
   are in 16-bit units, energies are mean squares of them. Rms runs one biquad smoother per
   channel over energies; its memory lives in the state from Detectors_Init. */
#include <math.h>
#include <stdlib.h>

typedef struct
{
    int n;          /* channels with memory */
    double *m;      /* per channel x1, x2, y1, y2 */
} State;

/* Zeroed smoother memory; it grows to the channel count Rms is given. */
State *Detectors_Init(void)
{
    return calloc(1, sizeof(State));
}

void Detectors_Free(State *s)
{
    free(s->m);
    free(s);
}

/* 1 when any |x| reaches full scale (32767), else 0. */
int Detectors_Overload(int length, const double *x)
{
    for (int i = 0; i < length; i++)
        if (fabs(x[i]) >= 32767.0)
            return 1;
    return 0;
}

/* max(max, largest |x|). */
double Detectors_Peak(int length, const double *x, double max)
{
    for (int i = 0; i < length; i++)
        if (fabs(x[i]) > max)
            max = fabs(x[i]);
    return max;
}

/* y[k] = mean of x^2 over the k-th of nSquare equal runs of x. */
void Detectors_Square(int length, const double *x, int nSquare, double *y)
{
    int run = length / nSquare;
    for (int k = 0; k < nSquare; k++, x += run)
    {
        double sum = 0;
        for (int i = 0; i < run; i++)
            sum += x[i] * x[i];
        y[k] = sum / run;
    }
}

/* Mean of x (x are energies). */
double Detectors_Leq(int length, const double *x)
{
    double sum = 0;
    for (int i = 0; i < length; i++)
        sum += x[i];
    return sum / length;
}

/* Channel n reads x + n*length through y = b0*x + b1*x1 + b2*x2 - a1*y1 - a2*y2,
   bq = [a1, a2, b0, b1, b2]. rmsOut gets channel 0's y per sample; dose[n] is y at the last
   sample, doseMax[n] the largest y of the block and maxPos[n] its index. */
void Detectors_Rms(int length, const double *x, double *rmsOut, double *dose, double *doseMax,
                   int *maxPos, const double *bq, int noOutputs, State *s)
{
    if (noOutputs > s->n)
    {
        s->m = realloc(s->m, 4 * noOutputs * sizeof(double));
        for (int i = 4 * s->n; i < 4 * noOutputs; i++)
            s->m[i] = 0;
        s->n = noOutputs;
    }
    for (int n = 0; n < noOutputs; n++, x += length)
    {
        double *m = s->m + 4 * n, x1 = m[0], x2 = m[1], y1 = m[2], y2 = m[3], y = y1;
        double top = -HUGE_VAL;
        int pos = 0;
        for (int i = 0; i < length; i++)
        {
            y = bq[2] * x[i] + bq[3] * x1 + bq[4] * x2 - bq[0] * y1 - bq[1] * y2;
            x2 = x1; x1 = x[i];
            y2 = y1; y1 = y;
            if (n == 0)
                rmsOut[i] = y;
            if (y > top)
            {
                top = y;
                pos = i;
            }
        }
        m[0] = x1; m[1] = x2; m[2] = y1; m[3] = y2;
        dose[n] = y;
        doseMax[n] = top;
        maxPos[n] = pos;
    }
}
