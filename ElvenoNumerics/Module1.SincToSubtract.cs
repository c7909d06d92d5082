using System;
using Mcd;
using Mpl.Run;

internal partial class Module1
{
    /// <summary>
    /// Computes sin(v)/v for every element of a complex matrix. The result is column-major with m
    /// rows, and the imaginary array is created only when some result has a nonzero imaginary part.
    /// </summary>
    internal static MatVal SincComplex(MatVal x)
    {
        int m = x.Data.m_rows;
        // l is the element count (rows times columns). When l is 0 the loop is skipped and an
        // empty real matrix is returned.
        int l = x.Data.m_cols * m;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            // Real and imaginary parts are read from parallel arrays at the same offset, so off
            // must advance once per element, after reading both.
            var rr = x.m_rarr;
            var ri = x.m_iarr;
            int c = 0;
            int d = m;
            num_val a = new num_val(), b = new num_val();
            for (int off = x.m_offset;;)
            {
                b.rp = rr[off];
                b.ip = ri[off++];
                // Within 1e-12 of zero in both parts, the value is replaced by the limit 1 instead
                // of dividing by a near-zero b.
                if (b.rp > -1e-12 && b.rp < 1e-12 && b.ip > -1e-12 && b.ip < 1e-12)
                {
                    a.rp = 1.0;
                    a.ip = 0.0;
                }
                else
                {
                    var s = new num_val();
                    mcsin(ref s, ref b);
                    mcdiv(ref a, ref s, ref b);
                }
                // Division by a tiny but nonzero b can still overflow; any infinite part is raised
                // as an error instead of being stored.
                if (double.IsInfinity(a.ip) || double.IsInfinity(a.rp))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = a.rp;
                double i = a.ip;
                if (i != 0.0)
                {
                    // The imaginary array is allocated on first need, so an all-real result keeps
                    // a null imaginary part and stays a real matrix.
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                // c counts output elements and d marks the end of the current column. When a
                // column is finished, the loop stops if all l elements are done; otherwise it
                // moves on to the next column.
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    // Source columns are m_anr apart in storage, while only m elements were read.
                    // For example, with m = 2 and m_anr = 3, off is at start + 2 after column 0,
                    // and adding 1 puts it at start + 3 for column 1.
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    /// <summary>
    /// Real-only counterpart of the loop above: each element goes through mcsinc, with the same column
    /// stride and infinity check. The result has no imaginary part.
    /// </summary>
    internal static MatVal SincReal(MatVal x)
    {
        int m = x.Data.m_rows;
        int l = x.Data.m_cols * m;
        var z = new double[l];
        if (l != 0)
        {
            var rr = x.m_rarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                var v = rr[off++];
                var y = mcsinc(v);
                if (double.IsInfinity(y))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = y;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    /// <summary>
    /// Complex sinh, using sinh(x + iy) = sinh x cos y + i cosh x sin y. Real parts beyond ±1e12
    /// are rejected before any sinh or cosh call.
    /// </summary>
    internal static void mcsinh(ref num_val r, ref num_val a)
    {
        double b = a.rp;
        if (b != 0.0 && (b > 1e12 || b < -1e12))
        {
            AppException.Raise("overflow", uint.MaxValue);
        }
        double c = a.ip;
        if (c != 0.0)
        {
            // With a zero real part, sinh 0 = 0 and cosh 0 = 1, so the result reduces to i sin y.
            if (b != 0.0)
            {
                r.rp = Math.Cos(c) * sinh(b);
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
            r.rp = sinh(b);
            r.ip = 0.0;
        }
    }

    /// <summary>
    /// Scalar sinh. An identity dimension is kept as is; any other dimension goes through Dim.Id
    /// with argument index 1.
    /// </summary>
    internal static NumVal SinhScalar(NumVal a)
    {
        var b = new NumVal();
        var d = a.m_dim;
        b.m_dim = d == Dim.identity ? d : Dim.Id(d, 1u);
        mcsinh(ref b.Data, ref a.Data);
        if (double.IsInfinity(b.Data.ip) || double.IsInfinity(b.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return b;
    }

    /// <summary>
    /// Array sinh. Nested arrays (HasPtrs) are handled element by element; flat arrays go to the
    /// real or complex loop depending on whether an imaginary array exists. The dimension is set on
    /// the result afterwards.
    /// </summary>
    internal static MatVal SinhMatrix(MatVal mx)
    {
        if (mx.HasPtrs) return SinhNested(mx);
        MatVal z;
        var d = mx.m_dim;
        var e = d == Dim.identity ? d : Dim.Id(d, 1u);
        if (mx.m_iarr == null)
        {
            z = SinhReal(mx);
        }
        else
        {
            z = SinhComplex(mx);
        }
        z.m_dim = e;
        return z;
    }

    /// <summary>
    /// Walks a nested array column by column. Scalars are mapped with SinhScalar and inner column vectors
    /// recurse through SinhMatrix; anything else raises an error tagged with argument 1.
    /// </summary>
    internal static MatVal SinhNested(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        MatVal z = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                object e = x.get___nd4735e3a265e16eee03f5971(i, j), t;
                var a = e as NumVal;
                if (a != null)
                {
                    t = SinhScalar(a);
                }
                else
                {
                    var b = e as MatVal;
                    if (b == null)
                    {
                        AppException.Raise("must be a scalar or a vector", 1u);
                        // The return stops the walk and hands back the partly filled matrix if
                        // Raise returns.
                        return z;
                    }
                    if (b.Data.m_cols != 1)
                    {
                        AppException.Raise("must be vector", 1u);
                        return z;
                    }
                    t = SinhMatrix(b);
                }
                z.set___nd4735e3a265e16eee03f5971(i, j, t);
            }
        }
        return z;
    }

    internal static MatVal SinhComplex(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var rp = x.m_rarr;
            var ip = x.m_iarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                num_val a = new num_val(), b = new num_val();
                b.rp = rp[off];
                b.ip = ip[off++];
                mcsinh(ref a, ref b);
                double i = a.ip;
                // The real part is stored into z before the test, so z[c] is written even for an
                // infinite value that then raises.
                if (((double.IsInfinity(i) ? 1 : 0) | (double.IsInfinity(z[c] = a.rp) ? 1 : 0)) != 0)
                {
                    AppException.Raise("floating point error");
                }
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    internal static MatVal SinhReal(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        if (l != 0)
        {
            var rr = x.m_rarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                var v = rr[off++];
                var y = sinh(v);
                if (double.IsInfinity(y))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = y;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    /// <summary>
    /// Delay function. It sleeps for the real part in seconds, truncated to whole milliseconds
    /// (0.0015 becomes 1 ms), and then returns the input value unchanged, with the imaginary part
    /// ignored for timing. A negative or NaN delay does not wait.
    /// </summary>
    internal static NumVal SleepScalar(NumVal a)
    {
        var z = new NumVal();
        var d = a.m_dim;
        z.m_dim = d == Dim.identity ? d : Dim.Id(d, 1u);
        ref readonly var v = ref a.Data;
        System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * v.rp)));
        ref var v0 = ref z.Data;
        v0.rp = v.rp;
        v0.ip = v.ip;
        if (((double.IsInfinity(z.Data.ip) ? 1 : 0) | (double.IsInfinity(z.Data.rp) ? 1 : 0)) != 0)
        {
            AppException.Raise("floating point error");
        }
        return z;
    }

    /// <summary>
    /// Array form of the delay. Every element sleeps in turn, so the total wait is the sum of the
    /// element delays, and the values themselves pass through.
    /// </summary>
    internal static MatVal SleepMatrix(MatVal mx)
    {
        if (mx.HasPtrs) return SleepNested(mx);
        MatVal z;
        var d = mx.m_dim;
        var e = d == Dim.identity ? d : Dim.Id(d, 1u);
        if (mx.m_iarr == null)
        {
            z = SleepReal(mx);
        }
        else
        {
            z = SleepComplex(mx);
        }
        z.m_dim = e;
        return z;
    }

    internal static MatVal SleepNested(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        MatVal z = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                object e = x.get___nd4735e3a265e16eee03f5971(i, j), t;
                var a = e as NumVal;
                if (a != null)
                {
                    t = SleepScalar(a);
                }
                else
                {
                    var b = e as MatVal;
                    if (b == null)
                    {
                        AppException.Raise("must be a scalar or a vector", 1u);
                        return z;
                    }
                    if (b.Data.m_cols != 1)
                    {
                        AppException.Raise("must be vector", 1u);
                        return z;
                    }
                    t = SleepMatrix(b);
                }
                z.set___nd4735e3a265e16eee03f5971(i, j, t);
            }
        }
        return z;
    }

    internal static MatVal SleepComplex(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var rr = x.m_rarr;
            var ri = x.m_iarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                num_val a, b = new num_val();
                b.rp = rr[off];
                b.ip = ri[off++];
                // The sleep runs before the value is copied, so each element waits before it is
                // stored.
                System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * b.rp)));
                a = b;
                double i = a.ip;
                if (((double.IsInfinity(i) ? 1 : 0) | (double.IsInfinity(z[c] = a.rp) ? 1 : 0)) != 0)
                {
                    AppException.Raise("floating point error");
                }
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    internal static MatVal SleepReal(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        if (l != 0)
        {
            var rr = x.m_rarr;
            int c = 0;
            int d = m;
            num_val a = new num_val();
            // The imaginary part is fixed at 0 once, outside the loop, because only the real part
            // changes per element.
            a.ip = 0.0;
            for (int off = x.m_offset;;)
            {
                double v = rr[off++], r;
                a.rp = v;
                System.Threading.Thread.Sleep(Math.Max(0, (int)(1000 * v)));
                r = a.rp;
                if (double.IsInfinity(r))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = r;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    /// <summary>
    /// Complex square root with a nonnegative real part for the result. The sign of the imaginary
    /// part follows the input.
    /// </summary>
    internal static void mcsqrt(ref num_val res, ref num_val a)
    {
        double im = a.ip;
        if (im != 0.0)
        {
            if (a.rp != 0.0)
            {
                // The modulus comes from mcabs, and its square root is the result's modulus. h is
                // half of the angle of the absolute parts, so the working result lies in the first
                // quadrant.
                mcabs(ref res, ref a);
                double r = Math.Sqrt(res.rp);
                double h = Math.Atan2(Math.Abs(a.ip), Math.Abs(a.rp)) * 0.5;
                bool swap = a.rp < 0.0;
                bool neg = a.ip < 0.0;
                res.rp = Math.Cos(h) * r;
                double s = Math.Sin(h) * r;
                res.ip = s;
                // For a negative real input, exchanging the parts moves the root to the angle that
                // matches the left half plane while keeping the real part nonnegative.
                if (swap)
                {
                    double t = res.rp;
                    res.rp = s;
                    res.ip = t;
                }
                // Mirrors the root below the real axis for inputs with a negative imaginary part.
                if (neg)
                {
                    res.ip = -res.ip;
                }
            }
            else
            {
                // Pure imaginary input iy has root sqrt(|y|/2)(1 ± i). For example, 8i gives 2 +
                // 2i, and (2 + 2i)² = 8i.
                double b = Math.Sqrt(Math.Abs(im) * 0.5);
                res.rp = b;
                res.ip = a.ip < 0.0 ? -b : b;
            }
        }
        else
        {
            double re = a.rp;
            // A negative real number has a purely imaginary root, so sqrt(-4) gives 2i.
            if (re < 0.0)
            {
                res.rp = 0.0;
                res.ip = Math.Sqrt(-a.rp);
            }
            else
            {
                res.rp = Math.Sqrt(re);
                res.ip = 0.0;
            }
        }
    }

    /// <summary>
    /// Scalar square root. The unit dimension is raised to the power 0.5, so a squared length
    /// yields a length.
    /// </summary>
    internal static NumVal SqrtScalar(NumVal a)
    {
        var b = new NumVal();
        var d = a.m_dim;
        var e = Dim.Pwr(d, 0.5);
        b.m_dim = e;
        mcsqrt(ref b.Data, ref a.Data);
        if (((double.IsInfinity(b.Data.ip) ? 1 : 0) | (double.IsInfinity(b.Data.rp) ? 1 : 0)) != 0)
        {
            AppException.Raise("floating point error");
        }
        return b;
    }

    /// <summary>
    /// Array square root. The dimension is halved in the same way and applied after the element
    /// loop.
    /// </summary>
    internal static MatVal SqrtMatrix(MatVal mx)
    {
        if (mx.HasPtrs) return SqrtNested(mx);
        MatVal z;
        var d = mx.m_dim;
        var e = Dim.Pwr(d, 0.5);
        if (mx.m_iarr == null)
        {
            z = SqrtReal(mx);
        }
        else
        {
            z = SqrtComplex(mx);
        }
        z.m_dim = e;
        return z;
    }

    internal static MatVal SqrtNested(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        MatVal z = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                object e = x.get___nd4735e3a265e16eee03f5971(i, j), t;
                var a = e as NumVal;
                if (a != null)
                {
                    t = SqrtScalar(a);
                }
                else
                {
                    var b = e as MatVal;
                    if (b == null)
                    {
                        AppException.Raise("must be a scalar or a vector", 1u);
                        return z;
                    }
                    if (b.Data.m_cols != 1)
                    {
                        AppException.Raise("must be vector", 1u);
                        return z;
                    }
                    t = SqrtMatrix(b);
                }
                z.set___nd4735e3a265e16eee03f5971(i, j, t);
            }
        }
        return z;
    }

    internal static MatVal SqrtComplex(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var rr = x.m_rarr;
            var ri = x.m_iarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                num_val a = new num_val(), b = new num_val();
                b.rp = rr[off];
                b.ip = ri[off++];
                mcsqrt(ref a, ref b);
                double i = a.ip;
                if (((double.IsInfinity(i) ? 1 : 0) | (double.IsInfinity(z[c] = a.rp) ? 1 : 0)) != 0)
                {
                    AppException.Raise("floating point error");
                }
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    internal static MatVal SqrtReal(MatVal x)
    {
        int m = x.Data.m_rows;
        int n = x.Data.m_cols;
        int l = m * n;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var rr = x.m_rarr;
            int c = 0;
            int d = m;
            for (int off = x.m_offset;;)
            {
                num_val a = new num_val(), b = new num_val();
                b.rp = rr[off++];
                // Real input is widened to complex with a zero imaginary part, because negative
                // entries give imaginary roots. That is why this real-input loop may still build
                // an imaginary array.
                b.ip = 0.0;
                mcsqrt(ref a, ref b);
                double i = a.ip;
                if (((double.IsInfinity(i) ? 1 : 0) | (double.IsInfinity(z[c] = a.rp) ? 1 : 0)) != 0)
                {
                    AppException.Raise("floating point error");
                }
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    off += x.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    /// <summary>
    /// Returns v as text, either directly as a string or through the IsString of a DimVal. Null or
    /// non-text input raises msg, tagged with the argument index in param.
    /// </summary>
    internal static string StringArgument(object v, uint param, string msg)
    {
        string a = null;
        if (v != null)
        {
            a = v as string;
            if (a == null)
            {
                a = ((DimVal)v).IsString;
            }
            if (a != null)
            {
                return a;
            }
        }
        AppException.Raise(msg, param);
        return a;
    }

    internal static void SubtractValue(ref num_val r, ref num_val a, ref num_val b)
    {
        r.rp = a.rp - b.rp;
        r.ip = a.ip - b.ip;
    }

    /// <summary>
    /// Scalar subtraction that computes a - b. Units are kept when identical and otherwise checked
    /// through Dim.Eq. An infinite part raises a floating point error.
    /// </summary>
    internal static NumVal SubtractScalars(NumVal a, NumVal b)
    {
        var c = new NumVal();
        var p = b.m_dim;
        var q = a.m_dim;
        c.m_dim = q == p ? q : Dim.Eq(q, p);
        ref readonly var x = ref b.Data;
        ref readonly var y = ref a.Data;
        c.Data.rp = y.rp - x.rp;
        var ip = y.ip - x.ip;
        c.Data.ip = ip;
        var z = double.IsInfinity(ip) ? 1 : 0;
        if (((double.IsInfinity(c.Data.rp) ? 1 : 0) | z) != 0)
        {
            AppException.Raise("floating point error");
        }
        return c;
    }

    /// <summary>
    /// Subtracts scalar b from array a. Nested arrays go element by element; a real array paired
    /// with a real scalar takes the all-real path.
    /// </summary>
    internal static MatVal SubtractMatrixScalar(MatVal a, NumVal b)
    {
        if (a.HasPtrs) return SubtractMatrixScalarNested(a, b);
        MatVal z;
        var p = b.m_dim;
        var q = a.m_dim;
        var d = q == p ? q : Dim.Eq(q, p);
        if (a.m_iarr == null)
        {
            z = b.Data.ip == 0.0
                ? SubtractMatrixScalarReal(a, ref b.Data)
                : SubtractMatrixScalarComplex(a, ref b.Data);
        }
        else
        {
            z = SubtractMatrixScalarComplex(a, ref b.Data);
        }
        z.m_dim = d;
        return z;
    }

    /// <summary>
    /// Same dispatch as SubtractMatrixScalar, but with the operands swapped. In the nested walks it is called when
    /// the scalar belongs to the left operand, so the scalar is the minuend.
    /// </summary>
    internal static MatVal SubtractScalarMatrix(MatVal a, NumVal b)
    {
        if (a.HasPtrs) return SubtractScalarMatrixNested(a, b);
        MatVal z;
        var d = b.m_dim;
        var p = a.m_dim;
        var q = d == p ? d : Dim.Eq(d, p);
        if (a.m_iarr == null)
        {
            z = b.Data.ip == 0.0
                ? SubtractScalarMatrixReal(a, ref b.Data)
                : SubtractScalarMatrixComplex(a, ref b.Data);
        }
        else
        {
            z = SubtractScalarMatrixComplex(a, ref b.Data);
        }
        z.m_dim = q;
        return z;
    }

    /// <summary>
    /// Array minus array requires the same number of rows and columns. No broadcasting is done.
    /// </summary>
    internal static MatVal SubtractMatrices(MatVal a, MatVal b)
    {
        if (a.Data.m_rows == b.Data.m_rows && a.Data.m_cols == b.Data.m_cols)
        {
            return SubtractSameSize(a, b);
        }
        AppException.Raise("array size mismatch", uint.MaxValue);
        return null;
    }

    internal static MatVal SubtractMatrixScalarNested(MatVal a, NumVal b)
    {
        var m = a.Data.m_rows;
        var n = a.Data.m_cols;
        var c = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                object o = a.get___nd4735e3a265e16eee03f5971(i, j), z;
                var p = o as NumVal;
                if (p != null)
                {
                    // The scalar b is tested as both NumVal and MatVal. Only the NumVal branch can
                    // succeed here; the MatVal branch leads to the argument 2 error.
                    var q = (object)b as NumVal;
                    if (q != null) z = SubtractScalars(p, q);
                    else
                    {
                        var r = (object)b as MatVal;
                        if (r == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return c;
                        }
                        z = SubtractScalarMatrix(r, p);
                    }
                }
                else
                {
                    var s = o as MatVal;
                    if (s == null)
                    {
                        AppException.Raise("must be a scalar or a matrix", 1u);
                        return c;
                    }
                    var t = (object)b as NumVal;
                    if (t != null) z = SubtractMatrixScalar(s, t);
                    else
                    {
                        var u = (object)b as MatVal;
                        if (u == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return c;
                        }
                        z = SubtractMatrices(s, u);
                    }
                }
                c.set___nd4735e3a265e16eee03f5971(i, j, z);
            }
        }
        return c;
    }

    /// <summary>
    /// Mirror of SubtractMatrixScalarNested for the swapped operand order. Error tags 1 and 2 are exchanged accordingly,
    /// and SubtractScalarsSwapped and SubtractMatrixScalar are used in place of SubtractScalars and SubtractScalarMatrix.
    /// </summary>
    internal static MatVal SubtractScalarMatrixNested(MatVal a, NumVal b)
    {
        var m = a.Data.m_rows;
        var n = a.Data.m_cols;
        var c = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                object o = a.get___nd4735e3a265e16eee03f5971(i, j), z;
                var p = o as NumVal;
                if (p != null)
                {
                    var q = (object)b as NumVal;
                    if (q != null) z = SubtractScalarsSwapped(p, q);
                    else
                    {
                        var r = (object)b as MatVal;
                        if (r == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 1u);
                            return c;
                        }
                        z = SubtractMatrixScalar(r, p);
                    }
                }
                else
                {
                    var s = o as MatVal;
                    if (s == null)
                    {
                        AppException.Raise("must be a scalar or a matrix", 2u);
                        return c;
                    }
                    var t = (object)b as NumVal;
                    if (t != null) z = SubtractScalarMatrix(s, t);
                    else
                    {
                        var u = (object)b as MatVal;
                        if (u == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 1u);
                            return c;
                        }
                        z = SubtractMatrices(u, s);
                    }
                }
                c.set___nd4735e3a265e16eee03f5971(i, j, z);
            }
        }
        return c;
    }

