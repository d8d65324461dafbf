/* Statistics.c: libStatistics.so, level distribution and percentile levels for the C#
   Statistics wrapper. Levels are in dB100 (hundredths of a decibel). range = [min, max, bin
   width, gain offset]; the distribution holds nBins = (max - min)/width bins, then the counts
   below min, at or above max, and the total. The state holds only the pause flag. */
#include <math.h>
#include <stdlib.h>

/* Pause flag, 0: counting. */
int *Statistics_Init(void)
{
    return calloc(1, sizeof(int));
}

void Statistics_Free(int *paused)
{
    free(paused);
}

/* Toggles pause. */
void Statistics_PC(int *paused)
{
    *paused = !*paused;
}

/* Zeroes the nBins + 3 counters. */
void Statistics_Reset(int *distribution, const int *range)
{
    int nBins = (range[1] - range[0]) / range[2];
    for (int k = 0; k < nBins + 3; k++)
        distribution[k] = 0;
}

/* Unless paused, counts each energy x at L = dB100(x) + range[3]. Then lnValues[k] (k < 3) is
   the level exceeded by the fraction lnPercentages[k] of all counted values, interpolated
   within the bin reached walking down from the top (the above/below counters stand at
   max/min), less range[3]; with nothing counted it is -100000. */
void Statistics_Distribution(int length, const double *x, int *distribution, double *lnValues,
                             const double *lnPercentages, const int *range, const int *paused)
{
    int min = range[0], max = range[1], width = range[2], nBins = (max - min) / width;
    int *below = distribution + nBins, *above = below + 1, *total = below + 2;
    if (!*paused)
        for (int i = 0; i < length; i++, ++*total)
        {
            double L = x[i] > 0 ? 1000.0 * log10(x[i]) + range[3] : -HUGE_VAL;
            if (L < min)
                ++*below;
            else if (L >= max)
                ++*above;
            else
                distribution[(int)((L - min) / width)]++;
        }
    for (int k = 0; k < 3; k++)
    {
        double need = lnPercentages[k] * *total, count = *above, L = max;
        for (int b = nBins - 1; b >= 0 && count < need; b--)
        {
            double c = distribution[b];
            L = (count + c >= need) ? min + (b + 1) * width - width * (need - count) / c : min + b * width;
            count += c;
        }
        if (count < need)
            L = min;
        lnValues[k] = *total ? L - range[3] : -100000.0;
    }
}
