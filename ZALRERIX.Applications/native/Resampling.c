/* Resampling.c: libResampling.so, rational resampling by up/down for the C# Resampling
   wrapper. coef is a lowpass at the upsampled rate with passband gain up. Output m is the
   filtered zero-stuffed input at upsampled index m*down, computed polyphase; history and
   phase are kept across calls. */
#include <stdlib.h>
#include <string.h>

typedef struct
{
    int down, up, nCoef, nHist, t;  /* t: upsampled index of the next output, from the block's start */
    int size;                       /* block room in x */
    double *h, *x;                  /* coef copy; nHist samples of history, then the block */
} State;

/* Copies coef (coefLength taps); zero history. */
State *Resampling_Init(int down, int up, int coefLength, const double *coef)
{
    State *s = calloc(1, sizeof(State));
    s->down = down;
    s->up = up;
    s->nCoef = coefLength;
    s->nHist = (coefLength + up - 1) / up;
    s->h = malloc(coefLength * sizeof(double));
    memcpy(s->h, coef, coefLength * sizeof(double));
    s->x = calloc(s->nHist, sizeof(double));
    return s;
}

void Resampling_Free(State *s)
{
    free(s->h);
    free(s->x);
    free(s);
}

/* Writes length*up/down samples to out. */
void Resampling_Resample(int length, const double *in, double *out, State *s)
{
    if (length > s->size)
    {
        s->x = realloc(s->x, (s->nHist + length) * sizeof(double));
        s->size = length;
    }
    double *x = s->x + s->nHist;
    memcpy(x, in, length * sizeof(double));
    int t = s->t;
    for (; t < length * s->up; t += s->down)
    {
        const double *xi = x + t / s->up;
        double y = 0;
        for (int j = t % s->up, q = 0; j < s->nCoef; j += s->up, q++)
            y += s->h[j] * xi[-q];
        *out++ = y;
    }
    s->t = t - length * s->up;
    memmove(s->x, s->x + length, s->nHist * sizeof(double));
}
