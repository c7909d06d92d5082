/*
 * Provides three signal routines over Mcd matrix values. music takes FFTs of the trailing columns
 * of a scalar matrix and returns, for each bin up to rows/2, the reciprocal of the summed squared
 * scaled magnitudes. grpdelay walks the columns in adjacent pairs, convolves each first column
 * with the reversed second through convol, and accumulates a per-bin delay from the ratio of two
 * FFTs. convol is a direct double loop that works on its own and is the convolution grpdelay
 * relies on. Bad arguments are reported through Mpl.Run.AppException.Raise with a numeric code.
 */
using System;
using Mcd;
using Mpl;

namespace Elveno.Numerics
{
    public partial struct Signal
    {
        /// <summary>
        /// Builds an inverse-power pseudo-spectrum from the FFTs of the last count columns of X_;
        /// the result has rows/2 + 1 bins.
        /// </summary>
        public static Object music(Object X_, Object Y_)
        {
            int count;
            int bin, column;
            double sum;
            int j;
            uint exponent;
            int half;
            double power, divisor, magnitude;
            Mcd.NumVal element;
            Mcd.MatVal matrix;
            Mcd.MatVal[] transforms;
            double[] spectrum;
            int cols;
            int rows;
            const string errNotScalarMatrix = "must be scalar matrix";

            matrix = X_ as Mcd.MatVal;
            if (matrix == null || !matrix.IsUniformScalar)
                Mpl.Run.AppException.Raise(errNotScalarMatrix, 1U);
            // The check below caps count at cols - 1, so column 0 is never transformed.
            count = (int)Module1.IntegerArgument(Y_, 2u);
            cols = matrix.Cols;
            if (count > cols - 1)
                Mpl.Run.AppException.Raise("integer too large", 2U);
            // Only bins 0..half are kept; for rows = 8 that is 5 bins, read from each column's
            // transform.
            half = matrix.Rows / 2;
            spectrum = new double[half + 1];
            transforms = new Mcd.MatVal[count];
            rows = matrix.Rows;
            for (j = 0; j < count; j++)
            {
                // j = 0 is the last column, so transforms run from the rightmost column leftwards;
                // for cols = 5 and count = 2 they are columns 4 and 3.
                column = cols - 1 - j;
                transforms[j] = MKLFourier.fft(matrix.Column(column)) as Mcd.MatVal;
            }
            for (bin = 0; bin <= half; bin++)
            {
                sum = 0.0;
                for (j = 0; j < count; j++)
                {
                    Mcd.num_val absValue = default(Mcd.num_val);
                    const string errNotScalar = "must be scalar";
                    // Each transform has rows bins, so bin half is always within it.
                    element = transforms[j].get___n6b86b273ff34fce19d6b804e(bin) as Mcd.NumVal;
                    if (element == null)
                        Mpl.Run.AppException.Raise(errNotScalar, uint.MaxValue);
                    Module1.mcabs(ref absValue, ref element.Data);
                    // The real part of the mcabs result is divided by rows; with rows = 8 and a
                    // value of 4 this gives 0.5.
                    magnitude = absValue.rp / rows;
                    // Square-and-multiply with exponent 2: the first pass skips the multiply and
                    // squares magnitude, the second multiplies it in and stops, so power ends as
                    // magnitude squared, 0.25 for 0.5.
                    exponent = 2U;
                    power = 1.0;
                    while (true)
                    {
                        if ((exponent & 1U) != 0U)
                            power = power * magnitude;
                        exponent = exponent >> 1;
                        if (exponent == 0U)
                            break;
                        magnitude = magnitude * magnitude;
                    }
                    sum = power + sum;
                }
                // A zero sum, which happens when count is zero or every magnitude at this bin is
                // zero, is replaced by 1e-8, so the bin becomes 1e8 instead of infinity.
                if (sum != 0.0)
                    divisor = sum;
                else
                    divisor = 1E-08;
                spectrum[bin] = 1.0 / divisor;
            }
            return new Mcd.MatVal(spectrum);
        }

