/* DB10000.c: libDB10000.so, level conversions for the C# DB10000 wrapper. A level in dB10000
   is 100000*log10 of an energy (ten-thousandths of a decibel); the C# side divides it by 100
   to get dB100, hundredths of a decibel. */
#include <limits.h>
#include <math.h>

/* round(100000*log10 x); x <= 0 or NaN gives INT_MIN. */
int DB10000_TodB10000(double x)
{
    if (!(x > 0))
        return INT_MIN;
    return (int)lround(100000.0 * log10(x));
}

/* 10^(d/100000), the inverse of TodB10000. */
double DB10000_FromdB10000(int d)
{
    return pow(10.0, d / 100000.0);
}
