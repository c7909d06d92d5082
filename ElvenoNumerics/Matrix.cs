using System;
using Mcd;

namespace Elveno.Numerics
{
    public partial struct Matrix
    {
        /// <summary>
        /// The rows of X_ in reverse order; the unit is kept.
        /// </summary>
        public static Object reverse(Object X_)
        {
            int i, j;
            Mcd.MatVal matrix, result;

            matrix = X_ as Mcd.MatVal;
            result = new Mcd.MatVal(matrix.Rows, matrix.Cols);
            for (j = 0; j < matrix.Cols; j++)
                for (i = 0; i < matrix.Rows; i++)
                    result.set___nd4735e3a265e16eee03f5971(matrix.Rows - 1 - i, j,
                        matrix.get___nd4735e3a265e16eee03f5971(i, j));
            result.m_dim = matrix.m_dim;
            return result;
        }

        /// <summary>
        /// The quotient X_ / Y_ of two scalars.
        /// </summary>
        public static Object div(Object X_, Object Y_)
        {
            Mcd.NumVal a, b, result;

            a = X_ as Mcd.NumVal;
            b = Y_ as Mcd.NumVal;
            result = new Mcd.NumVal();
            Module1.mcdiv(ref result.Data, ref a.Data, ref b.Data);
            // The host stand-in has no unit product, so a's unit is kept (exact while b is dimensionless).
            result.m_dim = a.m_dim;
            return result;
        }
    }
}
