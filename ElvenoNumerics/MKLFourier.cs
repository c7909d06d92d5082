// MathNet.Numerics (managed provider) stands in for the native MKL transform, which cannot be had here.
using System;
using System.Numerics;
using Mcd;
using MathNet.Numerics.IntegralTransforms;

namespace Elveno.Numerics
{
    public partial struct MKLFourier
    {
        /// <summary>
        /// Forward DFT of a column, all n bins, unscaled: X[k] = sum of x[j] e^(-2 pi i jk/n).
        /// </summary>
        public static Object fft(Object X_)
        {
            int i, n;
            bool complex;
            double[] re, im;
            Complex[] samples;
            Mcd.MatVal vector, result;

            vector = X_ as Mcd.MatVal;
            n = vector.Rows;
            samples = new Complex[n];
            for (i = 0; i < n; i++)
                samples[i] = new Complex(vector.m_rarr[vector.m_offset + i],
                    vector.m_iarr == null ? 0.0 : vector.m_iarr[vector.m_offset + i]);
            Fourier.Forward(samples, FourierOptions.Matlab);
            re = new double[n];
            im = new double[n];
            complex = false;
            for (i = 0; i < n; i++)
            {
                re[i] = samples[i].Real;
                im[i] = samples[i].Imaginary;
                complex = complex || im[i] != 0.0;
            }
            result = new Mcd.MatVal(re, complex ? im : null, n, 1);
            result.m_dim = vector.m_dim;
            return result;
        }
    }
}
