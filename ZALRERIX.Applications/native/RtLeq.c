/* RtLeq.c: libRtLeq.so, RtLeq_Add for the C# RtLeqBuffer wrapper. Each band's input holds
   length energies; their rounded sum goes as one 64-bit integer (the two ints of an element
   pair) into entry i0 of that band's output ring buffer, then i0 advances.
   state = [widthG0, widthG1, i0, length, bufferLength, nGroups]. */
#include <math.h>
#include <stdint.h>

void RtLeq_Add(double **input0, double **input1, int64_t **output, int *state)
{
    int widthG0 = state[0], width = state[0] + state[1], i0 = state[2], length = state[3];
    for (int j = 0; j < width; j++)
    {
        const double *x = (j >= widthG0 && state[5] == 2) ? input1[j - widthG0] : input0[j];
        double sum = 0;
        for (int k = 0; k < length; k++)
            sum += x[k];
        output[j][i0] = llround(sum);
    }
    state[2] = (i0 + 1) % state[4];
}
