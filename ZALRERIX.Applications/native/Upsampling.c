/* Upsampling.c: libUpsampling.so, rational resampling by up/down for the C# Upsampling
   wrapper. No lengths are passed: every block has N input samples, and the lowpass coef
   (at the upsampled rate, passband gain up) has TAPS*up taps in Q30. Output m is the
   filtered zero-stuffed input at upsampled index m*down, computed polyphase. */
#include <stdlib.h>
#include <string.h>

#define N 9600   /* input block length in samples: the app's 200 ms at 48 kHz */
#define TAPS 32  /* taps per polyphase branch; coef holds TAPS*up taps in Q30 */

typedef struct
{
    int down, up, t;  /* t: upsampled index of the next output, from the block's start */
    double *h;        /* coef / 2^30 */
    double x[TAPS - 1 + N]; /* TAPS-1 samples of history, then the block */
} State;

State *Init(int down, int up, int *coef)
{
    State *s = calloc(1, sizeof(State));
    s->down = down;
    s->up = up;
    s->h = malloc(TAPS * up * sizeof(double));
    for (int k = 0; k < TAPS * up; k++)
        s->h[k] = coef[k] * (1.0 / 1073741824.0);
    return s;
}

/* Writes N*up/down samples to out. */
void Resample(double *in, double *out, State *s)
{
    double *x = s->x + TAPS - 1;
    memcpy(x, in, N * sizeof(double));
    int t = s->t;
    for (; t < N * s->up; t += s->down)
    {
        const double *h = s->h + t % s->up, *xi = x + t / s->up;
        double y = 0;
        for (int j = 0; j < TAPS; j++)
            y += h[j * s->up] * xi[-j];
        *out++ = y;
    }
    s->t = t - N * s->up;
    memmove(s->x, s->x + N, (TAPS - 1) * sizeof(double));
}
