/*
 * Element-wise numeric operations on scalars and column-major matrices: sinc, hyperbolic sine, a
 * delay that passes its input through, square root, and subtraction in both operand orders. Most
 * operations are layered. A scalar form works on one num_val. A matrix form sends arrays reporting
 * HasPtrs to a nested walk, otherwise picks a real or complex loop by whether m_iarr is null, and
 * then sets the result's m_dim. Flat loops read each column from m_offset, skip m_anr - rows slots
 * between columns, and write a dense result whose imaginary array appears only with the first
 * nonzero imaginary part. Nested walks send each element back to the scalar or matrix form.
 */
using System;
using Mcd;
using Mpl.Run;

internal partial class Module1
{
    /// <summary>
    /// Computes sin(v)/v for every element of a complex matrix. The result is column-major with
    /// the input's row count, and the imaginary array is created only when some result has a
    /// nonzero imaginary part.
    /// </summary>
    internal static MatVal SincComplex(MatVal x)
    {
        // rows is both the result's row count and the number of elements read from each source
        // column before the stride jump.
        int rows = x.Data.m_rows;
        // count is the element count (rows times columns). When count is 0 the loop is skipped and
        // an empty real matrix is returned.
        int count = x.Data.m_cols * rows;
        // The real array is always created at full size, so every index below count is written in
        // order; the imaginary array is created lazily further down.
        var realValues = new double[count];
        // A null imaginary array marks the result as real, which is what the matrix dispatchers
        // test through m_iarr when choosing the real loop on later calls.
        double[] imagValues = null;
        if (count != 0)
        {
            // Real and imaginary parts are read from parallel arrays at the same offset, so offset
            // must advance once per element, after reading both.
            var sourceReal = x.m_rarr;
            var sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            // Both values are reused across iterations; input has both parts overwritten before
            // each use, and output gets both parts set in the near-zero branch.
            num_val output = new num_val(), input = new num_val();
            // The loop has no condition of its own. The enclosing count check guarantees at least
            // one element, and the only exit is the break taken when index reaches count.
            for (int offset = x.m_offset;;)
            {
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset++];
                // Within 1e-12 of zero in both parts, the value is replaced by the limit 1 instead
                // of dividing by a near-zero input.
                if (input.rp > -1e-12 && input.rp < 1e-12 && input.ip > -1e-12 && input.ip < 1e-12)
                {
                    output.rp = 1.0;
                    output.ip = 0.0;
                }
                else
                {
                    // mcsin sets both parts of sine in each of its branches. For a purely
                    // imaginary input such as 0 + 1i it yields 0 + sinh(1)i, about 1.1752i, before
                    // the division by that same input.
                    var sine = new num_val();
                    mcsin(ref sine, ref input);
                    mcdiv(ref output, ref sine, ref input);
                }
                // Division by a tiny but nonzero input can still overflow; any infinite part is
                // raised as an error instead of being stored.
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                // The real part is stored for every element, zero included; only the imaginary
                // side is sparse.
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0.0)
                {
                    // Created on the first nonzero imaginary result, so earlier entries keep the
                    // default 0.0. For example, if only the fourth element is complex, entries 0
                    // to 2 of imagValues stay 0.0.
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                // index counts output elements and columnEnd marks the end of the current column.
                // When a column is finished, the loop stops if all count elements are done;
                // otherwise it moves on to the next column.
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    // columnEnd advances by one column of output: with rows = 2 it takes the
                    // values 2, 4, 6 and so on.
                    columnEnd += rows;
                    // Source columns are m_anr apart in storage, while only rows elements were
                    // read. For example, with rows = 2 and m_anr = 3, offset is at start + 2 after
                    // column 0, and adding 1 puts it at start + 3 for column 1.
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        // count / rows recovers the column count: 6 elements with rows = 2 give a 2 by 3 result.
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Real-only counterpart of the loop above: each element goes through mcsinc, with the same
    /// column stride and infinity check. The result has no imaginary part.
    /// </summary>
    internal static MatVal SincReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int count = x.Data.m_cols * rows;
        var values = new double[count];
        if (count != 0)
        {
            var source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                // offset moves one slot per element and gets the extra m_anr - rows jump only at
                // column ends, as in the complex loop.
                var input = source[offset++];
                // mcsinc substitutes the limit 1 near zero, so no element is divided by a value
                // smaller in magnitude than 1e-12.
                var output = mcsinc(input);
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    // Same stride rule as SincComplex: the m_anr - rows slots between stored
                    // columns are skipped.
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        // No imaginary array is attached, so the result always takes the real branch in later
        // dispatch.
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Complex hyperbolic sine through sinh(x + iy) = sinh x cos y + i cosh x sin y, split by which
    /// parts are zero. It writes both parts of r in every branch that does not raise.
    /// </summary>
    internal static void mcsinh(ref num_val r, ref num_val a)
    {
        double rp = a.rp;
        // A real part beyond 1e12 in magnitude raises "overflow" before any evaluation. The tests
        // are strict, so 2e12 raises while exactly 1e12 goes on.
        if (rp != 0.0 && (rp > 1e12 || rp < -1e12))
        {
            AppException.Raise("overflow", uint.MaxValue);
        }
        double ip = a.ip;
        if (ip != 0.0)
        {
            // With a zero real part, sinh 0 = 0 and cosh 0 = 1, so the result reduces to i sin y;
            // for example a = (π/2)i gives r = 0 + 1i.
            if (rp != 0.0)
            {
                r.rp = Math.Cos(ip) * sinh(rp);
                r.ip = Math.Sin(a.ip) * cosh(a.rp);
            }
            else
            {
                r.rp = 0.0;
                r.ip = Math.Sin(a.ip);
            }
        }
        else
        {
            // A purely real input stays real: r = sinh(x) + 0i.
            r.rp = sinh(rp);
            r.ip = 0.0;
        }
    }

    internal static NumVal SinhScalar(NumVal a)
    {
        var result = new NumVal();
        var dim = a.m_dim;
        // An identity dimension is kept as it is; any other is passed through Dim.Id(dim, 1u) for
        // the result.
        result.m_dim = dim == Dim.identity ? dim : Dim.Id(dim, 1u);
        // mcsinh writes straight into result.Data through the reference, so no intermediate
        // num_val is needed.
        mcsinh(ref result.Data, ref a.Data);
        // The 1e12 limit in mcsinh still admits inputs such as a real part of 800, whose
        // hyperbolic sine lies beyond the double range, so the finished value is checked here as
        // well.
        if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Dispatches sinh over an array: nested arrays first, then the real or complex flat loop, with
    /// the result dimension applied afterwards.
    /// </summary>
    internal static MatVal SinhMatrix(MatVal mx)
    {
        // Arrays reporting HasPtrs go straight to SinhNested and return without a dimension being
        // set here.
        if (mx.HasPtrs) return SinhNested(mx);
        MatVal result;
        var dim = mx.m_dim;
        // The dimension is computed before the loop runs but attached only after it, replacing the
        // m_dim of the MatVal the loop returns.
        var resultDim = dim == Dim.identity ? dim : Dim.Id(dim, 1u);
        // A null imaginary array selects the real loop, which calls sinh directly; a complex array
        // goes element by element through mcsinh.
        if (mx.m_iarr == null)
        {
            result = SinhReal(mx);
        }
        else
        {
            result = SinhComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Walks a nested array column by column. Scalars are mapped with SinhScalar and inner column
    /// vectors recurse through SinhMatrix; anything else raises an error tagged with argument 1.
    /// </summary>
    internal static MatVal SinhNested(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        // The result starts with the input's shape and is filled cell by cell in column order.
        MatVal result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                // Each cell is fetched as an object with get___nd4735e3a265e16eee03f5971 and
                // classified by type; value receives the mapped result for the same cell.
                object element = x.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    value = SinhScalar(scalar);
                }
                else
                {
                    var vector = element as MatVal;
                    if (vector == null)
                    {
                        AppException.Raise("must be a scalar or a vector", 1u);
                        // If Raise returns, the method returns with the cells filled so far and
                        // the rest left as constructed.
                        return result;
                    }
                    // Inner arrays must have exactly one column: a 3 by 1 element passes, while a
                    // 1 by 3 element raises "must be vector".
                    if (vector.Data.m_cols != 1)
                    {
                        AppException.Raise("must be vector", 1u);
                        return result;
                    }
                    // SinhMatrix comes back here if the inner vector itself reports HasPtrs, so
                    // nesting of any depth is handled recursively.
                    value = SinhMatrix(vector);
                }
                // The mapped value lands at the same row and column, so the result mirrors the
                // input's layout.
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    /// <summary>
    /// Complex loop for sinh: each element is passed to mcsinh, so an element with a real part
    /// beyond 1e12 raises "overflow" there before the infinity check.
    /// </summary>
    internal static MatVal SinhComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = x.m_rarr;
            var sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                // Fresh num_val values each iteration; mcsinh sets both parts of output in each
                // branch that returns normally.
                num_val output = new num_val(), input = new num_val();
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset++];
                mcsinh(ref output, ref input);
                double ip = output.ip;
                // The real part is stored into realValues before the test, so realValues[index] is
                // written even for an infinite value that then raises.
                if (double.IsInfinity(ip) | double.IsInfinity(realValues[index] = output.rp))
                {
                    AppException.Raise("floating point error");
                }
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    // As in SincComplex, the imaginary array appears with the first nonzero
                    // imaginary result and earlier entries stay 0.0.
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    internal static MatVal SinhReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var values = new double[count];
        if (count != 0)
        {
            var source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                var input = source[offset++];
                // sinh is called directly, so this path applies no 1e12 limit; only an infinite
                // result raises.
                var output = sinh(input);
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Delay function. It sleeps for the real part in seconds, truncated to whole milliseconds
    /// (0.0015 becomes 1 ms), and then returns the input value unchanged, with the imaginary part
    /// ignored for timing. A negative or NaN delay does not wait.
    /// </summary>
    internal static NumVal SleepScalar(NumVal a)
    {
        var result = new NumVal();
        var dim = a.m_dim;
        result.m_dim = dim == Dim.identity ? dim : Dim.Id(dim, 1u);
        ref readonly var input = ref a.Data;
        // Thread.Sleep blocks the calling thread for the whole delay before any result is built.
        System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * input.rp)));
        ref var output = ref result.Data;
        // output is an exact copy of the input, so on values the function acts as an identity.
        output.rp = input.rp;
        output.ip = input.ip;
        // Because output copies the input, this raises only when the input itself carries an
        // infinite part.
        if (double.IsInfinity(result.Data.ip) | double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    internal static MatVal SleepMatrix(MatVal mx)
    {
        // Nested arrays go to SleepNested, where each scalar inside sleeps in turn through
        // SleepScalar.
        if (mx.HasPtrs) return SleepNested(mx);
        MatVal result;
        var dim = mx.m_dim;
        // The result dimension follows the same rule as sinh: identity is kept, and any other
        // dimension is passed through Dim.Id(dim, 1u).
        var resultDim = dim == Dim.identity ? dim : Dim.Id(dim, 1u);
        if (mx.m_iarr == null)
        {
            result = SleepReal(mx);
        }
        else
        {
            result = SleepComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    internal static MatVal SleepNested(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        MatVal result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                object element = x.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    // Delays run one cell at a time in column order, so a nested array of scalars
                    // waits for the sum of all their delays.
                    value = SleepScalar(scalar);
                }
                else
                {
                    var vector = element as MatVal;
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
                    value = SleepMatrix(vector);
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    internal static MatVal SleepComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = x.m_rarr;
            var sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                num_val output, input = new num_val();
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset++];
                // Elements sleep one after another in column-major order, so the total delay is
                // the sum of the truncated delays: a column [0.5; 0.25] waits 500 then 250
                // milliseconds.
                System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * input.rp)));
                // The struct assignment copies both parts, so the stored values equal the input
                // exactly.
                output = input;
                double ip = output.ip;
                // Only the real part controls the delay; the imaginary part is carried through
                // unchanged and stored below when nonzero.
                if (double.IsInfinity(ip) | double.IsInfinity(realValues[index] = output.rp))
                {
                    AppException.Raise("floating point error");
                }
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    internal static MatVal SleepReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var values = new double[count];
        if (count != 0)
        {
            var source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            num_val input = new num_val();
            // ip is fixed at 0 once; only rp changes per element, and the stored value is read
            // back from it.
            input.ip = 0.0;
            for (int offset = x.m_offset;;)
            {
                double seconds = source[offset++], output;
                input.rp = seconds;
                // Each element's own value is its delay in seconds, truncated to whole
                // milliseconds and clamped at zero by Math.Max.
                System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * seconds)));
                output = input.rp;
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Principal complex square root, with separate branches for general complex, purely imaginary
    /// and purely real inputs.
    /// </summary>
    internal static void mcsqrt(ref num_val res, ref num_val a)
    {
        double ip = a.ip;
        if (ip != 0.0)
        {
            if (a.rp != 0.0)
            {
                // The modulus comes from mcabs, and its square root is the result's modulus.
                // halfAngle is half of the angle of the absolute parts, so the working result lies
                // in the first quadrant.
                mcabs(ref res, ref a);
                // res is used as scratch: the modulus is read from res.rp here, and both parts are
                // overwritten below.
                double rootModulus = Math.Sqrt(res.rp);
                double halfAngle = Math.Atan2(Math.Abs(a.ip), Math.Abs(a.rp)) * 0.5;
                // A negative real part mirrors the point across the imaginary axis, which turns
                // the half-angle h into 90° - h and so exchanges cosine and sine; the swap below
                // undoes that. A negative imaginary part is restored by conjugating at the end.
                bool swap = a.rp < 0.0;
                bool negativeImag = a.ip < 0.0;
                res.rp = Math.Cos(halfAngle) * rootModulus;
                double imagRoot = Math.Sin(halfAngle) * rootModulus;
                // Example: a = -3 + 4i gives modulus 5 and rootModulus about 2.236; halfAngle =
                // atan2(4, 3) / 2 ≈ 0.4636, so the working root is 2 + 1i; the swap for the
                // negative real part makes it 1 + 2i, and (1 + 2i)² = -3 + 4i.
                res.ip = imagRoot;
                if (swap)
                {
                    double realRoot = res.rp;
                    res.rp = imagRoot;
                    res.ip = realRoot;
                }
                if (negativeImag)
                {
                    // Negating the imaginary part gives the conjugate root: a = -3 - 4i yields 1 -
                    // 2i.
                    res.ip = -res.ip;
                }
            }
            else
            {
                // A purely imaginary a = yi has a root whose real and imaginary parts have equal
                // size, sqrt(|y| / 2); for example 8i gives 2 + 2i and -8i gives 2 - 2i.
                double rootPart = Math.Sqrt(Math.Abs(ip) * 0.5);
                res.rp = rootPart;
                res.ip = a.ip < 0.0 ? -rootPart : rootPart;
            }
        }
        else
        {
            double rp = a.rp;
            // A negative real input gives a purely imaginary root, so -9 becomes 0 + 3i; zero and
            // positive inputs stay real.
            if (rp < 0.0)
            {
                res.rp = 0.0;
                res.ip = Math.Sqrt(-a.rp);
            }
            else
            {
                res.rp = Math.Sqrt(rp);
                res.ip = 0.0;
            }
        }
    }

    internal static NumVal SqrtScalar(NumVal a)
    {
        var result = new NumVal();
        var dim = a.m_dim;
        // Unlike sinh and sleep, the dimension is always transformed through Dim.Pwr(dim, 0.5),
        // with no identity shortcut.
        result.m_dim = Dim.Pwr(dim, 0.5);
        // mcsqrt writes into result.Data directly; the general complex branch first uses it as
        // scratch for the modulus.
        mcsqrt(ref result.Data, ref a.Data);
        if (double.IsInfinity(result.Data.ip) | double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    internal static MatVal SqrtMatrix(MatVal mx)
    {
        // Nested arrays go to SqrtNested; flat arrays get Dim.Pwr(dim, 0.5) as their result
        // dimension after the loop.
        if (mx.HasPtrs) return SqrtNested(mx);
        MatVal result;
        var dim = mx.m_dim;
        var resultDim = Dim.Pwr(dim, 0.5);
        if (mx.m_iarr == null)
        {
            result = SqrtReal(mx);
        }
        else
        {
            result = SqrtComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    internal static MatVal SqrtNested(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        MatVal result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                object element = x.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    // Scalar cells map through SqrtScalar, so each one carries its own
                    // Dim.Pwr(dim, 0.5) dimension.
                    value = SqrtScalar(scalar);
                }
                else
                {
                    var vector = element as MatVal;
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
                    value = SqrtMatrix(vector);
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    internal static MatVal SqrtComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = x.m_rarr;
            var sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                num_val output = new num_val(), input = new num_val();
                input.rp = sourceReal[offset];
                input.ip = sourceImag[offset++];
                // Each element's root comes from mcsqrt with its own real and imaginary parts, so
                // negative real parts with a zero imaginary part give imaginary roots here too.
                mcsqrt(ref output, ref input);
                double ip = output.ip;
                if (double.IsInfinity(ip) | double.IsInfinity(realValues[index] = output.rp))
                {
                    AppException.Raise("floating point error");
                }
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    internal static MatVal SqrtReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = rows * cols;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            for (int offset = x.m_offset;;)
            {
                // Real inputs still go through the complex mcsqrt because negative values have
                // imaginary roots, so this real loop may create an imaginary array: [4; -9] gives
                // real parts [2; 0] and imaginary parts [0; 3].
                num_val output = new num_val(), input = new num_val();
                input.rp = source[offset++];
                input.ip = 0.0;
                mcsqrt(ref output, ref input);
                double ip = output.ip;
                if (double.IsInfinity(ip) | double.IsInfinity(realValues[index] = output.rp))
                {
                    AppException.Raise("floating point error");
                }
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += x.Data.m_anr - rows;
                }
            }
        }
        // imagValues is created only when some input is negative; otherwise the result is real.
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Extracts text from a value that is either a string or a DimVal, and raises msg tagged with
    /// param when no text is found.
    /// </summary>
    internal static string StringArgument(object v, uint param, string msg)
    {
        string text = null;
        if (v != null)
        {
            text = v as string;
            if (text == null)
            {
                // Any non-null v that is not a string is cast to DimVal, and its IsString supplies
                // the text; a value of any other type makes this cast throw InvalidCastException.
                text = ((DimVal)v).IsString;
            }
            if (text != null)
            {
                return text;
            }
        }
        // A null v, or a DimVal whose IsString is null, reaches Raise; if Raise returns, null is
        // returned.
        AppException.Raise(msg, param);
        return text;
    }

    /// <summary>
    /// Component-wise r = a - b. The argument order decides the direction, and the scalar-matrix
    /// loops rely on it by passing the scalar first or second.
    /// </summary>
    internal static void SubtractValue(ref num_val r, ref num_val a, ref num_val b)
    {
        r.rp = a.rp - b.rp;
        r.ip = a.ip - b.ip;
    }

    internal static NumVal SubtractScalars(NumVal a, NumVal b)
    {
        var result = new NumVal();
        var dimB = b.m_dim;
        var dimA = a.m_dim;
        // Equal dimensions are reused directly; differing ones go through Dim.Eq(dimA, dimB), with
        // a's first.
        result.m_dim = dimA == dimB ? dimA : Dim.Eq(dimA, dimB);
        ref readonly var inputB = ref b.Data;
        ref readonly var inputA = ref a.Data;
        // Example: (3 + 2i) - (1 + 5i) gives 2 - 3i.
        result.Data.rp = inputA.rp - inputB.rp;
        var ip = inputA.ip - inputB.ip;
        result.Data.ip = ip;
        if (double.IsInfinity(ip) | double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    internal static MatVal SubtractMatrixScalar(MatVal a, NumVal b)
    {
        if (a.HasPtrs) return SubtractMatrixScalarNested(a, b);
        MatVal result;
        var dimB = b.m_dim;
        var dimA = a.m_dim;
        var resultDim = dimA == dimB ? dimA : Dim.Eq(dimA, dimB);
        if (a.m_iarr == null)
        {
            // A real array with a real scalar uses the all-real loop; a real array with a complex
            // scalar still needs the complex loop, which reads the missing imaginary array as
            // zeros.
            result = b.Data.ip == 0.0
                ? SubtractMatrixScalarReal(a, ref b.Data)
                : SubtractMatrixScalarComplex(a, ref b.Data);
        }
        else
        {
            // A complex array always takes the complex loop, even with a real scalar.
            result = SubtractMatrixScalarComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Same dispatch as SubtractMatrixScalar, but with the operands swapped. In the nested walks it
    /// is called when the scalar belongs to the left operand, so the scalar is the minuend.
    /// </summary>
    internal static MatVal SubtractScalarMatrix(MatVal a, NumVal b)
    {
        if (a.HasPtrs) return SubtractScalarMatrixNested(a, b);
        MatVal result;
        var dimB = b.m_dim;
        var dimA = a.m_dim;
        // The dimension check passes b first, matching the scalar being the minuend.
        var resultDim = dimB == dimA ? dimB : Dim.Eq(dimB, dimA);
        if (a.m_iarr == null)
        {
            // Same choice of loop as SubtractMatrixScalar, but these loops compute scalar minus
            // element.
            result = b.Data.ip == 0.0
                ? SubtractScalarMatrixReal(a, ref b.Data)
                : SubtractScalarMatrixComplex(a, ref b.Data);
        }
        else
        {
            result = SubtractScalarMatrixComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    internal static MatVal SubtractMatrices(MatVal a, MatVal b)
    {
        // Only row and column counts must match; the two operands may still differ in offset and
        // storage stride, which the loops handle separately.
        if (a.Data.m_rows == b.Data.m_rows && a.Data.m_cols == b.Data.m_cols)
        {
            return SubtractSameSize(a, b);
        }
        // Mismatched shapes raise "array size mismatch" tagged with uint.MaxValue; if Raise
        // returns, the result is null.
        AppException.Raise("array size mismatch", uint.MaxValue);
        return null;
    }

    /// <summary>
    /// Walks a nested array and subtracts the scalar b from every cell, each cell keeping its own
    /// kind, scalar or inner array.
    /// </summary>
    internal static MatVal SubtractMatrixScalarNested(MatVal a, NumVal b)
    {
        var rows = a.Data.m_rows;
        var cols = a.Data.m_cols;
        var result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    var scalarB = b as NumVal;
                    // A scalar cell minus the scalar b becomes a scalar cell.
                    if (scalarB != null) value = SubtractScalars(scalar, scalarB);
                    else
                    {
                        var matrixB = (object)b as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return result;
                        }
                        value = SubtractScalarMatrix(matrixB, scalar);
                    }
                }
                else
                {
                    var matrix = element as MatVal;
                    if (matrix == null)
                    {
                        // A cell that is neither a NumVal nor a MatVal raises with tag 1, since it
                        // came from the first argument.
                        AppException.Raise("must be a scalar or a matrix", 1u);
                        return result;
                    }
                    var scalarB = b as NumVal;
                    // An inner array minus b goes back through SubtractMatrixScalar, which
                    // recurses again for deeper nesting.
                    if (scalarB != null) value = SubtractMatrixScalar(matrix, scalarB);
                    else
                    {
                        var matrixB = (object)b as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return result;
                        }
                        value = SubtractMatrices(matrix, matrixB);
                    }
                }
                // Each difference is stored at the cell it came from.
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    /// <summary>
    /// Mirror of SubtractMatrixScalarNested for the swapped operand order. Error tags 1 and 2 are
    /// exchanged accordingly, and SubtractScalarsSwapped and SubtractMatrixScalar are used in place
    /// of SubtractScalars and SubtractScalarMatrix.
    /// </summary>
    internal static MatVal SubtractScalarMatrixNested(MatVal a, NumVal b)
    {
        var rows = a.Data.m_rows;
        var cols = a.Data.m_cols;
        var result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    var scalarB = b as NumVal;
                    // SubtractScalarsSwapped returns b - scalar, so b stays the minuend for scalar
                    // cells.
                    if (scalarB != null) value = SubtractScalarsSwapped(scalar, scalarB);
                    else
                    {
                        var matrixB = (object)b as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 1u);
                            return result;
                        }
                        value = SubtractMatrixScalar(matrixB, scalar);
                    }
                }
                else
                {
                    var matrix = element as MatVal;
                    if (matrix == null)
                    {
                        AppException.Raise("must be a scalar or a matrix", 2u);
                        return result;
                    }
                    var scalarB = b as NumVal;
                    // SubtractScalarMatrix(matrix, b) computes b minus each element of the inner
                    // array.
                    if (scalarB != null) value = SubtractScalarMatrix(matrix, scalarB);
                    else
                    {
                        var matrixB = (object)b as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 1u);
                            return result;
                        }
                        value = SubtractMatrices(matrixB, matrix);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    /// <summary>
    /// Flat arrays take the real loop when neither operand carries an imaginary array, else the
    /// complex one. If either array is nested, the element-wise walk in SubtractMatricesNested is
    /// used instead.
    /// </summary>
    internal static MatVal SubtractSameSize(MatVal a, MatVal b)
    {
        // Flat arrays on both sides go through a single loop; a nested array on either side needs
        // the per-cell walk.
        if (!a.HasPtrs && !b.HasPtrs)
        {
            MatVal result;
            var dimB = b.m_dim;
            var dimA = a.m_dim;
            var resultDim = dimA == dimB ? dimA : Dim.Eq(dimA, dimB);
            if (a.m_iarr == null)
            {
                // A real a with a complex b still takes the complex loop, which treats a's missing
                // imaginary array as zeros.
                result = b.m_iarr == null
                    ? SubtractMatricesReal(a, b)
                    : SubtractMatricesComplex(a, b);
            }
            else
            {
                result = SubtractMatricesComplex(a, b);
            }
            result.m_dim = resultDim;
            return result;
        }
        return SubtractMatricesNested(a, b);
    }

    /// <summary>
    /// Component-wise res = y - x, the reverse of SubtractValue's argument order.
    /// </summary>
    internal static void SubtractSwappedValue(ref num_val res, ref num_val x, ref num_val y)
    {
        res.rp = y.rp - x.rp;
        res.ip = y.ip - x.ip;
    }

    /// <summary>
    /// Subtracts two equal-shape arrays, at least one of them nested, cell by cell; each pair is
    /// sent to the scalar or matrix form that matches its kinds.
    /// </summary>
    internal static MatVal SubtractMatricesNested(MatVal a, MatVal b)
    {
        var rows = a.Data.m_rows;
        var cols = a.Data.m_cols;
        var result = new MatVal(rows, cols);
        for (int col = 0; col < cols; ++col)
        {
            for (int row = 0; row < rows; ++row)
            {
                // b's element at the same position is paired with a's. The shapes were already
                // checked as equal in SubtractMatrices.
                var elementB = b.get___nd4735e3a265e16eee03f5971(row, col);
                object element = a.get___nd4735e3a265e16eee03f5971(row, col), value;
                var scalar = element as NumVal;
                if (scalar != null)
                {
                    var scalarB = elementB as NumVal;
                    // Two scalar cells subtract directly as a - b.
                    if (scalarB != null) value = SubtractScalars(scalar, scalarB);
                    else
                    {
                        var matrixB = elementB as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return result;
                        }
                        // The scalar comes from a and the matrix from b, so the swapped-order
                        // SubtractScalarMatrix keeps the result equal to a - b.
                        value = SubtractScalarMatrix(matrixB, scalar);
                    }
                }
                else
                {
                    var matrix = element as MatVal;
                    if (matrix == null)
                    {
                        AppException.Raise("must be a scalar or a matrix", 1u);
                        return result;
                    }
                    var scalarB = elementB as NumVal;
                    // An inner array minus a scalar cell uses the matrix-first form, giving
                    // element minus scalar.
                    if (scalarB != null) value = SubtractMatrixScalar(matrix, scalarB);
                    else
                    {
                        var matrixB = elementB as MatVal;
                        if (matrixB == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return result;
                        }
                        // Two inner arrays recurse through SubtractMatrices, so their shapes must
                        // also match or "array size mismatch" is raised.
                        value = SubtractMatrices(matrix, matrixB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, value);
            }
        }
        return result;
    }

    /// <summary>
    /// Reverse scalar subtraction: this returns b - a, unlike SubtractScalars, which returns a - b.
    /// </summary>
    internal static NumVal SubtractScalarsSwapped(NumVal a, NumVal b)
    {
        var result = new NumVal();
        var dimB = b.m_dim;
        var dimA = a.m_dim;
        // The dimensions are compared with b first, matching b as the minuend.
        result.m_dim = dimB == dimA ? dimB : Dim.Eq(dimB, dimA);
        ref readonly var inputB = ref b.Data;
        ref readonly var inputA = ref a.Data;
        // Example: a = 1 + 1i and b = 5 + 3i give 4 + 2i.
        result.Data.rp = inputB.rp - inputA.rp;
        var ip = inputB.ip - inputA.ip;
        result.Data.ip = ip;
        if (double.IsInfinity(ip) | double.IsInfinity(result.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Real sin(x)/x. Within 1e-12 of zero the limit 1 is returned instead of dividing.
    /// </summary>
    internal static double mcsinc(double x)
    {
        // Inputs strictly inside (-1e-12, 1e-12) take the limit; 1e-12 itself is divided, giving a
        // value within rounding of 1.
        if (x > -1e-12 && x < 1e-12)
        {
            return 1.0;
        }
        return Math.Sin(x) / x;
    }

    /// <summary>
    /// Complex sine, using sin(x + iy) = sin x cosh y + i cos x sinh y.
    /// </summary>
    internal static void mcsin(ref num_val r, ref num_val a)
    {
        double rp = a.rp;
        double ip = a.ip;
        if (ip != 0.0)
        {
            // With a zero real part, sin 0 = 0 and cos 0 = 1, so the result reduces to i sinh y.
            if (rp != 0.0)
            {
                // Example: 1 + 1i gives about 0.8415 × 1.5431 = 1.2985 for the real part and
                // 0.5403 × 1.1752 = 0.6350 for the imaginary part.
                r.rp = Math.Sin(rp) * Math.Cosh(ip);
                r.ip = Math.Cos(rp) * Math.Sinh(ip);
            }
            else
            {
                r.rp = 0.0;
                r.ip = Math.Sinh(ip);
            }
        }
        else
        {
            // A purely real input uses Math.Sin directly and keeps a zero imaginary part.
            r.rp = Math.Sin(rp);
            r.ip = 0.0;
        }
    }

    /// <summary>
    /// Loops of SubtractMatrixScalar (a - b) and SubtractScalarMatrix (b - a) for a flat array a
    /// and a scalar b.
    /// </summary>
    internal static MatVal SubtractMatrixScalarReal(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var values = new double[count];
        if (count != 0)
        {
            var source = a.m_rarr;
            // Only the real part of b is used; the dispatcher sends b here only when b.ip is 0.
            var scalar = b.rp;
            int index = 0;
            int columnEnd = rows;
            for (int offset = a.m_offset;;)
            {
                // Example: a = [5; 7] and b = 2 give [3; 5].
                var output = source[offset++] - scalar;
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    // The stride jump applies to a only; the result stays dense.
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    internal static MatVal SubtractMatrixScalarComplex(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = a.m_rarr;
            var sourceImag = a.m_iarr;
            int index = 0;
            int columnEnd = rows;
            num_val input = new num_val(), output = new num_val();
            for (int offset = a.m_offset;;)
            {
                input.rp = sourceReal[offset];
                // A null imaginary array reads as zeros, which lets a real array meet a complex
                // scalar here.
                input.ip = sourceImag == null ? 0.0 : sourceImag[offset];
                offset++;
                // Example: 5 - (2 + 3i) = 3 - 3i, whose nonzero imaginary part creates imagValues.
                SubtractValue(ref output, ref input, ref b);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    internal static MatVal SubtractScalarMatrixReal(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var values = new double[count];
        if (count != 0)
        {
            var source = a.m_rarr;
            // As in the matrix-minus-scalar real loop, only b.rp is used, since dispatch
            // guarantees b.ip is 0.
            var scalar = b.rp;
            int index = 0;
            int columnEnd = rows;
            for (int offset = a.m_offset;;)
            {
                // Scalar first: b = 10 and a = [1; 4] give [9; 6].
                var output = scalar - source[offset++];
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    internal static MatVal SubtractScalarMatrixComplex(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = a.m_rarr;
            var sourceImag = a.m_iarr;
            int index = 0;
            int columnEnd = rows;
            num_val input = new num_val(), output = new num_val();
            for (int offset = a.m_offset;;)
            {
                input.rp = sourceReal[offset];
                input.ip = sourceImag == null ? 0.0 : sourceImag[offset];
                offset++;
                // b is passed as the first operand, so SubtractValue yields b - element.
                SubtractValue(ref output, ref b, ref input);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Loops of SubtractSameSize: a - b for flat arrays of equal size, each walked with its own
    /// offset and stride.
    /// </summary>
    internal static MatVal SubtractMatricesReal(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var values = new double[count];
        if (count != 0)
        {
            var sourceReal = a.m_rarr;
            var sourceRealB = b.m_rarr;
            int index = 0;
            int columnEnd = rows;
            // Each operand keeps its own offset because the two may start at different places and
            // have different strides. For example, with rows = 2, m_anr 3 for a and 2 for b, a
            // skips one slot after each column and b skips none.
            for (int offset = a.m_offset, offsetB = b.m_offset;;)
            {
                var output = sourceReal[offset++] - sourceRealB[offsetB++];
                if (double.IsInfinity(output))
                {
                    AppException.Raise("floating point error");
                }
                values[index] = output;
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        // The break is the only exit; reaching count means every column has been
                        // written.
                        break;
                    }
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                    // b's jump uses its own m_anr; rows is shared because the shapes match.
                    offsetB += b.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(values, null, rows, count / rows);
    }

    internal static MatVal SubtractMatricesComplex(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        int count = a.Data.m_cols * rows;
        var realValues = new double[count];
        double[] imagValues = null;
        if (count != 0)
        {
            var sourceReal = a.m_rarr;
            var sourceImag = a.m_iarr;
            var sourceRealB = b.m_rarr;
            var sourceImagB = b.m_iarr;
            int index = 0;
            int columnEnd = rows;
            // The three num_val buffers are reused; both inputs have both parts overwritten before
            // each subtraction.
            num_val input = new num_val(), inputB = new num_val(), output = new num_val();
            for (int offset = a.m_offset, offsetB = b.m_offset;;)
            {
                input.rp = sourceReal[offset];
                // Either side may lack an imaginary array, which is read as zeros; the dispatcher
                // sends a real a with a complex b here, and a complex a with a real b as well.
                input.ip = sourceImag == null ? 0.0 : sourceImag[offset];
                offset++;
                inputB.rp = sourceRealB[offsetB];
                inputB.ip = sourceImagB == null ? 0.0 : sourceImagB[offsetB];
                offsetB++;
                // Example: (4 + 1i) - (1 + 1i) gives 3 + 0i, so no imaginary array is created if
                // every difference is real.
                SubtractValue(ref output, ref input, ref inputB);
                if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
                {
                    AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                double ip = output.ip;
                if (ip != 0.0)
                {
                    if (imagValues == null) imagValues = new double[count];
                    imagValues[index] = ip;
                }
                if (++index >= columnEnd)
                {
                    if (index >= count)
                    {
                        break;
                    }
                    columnEnd += rows;
                    offset += a.Data.m_anr - rows;
                    offsetB += b.Data.m_anr - rows;
                }
            }
        }
        // The result is real whenever every imaginary difference is exactly 0, even though the
        // inputs were complex.
        return new MatVal(realValues, imagValues, rows, count / rows);
    }
}