        public static Object grpdelay(Object X_, Object Y_)
        {
            int k, length, order, delay;
            Mcd.NumVal element;
            Mcd.MatVal product, matrix;
            Mcd.NumVal quotient;
            int i, column;
            Mcd.NumVal numerator, accumulated, denominator;
            double weight;
            Mcd.MatVal second;
            int pairs;
            double difference;
            int remaining;
            Mcd.MatVal paddedSpectrum, weightedSpectrum, reversed;
            const string errNotScalarMatrix = "must be scalar matrix";
            int j;
            Mcd.MatVal first, weighted, padded, delays;

            matrix = X_ as Mcd.MatVal;
            if ((matrix == null) || !matrix.IsUniformScalar)
                Mpl.Run.AppException.Raise(errNotScalarMatrix, 1U);
            // order fixes the transform length of 2 * order points used for every pair.
            order = (int)Module1.IntegerArgument(Y_, 2U);
            // Columns are consumed two at a time, so with an odd column count the last column is
            // unused, and with fewer than two columns no pair is processed and delays is returned
            // as constructed.
            pairs = matrix.Cols / 2;
            // Transforms use 2 * order points, so a convolution with more rows than that is
            // refused.
            length = order * 2;
            delays = new Mcd.MatVal(length);
            padded = new Mcd.MatVal(length);
            weighted = new Mcd.MatVal(length);

            if (1 <= pairs)
            {
                column = 1;
                remaining = pairs;
                while (true)
                {
                    first = matrix.Column(column - 1);
                    second = matrix.Column(column);
                    // Convolving with the reversed second column gives a cross-correlation of the
                    // pair whose zero lag sits at index second.Rows - 1, which is the delay
                    // subtracted later.
                    reversed = Matrix.reverse(second) as Mcd.MatVal;
                    product = convol(first, reversed) as Mcd.MatVal;
                    // The product has first.Rows + second.Rows - 1 rows, e.g. 3 and 4 rows give 6,
                    // which needs order of at least 3.
                    if (product.Rows > length)
                        Mpl.Run.AppException.Raise("integer too small", 2U);

                    i = 0;
                    while (i < product.Rows)
                    {
                        element = product.get___n6b86b273ff34fce19d6b804e(i) as Mcd.NumVal;
                        padded.set___n6b86b273ff34fce19d6b804e(i, element);
                        // weighted holds i times each product value and padded the value itself;
                        // both are zero-filled up to length below so their FFTs line up bin for
                        // bin.
                        weight = i;
                        element.Data.rp = element.Data.rp * weight;
                        element.Data.ip = element.Data.ip * weight;

                        weighted.set___n6b86b273ff34fce19d6b804e(i, element);
                        i++;
                    }

                    j = product.Rows;
                    while (j < length)
                    {
                        padded.set___n6b86b273ff34fce19d6b804e(j, 0d);
                        weighted.set___n6b86b273ff34fce19d6b804e(j, 0d);
                        j++;
                    }

                    // The real part of FFT(i·c)/FFT(c) at a bin is the usual group-delay formula
                    // for the sequence c, in samples.
                    weightedSpectrum = MKLFourier.fft(weighted) as Mcd.MatVal;
                    paddedSpectrum = MKLFourier.fft(padded) as Mcd.MatVal;
                    delay = second.Rows - 1;

                    k = 0;
                    while (k < length)
                    {
                        numerator = weightedSpectrum.get___n6b86b273ff34fce19d6b804e(k) as Mcd.NumVal;
                        denominator = paddedSpectrum.get___n6b86b273ff34fce19d6b804e(k) as Mcd.NumVal;
                        quotient = Matrix.div(numerator, denominator) as Mcd.NumVal;
                        accumulated = delays.get___n6b86b273ff34fce19d6b804e(k) as Mcd.NumVal;
                        // Each pair's value, shifted back by delay, is added to what delays
                        // already holds at bin k, so the output sums over all pairs.
                        difference = quotient.Real - delay;
                        accumulated.Data.rp = accumulated.Data.rp + difference;
                        delays.set___n6b86b273ff34fce19d6b804e(k, accumulated);

                        k++;
                    }

                    // The next pair starts two columns to the right; remaining counts down so the
                    // loop runs exactly pairs times.
                    column = column + 2;
                    remaining--;
                    if (!(remaining > 0)) break;
                }
            }
            return delays;
        }

        /// <summary>
        /// Full linear convolution of two columns: m + n - 1 values, c[k] = sum of a[i] b[k - i].
        /// </summary>
        public static Object convol(Object X_, Object Y_)
        {
            int i, j, length;
            double ar, ai, br, bi;
            bool complex;
            double[] re, im;
            Mcd.MatVal a, b;

            a = X_ as Mcd.MatVal;
            b = Y_ as Mcd.MatVal;
            // For 2 and 3 rows the result has 4; with a = [1, 2] and b = [3, 4] the loop gives [3,
            // 10, 8].
            length = a.Rows + b.Rows - 1;
            re = new double[length];
            im = new double[length];
            for (i = 0; i < a.Rows; i++)
            {
                ar = a.m_rarr[a.m_offset + i];
                // A null imaginary array means the column is real, so its imaginary parts read as
                // zero; m_offset locates the column's first element in the backing arrays.
                ai = a.m_iarr == null ? 0.0 : a.m_iarr[a.m_offset + i];
                for (j = 0; j < b.Rows; j++)
                {
                    br = b.m_rarr[b.m_offset + j];
                    bi = b.m_iarr == null ? 0.0 : b.m_iarr[b.m_offset + j];
                    re[i + j] += ar * br - ai * bi;
                    // The imaginary sum is skipped when both factors are real, so im stays all
                    // zero for real inputs.
                    if (ai != 0.0 || bi != 0.0)
                        im[i + j] += ar * bi + ai * br;
                }
            }
            // The result is complex only if some imaginary value is nonzero; otherwise the
            // imaginary array is dropped and a real length-by-1 column is returned.
            complex = false;
            for (i = 0; i < length; i++)
                complex = complex || im[i] != 0.0;
            return new Mcd.MatVal(re, complex ? im : null, length, 1);
        }
    }
}
