/* Allocator.c: libAllocator.so, normal random numbers for the C# Allocator wrapper.
   RandomInit seeds a 64-bit linear congruential generator from the clock; RandomGauss
   writes length values of mean 0 and variance 1 (Box-Muller). */
#define _POSIX_C_SOURCE 199309L
#include <math.h>
#include <stdint.h>
#include <time.h>

static uint64_t r = 88172645463325252ULL;

/* Uniform in (0, 1]: the top 53 bits of the state, plus one. */
static double Uniform(void)
{
    r = 6364136223846793005ULL * r + 1442695040888963407ULL;
    return ((r >> 11) + 1) * (1.0 / 9007199254740992.0);
}

void RandomInit(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    r = (uint64_t)t.tv_sec * 1000000000ULL + (uint64_t)t.tv_nsec;
}

void RandomGauss(double *out, int length)
{
    for (int i = 0; i < length; i += 2)
    {
        double m = sqrt(-2.0 * log(Uniform())), a = 6.283185307179586 * Uniform();
        out[i] = m * cos(a);
        if (i + 1 < length)
            out[i + 1] = m * sin(a);
    }
}
