/* Generator.c: libGenerator.so, test signals for the C# Generator wrapper. It exports `sin`
   and `random` (names fixed by the wrapper) and so calls neither libc's nor libm's functions
   of those names: the sine is its own polynomial, the noise its own generator. No length is
   passed; every call writes N samples. */
#pragma GCC diagnostic ignored "-Wbuiltin-declaration-mismatch"
#include <stdint.h>

#define N 9600 /* block length in samples: the app's 200 ms at 48 kHz */

static double phase;  /* sine phase in cycles, [0, 1), kept across calls */
static uint64_t r = 88172645463325252ULL;

/* sin(2*pi*p) for p in [0, 1): folded to x in [-pi/2, pi/2], Taylor series to x^21. */
static double Sine(double p)
{
    if (p >= 0.5) p -= 1.0;                 /* [-0.5, 0.5) */
    if (p > 0.25) p = 0.5 - p;
    else if (p < -0.25) p = -0.5 - p;       /* [-0.25, 0.25] */
    double x = 6.283185307179586 * p, x2 = x * x, s = 1.0;
    for (int k = 21; k > 1; k -= 2)
        s = 1.0 - s * x2 / (k * (k - 1));
    return x * s;
}

/* out[n] = scale*sin(2*pi*f*n/fs), n counting on from the previous call. */
void sin(double *out, double fs, double f, double scale)
{
    double d = f / fs;
    d -= (int64_t)d;
    for (int i = 0; i < N; i++)
    {
        out[i] = scale * Sine(phase);
        phase += d;
        if (phase >= 1.0) phase -= 1.0;
        else if (phase < 0.0) phase += 1.0;
    }
}

/* out[n] uniform in [-scale, scale): 64-bit linear congruential generator, top 53 bits. */
void random(double *out, double scale)
{
    for (int i = 0; i < N; i++)
    {
        r = 6364136223846793005ULL * r + 1442695040888963407ULL;
        out[i] = scale * ((r >> 11) * (2.0 / 9007199254740992.0) - 1.0);
    }
}