    /// <summary>
    /// Flat arrays take the real loop when neither operand carries an imaginary array, else the
    /// complex one. If either array is nested, the element-wise walk in SubtractMatricesNested is used instead.
    /// </summary>
    internal static MatVal SubtractSameSize(MatVal a, MatVal b)
    {
        if (!a.HasPtrs && !b.HasPtrs)
        {
            MatVal z;
            var p = b.m_dim;
            var q = a.m_dim;
            var d = q == p ? q : Dim.Eq(q, p);
            if (a.m_iarr == null)
            {
                z = b.m_iarr == null
                    ? SubtractMatricesReal(a, b)
                    : SubtractMatricesComplex(a, b);
            }
            else
            {
                z = SubtractMatricesComplex(a, b);
            }
            z.m_dim = d;
            return z;
        }
        return SubtractMatricesNested(a, b);
    }

    internal static void SubtractSwappedValue(ref num_val res, ref num_val x, ref num_val y)
    {
        res.rp = y.rp - x.rp;
        res.ip = y.ip - x.ip;
    }

    internal static MatVal SubtractMatricesNested(MatVal a, MatVal b)
    {
        var m = a.Data.m_rows;
        var n = a.Data.m_cols;
        var c = new MatVal(m, n);
        for (int j = 0; j < n; ++j)
        {
            for (int i = 0; i < m; ++i)
            {
                // b's element at the same position is paired with a's. The shapes were already
                // checked as equal in SubtractMatrices.
                var y = b.get___nd4735e3a265e16eee03f5971(i, j);
                object o = a.get___nd4735e3a265e16eee03f5971(i, j), z;
                var x = o as NumVal;
                if (x != null)
                {
                    var w = y as NumVal;
                    if (w != null) z = SubtractScalars(x, w);
                    else
                    {
                        var v = y as MatVal;
                        if (v == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return c;
                        }
                        // The scalar comes from a and the matrix from b, so the swapped-order SubtractScalarMatrix
                        // keeps the result equal to a - b.
                        z = SubtractScalarMatrix(v, x);
                    }
                }
                else
                {
                    var u = o as MatVal;
                    if (u == null)
                    {
                        AppException.Raise("must be a scalar or a matrix", 1u);
                        return c;
                    }
                    var t = y as NumVal;
                    if (t != null) z = SubtractMatrixScalar(u, t);
                    else
                    {
                        var s = y as MatVal;
                        if (s == null)
                        {
                            AppException.Raise("must be a scalar or a matrix", 2u);
                            return c;
                        }
                        z = SubtractMatrices(u, s);
                    }
                }
                c.set___nd4735e3a265e16eee03f5971(i, j, z);
            }
        }
        return c;
    }

