/*
 * Holds the coefficients of one second-order section; the four-argument constructor fixes b0 and
 * a0 at 1.0, while the parameterless one leaves every field at 0.0.
 */
namespace ZALRERIX.Applications
{
    public class BiQuad
    {
        public double b0, b1, b2, a0, a1, a2;
        public BiQuad(double b1, double b2, double a1, double a2)
        {
            this.b0 = 1.0;
            this.b1 = b1;
            this.b2 = b2;
            this.a0 = 1.0;
            this.a1 = a1;
            this.a2 = a2;
        }
        public BiQuad() { }
    }
}
