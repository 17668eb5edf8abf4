// Stands in for AForge.NET's AForge.Math (not served): the complex number SparamFilter uses as
// a mutable array element.
namespace AForge.Math
{
    public struct Complex
    {
        public double Re;
        public double Im;

        public static readonly Complex Zero = new Complex(0, 0);

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }
    }
}
