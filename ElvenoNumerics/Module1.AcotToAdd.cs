/*
 * Computes element-wise inverse cotangent, inverse hyperbolic cotangent, inverse cosecant and
 * inverse hyperbolic cosecant, plus addition, over complex scalars (NumVal), flat matrices stored
 * as a real double array and an optional imaginary one (MatVal), and nested matrices whose cells
 * are scalars or matrices. The operations are layered. A num_val kernel does the arithmetic. A
 * NumVal wrapper sets the result unit through Dim and raises on infinite results. A matrix entry
 * point sends nested input to a cell-by-cell walker and flat input to a real-only or complex loop.
 * The flat loops read column-major storage that starts at m_offset and advances m_anr slots per
 * column, and they write a packed result. Loops that can yield complex values allocate the
 * imaginary array the first time a nonzero imaginary part appears. Nested walkers call the entry
 * points again for matrix cells, so deeper nesting is handled by mutual recursion.
 */
using System;
using Mcd;
using Mpl.Run;

internal partial class Module1
{
    /// <summary>
    /// Walks a nested matrix column by column, mapping scalars through AcotScalar and column
    /// vectors through AcotMatrix. Cells of any other kind raise an error.
    /// </summary>
    internal static MatVal AcotNested(MatVal x)
    {
        int row;
        int col;
        MatVal vector;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object value;
        NumVal scalar;
        object element;
        // The result has the same shape as x and is filled cell by cell. With zero rows or columns
        // the loops never run and the empty result is returned.
        MatVal result = new MatVal(rows, cols);
        col = 0;
        // Columns form the outer loop and rows the inner one, so cells are visited in column-major
        // order, as in the flat loops. A guarded do-while like this behaves as a for loop that
        // skips the body when the bound is 0.
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        // The cell comes back as an object. It is tested first as a NumVal and
                        // only then as a MatVal, so a scalar cell never reaches the vector checks.
                        element = x.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            value = AcotScalar(scalar);
                        }
                        else
                        {
                            vector = element as MatVal;
                            if (vector == null)
                            {
                                // The second argument of Raise tags the offending operand as
                                // argument 1. If Raise returns, this walk never sets the cells it
                                // has not yet visited.
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return result;
                            }
                            // A matrix cell needs exactly one column. A 3x1 or 1x1 cell passes,
                            // and a 1x3 row cell is rejected.
                            if (vector.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return result;
                            }
                            value = AcotMatrix(vector);
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// Complex-element loop over a strided buffer using AcotValue. It has the same column skip and
    /// the same lazy imaginary array as AcothComplex.
    /// </summary>
    internal static MatVal AcotComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        // count is the number of logical elements, rows times columns. The packed result has no
        // stride even when the source does.
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        // Stays null until the first nonzero imaginary result, so an output that is entirely real
        // carries no imaginary array.
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            while (true)
            {
                // Both parts are read at the same offset, so the real and imaginary source arrays
                // share one layout and one start.
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset];
                offset += 1;
                // The same output variable is reused for every element, and input is overwritten
                // before each call, so no per-element allocation is made.
                AcotValue(ref output, ref input);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                // When index reaches columnEnd, a column is complete. The break fires only after
                // the last element has been stored. Otherwise offset jumps over the m_anr - rows
                // padding slots that lie before the next column.
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        // count / rows gives back the column count for the result shape.
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real-input loop using AcotValue that keeps only the real part of each result. The output
    /// never has an imaginary array, and only an infinite real part is checked.
    /// </summary>
    internal static MatVal AcotReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] values = new double[count];
        if (count != 0)
        {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            // The imaginary part is set to 0 once. Only rp is reloaded inside the loop, so every
            // call sees a real input.
            input.ip = 0d;
            while (true)
            {
                input.rp = source[offset];
                offset += 1;
                AcotValue(ref output, ref input);
                if (double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output.rp;
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    // Example: with rows = 3 and m_anr = 3, the columns are contiguous and the
                    // skip is 0, so offset simply continues into the next column.
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Computes acoth(a) = 0.5*log((a+1)/(a-1)). A real a with |a| &gt; 1 goes to mcatanh(1/a)
    /// instead, which gives the same real value. Inputs with a part above 1E+153 return 0. All
    /// other inputs go through the quotient and mclog.
    /// </summary>
    internal static void mcacoth(ref num_val res, ref num_val a)
    {
        double divisor;
        double realNumerator;
        num_val aMinusOne = default(num_val);
        num_val aPlusOne = default(num_val);
        double x;
        double imagPart;
        double y;
        double xMinusOne;
        double xPlusOne;
        double ySquared;
        imagPart = a.ip;
        // The shortcut requires an imaginary part of exactly zero. A tiny nonzero ip takes the
        // quotient path even when |rp| > 1.
        if (imagPart == 0d)
        {
            if (Math.Abs(a.rp) > 1d)
            {
                num_val reciprocal = default(num_val);
                // Example: a = 2 gives a reciprocal of 0.5, and mcatanh(0.5) is about 0.5493,
                // which equals 0.5*log 3.
                reciprocal.rp = 1d / a.rp;
                reciprocal.ip = 0d;
                mcatanh(ref res, ref reciprocal);
                return;
            }
        }
        // This case and the next both return 0, the limit of acoth at infinity. Squaring a part
        // above 1E+153 would exceed double range in divisor and realNumerator, so the quotient is
        // never formed for such inputs.
        if (a.rp == 0d && Math.Abs(imagPart) > 1E+153)
        {
            res.rp = 0d;
            res.ip = 0d;
        }
        else if (Math.Abs(a.rp) > 1E+153 || Math.Abs(imagPart) > 1E+153)
        {
            res.rp = 0d;
            res.ip = 0d;
        }
        else
        {
            x = a.rp;
            y = imagPart;
            // With a zero imaginary part, a = 1 makes a-1 zero. a = -1 makes the quotient 0, and
            // log 0 has no finite value. Both cases raise singularity here.
            if (y == 0d)
            {
                if (x == 1d || x == -1d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                }
            }
            aPlusOne.rp = x + 1d;
            aPlusOne.ip = y;
            aMinusOne.rp = x - 1d;
            aMinusOne.ip = y;
            xMinusOne = aMinusOne.rp;
            // The quotient (a+1)/(a-1) is formed as (a+1)*conj(a-1)/|a-1|^2. Writing a = x+iy,
            // divisor = (x-1)^2 + y^2, the real numerator is realNumerator = (x+1)(x-1) + y^2 and
            // the imaginary numerator is -2y.
            ySquared = y * y;
            divisor = xMinusOne * xMinusOne + ySquared;
            xPlusOne = aPlusOne.rp;
            realNumerator = xPlusOne * xMinusOne + ySquared;
            // This equals (x-1)y - (x+1)y = -2y. It overwrites y only after ySquared has already
            // captured y^2.
            y = xMinusOne * y - xPlusOne * y;
            // divisor is zero only when a = 1 exactly. The earlier check already covers that; this
            // one still guards the division.
            if (divisor == 0d)
            {
                AppException.Raise("singularity", uint.MaxValue);
            }
            // Example: a = 0 gives divisor 1, realNumerator -1 and y = -0. The quotient is -1 with
            // a -0 imaginary part, which mclog maps to 0 + i*pi, so the result is i*pi/2.
            aPlusOne.rp = realNumerator / divisor;
            aPlusOne.ip = y / divisor;
            mclog(ref aMinusOne, ref aPlusOne);
            // aPlusOne now holds the quotient and aMinusOne its log. Halving the log finishes the
            // formula. For example a = 3 gives a quotient of 2, and log 2 / 2 is about 0.3466.
            res.rp = aMinusOne.rp * 0.5;
            res.ip = aMinusOne.ip * 0.5;
        }
    }

    /// <summary>
    /// Wraps mcacoth for a NumVal. When a's unit is the shared Dim.identity instance it is reused;
    /// otherwise Dim.Id(dim, 1u) supplies the result unit. An infinite real or imaginary part
    /// raises a floating point error.
    /// </summary>
    internal static NumVal AcothScalar(NumVal a)
    {
        NumVal result = new NumVal();
        Dim dim = a.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        result.m_dim = resultDim;
        // mcacoth writes straight into result.Data, so no temporary num_val is needed.
        mcacoth(ref result.Data, ref a.Data);
        if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Matrix acoth. Nested matrices go through AcothNested element by element. Flat matrices pick
    /// the real-only loop (AcothReal) or the complex loop (AcothComplex) depending on whether an
    /// imaginary array exists.
    /// </summary>
    internal static MatVal AcothMatrix(MatVal mx)
    {
        // A nested matrix returns directly from AcothNested. The unit handling below is skipped on
        // that path, and each cell gets its unit from the scalar or matrix call that handles it.
        if (mx.HasPtrs)
        {
            return AcothNested(mx);
        }
        MatVal result;
        Dim dim = mx.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        // A flat matrix with no imaginary array is entirely real, so the real loop never has to
        // read m_iarr.
        if (mx.m_iarr == null)
        {
            result = AcothReal(mx);
        }
        else
        {
            result = AcothComplex(mx);
        }
        // The unit is set after the loop has built the fresh result.
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Applies acoth to each cell of a nested matrix, column by column. Scalars go to AcothScalar
    /// and column vectors recurse through AcothMatrix. Any other cell raises an error, and the
    /// partly filled result is returned if Raise comes back.
    /// </summary>
    internal static MatVal AcothNested(MatVal x)
    {
        int row;
        int col;
        MatVal vector;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object value;
        NumVal scalar;
        object element;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        element = x.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            // Scalar cells get their own unit handling and infinity check through
                            // AcothScalar.
                            value = AcothScalar(scalar);
                        }
                        else
                        {
                            vector = element as MatVal;
                            if (vector == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return result;
                            }
                            // Same column rule as AcotNested: an n-by-1 cell passes, and any wider
                            // cell is rejected.
                            if (vector.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return result;
                            }
                            // A vector cell goes through AcothMatrix. If that cell is itself
                            // nested, AcothMatrix sends it back to this method.
                            value = AcothMatrix(vector);
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// Complex-element loop. Elements are read from a possibly strided buffer that starts at
    /// m_offset. After each column of `rows` elements, offset skips m_anr - rows slots to reach the
    /// next column. For example rows = 2, m_anr = 5 skips 3 slots.
    /// </summary>
    internal static MatVal AcothComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        // Stays null unless some element yields a nonzero imaginary part. For example, acoth(2 +
        // 0i) takes the mcatanh shortcut with imaginary part 0.5*atan2(0, 0.75) = 0, so a matrix
        // of such values returns with no imaginary array.
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            while (true)
            {
                input.rp = sourceReal[offset];
                // This loop is chosen only when m_iarr exists, so sourceImag is read without a
                // null test.
                input.ip = sourceImag[offset];
                offset += 1;
                mcacoth(ref output, ref input);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                // A -0 imaginary part compares equal to 0, so it does not trigger allocation.
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        // count / rows recovers the column count. It is reached only when count is nonzero, or when
        // the division is 0/rows with rows nonzero.
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real-input loop. The output can still be complex, because acoth of a real x with |x| &lt; 1
    /// has a nonzero imaginary part, so the imaginary array is allocated lazily as in AcothComplex.
    /// </summary>
    internal static MatVal AcothReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            // Set once, so every input stays real. mcacoth uses its mcatanh shortcut for |x| > 1
            // and the quotient path for |x| < 1. x = 1 and x = -1 raise singularity.
            input.ip = 0d;
            while (true)
            {
                input.rp = source[offset];
                offset += 1;
                mcacoth(ref output, ref input);
                // Unlike AcotReal, this loop checks and keeps the imaginary part.
                if (double.IsInfinity(output.rp) || double.IsInfinity(output.ip))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    // Example: m_offset = 1, rows = 2, m_anr = 4 reads offsets 1 and 2, skips 2
                    // slots to read 5 and 6, then reads 9 and 10 for a third column.
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Computes acsc(a) = asin(1/a). The zero test comes first because mcdiv by a real 0 would
    /// divide each part by zero, giving an infinite real part and a NaN imaginary part.
    /// </summary>
    internal static void mcacsc(ref num_val res, ref num_val a)
    {
        num_val reciprocal = default(num_val);
        if (a.ip == 0d && a.rp == 0d)
        {
            AppException.Raise("singularity", uint.MaxValue);
        }
        num_val one = new num_val(1d);
        mcdiv(ref reciprocal, ref one, ref a);
        // Example: a = 2 gives a reciprocal of 0.5, and asin(0.5) is about 0.5236.
        mcasin(ref res, ref reciprocal);
    }

    /// <summary>
    /// Same wrapper shape as AcothScalar, around mcacsc: the unit comes from Dim.identity or
    /// Dim.Id(dim, 1u), then neither part may be infinite.
    /// </summary>
    internal static NumVal AcscScalar(NumVal a)
    {
        NumVal result = new NumVal();
        Dim dim = a.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        result.m_dim = resultDim;
        mcacsc(ref result.Data, ref a.Data);
        if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Matrix acsc. This follows the same dispatch as AcothMatrix: nested matrices go to
    /// AcscNested, real-only matrices to AcscReal, complex matrices to AcscComplex.
    /// </summary>
    internal static MatVal AcscMatrix(MatVal mx)
    {
        if (mx.HasPtrs)
        {
            return AcscNested(mx);
        }
        MatVal result;
        Dim dim = mx.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        if (mx.m_iarr == null)
        {
            result = AcscReal(mx);
        }
        else
        {
            result = AcscComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Cell-by-cell acsc for nested matrices. It uses the same scalar and column-vector rules as
    /// AcothNested, and vector cells go through AcscMatrix.
    /// </summary>
    internal static MatVal AcscNested(MatVal x)
    {
        int row;
        int col;
        MatVal vector;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object value;
        NumVal scalar;
        object element;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        element = x.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            value = AcscScalar(scalar);
                        }
                        else
                        {
                            vector = element as MatVal;
                            if (vector == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return result;
                            }
                            // Any matrix cell with more or fewer than one column is rejected as
                            // argument 1.
                            if (vector.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return result;
                            }
                            value = AcscMatrix(vector);
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// Flat complex acsc. It inlines mcacsc for each element: a zero test, 1 divided by the element
    /// through mcdiv, then mcasin. The strided walk and the lazy imaginary array follow
    /// AcothComplex.
    /// </summary>
    internal static MatVal AcscComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            while (true)
            {
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset];
                offset += 1;
                num_val reciprocal = default(num_val);
                // An element that is exactly 0 in both parts is a singularity. If Raise returns,
                // the break ends the walk, and the elements not reached stay 0, because a new
                // double array starts zero-filled.
                if (input.ip == 0d && input.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                // mcdiv takes its direct branch when the element's imaginary part is zero.
                mcdiv(ref reciprocal, ref one, ref input);
                mcasin(ref output, ref reciprocal);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real-input acsc. The loop keeps whatever imaginary part mcasin returns. That matters for 0
    /// &lt; |x| &lt; 1, where 1/x lies outside [-1, 1], so the imaginary array is still allocated
    /// lazily.
    /// </summary>
    internal static MatVal AcscReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            input.ip = 0d;
            while (true)
            {
                input.rp = source[offset];
                offset += 1;
                num_val reciprocal = default(num_val);
                // input.ip is 0 throughout, so this test reduces to a zero real part, and -0
                // counts as zero.
                if (input.ip == 0d && input.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                // Example: x = 2 gives a reciprocal of 0.5 through mcdiv's direct branch, and asin
                // of that is about 0.5236.
                mcdiv(ref reciprocal, ref one, ref input);
                mcasin(ref output, ref reciprocal);
                if (double.IsInfinity(output.rp) || double.IsInfinity(output.ip))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Computes acsch(a) = asinh(1/a), with the same zero guard as mcacsc before the division.
    /// </summary>
    internal static void mcacsch(ref num_val res, ref num_val a)
    {
        num_val reciprocal = default(num_val);
        if (a.ip == 0d && a.rp == 0d)
        {
            AppException.Raise("singularity", uint.MaxValue);
        }
        num_val one = new num_val(1d);
        mcdiv(ref reciprocal, ref one, ref a);
        // Example: a = 2 gives asinh(0.5), about 0.4812.
        mcasinh(ref res, ref reciprocal);
    }

    /// <summary>
    /// Same wrapper shape as AcothScalar, around mcacsch.
    /// </summary>
    internal static NumVal AcschScalar(NumVal a)
    {
        NumVal result = new NumVal();
        Dim dim = a.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        result.m_dim = resultDim;
        mcacsch(ref result.Data, ref a.Data);
        if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Matrix acsch. Nested matrices go to AcschNested, real-only matrices to AcschReal, complex
    /// matrices to AcschComplex.
    /// </summary>
    internal static MatVal AcschMatrix(MatVal mx)
    {
        if (mx.HasPtrs)
        {
            return AcschNested(mx);
        }
        MatVal result;
        Dim dim = mx.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            resultDim = dim;
        }
        else
        {
            resultDim = Dim.Id(dim, 1u);
        }
        if (mx.m_iarr == null)
        {
            result = AcschReal(mx);
        }
        else
        {
            result = AcschComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Cell-by-cell acsch for nested matrices. Scalar cells go to AcschScalar, and column-vector
    /// cells go through AcschMatrix.
    /// </summary>
    internal static MatVal AcschNested(MatVal x)
    {
        int row;
        int col;
        MatVal vector;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object value;
        NumVal scalar;
        object element;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        element = x.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            value = AcschScalar(scalar);
                        }
                        else
                        {
                            vector = element as MatVal;
                            if (vector == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return result;
                            }
                            if (vector.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return result;
                            }
                            value = AcschMatrix(vector);
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// Flat complex acsch. It is the AcscComplex loop with mcasinh in place of mcasin, including
    /// the zero guard and the break when Raise returns.
    /// </summary>
    internal static MatVal AcschComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            while (true)
            {
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset];
                offset += 1;
                num_val reciprocal = default(num_val);
                if (input.ip == 0d && input.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref reciprocal, ref one, ref input);
                mcasinh(ref output, ref reciprocal);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real-input acsch. Each x maps to asinh(1/x) through mcasinh, and any nonzero imaginary part
    /// that comes back is kept through the lazy array.
    /// </summary>
    internal static MatVal AcschReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            num_val input = default(num_val);
            num_val output = default(num_val);
            // Set once. The zero test below therefore depends only on the real part.
            input.ip = 0d;
            while (true)
            {
                input.rp = source[offset];
                offset += 1;
                num_val reciprocal = default(num_val);
                if (input.ip == 0d && input.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref reciprocal, ref one, ref input);
                mcasinh(ref output, ref reciprocal);
                if (double.IsInfinity(output.rp) || double.IsInfinity(output.ip))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Component-wise complex sum. Each part of res reads only the same part of a and b, so res may
    /// be the same variable as a or b.
    /// </summary>
    internal static void mcadd(ref num_val res, ref num_val a, ref num_val b)
    {
        res.rp = a.rp + b.rp;
        res.ip = a.ip + b.ip;
    }

    /// <summary>
    /// Same body as mcadd. No infinity check is made here.
    /// </summary>
    internal static void AddValue(ref num_val r, ref num_val a, ref num_val b)
    {
        r.rp = a.rp + b.rp;
        r.ip = a.ip + b.ip;
    }

    /// <summary>
    /// Adds two NumVal values. The unit is reused when both operands share one Dim instance;
    /// otherwise Dim.Eq combines them. An infinite part raises a floating point error, but a NaN
    /// sum is not infinite and passes the check.
    /// </summary>
    internal static NumVal AddScalars(NumVal a, NumVal b)
    {
        NumVal result = new NumVal();
        Dim dimA = a.m_dim;
        Dim dimB = b.m_dim;
        Dim resultDim;
        // Reference equality is only a fast path. Separate Dim instances, even equal ones, still
        // go through Dim.Eq.
        if (object.ReferenceEquals(dimA, dimB))
        {
            resultDim = dimA;
        }
        else
        {
            resultDim = Dim.Eq(dimA, dimB);
        }
        result.m_dim = resultDim;
        result.Data.rp = a.Data.rp + b.Data.rp;
        double ip = a.Data.ip + b.Data.ip;
        result.Data.ip = ip;
        if (double.IsInfinity(ip) || double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Matrix plus scalar. This chooses a loop by operand shape: nested matrices go to
    /// AddMatrixScalarNested; a real matrix with a real scalar uses AddMatrixScalarReal so the
    /// result stays real-only; a complex scalar or a complex matrix uses AddMatrixScalarComplex.
    /// </summary>
    internal static MatVal AddMatrixScalar(MatVal a, NumVal b)
    {
        if (a.HasPtrs)
        {
            return AddMatrixScalarNested(a, b);
        }
        MatVal result;
        Dim dimA = a.m_dim;
        Dim dimB = b.m_dim;
        Dim resultDim;
        if (object.ReferenceEquals(dimA, dimB))
        {
            resultDim = dimA;
        }
        else
        {
            resultDim = Dim.Eq(dimA, dimB);
        }
        // Example: a real matrix plus 2 + 0i stays real through AddMatrixScalarReal. Plus 2 + 1i
        // goes to the complex loop, which allocates an imaginary array because every sum has ip 1.
        if (a.m_iarr == null)
        {
            if (b.Data.ip == 0d)
            {
                result = AddMatrixScalarReal(a, ref b.Data);
            }
            else
            {
                result = AddMatrixScalarComplex(a, ref b.Data);
            }
        }
        else
        {
            result = AddMatrixScalarComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// The same dispatch as AddMatrixScalar, for the operand order where the scalar is the other
    /// side. Dim.Eq receives the scalar's unit first.
    /// </summary>
    internal static MatVal AddScalarMatrix(MatVal a, NumVal b)
    {
        if (a.HasPtrs)
        {
            return AddScalarMatrixNested(a, b);
        }
        MatVal result;
        Dim dimB = b.m_dim;
        Dim dimA = a.m_dim;
        Dim resultDim;
        // Both branches below reuse the matrix-plus-scalar loops. Each part adds commutatively, so
        // only the order of units passed to Dim.Eq differs.
        if (object.ReferenceEquals(dimB, dimA))
        {
            resultDim = dimB;
        }
        else
        {
            resultDim = Dim.Eq(dimB, dimA);
        }
        if (a.m_iarr == null)
        {
            if (b.Data.ip == 0d)
            {
                result = AddMatrixScalarReal(a, ref b.Data);
            }
            else
            {
                result = AddMatrixScalarComplex(a, ref b.Data);
            }
        }
        else
        {
            result = AddMatrixScalarComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Both operands must have the same rows and columns before AddSameSize runs. Example: 2x3 plus
    /// 3x2 raises array size mismatch even though both have six elements. If Raise returns, null
    /// comes back.
    /// </summary>
    internal static MatVal AddMatrices(MatVal a, MatVal b)
    {
        if (a.Data.m_rows == b.Data.m_rows && a.Data.m_cols == b.Data.m_cols)
        {
            return AddSameSize(a, b);
        }
        AppException.Raise("array size mismatch", uint.MaxValue);
        return null;
    }

    /// <summary>
    /// Adds a scalar to every cell of a nested matrix. Each cell may itself be a scalar
    /// (AddScalars) or a matrix (AddMatrixScalar). A cell that is neither raises an error tagged as
    /// argument 1.
    /// </summary>
    internal static MatVal AddMatrixScalarNested(MatVal a, NumVal b)
    {
        int row;
        int col;
        object value;
        NumVal scalarB;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        NumVal scalar;
        MatVal matrix;
        MatVal matrixB;
        object element;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        // Every cell is combined with the same b, so b's unit meets each cell's
                        // unit separately.
                        element = a.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            scalarB = b as NumVal;
                            if (scalarB != null)
                            {
                                // The scalar cell comes first in AddScalars, so the cell's unit is
                                // the first argument of Dim.Eq.
                                value = AddScalars(scalar, scalarB);
                            }
                            else
                            {
                                matrixB = (object)b as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return result;
                                }
                                value = AddScalarMatrix(matrixB, scalar);
                            }
                        }
                        else
                        {
                            matrix = element as MatVal;
                            if (matrix == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 1u);
                                return result;
                            }
                            scalarB = b as NumVal;
                            if (scalarB != null)
                            {
                                // A matrix cell goes through AddMatrixScalar. If that cell is
                                // itself nested, AddMatrixScalar returns to this method.
                                value = AddMatrixScalar(matrix, scalarB);
                            }
                            else
                            {
                                matrixB = (object)b as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return result;
                                }
                                value = AddMatrices(matrix, matrixB);
                            }
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// This is the nested counterpart used by AddScalarMatrix. Scalar cells use AddScalars(b, a),
    /// and matrix cells recurse through AddScalarMatrix, so the argument numbers in the errors are
    /// swapped relative to AddMatrixScalarNested.
    /// </summary>
    internal static MatVal AddScalarMatrixNested(MatVal a, NumVal b)
    {
        int row;
        int col;
        object value;
        NumVal scalarB;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        NumVal scalar;
        MatVal matrix;
        MatVal matrixB;
        object element;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        element = a.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            scalarB = b as NumVal;
                            if (scalarB != null)
                            {
                                // b is passed first, so the scalar operand's unit leads in Dim.Eq,
                                // mirroring AddScalarMatrix.
                                value = AddScalars(scalarB, scalar);
                            }
                            else
                            {
                                matrixB = (object)b as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 1u);
                                    return result;
                                }
                                value = AddMatrixScalar(matrixB, scalar);
                            }
                        }
                        else
                        {
                            matrix = element as MatVal;
                            if (matrix == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 2u);
                                return result;
                            }
                            scalarB = b as NumVal;
                            if (scalarB != null)
                            {
                                value = AddScalarMatrix(matrix, scalarB);
                            }
                            else
                            {
                                matrixB = (object)b as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 1u);
                                    return result;
                                }
                                // The operands are swapped here as well, and AddMatrices still
                                // raises if the two matrices differ in shape.
                                value = AddMatrices(matrixB, matrix);
                            }
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }

    /// <summary>
    /// Equal-size matrix addition. Only when neither side is nested are the flat kernels chosen by
    /// which sides have imaginary parts. Otherwise AddMatricesNested walks the cells.
    /// </summary>
    internal static MatVal AddSameSize(MatVal a, MatVal b)
    {
        // The flat kernels index m_rarr directly, so both sides must be flat. A single nested side
        // sends the pair to AddMatricesNested.
        if (!a.HasPtrs && !b.HasPtrs)
        {
            MatVal result;
            Dim dimA = a.m_dim;
            Dim dimB = b.m_dim;
            Dim resultDim;
            if (object.ReferenceEquals(dimA, dimB))
            {
                resultDim = dimA;
            }
            else
            {
                resultDim = Dim.Eq(dimA, dimB);
            }
            // AddMatricesReal runs only when neither side has an imaginary array. One complex side
            // is enough to choose the complex loop.
            if (a.m_iarr == null)
            {
                if (b.m_iarr == null)
                {
                    result = AddMatricesReal(a, b);
                }
                else
                {
                    result = AddMatricesComplex(a, b);
                }
            }
            else
            {
                result = AddMatricesComplex(a, b);
            }
            result.m_dim = resultDim;
            return result;
        }
        return AddMatricesNested(a, b);
    }

    /// <summary>
    /// Component-wise sum with the same body as mcadd. Each part adds commutatively, so swapping x
    /// and y gives the same res.
    /// </summary>
    internal static void AddSwappedValue(ref num_val res, ref num_val x, ref num_val y)
    {
        res.rp = x.rp + y.rp;
        res.ip = x.ip + y.ip;
    }

    /// <summary>
    /// Complex inverse hyperbolic tangent, principal branch: atanh(a) = 0.5*log((1+a)/(1-a)). The
    /// real part is 0.5*atanh(2x/(1+|a|^2)) away from +-1 and the log of |1+a|^2/|1-a|^2 near them,
    /// so both small and near-singular operands keep their precision. A real a in (-1, 1) gives a
    /// real result; a real |a| > 1 gives +pi/2 as the imaginary part.
    /// </summary>
    internal static void mcatanh(ref num_val r, ref num_val a)
    {
        double x = a.rp;
        double y = a.ip;
        // Example: a = 0.5 gives u = 1/1.25 = 0.8, so the log form runs: 0.25*log(2.25/0.25) =
        // 0.25*log 9, about 0.5493, which equals atanh(0.5).
        double u = 2d * x / (1d + x * x + y * y);
        // (1-x)(1+x) - y^2 is 1 - |a|^2 written as a product, which loses less precision for x
        // near 1. A zero y, including -0, is replaced by +0, so a real x with |x| > 1 gets
        // atan2(+0, negative) = pi rather than -pi.
        double ip = 0.5 * Math.Atan2(y == 0d ? 0d : 2d * y, (1d - x) * (1d + x) - y * y);
        r.rp = Math.Abs(u) < 0.5
            ? 0.5 * Math.Atanh(u)
            : 0.25 * Math.Log(((1d + x) * (1d + x) + y * y) / ((1d - x) * (1d - x) + y * y));
        r.ip = ip;
    }

    /// <summary>
    /// Complex inverse hyperbolic sine, principal branch, as asinh(a) = -i*asin(i*a).
    /// </summary>
    internal static void mcasinh(ref num_val r, ref num_val a)
    {
        // new Complex(-a.ip, a.rp) is i*a. If asin(i*a) = p + iq, then -i*(p + iq) = q - ip, which
        // is why the parts are swapped and the new imaginary part is negated. Example: a real x
        // gives i*x, whose asin is i*asinh(x), so r.rp = asinh(x).
        System.Numerics.Complex asinOfIa = System.Numerics.Complex.Asin(new System.Numerics.Complex(-a.ip, a.rp));
        r.rp = asinOfIa.Imaginary;
        r.ip = -asinOfIa.Real;
    }

    /// <summary>
    /// Complex natural log, principal branch: log|a| + i*arg(a) with arg in (-pi, pi], so a
    /// negative real operand gives +pi even when its imaginary part is -0.
    /// </summary>
    internal static void mclog(ref num_val r, ref num_val a)
    {
        double ip = Math.Atan2(a.ip == 0d ? 0d : a.ip, a.rp);
        // double.Hypot forms the modulus without squaring each part, so large parts do not
        // overflow. A modulus of 0 gives log 0, which is negative infinity.
        r.rp = Math.Log(double.Hypot(a.rp, a.ip));
        r.ip = ip;
    }

    /// <summary>
    /// Complex division r = a / b by Smith's scaling, so |b|^2 is never formed. A real b divides
    /// each part directly. r may be the same variable as a or b.
    /// </summary>
    internal static void mcdiv(ref num_val r, ref num_val a, ref num_val b)
    {
        // All four parts are copied to locals before r is written, which is what lets r share
        // storage with a or b.
        double ar = a.rp;
        double ai = a.ip;
        double br = b.rp;
        double bi = b.ip;
        double ratio;
        double denominator;
        // A zero bi, including -0, takes the direct branch. A b of exactly 0 then gives infinite
        // or NaN parts, which is why mcacsc and mcacsch test for zero first.
        if (bi == 0d)
        {
            r.rp = ar / br;
            r.ip = ai / br;
        }
        else if (Math.Abs(br) >= Math.Abs(bi))
        {
            // Dividing by the larger part keeps |ratio| <= 1, and br + bi*ratio equals |b|^2/br
            // without squaring either part.
            ratio = bi / br;
            denominator = br + bi * ratio;
            r.rp = (ar + ai * ratio) / denominator;
            r.ip = (ai - ar * ratio) / denominator;
        }
        else
        {
            // Example: a = 1, b = 3 + 4i lands here because |3| < |4|. ratio = 0.75 and
            // denominator = 3*0.75 + 4 = 6.25, giving 0.75/6.25 = 0.12 and -1/6.25 = -0.16, which
            // is (3 - 4i)/25.
            ratio = br / bi;
            denominator = br * ratio + bi;
            r.rp = (ar * ratio + ai) / denominator;
            r.ip = (ai * ratio - ar) / denominator;
        }
    }

    /// <summary>
    /// Real matrix plus real scalar. The result has no imaginary array; an infinite sum raises
    /// "floating point error".
    /// </summary>
    internal static MatVal AddMatrixScalarReal(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        double[] values = new double[count];
        if (count != 0)
        {
            double[] source = a.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            while (true)
            {
                // Only b.rp is added. The dispatchers route here only when b.ip is 0.
                double rp = source[offset] + b.rp;
                offset += 1;
                if (double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = rp;
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Matrix plus complex scalar, or complex matrix plus scalar. A real a (no m_iarr) reads as
    /// imaginary parts of 0; imaginary parts that are or cancel to 0 leave the result real.
    /// </summary>
    internal static MatVal AddMatrixScalarComplex(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = a.m_rarr;
            double[] sourceImag = a.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            while (true)
            {
                double rp = sourceReal[offset] + b.rp;
                // Example: a cell 3 with b = 1 + 2i gives 4 + 2i.
                double ip = (sourceImag == null ? 0d : sourceImag[offset]) + b.ip;
                offset += 1;
                if (double.IsInfinity(ip) || double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = rp;
                // Example: a cell 1 - 2i plus b = 5 + 2i gives ip 0, so nothing is stored for that
                // cell. If every cell cancels this way, the imaginary array is never created.
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real plus real, element-wise. offset walks a and offsetB walks b, each with its own start
    /// and column stride. The result has no imaginary array.
    /// </summary>
    internal static MatVal AddMatricesReal(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        // The shape comes from a alone, and b is read with the same element count. AddMatrices
        // checks for equal shape before calling AddSameSize.
        int count = a.Data.m_cols * rows;
        double[] values = new double[count];
        if (count != 0)
        {
            double[] sourceReal = a.m_rarr;
            double[] sourceRealB = b.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            int offsetB = b.m_offset;
            while (true)
            {
                double rp = sourceReal[offset] + sourceRealB[offsetB];
                offset += 1;
                offsetB += 1;
                if (double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = rp;
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                    // Each operand skips its own padding, so a contiguous a (m_anr = rows) can be
                    // added to a strided b (say m_anr = rows + 3) without copying either.
                    offsetB += b.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Element-wise sum where at least one side is complex, walked as in AddMatricesReal. A side
    /// with no m_iarr reads as imaginary parts of 0.
    /// </summary>
    internal static MatVal AddMatricesComplex(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            double[] sourceReal = a.m_rarr;
            double[] sourceImag = a.m_iarr;
            double[] sourceRealB = b.m_rarr;
            double[] sourceImagB = b.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            int offsetB = b.m_offset;
            while (true)
            {
                double rp = sourceReal[offset] + sourceRealB[offsetB];
                // Example: a real 2 plus b's 1 + 1i gives 3 + 1i, with a's missing imaginary array
                // contributing 0.
                double ip = (sourceImag == null ? 0d : sourceImag[offset]) + (sourceImagB == null ? 0d : sourceImagB[offsetB]);
                offset += 1;
                offsetB += 1;
                if (double.IsInfinity(ip) || double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = rp;
                if (ip != 0d)
                {
                    if (imagValues == null)
                    {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index += 1;
                if (index >= columnEnd)
                {
                    if (index >= count) break;
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                    offsetB += b.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Adds two equal-size matrices cell by cell when either is nested. A scalar cell of a meeting
    /// a matrix cell of b goes through AddScalarMatrix, so the result stays a + b with a's unit
    /// first.
    /// </summary>
    internal static MatVal AddMatricesNested(MatVal a, MatVal b)
    {
        int row;
        int col;
        object value;
        NumVal scalar;
        NumVal scalarB;
        MatVal matrix;
        MatVal matrixB;
        object element;
        object elementB;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        MatVal result = new MatVal(rows, cols);
        col = 0;
        if (0 < cols)
        {
            do
            {
                row = 0;
                if (0 < rows)
                {
                    do
                    {
                        // Both operands are read at the same (row, col). Inner matrix cells are
                        // not compared with each other until AddMatrices runs on them.
                        elementB = b.get___nd4735e3a265e16eee03f5971(row, col);
                        element = a.get___nd4735e3a265e16eee03f5971(row, col);
                        scalar = element as NumVal;
                        if (scalar != null)
                        {
                            scalarB = elementB as NumVal;
                            if (scalarB != null)
                            {
                                // Two scalar cells add through AddScalars with a's unit first.
                                value = AddScalars(scalar, scalarB);
                            }
                            else
                            {
                                matrixB = elementB as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return result;
                                }
                                value = AddScalarMatrix(matrixB, scalar);
                            }
                        }
                        else
                        {
                            matrix = element as MatVal;
                            if (matrix == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 1u);
                                return result;
                            }
                            scalarB = elementB as NumVal;
                            if (scalarB != null)
                            {
                                // A matrix cell of a with a scalar cell of b uses AddMatrixScalar,
                                // which keeps a's unit first.
                                value = AddMatrixScalar(matrix, scalarB);
                            }
                            else
                            {
                                matrixB = elementB as MatVal;
                                if (matrixB == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return result;
                                }
                                // Two matrix cells go through AddMatrices, so a shape mismatch
                                // between them raises array size mismatch for that cell.
                                value = AddMatrices(matrix, matrixB);
                            }
                        }
                        result.set___nd4735e3a265e16eee03f5971(row, col, value);
                        row += 1;
                    } while (row < rows);
                }
                col += 1;
            } while (col < cols);
        }
        return result;
    }
}
