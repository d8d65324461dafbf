/* AAudioWrapper.c: stand-in for the AAudio input device behind libAAudioWrapper.so.
   The microphone is the file named by the environment variable AAUDIO_INPUT (raw
   little-endian float32 mono samples at fs, read again from the start at its end);
   unset, it records silence. Record paces itself to real time, one block per
   recordLength/fs seconds. */
#define _POSIX_C_SOURCE 200112L
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct
{
    FILE *f;            /* NULL: silence */
    int n;              /* recordLength */
    long long period;   /* n/fs in ns */
    long long next;     /* earliest return of the next Record, ns; 0 before the first */
} Instance;

static long long Now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000000000LL + t.tv_nsec;
}

/* NULL when AAUDIO_INPUT names a file that cannot be read (or holds no sample). */
Instance *Init(int deviceId, int fs, int recordLength)
{
    const char *name = getenv("AAUDIO_INPUT");
    FILE *f = NULL;
    float x;
    (void)deviceId;
    if (name)
    {
        f = fopen(name, "rb");
        if (!f || fread(&x, sizeof x, 1, f) != 1)
        {
            if (f) fclose(f);
            return NULL;
        }
        rewind(f);
    }
    Instance *p = calloc(1, sizeof(Instance));
    p->f = f;
    p->n = recordLength;
    p->period = recordLength * 1000000000LL / fs;
    return p;
}

int Start(Instance *p)
{
    (void)p;
    return 0;
}

/* Writes recordLength floats to buffer and returns that count, no sooner than one period
   after the previous call. */
int Record(float *buffer, Instance *p)
{
    long long now = Now();
    if (p->next && now < p->next)
    {
        struct timespec t = { p->next / 1000000000LL, p->next % 1000000000LL };
        while (clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &t, NULL)) ;
        now = p->next;
    }
    p->next = now + p->period;
    if (!p->f)
        memset(buffer, 0, p->n * sizeof(float));
    else
        for (size_t k = 0; k < (size_t)p->n; )
        {
            size_t got = fread(buffer + k, sizeof(float), p->n - k, p->f);
            k += got;
            if (k < (size_t)p->n)
                rewind(p->f);
        }
    return p->n;
}

int Free(Instance *p)
{
    if (p->f) fclose(p->f);
    free(p);
    return 0;
}