    /// <summary>
    /// Reverse scalar subtraction: this returns b - a, unlike SubtractScalars, which returns a - b.
    /// </summary>
    internal static NumVal SubtractScalarsSwapped(NumVal a, NumVal b)
    {
        var c = new NumVal();
        var p = b.m_dim;
        var q = a.m_dim;
        c.m_dim = p == q ? p : Dim.Eq(p, q);
        ref readonly var x = ref b.Data;
        ref readonly var y = ref a.Data;
        c.Data.rp = x.rp - y.rp;
        var ip = x.ip - y.ip;
        c.Data.ip = ip;
        var z = double.IsInfinity(ip) ? 1 : 0;
        if (((double.IsInfinity(c.Data.rp) ? 1 : 0) | z) != 0)
        {
            AppException.Raise("floating point error");
        }
        return c;
    }

    /// <summary>
    /// Real sin(x)/x. Within 1e-12 of zero the limit 1 is returned instead of dividing.
    /// </summary>
    internal static double mcsinc(double x)
    {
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
        double b = a.rp;
        double c = a.ip;
        if (c != 0.0)
        {
            // With a zero real part, sin 0 = 0 and cos 0 = 1, so the result reduces to i sinh y.
            if (b != 0.0)
            {
                r.rp = Math.Sin(b) * Math.Cosh(c);
                r.ip = Math.Cos(b) * Math.Sinh(c);
            }
            else
            {
                r.rp = 0.0;
                r.ip = Math.Sinh(c);
            }
        }
        else
        {
            r.rp = Math.Sin(b);
            r.ip = 0.0;
        }
    }

