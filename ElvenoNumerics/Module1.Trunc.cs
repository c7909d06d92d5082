using System;

internal partial class Module1 {
    /// <summary>
    /// Vector-by-vector truncation. Both arguments must be single-column with equal row counts. The
    /// error code names the failing argument (1 or 2), and uint.MaxValue marks a size mismatch that
    /// belongs to neither argument alone.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyVectors(Mcd.MatVal a, Mcd.MatVal b)
    {
        if (a.Data.m_cols != 1) 
            Mpl.Run.AppException.Raise("must be vector", 1);
        if (b.Data.m_cols != 1) 
            Mpl.Run.AppException.Raise("must be vector", 2);
        if (a.Data.m_rows != b.Data.m_rows) 
            Mpl.Run.AppException.Raise("array size mismatch", uint.MaxValue);
        return TruncFuzzyMatrices(a, b);
    }

    /// <summary>
    /// Unary truncation of a matrix. A matrix with nested elements goes to TruncNested, which recurses
    /// element by element.
    /// </summary>
    internal static Mcd.MatVal TruncMatrix(Mcd.MatVal mx)
    {
        if (mx.HasPtrs) 
            return TruncNested(mx);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = mx.m_dim;
        Mcd.Dim dim2;
        // The identity Dim is reused as it is. Any other unit is passed through Mcd.Dim.Id with 1
        // before it is stored on the result.
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            dim2 = dim;
        }
        else {
            dim2 = Mcd.Dim.Id(dim, 1);
        }
        // A null imaginary array means the matrix is purely real, so the cheaper real-only kernel
        // is used.
        if (mx.m_iarr == null) {
            returnvalue = TruncReal(mx);
        }
        else {
            returnvalue = TruncComplex(mx);
        }
        returnvalue.m_dim = dim2;
        return returnvalue;
    }

    /// <summary>
    /// Truncation of matrix a by scalar b. The units of a and b must agree through Mcd.Dim.Eq.
    /// </summary>
    internal static Mcd.MatVal TruncMatrixScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.HasPtrs) 
            return TruncMatrixScalarNested(a, b);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = a.m_dim;
        Mcd.Dim dim2 = b.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null) {
            // A scalar with a zero imaginary part takes the real-only kernel when a is also real.
            returnvalue = b.Data.ip == (double)0 ? TruncMatrixScalarReal(a, ref b.Data) : TruncMatrixScalarComplex(a, ref b.Data);
        }
        else {
            returnvalue = TruncMatrixScalarComplex(a, ref b.Data);
        }
        returnvalue.m_dim = dim3;
        return returnvalue;
    }

    /// <summary>
    /// Mirror of TruncMatrixScalar with the operand roles swapped for the unit check and the kernels. The
    /// scalar's Dim is taken as the first argument.
    /// </summary>
    internal static Mcd.MatVal TruncScalarMatrix(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.HasPtrs) 
            return TruncScalarMatrixNested(a, b);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = b.m_dim;
        Mcd.Dim dim2 = a.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null) {
            returnvalue = b.Data.ip == (double)0 ? TruncScalarMatrixReal(a, ref b.Data) : TruncScalarMatrixComplex(a, ref b.Data);
        }
        else {
            returnvalue = TruncScalarMatrixComplex(a, ref b.Data);
        }
        returnvalue.m_dim = dim3;
        return returnvalue;
    }

    /// <summary>
    /// Matrix-by-matrix variant like TruncFuzzyMatrices that uses the other kernel set.
    /// </summary>
    internal static Mcd.MatVal TruncMatrices(Mcd.MatVal a, Mcd.MatVal b)
    {
        if (!a.HasPtrs && 
            !b.HasPtrs) {
            Mcd.MatVal returnvalue;
            Mcd.Dim dim = a.m_dim;
            Mcd.Dim dim2 = b.m_dim;
            Mcd.Dim dim3;
            if (ReferenceEquals(dim, dim2)) {
                dim3 = dim;
            }
            else {
                dim3 = Mcd.Dim.Eq(dim, dim2);
            }
            if (a.m_iarr == null) {
                returnvalue = b.m_iarr == null ? TruncMatricesReal(a, b) : TruncMatricesComplex(a, b);
            }
            else {
                returnvalue = TruncMatricesComplex(a, b);
            }
            returnvalue.m_dim = dim3;
            return returnvalue;
        }
        return TruncMatricesNested(a, b);
    }

    /// <summary>
    /// Unary variant like TruncMatrix, but its kernels always use the fuzzy truncation.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrix(Mcd.MatVal mx)
    {
        if (mx.HasPtrs) 
            return TruncFuzzyNested(mx);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = mx.m_dim;
        Mcd.Dim dim2;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            dim2 = dim;
        }
        else {
            dim2 = Mcd.Dim.Id(dim, 1);
        }
        if (mx.m_iarr == null) {
            returnvalue = TruncFuzzyReal(mx);
        }
        else {
            returnvalue = TruncFuzzyComplex(mx);
        }
        returnvalue.m_dim = dim2;
        return returnvalue;
    }

    /// <summary>
    /// Scalar variant like TruncMatrixScalar that routes to the always-fuzzy kernels.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrixScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.HasPtrs) 
            return TruncFuzzyMatrixScalarNested(a, b);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = a.m_dim;
        Mcd.Dim dim2 = b.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null) {
            returnvalue = b.Data.ip == (double)0 ? TruncFuzzyMatrixScalarReal(a, ref b.Data) : TruncFuzzyMatrixScalarComplex(a, ref b.Data);
        }
        else {
            returnvalue = TruncFuzzyMatrixScalarComplex(a, ref b.Data);
        }
        returnvalue.m_dim = dim3;
        return returnvalue;
    }

    /// <summary>
    /// Swapped-role scalar variant like TruncScalarMatrix, using the always-fuzzy kernels.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarMatrix(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.HasPtrs) 
            return TruncFuzzyScalarMatrixNested(a, b);
        Mcd.MatVal returnvalue;
        Mcd.Dim dim = b.m_dim;
        Mcd.Dim dim2 = a.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        if (a.m_iarr == null) {
            returnvalue = b.Data.ip == (double)0 ? TruncFuzzyScalarMatrixReal(a, ref b.Data) : TruncFuzzyScalarMatrixComplex(a, ref b.Data);
        }
        else {
            returnvalue = TruncFuzzyScalarMatrixComplex(a, ref b.Data);
        }
        returnvalue.m_dim = dim3;
        return returnvalue;
    }

    /// <summary>
    /// Element-wise truncation of matrix a by matrix b. Nested arrays go to TruncFuzzyMatricesNested; flat arrays pick
    /// the real kernel when neither operand carries an imaginary array, else the complex one.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrices(Mcd.MatVal a, Mcd.MatVal b)
    {
        // The flat path is taken only when neither operand holds nested elements. A nested element
        // in either one sends the whole pair to the element-by-element walk.
        if (!a.HasPtrs && 
            !b.HasPtrs) {
            Mcd.MatVal returnvalue;
            Mcd.Dim dim = a.m_dim;
            Mcd.Dim dim2 = b.m_dim;
            Mcd.Dim dim3;
            // Sharing the same Dim instance means the units already agree, so Mcd.Dim.Eq is
            // skipped.
            if (ReferenceEquals(dim, dim2)) {
                dim3 = dim;
            }
            else {
                dim3 = Mcd.Dim.Eq(dim, dim2);
            }
            if (a.m_iarr == null) {
                returnvalue = b.m_iarr == null ? TruncFuzzyMatricesReal(a, b) : TruncFuzzyMatricesComplex(a, b);
            }
            else {
                returnvalue = TruncFuzzyMatricesComplex(a, b);
            }
            // The kernels build their result without units, so the combined unit is set afterwards
            // on every flat path.
            returnvalue.m_dim = dim3;
            return returnvalue;
        }
        return TruncFuzzyMatricesNested(a, b);
    }

    /// <summary>
    /// Walks a nested matrix cell by cell. A scalar cell is truncated directly and a vector cell
    /// recurses into TruncMatrix. Any other cell, or a matrix with more than one column, raises an error,
    /// and the partly filled result is returned.
    /// </summary>
    internal static Mcd.MatVal TruncNested(Mcd.MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        // Cells are visited column by column, and the result has the same shape as x.
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = x.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num53 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num53 != null) {
                    _tmps4735e3a265e16eee03f5971 = TruncScalar(_num53);
                }
                else {
                    Mcd.MatVal _mat54 = GetPtr as Mcd.MatVal;
                    if (_mat54 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    if (_mat54.Data.m_cols != 1) {
                        Mpl.Run.AppException.Raise("must be vector", 1);
                        return returnvalue;
                    }
                    _tmps4735e3a265e16eee03f5971 = TruncMatrix(_mat54);
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    internal static Mcd.MatVal TruncComplex(Mcd.MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        double[] array2 = null;
        if (num != 0) {
            double[] rarr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int num2 = rows;
            int num3 = x.m_offset;
            // The source may be a window into a larger column-major buffer. m_offset is the first
            // element and m_anr is the stored column height, so the walk skips m_anr - rows slots
            // after each column. For rows=3, m_anr=5 and offset 0, it reads slots 0,1,2 and then
            // 5,6,7.
            for (; ; ) {
                double rp = rarr[num3];
                double ip = iarr[num3];
                num3++;
                double num4;
                double num5;
                // Strict mode truncates toward zero by hand: negatives round up and the rest round
                // down, so -2.7 gives -2 and 2.7 gives 2. Otherwise mctruncFuzzy decides, applying
                // the tolerant comparison.
                if (Mcd.RuntimeOptions.strict_comparisons) {
                    if (rp < (double)0) {
                        num4 = Math.Ceiling(rp);
                    }
                    else {
                        num4 = Math.Floor(rp);
                    }
                    if (ip < (double)0) {
                        num5 = Math.Ceiling(ip);
                    }
                    else {
                        num5 = Math.Floor(ip);
                    }
                }
                else {
                    num4 = mctruncFuzzy(rp);
                    num5 = mctruncFuzzy(ip);
                }
                // An infinite real or imaginary part raises "floating point error" before the
                // value is stored.
                if (double.IsInfinity(num5) || 
                    double.IsInfinity(num4)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num4;
                // The imaginary array is allocated only when the first nonzero imaginary part
                // appears. If every imaginary part truncates to zero, array2 stays null and the
                // result is a real matrix.
                if (num5 != (double)0) {
                    if (array2 == null) {
                        array2 = new double[num];
                    }
                    array2[i] = num5;
                }
                i++;
                // i counts output elements in column-major order. num2 marks the end of the
                // current column, so the source index jumps only at a column boundary, and the
                // loop ends once all rows*cols elements are written.
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (x.Data.m_anr - rows);
                }
            }
        }
        // The column count is rebuilt as num / rows, which equals cols here.
        return new Mcd.MatVal(array, array2, rows, num / rows);
    }

    /// <summary>
    /// Nested walk over a against scalar b. Each cell is dispatched on whether it is a scalar or a
    /// matrix.
    /// </summary>
    internal static Mcd.MatVal TruncMatrixScalarNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num48 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num48 != null) {
                    Mcd.NumVal _num49 = b as Mcd.NumVal;
                    if (_num49 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(_num49, _num48);
                    }
                    else {
                        // b is typed as NumVal, so the matrix branch is reached only if the cast
                        // to object yields a MatVal.
                        Mcd.MatVal _mat51 = (object)b as Mcd.MatVal;
                        if (_mat51 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncScalarVector(_mat51, _num48);
                    }
                }
                else {
                    Mcd.MatVal _mat50 = GetPtr as Mcd.MatVal;
                    if (_mat50 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    Mcd.NumVal _num52 = b as Mcd.NumVal;
                    if (_num52 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncVectorScalar(_mat50, _num52);
                    }
                    else {
                        Mcd.MatVal _mat53 = (object)b as Mcd.MatVal;
                        if (_mat53 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncVectors(_mat50, _mat53);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Nested walk for the swapped-role variant. Here a matrix b must also be a single-column
    /// vector.
    /// </summary>
    internal static Mcd.MatVal TruncScalarMatrixNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num50 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num50 != null) {
                    Mcd.NumVal _num51 = b as Mcd.NumVal;
                    if (_num51 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(_num50, _num51);
                    }
                    else {
                        Mcd.MatVal _mat53 = (object)b as Mcd.MatVal;
                        if (_mat53 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return returnvalue;
                        }
                        if (_mat53.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncMatrixScalar(_mat53, _num50);
                    }
                }
                else {
                    Mcd.MatVal _mat52 = GetPtr as Mcd.MatVal;
                    if (_mat52 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                        return returnvalue;
                    }
                    Mcd.NumVal _num52 = b as Mcd.NumVal;
                    if (_num52 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncScalarVector(_mat52, _num52);
                    }
                    else {
                        Mcd.MatVal _mat54 = (object)b as Mcd.MatVal;
                        if (_mat54 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncVectorsSwapped(_mat52, _mat54);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Pairs the cells of a and b at the same position. Each scalar/vector combination goes to its
    /// own routine, and the vector side must have a single column.
    /// </summary>
    internal static Mcd.MatVal TruncMatricesNested(Mcd.MatVal a, Mcd.MatVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                // b's cell is fetched before a's. Both must exist at (row, col), so b must be at
                // least as large as a.
                object GetPtr = b.get___nd4735e3a265e16eee03f5971(row, col);
                object GetPtr2 = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num58 = GetPtr2 as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num58 != null) {
                    Mcd.NumVal _num59 = GetPtr as Mcd.NumVal;
                    if (_num59 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(_num59, _num58);
                    }
                    else {
                        Mcd.MatVal _mat55 = GetPtr as Mcd.MatVal;
                        if (_mat55 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        if (_mat55.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncScalarMatrix(_mat55, _num58);
                    }
                }
                else {
                    Mcd.MatVal matVal = GetPtr2 as Mcd.MatVal;
                    if (matVal == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    Mcd.NumVal _num60 = GetPtr as Mcd.NumVal;
                    if (_num60 != null) {
                        if (matVal.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 1);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncMatrixScalar(matVal, _num60);
                    }
                    else {
                        Mcd.MatVal _mat58 = GetPtr as Mcd.MatVal;
                        if (_mat58 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncVectors(matVal, _mat58);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Nested walk like TruncNested that recurses into TruncFuzzyMatrix, the fuzzy unary variant.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyNested(Mcd.MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = x.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num46 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num46 != null) {
                    _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalar(_num46);
                }
                else {
                    Mcd.MatVal _mat47 = GetPtr as Mcd.MatVal;
                    if (_mat47 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    if (_mat47.Data.m_cols != 1) {
                        Mpl.Run.AppException.Raise("must be vector", 1);
                        return returnvalue;
                    }
                    _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrix(_mat47);
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    internal static Mcd.MatVal TruncFuzzyComplex(Mcd.MatVal x)
    {
        // This is the same strided walk as TruncComplex, but it always uses mctruncFuzzy and ignores
        // strict_comparisons.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        double[] array2 = null;
        if (num != 0) {
            double[] rarr = x.m_rarr;
            double[] iarr = x.m_iarr;
            int i = 0;
            int num2 = rows;
            int num3 = x.m_offset;
            for (; ; ) {
                double rp = rarr[num3];
                double ip = iarr[num3];
                num3++;
                // Both parts are truncated on every branch. Only the inf check and the lazy
                // imaginary array follow.
                double num4 = mctruncFuzzy(rp);
                double num5 = mctruncFuzzy(ip);
                if (double.IsInfinity(num5) || 
                    double.IsInfinity(num4)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num4;
                if (num5 != (double)0) {
                    if (array2 == null) {
                        array2 = new double[num];
                    }
                    array2[i] = num5;
                }
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (x.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, array2, rows, num / rows);
    }

    /// <summary>
    /// Nested walk like TruncMatrixScalarNested for the fuzzy scalar variant. A matrix-matrix cell goes through TruncFuzzyVectors's
    /// vector checks.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrixScalarNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num44 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num44 != null) {
                    Mcd.NumVal _num45 = b as Mcd.NumVal;
                    if (_num45 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(_num45, _num44);
                    }
                    else {
                        Mcd.MatVal _mat47 = (object)b as Mcd.MatVal;
                        if (_mat47 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarVector(_mat47, _num44);
                    }
                }
                else {
                    Mcd.MatVal _mat46 = GetPtr as Mcd.MatVal;
                    if (_mat46 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    Mcd.NumVal _num46 = b as Mcd.NumVal;
                    if (_num46 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectorScalar(_mat46, _num46);
                    }
                    else {
                        Mcd.MatVal _mat48 = (object)b as Mcd.MatVal;
                        if (_mat48 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectors(_mat46, _mat48);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Nested walk like TruncScalarMatrixNested for the fuzzy swapped-role variant.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarMatrixNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object GetPtr = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num42 = GetPtr as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num42 != null) {
                    Mcd.NumVal _num43 = b as Mcd.NumVal;
                    if (_num43 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(_num42, _num43);
                    }
                    else {
                        Mcd.MatVal _mat45 = (object)b as Mcd.MatVal;
                        if (_mat45 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return returnvalue;
                        }
                        if (_mat45.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrixScalar(_mat45, _num42);
                    }
                }
                else {
                    Mcd.MatVal _mat44 = GetPtr as Mcd.MatVal;
                    if (_mat44 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                        return returnvalue;
                    }
                    Mcd.NumVal _num44 = b as Mcd.NumVal;
                    if (_num44 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarVector(_mat44, _num44);
                    }
                    else {
                        Mcd.MatVal _mat46 = (object)b as Mcd.MatVal;
                        if (_mat46 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectorsSwapped(_mat44, _mat46);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    /// <summary>
    /// Nested pairwise walk like TruncMatricesNested for the fuzzy matrix variant. A vector-vector cell is
    /// validated by TruncFuzzyVectors.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatricesNested(Mcd.MatVal a, Mcd.MatVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal returnvalue = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                // b's cell is read first, as in TruncMatricesNested, so b must cover a's shape.
                object GetPtr = b.get___nd4735e3a265e16eee03f5971(row, col);
                object GetPtr2 = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal _num49 = GetPtr2 as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (_num49 != null) {
                    Mcd.NumVal _num50 = GetPtr as Mcd.NumVal;
                    if (_num50 != null) {
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(_num50, _num49);
                    }
                    else {
                        Mcd.MatVal _mat49 = GetPtr as Mcd.MatVal;
                        if (_mat49 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        if (_mat49.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarMatrix(_mat49, _num49);
                    }
                }
                else {
                    Mcd.MatVal _mat46 = GetPtr2 as Mcd.MatVal;
                    if (_mat46 == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return returnvalue;
                    }
                    Mcd.NumVal _num51 = GetPtr as Mcd.NumVal;
                    if (_num51 != null) {
                        if (_mat46.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 1);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrixScalar(_mat46, _num51);
                    }
                    else {
                        Mcd.MatVal _mat48 = GetPtr as Mcd.MatVal;
                        if (_mat48 == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return returnvalue;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectors(_mat46, _mat48);
                    }
                }
                returnvalue.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return returnvalue;
    }

    internal static Mcd.MatVal TruncReal(Mcd.MatVal x)
    {
        // Real-only counterpart of TruncComplex: it reads one array with the same m_offset/m_anr stride,
        // and the result never has an imaginary part.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        if (num != 0) {
            double[] rarr = x.m_rarr;
            int i = 0;
            int num2 = rows;
            int num3 = x.m_offset;
            for (; ; ) {
                double num4 = rarr[num3];
                num3++;
                // mctrunc does the per-element truncation here.
                double num5 = mctrunc(num4);
                if (double.IsInfinity(num5)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num5;
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (x.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, null, rows, num / rows);
    }

    internal static Mcd.MatVal TruncFuzzyReal(Mcd.MatVal x)
    {
        // Real-only strided walk like TruncReal, but it calls mctruncFuzzy directly, so strict mode has
        // no effect here.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        if (num != 0) {
            double[] rarr = x.m_rarr;
            int i = 0;
            int num2 = rows;
            int num3 = x.m_offset;
            for (; ; ) {
                double num4 = rarr[num3];
                num3++;
                double num5 = mctruncFuzzy(num4);
                if (double.IsInfinity(num5)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num5;
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (x.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, null, rows, num / rows);
    }

    /// <summary>
    /// mcFloor is applied to the magnitude and the sign is put back, so a negative y is handled as
    /// -mcFloor(-y, x). For y = -7 this is -mcFloor(7, x), which mirrors the positive case.
    /// </summary>
    internal static double TruncSwappedStrict(double x, double y)
    {
        double result;
        if (y < (double)0) {
            result = -mcFloor(-y, x);
        }
        else {
            result = mcFloor(y, x);
        }
        return result;
    }

    /// <summary>
    /// The operands are passed to the truncation helpers as (y, x), in the reverse order of the
    /// parameters. Changing this order changes which operand is the value and which is the step.
    /// </summary>
    internal static void TruncSwapped(ref Mcd.num_val res, ref Mcd.num_val x, ref Mcd.num_val y)
    {
        if (Mcd.RuntimeOptions.strict_comparisons) {
            mcTruncStrict(ref res, ref y, ref x);
        }
        else {
            mcTruncFuzzy(ref res, ref y, ref x);
        }
    }

    /// <summary>
    /// Same sign mirroring as TruncSwappedStrict, using the fuzzy floor.
    /// </summary>
    internal static double TruncSwappedFuzzy(double x, double y)
    {
        double result;
        if (y < (double)0) {
            result = -mcFloorFuzzy(-y, x);
        }
        else {
            result = mcFloorFuzzy(y, x);
        }
        return result;
    }

    /// <summary>
    /// Scalar truncation that honours strict_comparisons. The units of a and b must agree through
    /// Mcd.Dim.Eq, and that unit is given to the result.
    /// </summary>
    internal static Mcd.NumVal TruncScalarsSwapped(Mcd.NumVal a, Mcd.NumVal b)
    {
        Mcd.NumVal numVal = new Mcd.NumVal();
        Mcd.Dim dim = b.m_dim;
        Mcd.Dim dim2 = a.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        numVal.m_dim = dim3;
        if (Mcd.RuntimeOptions.strict_comparisons) {
            // The runtime helpers take b before a, so keep this order.
            mcTruncStrict(ref numVal.Data, ref b.Data, ref a.Data);
        }
        else {
            mcTruncFuzzy(ref numVal.Data, ref b.Data, ref a.Data);
        }
        double ip = numVal.Data.ip;
        double rp = numVal.Data.rp;
        // An infinite real or imaginary part raises "floating point error".
        if (double.IsInfinity(ip) || 
            double.IsInfinity(rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return numVal;
    }

    /// <summary>
    /// Checks that a is single-column and then delegates to TruncMatrixScalar. The error is reported against
    /// argument 2.
    /// </summary>
    internal static Mcd.MatVal TruncScalarVectorSwapped(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        return TruncMatrixScalar(a, b);
    }

    /// <summary>
    /// Both arguments must be single-column vectors with matching row counts; then TruncMatrices gives
    /// trunc(b_ij, a_ij).
    /// </summary>
    internal static Mcd.MatVal TruncVectorsSwapped(Mcd.MatVal a, Mcd.MatVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 1);
        }
        if (b.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        if (a.Data.m_rows != b.Data.m_rows) {
            Mpl.Run.AppException.Raise("array size mismatch", uint.MaxValue);
        }
        return TruncMatrices(b, a);
    }

    /// <summary>
    /// Same as TruncScalarsSwapped, but it always uses the fuzzy comparison whatever strict_comparisons says.
    /// </summary>
    internal static Mcd.NumVal TruncFuzzyScalarsSwapped(Mcd.NumVal a, Mcd.NumVal b)
    {
        Mcd.NumVal numVal = new Mcd.NumVal();
        Mcd.Dim dim = b.m_dim;
        Mcd.Dim dim2 = a.m_dim;
        Mcd.Dim dim3;
        if (ReferenceEquals(dim, dim2)) {
            dim3 = dim;
        }
        else {
            dim3 = Mcd.Dim.Eq(dim, dim2);
        }
        numVal.m_dim = dim3;
        mcTruncFuzzy(ref numVal.Data, ref b.Data, ref a.Data);
        double ip = numVal.Data.ip;
        double rp = numVal.Data.rp;
        if (double.IsInfinity(ip) || 
            double.IsInfinity(rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return numVal;
    }

    /// <summary>
    /// Checks that a is single-column and then delegates to TruncFuzzyMatrixScalar, reporting argument 2.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarVectorSwapped(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        return TruncFuzzyMatrixScalar(a, b);
    }

    /// <summary>
    /// Same validation as TruncVectorsSwapped, then TruncFuzzyMatrices gives the fuzzy trunc(b_ij, a_ij).
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyVectorsSwapped(Mcd.MatVal a, Mcd.MatVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 1);
        }
        if (b.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        if (a.Data.m_rows != b.Data.m_rows) {
            Mpl.Run.AppException.Raise("array size mismatch", uint.MaxValue);
        }
        return TruncFuzzyMatrices(b, a);
    }

    /// <summary>
    /// Vector check on a (argument 1), then TruncMatrixScalar.
    /// </summary>
    internal static Mcd.MatVal TruncVectorScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 1);
        }
        return TruncMatrixScalar(a, b);
    }

    /// <summary>
    /// Vector check on a (argument 2), then TruncScalarMatrix.
    /// </summary>
    internal static Mcd.MatVal TruncScalarVector(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        return TruncScalarMatrix(a, b);
    }

    /// <summary>
    /// The checks of TruncFuzzyVectors, then TruncMatrices.
    /// </summary>
    internal static Mcd.MatVal TruncVectors(Mcd.MatVal a, Mcd.MatVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 1);
        }
        if (b.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        if (a.Data.m_rows != b.Data.m_rows) {
            Mpl.Run.AppException.Raise("array size mismatch", uint.MaxValue);
        }
        return TruncMatrices(a, b);
    }

    /// <summary>
    /// Vector check on a (argument 1), then TruncFuzzyMatrixScalar.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyVectorScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 1);
        }
        return TruncFuzzyMatrixScalar(a, b);
    }

    /// <summary>
    /// Vector check on a (argument 2), then TruncFuzzyScalarMatrix.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarVector(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        return TruncFuzzyScalarMatrix(a, b);
    }

    /// <summary>
    /// Scalar truncation of each part, strict or fuzzy by strict_comparisons (mctrunc). The unit is
    /// passed on as TruncMatrix does.
    /// </summary>
    internal static Mcd.NumVal TruncScalar(Mcd.NumVal a)
    {
        Mcd.NumVal numVal = new Mcd.NumVal();
        Mcd.Dim dim = a.m_dim;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            numVal.m_dim = dim;
        }
        else {
            numVal.m_dim = Mcd.Dim.Id(dim, 1);
        }
        numVal.Data.rp = mctrunc(a.Data.rp);
        numVal.Data.ip = mctrunc(a.Data.ip);
        if (double.IsInfinity(numVal.Data.ip) || 
            double.IsInfinity(numVal.Data.rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return numVal;
    }

    /// <summary>
    /// Same as TruncScalar, but always fuzzy.
    /// </summary>
    internal static Mcd.NumVal TruncFuzzyScalar(Mcd.NumVal a)
    {
        Mcd.NumVal numVal = new Mcd.NumVal();
        Mcd.Dim dim = a.m_dim;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            numVal.m_dim = dim;
        }
        else {
            numVal.m_dim = Mcd.Dim.Id(dim, 1);
        }
        numVal.Data.rp = mctruncFuzzy(a.Data.rp);
        numVal.Data.ip = mctruncFuzzy(a.Data.ip);
        if (double.IsInfinity(numVal.Data.ip) || 
            double.IsInfinity(numVal.Data.rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return numVal;
    }

    /// <summary>
    /// Fuzzy truncation toward zero: a value within a relative 1e-15 of a whole number is taken as
    /// that number, so 2.9999999999999996 gives 3.
    /// </summary>
    internal static double mctruncFuzzy(double x)
    {
        double num = Math.Round(x);
        if (Math.Abs(x - num) <= Math.Abs(x) * 1e-15) {
            return num;
        }
        return x < (double)0 ? Math.Ceiling(x) : Math.Floor(x);
    }

    /// <summary>
    /// Truncation of one real, strict or fuzzy by strict_comparisons, as TruncComplex does per part.
    /// </summary>
    internal static double mctrunc(double x)
    {
        if (Mcd.RuntimeOptions.strict_comparisons) {
            return x < (double)0 ? Math.Ceiling(x) : Math.Floor(x);
        }
        return mctruncFuzzy(x);
    }

    /// <summary>
    /// v (>= 0) cut down to a whole multiple of |step|, so a negative step also cuts toward zero.
    /// A zero step gives 0, the only whole multiple of 0 (the callers raise no error for it).
    /// </summary>
    internal static double mcFloor(double v, double step)
    {
        if (step == (double)0) {
            return (double)0;
        }
        double num = Math.Abs(step);
        return num * Math.Floor(v / num);
    }

    /// <summary>
    /// Fuzzy form of mcFloor.
    /// </summary>
    internal static double mcFloorFuzzy(double v, double step)
    {
        if (step == (double)0) {
            return (double)0;
        }
        double num = Math.Abs(step);
        return num * mctruncFuzzy(v / num);
    }

    internal static void mcTruncStrict(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step)
    {
        mcTruncBy(ref res, ref v, ref step, true);
    }

    internal static void mcTruncFuzzy(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step)
    {
        mcTruncBy(ref res, ref v, ref step, false);
    }

    /// <summary>
    /// res = step * trunc(v / step), each part of the quotient cut strictly or fuzzily. The
    /// quotient comes from mcdiv, so for a real step and a real v it is exactly v.rp / step.rp: the
    /// result equals TruncSwappedStrict's or TruncSwappedFuzzy's, with an imaginary part of 0. A zero step gives 0, as in mcFloor.
    /// </summary>
    private static void mcTruncBy(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step, bool strict)
    {
        double c = step.rp;
        double d = step.ip;
        Mcd.num_val q = default(Mcd.num_val);
        if (c != (double)0 || d != (double)0) {
            mcdiv(ref q, ref v, ref step);
        }
        double qr = q.rp;
        double qi = q.ip;
        if (strict) {
            qr = Math.Truncate(qr);
            qi = Math.Truncate(qi);
        }
        else {
            qr = mctruncFuzzy(qr);
            qi = mctruncFuzzy(qi);
        }
        res.rp = c * qr - d * qi;
        res.ip = c * qi + d * qr;
    }

    internal static Mcd.MatVal TruncMatrixScalarReal(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncRealScalar(a, b.rp, Mcd.RuntimeOptions.strict_comparisons, false);
    }

    internal static Mcd.MatVal TruncScalarMatrixReal(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncRealScalar(a, b.rp, Mcd.RuntimeOptions.strict_comparisons, true);
    }

    internal static Mcd.MatVal TruncFuzzyMatrixScalarReal(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncRealScalar(a, b.rp, false, false);
    }

    internal static Mcd.MatVal TruncFuzzyScalarMatrixReal(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncRealScalar(a, b.rp, false, true);
    }

    internal static Mcd.MatVal TruncMatrixScalarComplex(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncCplxScalar(a, ref b, Mcd.RuntimeOptions.strict_comparisons, false);
    }

    internal static Mcd.MatVal TruncScalarMatrixComplex(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncCplxScalar(a, ref b, Mcd.RuntimeOptions.strict_comparisons, true);
    }

    internal static Mcd.MatVal TruncFuzzyMatrixScalarComplex(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncCplxScalar(a, ref b, false, false);
    }

    internal static Mcd.MatVal TruncFuzzyScalarMatrixComplex(Mcd.MatVal a, ref Mcd.num_val b)
    {
        return mcTruncCplxScalar(a, ref b, false, true);
    }

    internal static Mcd.MatVal TruncMatricesReal(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncRealReal(a, b, Mcd.RuntimeOptions.strict_comparisons);
    }

    internal static Mcd.MatVal TruncFuzzyMatricesReal(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncRealReal(a, b, false);
    }

    internal static Mcd.MatVal TruncMatricesComplex(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncCplxCplx(a, b, Mcd.RuntimeOptions.strict_comparisons);
    }

    internal static Mcd.MatVal TruncFuzzyMatricesComplex(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncCplxCplx(a, b, false);
    }

    /// <summary>
    /// Strided walk like TruncReal over real a with real scalar b: trunc(a_ij, b), or trunc(b, a_ij)
    /// when swap is set. strict picks TruncSwappedStrict, otherwise TruncSwappedFuzzy (both take the step first).
    /// </summary>
    private static Mcd.MatVal mcTruncRealScalar(Mcd.MatVal a, double b, bool strict, bool swap)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        if (num != 0) {
            double[] rarr = a.m_rarr;
            int i = 0;
            int num2 = rows;
            int num3 = a.m_offset;
            for (; ; ) {
                double num4 = rarr[num3];
                num3++;
                double x = swap ? num4 : b;
                double y = swap ? b : num4;
                double num5 = strict ? TruncSwappedStrict(x, y) : TruncSwappedFuzzy(x, y);
                if (double.IsInfinity(num5)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num5;
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (a.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, null, rows, num / rows);
    }

    /// <summary>
    /// Strided walk like TruncComplex over a with scalar b: trunc(a_ij, b), or trunc(b, a_ij) when swap is
    /// set. A real a (no imaginary array) reads as imaginary parts of 0.
    /// </summary>
    private static Mcd.MatVal mcTruncCplxScalar(Mcd.MatVal a, ref Mcd.num_val b, bool strict, bool swap)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        double[] array2 = null;
        if (num != 0) {
            double[] rarr = a.m_rarr;
            double[] iarr = a.m_iarr;
            int i = 0;
            int num2 = rows;
            int num3 = a.m_offset;
            Mcd.num_val x = new Mcd.num_val();
            Mcd.num_val res = new Mcd.num_val();
            for (; ; ) {
                x.rp = rarr[num3];
                x.ip = iarr == null ? 0.0 : iarr[num3];
                num3++;
                if (swap) {
                    mcTruncBy(ref res, ref b, ref x, strict);
                }
                else {
                    mcTruncBy(ref res, ref x, ref b, strict);
                }
                if (double.IsInfinity(res.ip) || 
                    double.IsInfinity(res.rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = res.rp;
                if (res.ip != (double)0) {
                    if (array2 == null) {
                        array2 = new double[num];
                    }
                    array2[i] = res.ip;
                }
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (a.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, array2, rows, num / rows);
    }

    /// <summary>
    /// Element-wise trunc(a_ij, b_ij) of real matrices; each operand keeps its own m_offset and
    /// m_anr. strict picks TruncSwappedStrict, otherwise TruncSwappedFuzzy.
    /// </summary>
    private static Mcd.MatVal mcTruncRealReal(Mcd.MatVal a, Mcd.MatVal b, bool strict)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        if (num != 0) {
            double[] rarr = a.m_rarr;
            double[] rarr2 = b.m_rarr;
            int i = 0;
            int num2 = rows;
            int num3 = a.m_offset;
            int num4 = b.m_offset;
            for (; ; ) {
                double num5 = strict ? TruncSwappedStrict(rarr2[num4], rarr[num3]) : TruncSwappedFuzzy(rarr2[num4], rarr[num3]);
                num3++;
                num4++;
                if (double.IsInfinity(num5)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = num5;
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (a.Data.m_anr - rows);
                    num4 = num4 + (b.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, null, rows, num / rows);
    }

    /// <summary>
    /// Element-wise trunc(a_ij, b_ij) of matrices at least one of which is complex; each operand
    /// keeps its own m_offset and m_anr, and a missing imaginary array reads as zeros.
    /// </summary>
    private static Mcd.MatVal mcTruncCplxCplx(Mcd.MatVal a, Mcd.MatVal b, bool strict)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int num = cols * rows;
        double[] array = new double[num];
        double[] array2 = null;
        if (num != 0) {
            double[] rarr = a.m_rarr;
            double[] iarr = a.m_iarr;
            double[] rarr2 = b.m_rarr;
            double[] iarr2 = b.m_iarr;
            int i = 0;
            int num2 = rows;
            int num3 = a.m_offset;
            int num4 = b.m_offset;
            Mcd.num_val x = new Mcd.num_val();
            Mcd.num_val y = new Mcd.num_val();
            Mcd.num_val res = new Mcd.num_val();
            for (; ; ) {
                x.rp = rarr[num3];
                x.ip = iarr == null ? 0.0 : iarr[num3];
                y.rp = rarr2[num4];
                y.ip = iarr2 == null ? 0.0 : iarr2[num4];
                num3++;
                num4++;
                mcTruncBy(ref res, ref x, ref y, strict);
                if (double.IsInfinity(res.ip) || 
                    double.IsInfinity(res.rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                array[i] = res.rp;
                if (res.ip != (double)0) {
                    if (array2 == null) {
                        array2 = new double[num];
                    }
                    array2[i] = res.ip;
                }
                i++;
                if (i >= num2) {
                    if (i >= num) {
                        break;
                    }
                    num2 = num2 + rows;
                    num3 = num3 + (a.Data.m_anr - rows);
                    num4 = num4 + (b.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(array, array2, rows, num / rows);
    }
}
