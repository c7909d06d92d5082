using System;
using Mcd;
using Mpl.Run;

internal partial class Module1
{
    /// <summary>
    /// Walks a nested matrix column by column, mapping scalars through AcotScalar and column vectors
    /// through AcotMatrix. Cells of any other kind raise an error.
    /// </summary>
    internal static MatVal AcotNested(MatVal x)
    {
        int i;
        int j;
        MatVal ret;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object tmp;
        NumVal retXnv;
        object tmp2;
        MatVal retnv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = x.get___nd4735e3a265e16eee03f5971(i, j);
                        retXnv = tmp2 as NumVal;
                        if (retXnv != null)
                        {
                            tmp = AcotScalar(retXnv);
                        }
                        else
                        {
                            ret = tmp2 as MatVal;
                            if (ret == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return retnv;
                            }
                            if (ret.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return retnv;
                            }
                            tmp = AcotMatrix(ret);
                        }
                        retnv.set___nd4735e3a265e16eee03f5971(i, j, tmp);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retnv;
    }

    /// <summary>
    /// Complex-element loop over a strided buffer using AcotValue. It has the same column skip and the
    /// same lazy imaginary array as AcothComplex.
    /// </summary>
    internal static MatVal AcotComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            while (true)
            {
                tarr.rp = arr[j];
                tarr.ip = iarr[j];
                j += 1;
                AcotValue(ref retarr, ref tarr);
                if (double.IsInfinity(retarr.ip) || double.IsInfinity(retarr.rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Real-input loop using AcotValue that keeps only the real part of each result. The output never has
    /// an imaginary array, and only an infinite real part is checked.
    /// </summary>
    internal static MatVal AcotReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            int i = 0;
            int rrows = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            tarr.ip = 0d;
            while (true)
            {
                tarr.rp = arr[j];
                j += 1;
                AcotValue(ref retarr, ref tarr);
                if (double.IsInfinity(retarr.rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                i += 1;
                if (i >= rrows)
                {
                    if (i >= size) break;
                    rrows += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, (double[])null, rows, size / rows);
    }

    /// <summary>
    /// Inverse hyperbolic cotangent via 0.5*log((a+1)/(a-1)). Raises "singularity" at exactly +1 or
    /// -1 on the real axis; any operand with a part above 1E+153 in magnitude returns 0.
    /// </summary>
    internal static void mcacoth(ref num_val res, ref num_val a)
    {
        double t;
        double c;
        num_val den = default(num_val);
        num_val num = default(num_val);
        double rpt;
        double ipt;
        double ipt2;
        double denRp;
        double numRp;
        double ipSq;
        ipt = a.ip;
        // For real a with |a| > 1 the result is real and equals atanh(1/a). For example a = 2
        // gives atanh(0.5), about 0.5493, so no complex log is needed.
        if (ipt == 0d)
        {
            if (Math.Abs(a.rp) > 1d)
            {
                num_val atmp = default(num_val);
                atmp.rp = 1d / a.rp;
                atmp.ip = 0d;
                mcatanh(ref res, ref atmp);
                return;
            }
        }
        // This case and the next both return 0, the limit of acoth at infinity. Squaring a part
        // above 1E+153 would exceed double range in t and c, so the quotient is never formed for
        // such inputs.
        if (a.rp == 0d && Math.Abs(ipt) > 1E+153)
        {
            res.rp = 0d;
            res.ip = 0d;
        }
        else if (Math.Abs(a.rp) > 1E+153 || Math.Abs(ipt) > 1E+153)
        {
            res.rp = 0d;
            res.ip = 0d;
        }
        else
        {
            rpt = a.rp;
            ipt2 = ipt;
            if (ipt2 == 0d)
            {
                if (rpt == 1d || rpt == -1d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                }
            }
            num.rp = rpt + 1d;
            num.ip = ipt2;
            den.rp = rpt - 1d;
            den.ip = ipt2;
            denRp = den.rp;
            // The quotient (a+1)/(a-1) is formed as (a+1)*conj(a-1)/|a-1|^2. Writing a = x+iy, t =
            // (x-1)^2 + y^2, the real numerator is c = (x+1)(x-1) + y^2 and the imaginary
            // numerator is -2y.
            ipSq = ipt2 * ipt2;
            t = denRp * denRp + ipSq;
            numRp = num.rp;
            c = numRp * denRp + ipSq;
            // This equals (x-1)y - (x+1)y = -2y. It overwrites ipt2 only after ipSq has already
            // captured y^2.
            ipt2 = denRp * ipt2 - numRp * ipt2;
            // t is zero only when a = 1 exactly. The earlier check already covers that; this one
            // still guards the division.
            if (t == 0d)
            {
                AppException.Raise("singularity", uint.MaxValue);
            }
            num.rp = c / t;
            num.ip = ipt2 / t;
            mclog(ref den, ref num);
            // Halving the log finishes the formula. For example a = 3 gives num = 2, and log 2 / 2
            // is about 0.3466.
            res.rp = den.rp * 0.5;
            res.ip = den.ip * 0.5;
        }
    }

    /// <summary>
    /// Scalar acoth. The result takes its unit from Dim.Id(dim, 1u) unless the operand already has
    /// the identity dimension, which is reused by reference. An infinite part in the result raises
    /// "floating point error".
    /// </summary>
    internal static NumVal AcothScalar(NumVal a)
    {
        NumVal tmp = new NumVal();
        Dim dim = ((DimVal)a).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        ((DimVal)tmp).m_dim = dim2;
        mcacoth(ref tmp.Data, ref a.Data);
        if (double.IsInfinity(tmp.Data.ip) || double.IsInfinity(tmp.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return tmp;
    }

    /// <summary>
    /// Matrix acoth. Nested matrices go through AcothNested element by element. Flat matrices pick the
    /// real-only loop (AcothReal) or the complex loop (AcothComplex) depending on whether an imaginary array exists.
    /// </summary>
    internal static MatVal AcothMatrix(MatVal mx)
    {
        if (mx.HasPtrs)
        {
            return AcothNested(mx);
        }
        MatVal tmp;
        Dim dim = ((DimVal)mx).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        if (mx.m_iarr == null)
        {
            tmp = AcothReal(mx);
        }
        else
        {
            tmp = AcothComplex(mx);
        }
        ((DimVal)tmp).m_dim = dim2;
        return tmp;
    }

    /// <summary>
    /// Applies acoth to each cell of a nested matrix, column by column. Scalars go to AcothScalar and column
    /// vectors recurse through AcothMatrix. Any other cell raises an error, and the partly filled result is
    /// returned if Raise comes back.
    /// </summary>
    internal static MatVal AcothNested(MatVal x)
    {
        int i;
        int j;
        MatVal ret;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object tmp;
        NumVal retXnv;
        object tmp2;
        MatVal retnv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = x.get___nd4735e3a265e16eee03f5971(i, j);
                        retXnv = tmp2 as NumVal;
                        if (retXnv != null)
                        {
                            tmp = AcothScalar(retXnv);
                        }
                        else
                        {
                            ret = tmp2 as MatVal;
                            if (ret == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return retnv;
                            }
                            if (ret.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return retnv;
                            }
                            tmp = AcothMatrix(ret);
                        }
                        retnv.set___nd4735e3a265e16eee03f5971(i, j, tmp);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retnv;
    }

    /// <summary>
    /// Complex-element loop. Elements are read from a possibly strided buffer that starts at
    /// m_offset. After each column of `rows` elements, j skips m_anr - rows slots to reach the next
    /// column. For example rows = 2, m_anr = 5 skips 3 slots.
    /// </summary>
    internal static MatVal AcothComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        // The imaginary array is created only when the first nonzero imaginary result appears, so
        // a result that is entirely real stays real-only. Earlier entries keep the default 0.
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            while (true)
            {
                tarr.rp = arr[j];
                tarr.ip = iarr[j];
                j += 1;
                mcacoth(ref retarr, ref tarr);
                if (double.IsInfinity(retarr.ip) || double.IsInfinity(retarr.rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        // size / rows recovers the column count. It is reached only when size is nonzero, or when
        // the division is 0/rows with rows nonzero.
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Real-input loop. The output can still be complex, because acoth of a real x with |x| &lt; 1
    /// has a nonzero imaginary part, so the imaginary array is allocated lazily as in AcothComplex.
    /// </summary>
    internal static MatVal AcothReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            tarr.ip = 0d;
            while (true)
            {
                tarr.rp = arr[j];
                j += 1;
                mcacoth(ref retarr, ref tarr);
                if (double.IsInfinity(retarr.rp) || double.IsInfinity(retarr.ip))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Inverse cosecant as asin(1/a). Zero raises "singularity" before the division.
    /// </summary>
    internal static void mcacsc(ref num_val res, ref num_val a)
    {
        num_val tmp = default(num_val);
        if (a.ip == 0d && a.rp == 0d)
        {
            AppException.Raise("singularity", uint.MaxValue);
        }
        num_val tmp2 = new num_val(1d);
        mcdiv(ref tmp, ref tmp2, ref a);
        mcasin(ref res, ref tmp);
    }

    internal static NumVal AcscScalar(NumVal a)
    {
        NumVal tmp = new NumVal();
        Dim dim = ((DimVal)a).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        ((DimVal)tmp).m_dim = dim2;
        mcacsc(ref tmp.Data, ref a.Data);
        if (double.IsInfinity(tmp.Data.ip) || double.IsInfinity(tmp.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return tmp;
    }

    /// <summary>
    /// Matrix acsc. This follows the same dispatch as AcothMatrix: nested matrices go to AcscNested, real-only
    /// matrices to AcscReal, complex matrices to AcscComplex.
    /// </summary>
    internal static MatVal AcscMatrix(MatVal mx)
    {
        if (mx.HasPtrs)
        {
            return AcscNested(mx);
        }
        MatVal tmp;
        Dim dim = ((DimVal)mx).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        if (mx.m_iarr == null)
        {
            tmp = AcscReal(mx);
        }
        else
        {
            tmp = AcscComplex(mx);
        }
        ((DimVal)tmp).m_dim = dim2;
        return tmp;
    }

    internal static MatVal AcscNested(MatVal x)
    {
        int i;
        int j;
        MatVal ret;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object tmp;
        NumVal retXnv;
        object tmp2;
        MatVal retnv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = x.get___nd4735e3a265e16eee03f5971(i, j);
                        retXnv = tmp2 as NumVal;
                        if (retXnv != null)
                        {
                            tmp = AcscScalar(retXnv);
                        }
                        else
                        {
                            ret = tmp2 as MatVal;
                            if (ret == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return retnv;
                            }
                            if (ret.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return retnv;
                            }
                            tmp = AcscMatrix(ret);
                        }
                        retnv.set___nd4735e3a265e16eee03f5971(i, j, tmp);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retnv;
    }

    internal static MatVal AcscComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            while (true)
            {
                tarr.rp = arr[j];
                tarr.ip = iarr[j];
                j += 1;
                // This is mcacsc inlined per element. A zero element raises "singularity", and the
                // break ends the loop if Raise returns.
                num_val quot = default(num_val);
                if (tarr.ip == 0d && tarr.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref quot, ref one, ref tarr);
                mcasin(ref retarr, ref quot);
                if (double.IsInfinity(retarr.ip) || double.IsInfinity(retarr.rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Real-input acsc. Values in (-1, 1) give 1/x outside [-1, 1], so asin can return a complex
    /// result; the imaginary array is therefore allocated lazily.
    /// </summary>
    internal static MatVal AcscReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            tarr.ip = 0d;
            while (true)
            {
                tarr.rp = arr[j];
                j += 1;
                num_val quot = default(num_val);
                if (tarr.ip == 0d && tarr.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref quot, ref one, ref tarr);
                mcasin(ref retarr, ref quot);
                if (double.IsInfinity(retarr.rp) || double.IsInfinity(retarr.ip))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Inverse hyperbolic cosecant as asinh(1/a). Zero raises "singularity" before the division.
    /// </summary>
    internal static void mcacsch(ref num_val res, ref num_val a)
    {
        num_val tmp = default(num_val);
        if (a.ip == 0d && a.rp == 0d)
        {
            AppException.Raise("singularity", uint.MaxValue);
        }
        num_val tmp2 = new num_val(1d);
        mcdiv(ref tmp, ref tmp2, ref a);
        mcasinh(ref res, ref tmp);
    }

    internal static NumVal AcschScalar(NumVal a)
    {
        NumVal tmp = new NumVal();
        Dim dim = ((DimVal)a).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        ((DimVal)tmp).m_dim = dim2;
        mcacsch(ref tmp.Data, ref a.Data);
        if (double.IsInfinity(tmp.Data.ip) || double.IsInfinity(tmp.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return tmp;
    }

    /// <summary>
    /// Matrix acsch. Nested matrices go to AcschNested, real-only matrices to AcschReal, complex matrices to AcschComplex.
    /// </summary>
    internal static MatVal AcschMatrix(MatVal mx)
    {
        if (mx.HasPtrs)
        {
            return AcschNested(mx);
        }
        MatVal tmp;
        Dim dim = ((DimVal)mx).m_dim;
        Dim dim2;
        if (object.ReferenceEquals(dim, Dim.identity))
        {
            dim2 = dim;
        }
        else
        {
            dim2 = Dim.Id(dim, 1u);
        }
        if (mx.m_iarr == null)
        {
            tmp = AcschReal(mx);
        }
        else
        {
            tmp = AcschComplex(mx);
        }
        ((DimVal)tmp).m_dim = dim2;
        return tmp;
    }

    internal static MatVal AcschNested(MatVal x)
    {
        int i;
        int j;
        MatVal ret;
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        object tmp;
        NumVal retXnv;
        object tmp2;
        MatVal retnv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = x.get___nd4735e3a265e16eee03f5971(i, j);
                        retXnv = tmp2 as NumVal;
                        if (retXnv != null)
                        {
                            tmp = AcschScalar(retXnv);
                        }
                        else
                        {
                            ret = tmp2 as MatVal;
                            if (ret == null)
                            {
                                AppException.Raise("must be a scalar or a vector", 1u);
                                return retnv;
                            }
                            if (ret.Data.m_cols != 1)
                            {
                                AppException.Raise("must be vector", 1u);
                                return retnv;
                            }
                            tmp = AcschMatrix(ret);
                        }
                        retnv.set___nd4735e3a265e16eee03f5971(i, j, tmp);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retnv;
    }

    internal static MatVal AcschComplex(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            while (true)
            {
                tarr.rp = arr[j];
                tarr.ip = iarr[j];
                j += 1;
                // This is mcacsch inlined per element. A zero element raises "singularity" before
                // 1/x is formed.
                num_val quot = default(num_val);
                if (tarr.ip == 0d && tarr.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref quot, ref one, ref tarr);
                mcasinh(ref retarr, ref quot);
                if (double.IsInfinity(retarr.ip) || double.IsInfinity(retarr.rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    internal static MatVal AcschReal(MatVal x)
    {
        int rows = x.Data.m_rows;
        int size = x.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = x.m_rarr;
            int i = 0;
            int ri = rows;
            int j = x.m_offset;
            num_val tarr = default(num_val);
            num_val retarr = default(num_val);
            tarr.ip = 0d;
            while (true)
            {
                tarr.rp = arr[j];
                j += 1;
                num_val quot = default(num_val);
                if (tarr.ip == 0d && tarr.rp == 0d)
                {
                    AppException.Raise("singularity", uint.MaxValue);
                    break;
                }
                num_val one = new num_val(1d);
                mcdiv(ref quot, ref one, ref tarr);
                mcasinh(ref retarr, ref quot);
                if (double.IsInfinity(retarr.rp) || double.IsInfinity(retarr.ip))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = retarr.rp;
                double val = retarr.ip;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += x.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    internal static void mcadd(ref num_val res, ref num_val a, ref num_val b)
    {
        res.rp = a.rp + b.rp;
        res.ip = a.ip + b.ip;
    }

    internal static void AddValue(ref num_val r, ref num_val a, ref num_val b)
    {
        r.rp = a.rp + b.rp;
        r.ip = a.ip + b.ip;
    }

    /// <summary>
    /// Scalar addition. The result unit is shared by reference when both operands have the same Dim
    /// object; otherwise Dim.Eq combines them. An infinite part in the sum, including from
    /// overflow, raises "floating point error".
    /// </summary>
    internal static NumVal AddScalars(NumVal a, NumVal b)
    {
        NumVal tmp = new NumVal();
        Dim dim = ((DimVal)a).m_dim;
        Dim dim2 = ((DimVal)b).m_dim;
        Dim dim3;
        if (object.ReferenceEquals(dim, dim2))
        {
            dim3 = dim;
        }
        else
        {
            dim3 = Dim.Eq(dim, dim2);
        }
        ((DimVal)tmp).m_dim = dim3;
        tmp.Data.rp = a.Data.rp + b.Data.rp;
        double numTmp1 = a.Data.ip + b.Data.ip;
        tmp.Data.ip = numTmp1;
        if (double.IsInfinity(numTmp1) || double.IsInfinity(tmp.Data.rp))
        {
            AppException.Raise("floating point error");
        }
        return tmp;
    }

    /// <summary>
    /// Matrix plus scalar. This chooses a loop by operand shape: nested matrices go to AddMatrixScalarNested; a real
    /// matrix with a real scalar uses AddMatrixScalarReal so the result stays real-only; a complex scalar or a
    /// complex matrix uses AddMatrixScalarComplex.
    /// </summary>
    internal static MatVal AddMatrixScalar(MatVal a, NumVal b)
    {
        if (a.HasPtrs)
        {
            return AddMatrixScalarNested(a, b);
        }
        MatVal tmp;
        Dim dim = ((DimVal)a).m_dim;
        Dim dim2 = ((DimVal)b).m_dim;
        Dim dim3;
        if (object.ReferenceEquals(dim, dim2))
        {
            dim3 = dim;
        }
        else
        {
            dim3 = Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null)
        {
            if (b.Data.ip == 0d)
            {
                tmp = AddMatrixScalarReal(a, ref b.Data);
            }
            else
            {
                tmp = AddMatrixScalarComplex(a, ref b.Data);
            }
        }
        else
        {
            tmp = AddMatrixScalarComplex(a, ref b.Data);
        }
        ((DimVal)tmp).m_dim = dim3;
        return tmp;
    }

    /// <summary>
    /// The same dispatch as AddMatrixScalar, for the operand order where the scalar is the other side. Dim.Eq
    /// receives the scalar's unit first.
    /// </summary>
    internal static MatVal AddScalarMatrix(MatVal a, NumVal b)
    {
        if (a.HasPtrs)
        {
            return AddScalarMatrixNested(a, b);
        }
        MatVal tmp;
        Dim dim = ((DimVal)b).m_dim;
        Dim dim2 = ((DimVal)a).m_dim;
        Dim dim3;
        if (object.ReferenceEquals(dim, dim2))
        {
            dim3 = dim;
        }
        else
        {
            dim3 = Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null)
        {
            if (b.Data.ip == 0d)
            {
                tmp = AddMatrixScalarReal(a, ref b.Data);
            }
            else
            {
                tmp = AddMatrixScalarComplex(a, ref b.Data);
            }
        }
        else
        {
            tmp = AddMatrixScalarComplex(a, ref b.Data);
        }
        ((DimVal)tmp).m_dim = dim3;
        return tmp;
    }

    /// <summary>
    /// Element-wise matrix addition. The sizes must match exactly; otherwise this raises "array
    /// size mismatch" and returns null if Raise comes back.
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
    /// Adds a scalar to every cell of a nested matrix. Each cell may itself be a scalar (AddScalars) or a
    /// matrix (AddMatrices). A cell that is neither raises an error tagged as argument 1.
    /// </summary>
    internal static MatVal AddMatrixScalarNested(MatVal a, NumVal b)
    {
        int i;
        int j;
        object val;
        NumVal XnvtmpB;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        NumVal val2;
        MatVal elemMv;
        MatVal bMv;
        MatVal tmpMv;
        NumVal XnvtmpA;
        object tmp;
        MatVal retmv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp = a.get___nd4735e3a265e16eee03f5971(i, j);
                        val2 = tmp as NumVal;
                        if (val2 != null)
                        {
                            XnvtmpB = b as NumVal;
                            if (XnvtmpB != null)
                            {
                                val = AddScalars(val2, XnvtmpB);
                            }
                            else
                            {
                                tmpMv = (object)b as MatVal;
                                if (tmpMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return retmv;
                                }
                                val = AddScalarMatrix(tmpMv, val2);
                            }
                        }
                        else
                        {
                            elemMv = tmp as MatVal;
                            if (elemMv == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 1u);
                                return retmv;
                            }
                            XnvtmpA = b as NumVal;
                            if (XnvtmpA != null)
                            {
                                val = AddMatrixScalar(elemMv, XnvtmpA);
                            }
                            else
                            {
                                bMv = (object)b as MatVal;
                                if (bMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return retmv;
                                }
                                val = AddMatrices(elemMv, bMv);
                            }
                        }
                        retmv.set___nd4735e3a265e16eee03f5971(i, j, val);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retmv;
    }

    /// <summary>
    /// This is the nested counterpart used by AddScalarMatrix. Scalar cells use AddScalars(b, a), and matrix cells recurse
    /// through AddScalarMatrix, so the argument numbers in the errors are swapped relative to AddMatrixScalarNested.
    /// </summary>
    internal static MatVal AddScalarMatrixNested(MatVal a, NumVal b)
    {
        int i;
        int j;
        object val;
        NumVal XnvtmpA;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        NumVal val2;
        MatVal elemMv;
        MatVal bMv;
        MatVal tmpMv;
        NumVal XnvtmpB;
        object tmp2;
        MatVal retmv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = a.get___nd4735e3a265e16eee03f5971(i, j);
                        val2 = tmp2 as NumVal;
                        if (val2 != null)
                        {
                            XnvtmpB = b as NumVal;
                            if (XnvtmpB != null)
                            {
                                val = AddScalars(XnvtmpB, val2);
                            }
                            else
                            {
                                tmpMv = (object)b as MatVal;
                                if (tmpMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 1u);
                                    return retmv;
                                }
                                val = AddMatrixScalar(tmpMv, val2);
                            }
                        }
                        else
                        {
                            elemMv = tmp2 as MatVal;
                            if (elemMv == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 2u);
                                return retmv;
                            }
                            XnvtmpA = b as NumVal;
                            if (XnvtmpA != null)
                            {
                                val = AddScalarMatrix(elemMv, XnvtmpA);
                            }
                            else
                            {
                                bMv = (object)b as MatVal;
                                if (bMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 1u);
                                    return retmv;
                                }
                                val = AddMatrices(bMv, elemMv);
                            }
                        }
                        retmv.set___nd4735e3a265e16eee03f5971(i, j, val);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retmv;
    }

    /// <summary>
    /// Equal-size matrix addition. Only when neither side is nested are the flat kernels chosen by
    /// which sides have imaginary parts. Otherwise AddMatricesNested walks the cells.
    /// </summary>
    internal static MatVal AddSameSize(MatVal a, MatVal b)
    {
        if (!a.HasPtrs && !b.HasPtrs)
        {
            MatVal tmp;
            Dim dim = ((DimVal)a).m_dim;
            Dim dim2 = ((DimVal)b).m_dim;
            Dim dim3;
            if (object.ReferenceEquals(dim, dim2))
            {
                dim3 = dim;
            }
            else
            {
                dim3 = Dim.Eq(dim, dim2);
            }
            if (a.m_iarr == null)
            {
                if (b.m_iarr == null)
                {
                    tmp = AddMatricesReal(a, b);
                }
                else
                {
                    tmp = AddMatricesComplex(a, b);
                }
            }
            else
            {
                tmp = AddMatricesComplex(a, b);
            }
            ((DimVal)tmp).m_dim = dim3;
            return tmp;
        }
        return AddMatricesNested(a, b);
    }

    internal static void AddSwappedValue(ref num_val res, ref num_val x, ref num_val y)
    {
        res.rp = x.rp + y.rp;
        res.ip = x.ip + y.ip;
    }

    /// <summary>
    /// Complex inverse hyperbolic tangent, principal branch: atanh(a) = 0.5*log((1+a)/(1-a)). The
    /// real part is 0.5*atanh(2x/(1+|a|^2)) away from +-1 and the log of |1+a|^2/|1-a|^2 near them, so
    /// both small and near-singular operands keep their precision. A real a in (-1, 1) gives a real
    /// result; a real |a| > 1 gives +pi/2 as the imaginary part.
    /// </summary>
    internal static void mcatanh(ref num_val r, ref num_val a)
    {
        double x = a.rp;
        double y = a.ip;
        double u = 2d * x / (1d + x * x + y * y);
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
        System.Numerics.Complex z = System.Numerics.Complex.Asin(new System.Numerics.Complex(-a.ip, a.rp));
        r.rp = z.Imaginary;
        r.ip = -z.Real;
    }

    /// <summary>
    /// Complex natural log, principal branch: log|a| + i*arg(a) with arg in (-pi, pi], so a
    /// negative real operand gives +pi even when its imaginary part is -0.
    /// </summary>
    internal static void mclog(ref num_val r, ref num_val a)
    {
        double ip = Math.Atan2(a.ip == 0d ? 0d : a.ip, a.rp);
        r.rp = Math.Log(double.Hypot(a.rp, a.ip));
        r.ip = ip;
    }

    /// <summary>
    /// Complex division r = a / b by Smith's scaling, so |b|^2 is never formed. A real b divides
    /// each part directly. r may be the same variable as a or b.
    /// </summary>
    internal static void mcdiv(ref num_val r, ref num_val a, ref num_val b)
    {
        double ar = a.rp;
        double ai = a.ip;
        double br = b.rp;
        double bi = b.ip;
        double q;
        double d;
        if (bi == 0d)
        {
            r.rp = ar / br;
            r.ip = ai / br;
        }
        else if (Math.Abs(br) >= Math.Abs(bi))
        {
            q = bi / br;
            d = br + bi * q;
            r.rp = (ar + ai * q) / d;
            r.ip = (ai - ar * q) / d;
        }
        else
        {
            q = br / bi;
            d = br * q + bi;
            r.rp = (ar * q + ai) / d;
            r.ip = (ai * q - ar) / d;
        }
    }

    /// <summary>
    /// Real matrix plus real scalar. The result has no imaginary array; an infinite sum raises
    /// "floating point error".
    /// </summary>
    internal static MatVal AddMatrixScalarReal(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int size = a.Data.m_cols * rows;
        double[] rret = new double[size];
        if (size != 0)
        {
            double[] arr = a.m_rarr;
            int i = 0;
            int ri = rows;
            int j = a.m_offset;
            while (true)
            {
                double rp = arr[j] + b.rp;
                j += 1;
                if (double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = rp;
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, (double[])null, rows, size / rows);
    }

    /// <summary>
    /// Matrix plus complex scalar, or complex matrix plus scalar. A real a (no m_iarr) reads as
    /// imaginary parts of 0; imaginary parts that are or cancel to 0 leave the result real.
    /// </summary>
    internal static MatVal AddMatrixScalarComplex(MatVal a, ref num_val b)
    {
        int rows = a.Data.m_rows;
        int size = a.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = a.m_rarr;
            double[] iarr = a.m_iarr;
            int i = 0;
            int ri = rows;
            int j = a.m_offset;
            while (true)
            {
                double rp = arr[j] + b.rp;
                double val = (iarr == null ? 0d : iarr[j]) + b.ip;
                j += 1;
                if (double.IsInfinity(val) || double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = rp;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += a.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Real plus real, element-wise. j walks a and k walks b, each with its own offset and
    /// column stride. The result has no imaginary array.
    /// </summary>
    internal static MatVal AddMatricesReal(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        int size = a.Data.m_cols * rows;
        double[] rret = new double[size];
        if (size != 0)
        {
            double[] arr = a.m_rarr;
            double[] barr = b.m_rarr;
            int i = 0;
            int ri = rows;
            int j = a.m_offset;
            int k = b.m_offset;
            while (true)
            {
                double rp = arr[j] + barr[k];
                j += 1;
                k += 1;
                if (double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = rp;
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += a.Data.m_anr - rows;
                    k += b.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, (double[])null, rows, size / rows);
    }

    /// <summary>
    /// Element-wise sum where at least one side is complex, walked as in AddMatricesReal. A side with no m_iarr
    /// reads as imaginary parts of 0.
    /// </summary>
    internal static MatVal AddMatricesComplex(MatVal a, MatVal b)
    {
        int rows = a.Data.m_rows;
        int size = a.Data.m_cols * rows;
        double[] rret = new double[size];
        double[] iret = null;
        if (size != 0)
        {
            double[] arr = a.m_rarr;
            double[] iarr = a.m_iarr;
            double[] barr = b.m_rarr;
            double[] biarr = b.m_iarr;
            int i = 0;
            int ri = rows;
            int j = a.m_offset;
            int k = b.m_offset;
            while (true)
            {
                double rp = arr[j] + barr[k];
                double val = (iarr == null ? 0d : iarr[j]) + (biarr == null ? 0d : biarr[k]);
                j += 1;
                k += 1;
                if (double.IsInfinity(val) || double.IsInfinity(rp))
                {
                    AppException.Raise("floating point error");
                }
                rret[i] = rp;
                if (val != 0d)
                {
                    if (iret == null)
                    {
                        iret = new double[size];
                    }
                    iret[i] = val;
                }
                i += 1;
                if (i >= ri)
                {
                    if (i >= size) break;
                    ri += rows;
                    j += a.Data.m_anr - rows;
                    k += b.Data.m_anr - rows;
                }
            }
        }
        return new MatVal(rret, iret, rows, size / rows);
    }

    /// <summary>
    /// Adds two equal-size matrices cell by cell when either is nested. A scalar cell of a meeting a
    /// matrix cell of b goes through AddScalarMatrix, so the result stays a + b with a's unit first.
    /// </summary>
    internal static MatVal AddMatricesNested(MatVal a, MatVal b)
    {
        int i;
        int j;
        object val;
        NumVal aNv;
        NumVal bNv;
        MatVal aMv;
        MatVal bMv;
        object tmp;
        object tmp2;
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        MatVal retmv = new MatVal(rows, cols);
        j = 0;
        if (0 < cols)
        {
            do
            {
                i = 0;
                if (0 < rows)
                {
                    do
                    {
                        tmp2 = b.get___nd4735e3a265e16eee03f5971(i, j);
                        tmp = a.get___nd4735e3a265e16eee03f5971(i, j);
                        aNv = tmp as NumVal;
                        if (aNv != null)
                        {
                            bNv = tmp2 as NumVal;
                            if (bNv != null)
                            {
                                val = AddScalars(aNv, bNv);
                            }
                            else
                            {
                                bMv = tmp2 as MatVal;
                                if (bMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return retmv;
                                }
                                val = AddScalarMatrix(bMv, aNv);
                            }
                        }
                        else
                        {
                            aMv = tmp as MatVal;
                            if (aMv == null)
                            {
                                AppException.Raise("must be a scalar or a matrix", 1u);
                                return retmv;
                            }
                            bNv = tmp2 as NumVal;
                            if (bNv != null)
                            {
                                val = AddMatrixScalar(aMv, bNv);
                            }
                            else
                            {
                                bMv = tmp2 as MatVal;
                                if (bMv == null)
                                {
                                    AppException.Raise("must be a scalar or a matrix", 2u);
                                    return retmv;
                                }
                                val = AddMatrices(aMv, bMv);
                            }
                        }
                        retmv.set___nd4735e3a265e16eee03f5971(i, j, val);
                        i += 1;
                    } while (i < rows);
                }
                j += 1;
            } while (j < cols);
        }
        return retmv;
    }
}
