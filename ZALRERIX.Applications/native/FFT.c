/* FFT.c: libFFT.so, averaged autospectrum and cross spectrum for the C# Fft wrapper. No
   handle: one library-wide state, buffers sized for the largest transform.
   Autospectrum: type 0..3 give N = 1024, 2048, 8192, 16384 samples of the resampled signal
   (10240 Hz for 0 and 1, 16384 Hz for 2 and 3: df 10, 5, 2, 1 Hz) and n = 4000/df + 1 lines.
   Each full frame is Hann-windowed and transformed; |X_k|^2, k < n, is averaged (plain mean
   over the first nAvg frames, then exponential with weight 1/nAvg). Output: out[0] = n + 2,
   out[1] = c = sum of the window, out[2 + k] = the averaged |X_k|^2, so a sine of amplitude A
   on line k reads A^2/2 after division by c^2/2. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define PI 3.14159265358979323846

#define NMAX 16384
#define LMAX 4001

static const int sizes[4] = { 1024, 2048, 8192, 16384 };
static const int lines[4] = { 401, 801, 2001, 4001 };

static int N = 1024, n = 401, fill, nAvg = 1, count, paused;
static double frame[NMAX], re[NMAX], im[NMAX], avg[LMAX];

/* Intensity: its own block length, span and average. */
static int iN, iSpan, iAvg = 1, iCount;
static double *iRe1, *iIm1, *iRe2, *iIm2, *iOut;

/* In-place radix-2 decimation-in-time transform of re + j*im, size m (a power of 2). */
static void Transform(double *xr, double *xi, int m)
{
    for (int i = 1, j = 0; i < m; i++)
    {
        int bit = m >> 1;
        for (; j & bit; bit >>= 1)
            j ^= bit;
        j |= bit;
        if (i < j)
        {
            double t = xr[i]; xr[i] = xr[j]; xr[j] = t;
            t = xi[i]; xi[i] = xi[j]; xi[j] = t;
        }
    }
    for (int len = 2; len <= m; len <<= 1)
        for (int k = 0; k < len / 2; k++)
        {
            double wr = cos(2 * PI * k / len), wi = -sin(2 * PI * k / len);
            for (int i = k; i < m; i += len)
            {
                int j = i + len / 2;
                double tr = xr[j] * wr - xi[j] * wi, ti = xr[j] * wi + xi[j] * wr;
                xr[j] = xr[i] - tr; xi[j] = xi[i] - ti;
                xr[i] += tr; xi[i] += ti;
            }
        }
}

/* Periodic Hann window w[i] = 0.5 - 0.5*cos(2*pi*i/m), applied to x into xr (xi zeroed). */
static void Window(const double *x, double *xr, double *xi, int m)
{
    for (int i = 0; i < m; i++)
    {
        xr[i] = x[i] * (0.5 - 0.5 * cos(2 * PI * i / m));
        xi[i] = 0;
    }
}

/* Type 0, one average, running. */
void Fft_Init(void)
{
    N = sizes[0]; n = lines[0]; fill = 0; count = 0; nAvg = 1; paused = 0;
    memset(avg, 0, sizeof avg);
}

void Fft_Free(void)
{
}

/* Selects the transform size and line count; clears frame and average. */
void Fft_FftType(int type)
{
    N = sizes[type]; n = lines[type]; fill = 0; count = 0;
    memset(avg, 0, sizeof avg);
}

/* Number of frames averaged; below 1 counts as 1. */
void Fft_SetAveraging(int nAverages)
{
    nAvg = nAverages < 1 ? 1 : nAverages;
}

/* Toggles pause: frames still fill but do not join the average. */
void Fft_PC(void)
{
    paused = !paused;
}

/* Header and lines to out. */
static void Write(double *out)
{
    out[0] = n + 2;
    out[1] = 0.5 * N; /* the periodic Hann window sums to N/2 */
    memcpy(out + 2, avg, n * sizeof(double));
}

/* Clears frame and average; writes the header and n zero lines. */
void Fft_Reset(double *out)
{
    fill = 0; count = 0;
    memset(avg, 0, sizeof avg);
    Write(out);
}

/* in = [count, samples]: the samples fill frames of N; each full frame joins the average
   unless paused. Writes the current average to out. */
void Fft_AutoSpectrum(const double *in, double *out)
{
    int m = (int)in[0];
    for (int i = 0; i < m; i++)
    {
        frame[fill++] = in[1 + i];
        if (fill < N)
            continue;
        fill = 0;
        if (paused)
            continue;
        Window(frame, re, im, N);
        Transform(re, im, N);
        double w = count < nAvg ? 1.0 / ++count : 1.0 / nAvg;
        for (int k = 0; k < n; k++)
            avg[k] += w * (re[k] * re[k] + im[k] * im[k] - avg[k]);
    }
    Write(out);
}

/* Blocks of length samples (transform size 2^(M+1), which is length for a power of 2), cross
   spectrum of lines k < span averaged over nAverages blocks as for the autospectrum. */
void Fft_IntensityInit(int M, int span, int length, int nAverages)
{
    (void)length;
    iN = 1 << (M + 1);
    iSpan = span < iN ? span : iN;
    iAvg = nAverages < 1 ? 1 : nAverages;
    iCount = 0;
    free(iRe1);
    iRe1 = malloc(4 * iN * sizeof(double));
    iIm1 = iRe1 + iN; iRe2 = iIm1 + iN; iIm2 = iRe2 + iN;
    free(iOut);
    iOut = calloc(2 * iSpan, sizeof(double));
}

/* Zeroes the average and out (span complex values). */
void Fft_IntensityReset(double *out)
{
    iCount = 0;
    memset(iOut, 0, 2 * iSpan * sizeof(double));
    memset(out, 0, 2 * iSpan * sizeof(double));
}

/* Averages conj(X1)*X2 of the Hann-windowed blocks; out[2k] real, out[2k+1] imaginary. */
void Fft_Intensity(const double *in1, const double *in2, double *out)
{
    Window(in1, iRe1, iIm1, iN);
    Window(in2, iRe2, iIm2, iN);
    Transform(iRe1, iIm1, iN);
    Transform(iRe2, iIm2, iN);
    double w = iCount < iAvg ? 1.0 / ++iCount : 1.0 / iAvg;
    for (int k = 0; k < iSpan; k++)
    {
        double cr = iRe1[k] * iRe2[k] + iIm1[k] * iIm2[k], ci = iRe1[k] * iIm2[k] - iIm1[k] * iRe2[k];
        iOut[2 * k] += w * (cr - iOut[2 * k]);
        iOut[2 * k + 1] += w * (ci - iOut[2 * k + 1]);
    }
    memcpy(out, iOut, 2 * iSpan * sizeof(double));
}

void Fft_IntensityFree(void)
{
    free(iRe1);
    free(iOut);
    iRe1 = iOut = NULL;
}