    /// <summary>
    /// Loops of SubtractMatrixScalar (a - b) and SubtractScalarMatrix (b - a) for a flat array a and a scalar b.
    /// </summary>
    internal static MatVal SubtractMatrixScalarReal(MatVal a, ref num_val b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        if (l != 0)
        {
            var ra = a.m_rarr;
            var s = b.rp;
            int c = 0;
            int d = m;
            for (int p = a.m_offset;;)
            {
                var y = ra[p++] - s;
                if (double.IsInfinity(y))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = y;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    internal static MatVal SubtractMatrixScalarComplex(MatVal a, ref num_val b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var ra = a.m_rarr;
            var ia = a.m_iarr;
            int c = 0;
            int d = m;
            num_val u = new num_val(), w = new num_val();
            for (int p = a.m_offset;;)
            {
                u.rp = ra[p];
                u.ip = ia == null ? 0.0 : ia[p];
                p++;
                SubtractValue(ref w, ref u, ref b);
                if (double.IsInfinity(w.ip) || double.IsInfinity(w.rp))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = w.rp;
                double i = w.ip;
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    internal static MatVal SubtractScalarMatrixReal(MatVal a, ref num_val b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        if (l != 0)
        {
            var ra = a.m_rarr;
            var s = b.rp;
            int c = 0;
            int d = m;
            for (int p = a.m_offset;;)
            {
                var y = s - ra[p++];
                if (double.IsInfinity(y))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = y;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    internal static MatVal SubtractScalarMatrixComplex(MatVal a, ref num_val b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var ra = a.m_rarr;
            var ia = a.m_iarr;
            int c = 0;
            int d = m;
            num_val u = new num_val(), w = new num_val();
            for (int p = a.m_offset;;)
            {
                u.rp = ra[p];
                u.ip = ia == null ? 0.0 : ia[p];
                p++;
                SubtractValue(ref w, ref b, ref u);
                if (double.IsInfinity(w.ip) || double.IsInfinity(w.rp))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = w.rp;
                double i = w.ip;
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }

    /// <summary>
    /// Loops of SubtractSameSize: a - b for flat arrays of equal size, each walked with its own offset and stride.
    /// </summary>
    internal static MatVal SubtractMatricesReal(MatVal a, MatVal b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        if (l != 0)
        {
            var ra = a.m_rarr;
            var rb = b.m_rarr;
            int c = 0;
            int d = m;
            for (int p = a.m_offset, q = b.m_offset;;)
            {
                var y = ra[p++] - rb[q++];
                if (double.IsInfinity(y))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = y;
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                    q += b.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, null, m, l / m);
    }

    internal static MatVal SubtractMatricesComplex(MatVal a, MatVal b)
    {
        int m = a.Data.m_rows;
        int l = a.Data.m_cols * m;
        var z = new double[l];
        double[] zi = null;
        if (l != 0)
        {
            var ra = a.m_rarr;
            var ia = a.m_iarr;
            var rb = b.m_rarr;
            var ib = b.m_iarr;
            int c = 0;
            int d = m;
            num_val u = new num_val(), v = new num_val(), w = new num_val();
            for (int p = a.m_offset, q = b.m_offset;;)
            {
                u.rp = ra[p];
                u.ip = ia == null ? 0.0 : ia[p];
                p++;
                v.rp = rb[q];
                v.ip = ib == null ? 0.0 : ib[q];
                q++;
                SubtractValue(ref w, ref u, ref v);
                if (double.IsInfinity(w.ip) || double.IsInfinity(w.rp))
                {
                    AppException.Raise("floating point error");
                }
                z[c] = w.rp;
                double i = w.ip;
                if (i != 0.0)
                {
                    if (zi == null) zi = new double[l];
                    zi[c] = i;
                }
                if (++c >= d)
                {
                    if (c >= l)
                    {
                        break;
                    }
                    d += m;
                    p += a.Data.m_anr - m;
                    q += b.Data.m_anr - m;
                }
            }
        }
        return new MatVal(z, zi, m, l / m);
    }
}
