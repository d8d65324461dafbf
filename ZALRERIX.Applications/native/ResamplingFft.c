/* ResamplingFft.c: libResamplingFft.so, the resampler in front of the FFT, for the C#
   ResamplingFft wrapper. No handle: one library-wide state. Types 0 and 1 resample by 16/75
   (48000 -> 10240 Hz), types 2 and 3 by 128/375 (48000 -> 16384 Hz), each with its own
   lowpass at the upsampled rate (passband gain up). Output m is the filtered zero-stuffed
   input at upsampled index m*down, computed polyphase; history and phase are kept. */
#include <stdlib.h>
#include <string.h>

static int paused, size, t;       /* t: upsampled index of the next output, from the block's start */
static int up = 16, down = 75, nCoef, nHist;
static int len[2];
static double *table[2], *h, *x;  /* the two tables; the current one; history, then the block */

/* Selects the ratio for FFT type 0..3; clears history and phase. */
void ResamplingFft_FftType(int type)
{
    int k = type >= 2;
    up = k ? 128 : 16;
    down = k ? 375 : 75;
    h = table[k];
    nCoef = len[k];
    t = 0;
    if (x)
        memset(x, 0, nHist * sizeof(double));
}

/* Copies both tables; type 0, running. */
void ResamplingFft_Init(int len_16_75, int len_128_375, const double *c16_75, const double *c128_375)
{
    len[0] = len_16_75;
    len[1] = len_128_375;
    for (int k = 0; k < 2; k++)
    {
        free(table[k]);
        table[k] = malloc(len[k] * sizeof(double));
    }
    memcpy(table[0], c16_75, len[0] * sizeof(double));
    memcpy(table[1], c128_375, len[1] * sizeof(double));
    nHist = (len[0] + 15) / 16 > (len[1] + 127) / 128 ? (len[0] + 15) / 16 : (len[1] + 127) / 128;
    free(x);
    x = NULL;
    size = 0;
    paused = 0;
    ResamplingFft_FftType(0);
}

/* Toggles pause. */
void ResamplingFft_PC(void)
{
    paused = !paused;
}

/* Writes the resampled block to out and returns the count (9600 in gives 2048, or
   3276/3277); paused, writes nothing and returns 0. */
int ResamplingFft_Resample(int length, const double *in, double *out)
{
    if (paused)
        return 0;
    if (length > size)
    {
        x = realloc(x, (nHist + length) * sizeof(double));
        if (!size)
            memset(x, 0, nHist * sizeof(double));
        size = length;
    }
    /* One ratio and table for the whole block, even if FftType runs meanwhile. */
    const double *c = h, *xb = x + nHist;
    int u = up, d = down, nc = nCoef, tt = t, n = 0;
    memcpy(x + nHist, in, length * sizeof(double));
    for (; tt < length * u; tt += d)
    {
        const double *xi = xb + tt / u;
        double y = 0;
        for (int j = tt % u, q = 0; j < nc; j += u, q++)
            y += c[j] * xi[-q];
        out[n++] = y;
    }
    t = tt - length * u;
    memmove(x, x + length, nHist * sizeof(double));
    return n;
}

void ResamplingFft_Free(void)
{
    free(table[0]);
    free(table[1]);
    free(x);
    table[0] = table[1] = h = x = NULL;
    size = 0;
}
