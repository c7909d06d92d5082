/*
 * Computes element-wise truncation for matrices, nested cell matrices and scalars, both plain
 * truncation toward zero and truncation of a value to a whole multiple of a step. The dispatchers
 * send any matrix with nested cells to a walker that handles one cell at a time and calls back
 * into the dispatchers. For flat data they work out the result unit first, pick a real or a
 * complex kernel from which imaginary parts exist, and set that unit on the kernel's result. Every
 * kernel walks column-major storage from m_offset with a column stride of m_anr, writes a dense
 * result and reports any infinite output as a floating point error. Methods without Fuzzy in their
 * name read Mcd.RuntimeOptions.strict_comparisons to choose exact or tolerant truncation, while
 * the Fuzzy ones always use mctruncFuzzy.
 */
using System;

internal partial class Module1 {
    /// <summary>
    /// Both operands must be single-column with equal row counts. Each check reports on its own and
    /// does not stop the next check from running. TruncFuzzyMatrices then cuts each a_i toward zero
    /// to a whole multiple of b_i, so a_i 7.5 with b_i 2 gives 6.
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
    /// Unary truncation of a matrix. A matrix with nested elements goes to TruncNested, which
    /// recurses element by element.
    /// </summary>
    internal static Mcd.MatVal TruncMatrix(Mcd.MatVal mx)
    {
        // Nested cells can be scalars or vectors, which the flat kernels cannot read. TruncNested
        // gives each cell its own unit through the scalar and matrix paths, and this method adds
        // no unit to its result.
        if (mx.HasPtrs) 
            return TruncNested(mx);
        Mcd.MatVal result;
        Mcd.Dim dim = mx.m_dim;
        Mcd.Dim resultDim;
        // The shared identity instance is reused as is, and any other unit goes through Dim.Id
        // with 1. The unit is worked out before the kernel runs and written onto the kernel's
        // result afterwards, because the kernels are never given it.
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            resultDim = dim;
        }
        else {
            resultDim = Mcd.Dim.Id(dim, 1);
        }
        // A null imaginary array marks a real matrix, so TruncReal reads only m_rarr. TruncComplex
        // reads m_iarr for every element, so it may be reached only when that array exists.
        if (mx.m_iarr == null) {
            result = TruncReal(mx);
        }
        else {
            result = TruncComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    internal static Mcd.MatVal TruncMatrixScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        // A nested a goes to the walker, which truncates each cell by b and returns without a unit
        // set here.
        if (a.HasPtrs) 
            return TruncMatrixScalarNested(a, b);
        Mcd.MatVal result;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim resultDim;
        // When both operands hold the same Dim instance it is reused and Dim.Eq is not called.
        // Otherwise Dim.Eq combines the two units before any element is computed.
        if (ReferenceEquals(dimA, dimB)) {
            resultDim = dimA;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimA, dimB);
        }
        if (a.m_iarr == null) {
            // The real kernel runs only when a has no imaginary array and b's imaginary part is
            // exactly 0.0. A real matrix with a complex scalar still goes to the complex kernel,
            // which reads the missing array as zeros. Each element becomes a_ij cut toward zero to
            // a whole multiple of b, e.g. a_ij 7.5 with b 2 gives 6.
            result = b.Data.ip == 0.0 ? TruncMatrixScalarReal(a, ref b.Data) : TruncMatrixScalarComplex(a, ref b.Data);
        }
        else {
            result = TruncMatrixScalarComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Mirror of TruncMatrixScalar with the operand roles swapped for the unit check and the
    /// kernels. The scalar's Dim is taken as the first argument.
    /// </summary>
    internal static Mcd.MatVal TruncScalarMatrix(Mcd.MatVal a, Mcd.NumVal b)
    {
        // As in TruncMatrixScalar, a nested a goes to its walker, here the one that uses each cell
        // as the step applied to b.
        if (a.HasPtrs) 
            return TruncScalarMatrixNested(a, b);
        Mcd.MatVal result;
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dimB, dimA)) {
            resultDim = dimB;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimB, dimA);
        }
        if (a.m_iarr == null) {
            // The kernels run with swap set, so each element is b cut toward zero to a whole
            // multiple of a_ij. On the real path, b 7 with a_ij 3 gives 6, and an a_ij of 0 gives
            // 0.
            result = b.Data.ip == 0.0 ? TruncScalarMatrixReal(a, ref b.Data) : TruncScalarMatrixComplex(a, ref b.Data);
        }
        else {
            result = TruncScalarMatrixComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Matrix-by-matrix variant like TruncFuzzyMatrices that uses the other kernel set.
    /// </summary>
    internal static Mcd.MatVal TruncMatrices(Mcd.MatVal a, Mcd.MatVal b)
    {
        // Only a pair of flat matrices is handled here. If either operand has nested cells, both
        // go to TruncMatricesNested, which reads b's cells at a's row and column positions.
        if (!a.HasPtrs && 
            !b.HasPtrs) {
            Mcd.MatVal result;
            Mcd.Dim dimA = a.m_dim;
            Mcd.Dim dimB = b.m_dim;
            Mcd.Dim resultDim;
            if (ReferenceEquals(dimA, dimB)) {
                resultDim = dimA;
            }
            else {
                resultDim = Mcd.Dim.Eq(dimA, dimB);
            }
            if (a.m_iarr == null) {
                // The real kernel runs only when neither matrix has an imaginary array. In both
                // kernels a_ij is the value and b_ij the step. The kernels take rows and cols from
                // a alone, so b has to supply at least that many elements per column and that many
                // columns.
                result = b.m_iarr == null ? TruncMatricesReal(a, b) : TruncMatricesComplex(a, b);
            }
            else {
                result = TruncMatricesComplex(a, b);
            }
            result.m_dim = resultDim;
            return result;
        }
        // Reached when either side is nested, even if the other side is flat.
        return TruncMatricesNested(a, b);
    }

    /// <summary>
    /// Unary variant like TruncMatrix, but its kernels always use the fuzzy truncation.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrix(Mcd.MatVal mx)
    {
        if (mx.HasPtrs) 
            return TruncFuzzyNested(mx);
        Mcd.MatVal result;
        Mcd.Dim dim = mx.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            resultDim = dim;
        }
        else {
            resultDim = Mcd.Dim.Id(dim, 1);
        }
        // The real and complex split matches TruncMatrix, so a complex input whose imaginary parts
        // all truncate to zero still comes back real.
        if (mx.m_iarr == null) {
            result = TruncFuzzyReal(mx);
        }
        else {
            result = TruncFuzzyComplex(mx);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Scalar variant like TruncMatrixScalar that routes to the always-fuzzy kernels.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrixScalar(Mcd.MatVal a, Mcd.NumVal b)
    {
        // Nested cells are walked by the fuzzy walker, which keeps every cell on fuzzy kernels as
        // well.
        if (a.HasPtrs) 
            return TruncFuzzyMatrixScalarNested(a, b);
        Mcd.MatVal result;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dimA, dimB)) {
            resultDim = dimA;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimA, dimB);
        }
        if (a.m_iarr == null) {
            // The kernel choice is the same as in TruncMatrixScalar, but both kernels receive
            // strict as false, so strict_comparisons is never read on this path.
            result = b.Data.ip == 0.0 ? TruncFuzzyMatrixScalarReal(a, ref b.Data) : TruncFuzzyMatrixScalarComplex(a, ref b.Data);
        }
        else {
            result = TruncFuzzyMatrixScalarComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Swapped-role scalar variant like TruncScalarMatrix, using the always-fuzzy kernels.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarMatrix(Mcd.MatVal a, Mcd.NumVal b)
    {
        // As in TruncScalarMatrix, a nested a goes to a walker that uses each cell as the step for
        // b.
        if (a.HasPtrs) 
            return TruncFuzzyScalarMatrixNested(a, b);
        Mcd.MatVal result;
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dimB, dimA)) {
            resultDim = dimB;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimB, dimA);
        }
        if (a.m_iarr == null) {
            // Swap is set in both kernels, so b is the value and each a_ij the step, truncated
            // with the tolerant cut whatever strict_comparisons holds.
            result = b.Data.ip == 0.0 ? TruncFuzzyScalarMatrixReal(a, ref b.Data) : TruncFuzzyScalarMatrixComplex(a, ref b.Data);
        }
        else {
            result = TruncFuzzyScalarMatrixComplex(a, ref b.Data);
        }
        result.m_dim = resultDim;
        return result;
    }

    /// <summary>
    /// Element-wise truncation of matrix a by matrix b. Nested arrays go to
    /// TruncFuzzyMatricesNested; flat arrays pick the real kernel when neither operand carries an
    /// imaginary array, else the complex one.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrices(Mcd.MatVal a, Mcd.MatVal b)
    {
        // The unit is combined here only when both operands are flat. A nested operand on either
        // side sends the pair to TruncFuzzyMatricesNested, which combines units cell by cell
        // through the scalar and matrix dispatchers.
        if (!a.HasPtrs && 
            !b.HasPtrs) {
            Mcd.MatVal result;
            Mcd.Dim dimA = a.m_dim;
            Mcd.Dim dimB = b.m_dim;
            Mcd.Dim resultDim;
            if (ReferenceEquals(dimA, dimB)) {
                resultDim = dimA;
            }
            else {
                resultDim = Mcd.Dim.Eq(dimA, dimB);
            }
            if (a.m_iarr == null) {
                // The real kernel needs both imaginary arrays to be null. One complex side is
                // enough for the complex kernel, which reads a missing array as zeros.
                result = b.m_iarr == null ? TruncFuzzyMatricesReal(a, b) : TruncFuzzyMatricesComplex(a, b);
            }
            else {
                result = TruncFuzzyMatricesComplex(a, b);
            }
            result.m_dim = resultDim;
            return result;
        }
        return TruncFuzzyMatricesNested(a, b);
    }

    /// <summary>
    /// Walks a nested matrix cell by cell. A scalar cell is truncated directly and a vector cell
    /// recurses into TruncMatrix. Any other cell, or a matrix with more than one column, raises an
    /// error, and the partly filled result is returned.
    /// </summary>
    internal static Mcd.MatVal TruncNested(Mcd.MatVal x)
    {
        // The result has x's shape and is filled in column-major order. A cell that fails a check
        // stops the walk, so later cells are never set.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = x.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    // A scalar cell keeps its own unit through TruncScalar's handling rather than
                    // anything from the outer matrix.
                    _tmps4735e3a265e16eee03f5971 = TruncScalar(scalar);
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    // Multi-column cells are refused here, although TruncMatrix itself accepts any
                    // shape. Only column vectors pass inside a nested matrix.
                    if (vector.Data.m_cols != 1) {
                        Mpl.Run.AppException.Raise("must be vector", 1);
                        return result;
                    }
                    // Recursing through TruncMatrix means a vector cell that itself holds nested
                    // cells is walked again by TruncNested.
                    _tmps4735e3a265e16eee03f5971 = TruncMatrix(vector);
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Cuts the real and imaginary parts of each element toward zero on their own, so -2.7+3.9i
    /// gives -2+3i. The caller must pass a matrix whose m_iarr is not null.
    /// </summary>
    internal static Mcd.MatVal TruncComplex(Mcd.MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        // count is the number of outputs. The result is dense rows by cols even when x is a view
        // into a larger array. With cols 0 and rows nonzero, the loop is skipped and an empty
        // rows-by-0 result is built.
        int count = cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0) {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            // The walk starts at m_offset. With rows 2, cols 3, m_anr 4 and m_offset 1 it reads
            // offsets 1 and 2, jumps by m_anr - rows = 2 to 5 and 6, then to 9 and 10, and writes
            // result indexes 0 to 5 in order.
            int offset = x.m_offset;
            for (; ; ) {
                double inputReal = sourceReal[offset];
                double inputImag = sourceImag[offset];
                offset++;
                double rp;
                double ip;
                // The flag is read for every element. In strict mode negatives are ceiled and the
                // rest floored, which is exact truncation toward zero with no tolerance.
                if (Mcd.RuntimeOptions.strict_comparisons) {
                    if (inputReal < 0.0) {
                        rp = Math.Ceiling(inputReal);
                    }
                    else {
                        rp = Math.Floor(inputReal);
                    }
                    if (inputImag < 0.0) {
                        ip = Math.Ceiling(inputImag);
                    }
                    else {
                        ip = Math.Floor(inputImag);
                    }
                }
                else {
                    rp = mctruncFuzzy(inputReal);
                    ip = mctruncFuzzy(inputImag);
                }
                // Truncating a finite double stays finite, so only an infinite input part can trip
                // this. The check runs after both parts are computed. A NaN part is not infinite
                // and passes through.
                if (double.IsInfinity(ip) || 
                    double.IsInfinity(rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                realValues[index] = rp;
                // The imaginary array is allocated only when the first nonzero imaginary part
                // appears. If every imaginary part truncates to zero, imagValues stays null and the
                // result is a real matrix.
                if (ip != 0.0) {
                    if (imagValues == null) {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index++;
                // index counts output elements in column-major order. columnEnd marks the end of
                // the current column, so offset jumps only at a column boundary, and the loop ends
                // once all rows*cols elements are written.
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (x.Data.m_anr - rows);
                }
            }
        }
        // The column count is rebuilt as count / rows, which equals cols here.
        return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Truncates each cell of nested a by the scalar b. A scalar cell goes to TruncScalarsSwapped
    /// and a vector cell to TruncVectorScalar, which requires one column. A null b is reported as
    /// argument 2 at the first cell and ends the walk.
    /// </summary>
    internal static Mcd.MatVal TruncMatrixScalarNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // TruncScalarsSwapped takes the step first and the value second. Passing b
                        // first therefore cuts the cell to a multiple of b, the same roles as
                        // TruncMatrixScalar.
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(scalarB, scalar);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncScalarVector(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // The vector cell is the value and b the step. The one-column check
                        // happens inside TruncVectorScalar, and its error does not end this walk.
                        _tmps4735e3a265e16eee03f5971 = TruncVectorScalar(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncVectors(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Swapped counterpart of TruncMatrixScalarNested: each cell is the step and b the value. The
    /// argument numbers in its errors are reversed relative to that method, so a cell that is
    /// neither kind is reported as argument 2.
    /// </summary>
    internal static Mcd.MatVal TruncScalarMatrixNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // The scalar cell is passed first, so it becomes the step and b the value.
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(scalar, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return result;
                        }
                        if (vectorB.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncMatrixScalar(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                        return result;
                    }
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // TruncScalarVector requires the vector cell to have one column, then cuts
                        // b by each of its elements, which gives a vector cell.
                        _tmps4735e3a265e16eee03f5971 = TruncScalarVector(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncVectorsSwapped(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Pairs cell (row, col) of a with the same cell of b and cuts a's cell to a multiple of b's.
    /// The shape comes from a alone. In mixed pairs the vector side is checked for one column here,
    /// and a vector pair goes through TruncVectors, which also requires equal row counts.
    /// </summary>
    internal static Mcd.MatVal TruncMatricesNested(Mcd.MatVal a, Mcd.MatVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                // b is indexed with a's row and column, so it needs at least a's shape.
                object elementB = b.get___nd4735e3a265e16eee03f5971(row, col);
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = elementB as Mcd.NumVal;
                    if (scalarB != null) {
                        // Scalar pair: a's cell is the value and b's the step, the same roles as
                        // in TruncMatrices.
                        _tmps4735e3a265e16eee03f5971 = TruncScalarsSwapped(scalarB, scalar);
                    }
                    else {
                        Mcd.MatVal vectorB = elementB as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        if (vectorB.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return result;
                        }
                        // TruncScalarMatrix treats its matrix as the steps and its scalar as the
                        // value. Here a's scalar is cut by each element of b's vector, which
                        // yields a vector cell.
                        _tmps4735e3a265e16eee03f5971 = TruncScalarMatrix(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    Mcd.NumVal scalarB = elementB as Mcd.NumVal;
                    if (scalarB != null) {
                        if (vector.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 1);
                            return result;
                        }
                        // Each element of a's vector is cut to a multiple of b's scalar.
                        _tmps4735e3a265e16eee03f5971 = TruncMatrixScalar(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = elementB as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        // Both vectors are checked for one column and equal rows inside
                        // TruncVectors before element-wise truncation.
                        _tmps4735e3a265e16eee03f5971 = TruncVectors(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Nested walk like TruncNested that recurses into TruncFuzzyMatrix, the fuzzy unary variant.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyNested(Mcd.MatVal x)
    {
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = x.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    // Scalar cells use TruncFuzzyScalar and vector cells recurse through
                    // TruncFuzzyMatrix, so strict_comparisons does not affect any cell on this
                    // path.
                    _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalar(scalar);
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    if (vector.Data.m_cols != 1) {
                        Mpl.Run.AppException.Raise("must be vector", 1);
                        return result;
                    }
                    _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrix(vector);
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    internal static Mcd.MatVal TruncFuzzyComplex(Mcd.MatVal x)
    {
        // This is the same strided walk as TruncComplex, but it always uses mctruncFuzzy and
        // ignores strict_comparisons.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0) {
            double[] sourceReal = x.m_rarr;
            double[] sourceImag = x.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            for (; ; ) {
                double inputReal = sourceReal[offset];
                double inputImag = sourceImag[offset];
                offset++;
                double rp = mctruncFuzzy(inputReal);
                double ip = mctruncFuzzy(inputImag);
                if (double.IsInfinity(ip) || 
                    double.IsInfinity(rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                realValues[index] = rp;
                // The lazy allocation matches TruncComplex. A matrix whose imaginary parts all cut
                // to zero, such as 2.5+0.4i, comes back real.
                if (ip != 0.0) {
                    if (imagValues == null) {
                        imagValues = new double[count];
                    }
                    imagValues[index] = ip;
                }
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    // Same column jump as in TruncComplex: offset skips the m_anr - rows slots of
                    // the source that lie past this column's rows.
                    offset = offset + (x.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Nested walk like TruncMatrixScalarNested for the fuzzy scalar variant. A matrix-matrix cell
    /// goes through TruncFuzzyVectors's vector checks.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatrixScalarNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // Fuzzy scalar pair with b as the step and the cell as the value,
                        // mirroring TruncMatrixScalarNested.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(scalarB, scalar);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarVector(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // TruncFuzzyVectorScalar checks for one column (argument 1), then cuts
                        // each element of the cell by b.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectorScalar(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectors(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Nested walk like TruncScalarMatrixNested for the fuzzy swapped-role variant.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarMatrixNested(Mcd.MatVal a, Mcd.NumVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // The cell is passed first, so it is the step and b the value, the reverse
                        // of TruncFuzzyMatrixScalarNested.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(scalar, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return result;
                        }
                        if (vectorB.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrixScalar(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                        return result;
                    }
                    Mcd.NumVal scalarB = b;
                    if (scalarB != null) {
                        // A vector cell goes to TruncFuzzyScalarVector, which requires one column,
                        // reports argument 2, and then cuts b by each element.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarVector(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = (object)b as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectorsSwapped(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    /// <summary>
    /// Nested pairwise walk like TruncMatricesNested for the fuzzy matrix variant. A vector-vector
    /// cell is validated by TruncFuzzyVectors.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyMatricesNested(Mcd.MatVal a, Mcd.MatVal b)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        Mcd.MatVal result = new Mcd.MatVal(rows, cols);
        for (int col = 0; col < cols; col++) {
            for (int row = 0; row < rows; row++) {
                // b's cell is read first, as in TruncMatricesNested, so b must cover a's shape.
                object elementB = b.get___nd4735e3a265e16eee03f5971(row, col);
                object element = a.get___nd4735e3a265e16eee03f5971(row, col);
                Mcd.NumVal scalar = element as Mcd.NumVal;
                object _tmps4735e3a265e16eee03f5971;
                if (scalar != null) {
                    Mcd.NumVal scalarB = elementB as Mcd.NumVal;
                    if (scalarB != null) {
                        // a's scalar cell is the value and b's cell the step, with the tolerant
                        // cut.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarsSwapped(scalarB, scalar);
                    }
                    else {
                        Mcd.MatVal vectorB = elementB as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        if (vectorB.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 2);
                            return result;
                        }
                        // a's scalar is cut by each element of b's one-column vector, which yields
                        // a vector cell.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyScalarMatrix(vectorB, scalar);
                    }
                }
                else {
                    Mcd.MatVal vector = element as Mcd.MatVal;
                    if (vector == null) {
                        Mpl.Run.AppException.Raise("must be a scalar or a vector", 1);
                        return result;
                    }
                    Mcd.NumVal scalarB = elementB as Mcd.NumVal;
                    if (scalarB != null) {
                        // The vector from a must have one column before each of its elements is
                        // cut by b's scalar.
                        if (vector.Data.m_cols != 1) {
                            Mpl.Run.AppException.Raise("must be vector", 1);
                            return result;
                        }
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyMatrixScalar(vector, scalarB);
                    }
                    else {
                        Mcd.MatVal vectorB = elementB as Mcd.MatVal;
                        if (vectorB == null) {
                            Mpl.Run.AppException.Raise("must be a scalar or a vector", 2);
                            return result;
                        }
                        // TruncFuzzyVectors checks both vectors for one column and equal rows,
                        // then cuts a's elements by b's.
                        _tmps4735e3a265e16eee03f5971 = TruncFuzzyVectors(vector, vectorB);
                    }
                }
                result.set___nd4735e3a265e16eee03f5971(row, col, _tmps4735e3a265e16eee03f5971);
            }
        }
        return result;
    }

    internal static Mcd.MatVal TruncReal(Mcd.MatVal x)
    {
        // Real-only counterpart of TruncComplex: it reads one array with the same m_offset/m_anr
        // stride, and the result never has an imaginary part.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = cols * rows;
        double[] values = new double[count];
        if (count != 0) {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            for (; ; ) {
                double input = source[offset];
                offset++;
                // mctrunc does the per-element truncation here.
                double output = mctrunc(input);
                // Only an infinite input can give an infinite output here. A NaN input passes the
                // check and is stored as NaN.
                if (double.IsInfinity(output)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                values[index] = output;
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (x.Data.m_anr - rows);
                }
            }
        }
        // A real source always gives a real result, so the imaginary array is passed as null.
        return new Mcd.MatVal(values, null, rows, count / rows);
    }

    internal static Mcd.MatVal TruncFuzzyReal(Mcd.MatVal x)
    {
        // Real-only strided walk like TruncReal, but it calls mctruncFuzzy directly, so strict mode
        // has no effect here.
        int rows = x.Data.m_rows;
        int cols = x.Data.m_cols;
        int count = cols * rows;
        double[] values = new double[count];
        if (count != 0) {
            double[] source = x.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = x.m_offset;
            for (; ; ) {
                double input = source[offset];
                offset++;
                // Each element gets the tolerant cut, so 2.9999999999999996 becomes 3 where
                // TruncReal in strict mode would give 2.
                double output = mctruncFuzzy(input);
                if (double.IsInfinity(output)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                values[index] = output;
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (x.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Cuts the value y toward zero to a whole multiple of the step x with no tolerance. The
    /// magnitude of y is floored through mcFloor and the sign restored, so y -7 with x 3 gives -6,
    /// and the sign of x does not matter. Callers pass the step first.
    /// </summary>
    internal static double TruncSwappedStrict(double x, double y)
    {
        double result;
        // Flooring -y rather than y keeps mcFloor's argument non-negative, so its floor acts as a
        // cut toward zero. Flooring -7 / 3 directly would give -9 instead of -6.
        if (y < 0.0) {
            result = -mcFloor(-y, x);
        }
        else {
            result = mcFloor(y, x);
        }
        return result;
    }

    /// <summary>
    /// Stepped truncation of complex values with x as the step and y as the value, in the mode
    /// strict_comparisons selects. Unlike the other scalar entry points, it sets no unit and does
    /// no infinity check.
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
        if (y < 0.0) {
            // With y -0.3 and x 0.1, this is -mcFloorFuzzy(0.3, 0.1) = -0.30000000000000004, where
            // the strict form would give -0.2.
            result = -mcFloorFuzzy(-y, x);
        }
        else {
            result = mcFloorFuzzy(y, x);
        }
        return result;
    }

    /// <summary>
    /// Cuts b toward zero to a whole multiple of a, both possibly complex, and gives the result the
    /// combined unit. Mind the order: a is the step and b the value, and infinite parts are
    /// reported only after the computation.
    /// </summary>
    internal static Mcd.NumVal TruncScalarsSwapped(Mcd.NumVal a, Mcd.NumVal b)
    {
        Mcd.NumVal result = new Mcd.NumVal();
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dimB, dimA)) {
            resultDim = dimB;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimB, dimA);
        }
        result.m_dim = resultDim;
        // The flag is read once per call and decides between Math.Truncate and the tolerant cut
        // inside mcTruncBy.
        if (Mcd.RuntimeOptions.strict_comparisons) {
            mcTruncStrict(ref result.Data, ref b.Data, ref a.Data);
        }
        else {
            mcTruncFuzzy(ref result.Data, ref b.Data, ref a.Data);
        }
        double ip = result.Data.ip;
        double rp = result.Data.rp;
        if (double.IsInfinity(ip) || 
            double.IsInfinity(rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Checks that a is single-column and then delegates to TruncMatrixScalar. The error is
    /// reported against argument 2.
    /// </summary>
    internal static Mcd.MatVal TruncScalarVectorSwapped(Mcd.MatVal a, Mcd.NumVal b)
    {
        // The check reports argument 2 even though a is this method's first parameter. After it,
        // a's elements are the values and b the step.
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        return TruncMatrixScalar(a, b);
    }

    /// <summary>
    /// Both arguments must be single-column vectors with matching row counts; then TruncMatrices
    /// gives trunc(b_ij, a_ij).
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
        // The arguments are swapped on the way in, so a supplies the steps and b the values.
        return TruncMatrices(b, a);
    }

    /// <summary>
    /// Same as TruncScalarsSwapped, but it always uses the fuzzy comparison whatever
    /// strict_comparisons says.
    /// </summary>
    internal static Mcd.NumVal TruncFuzzyScalarsSwapped(Mcd.NumVal a, Mcd.NumVal b)
    {
        Mcd.NumVal result = new Mcd.NumVal();
        Mcd.Dim dimB = b.m_dim;
        Mcd.Dim dimA = a.m_dim;
        Mcd.Dim resultDim;
        if (ReferenceEquals(dimB, dimA)) {
            resultDim = dimB;
        }
        else {
            resultDim = Mcd.Dim.Eq(dimB, dimA);
        }
        result.m_dim = resultDim;
        // mcTruncFuzzy gets b as the value and a as the step, the same roles as in
        // TruncScalarsSwapped.
        mcTruncFuzzy(ref result.Data, ref b.Data, ref a.Data);
        double ip = result.Data.ip;
        double rp = result.Data.rp;
        if (double.IsInfinity(ip) || 
            double.IsInfinity(rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Checks that a is single-column and then delegates to TruncFuzzyMatrixScalar, reporting
    /// argument 2.
    /// </summary>
    internal static Mcd.MatVal TruncFuzzyScalarVectorSwapped(Mcd.MatVal a, Mcd.NumVal b)
    {
        if (a.Data.m_cols != 1) {
            Mpl.Run.AppException.Raise("must be vector", 2);
        }
        // Its elements are the values and b the step, with the tolerant cut.
        return TruncFuzzyMatrixScalar(a, b);
    }

    /// <summary>
    /// Same validation as TruncVectorsSwapped, then TruncFuzzyMatrices gives the fuzzy trunc(b_ij,
    /// a_ij).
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
        // The swap makes a the steps and b the values for the fuzzy matrix kernels.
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
        // a's elements are the values and b the step.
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
        // Here b is the value and a's elements are the steps, since TruncScalarMatrix swaps the
        // roles.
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
        // Unlike TruncVectorsSwapped, the order is kept, so a holds the values and b the steps.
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
        // Each a_i is cut to a whole multiple of b with the tolerant cut.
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
        // b is cut by each a_i with the tolerant cut, which gives a vector.
        return TruncFuzzyScalarMatrix(a, b);
    }

    /// <summary>
    /// Scalar truncation of each part, strict or fuzzy by strict_comparisons (mctrunc). The unit is
    /// passed on as TruncMatrix does.
    /// </summary>
    internal static Mcd.NumVal TruncScalar(Mcd.NumVal a)
    {
        Mcd.NumVal result = new Mcd.NumVal();
        Mcd.Dim dim = a.m_dim;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            result.m_dim = dim;
        }
        else {
            result.m_dim = Mcd.Dim.Id(dim, 1);
        }
        // Both parts are cut separately, so -2.7+3.9i gives -2+3i. The imaginary part is computed
        // even for a real scalar, where 0.0 stays 0.0.
        result.Data.rp = mctrunc(a.Data.rp);
        result.Data.ip = mctrunc(a.Data.ip);
        if (double.IsInfinity(result.Data.ip) || 
            double.IsInfinity(result.Data.rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Same as TruncScalar, but always fuzzy.
    /// </summary>
    internal static Mcd.NumVal TruncFuzzyScalar(Mcd.NumVal a)
    {
        Mcd.NumVal result = new Mcd.NumVal();
        Mcd.Dim dim = a.m_dim;
        if (ReferenceEquals(dim, Mcd.Dim.identity)) {
            result.m_dim = dim;
        }
        else {
            result.m_dim = Mcd.Dim.Id(dim, 1);
        }
        // The same part-by-part cut as TruncScalar, with no read of strict_comparisons.
        result.Data.rp = mctruncFuzzy(a.Data.rp);
        result.Data.ip = mctruncFuzzy(a.Data.ip);
        if (double.IsInfinity(result.Data.ip) || 
            double.IsInfinity(result.Data.rp)) {
            Mpl.Run.AppException.Raise("floating point error");
        }
        return result;
    }

    /// <summary>
    /// Fuzzy truncation toward zero: a value within a relative 1e-15 of a whole number is taken as
    /// that number, so 2.9999999999999996 gives 3.
    /// </summary>
    internal static double mctruncFuzzy(double x)
    {
        // Math.Round rounds halves to even by default, but a half-way value such as 2.5 is far
        // outside the tolerance and falls through to Floor, giving 2, so that rounding choice
        // never decides a result.
        double nearest = Math.Round(x);
        // The tolerance scales with |x|. For x 0 the result is 0, and 1e-20 is not within 1e-35 of
        // 0, so it falls through to Floor, which also gives 0. Infinity fails the test because inf
        // - inf is NaN and comes back unchanged from Floor, which callers then report.
        if (Math.Abs(x - nearest) <= Math.Abs(x) * 1e-15) {
            return nearest;
        }
        // Outside the tolerance this is plain truncation toward zero, so -2.7 gives -2.
        return x < 0.0 ? Math.Ceiling(x) : Math.Floor(x);
    }

    /// <summary>
    /// Truncation of one real, strict or fuzzy by strict_comparisons, as TruncComplex does per
    /// part.
    /// </summary>
    internal static double mctrunc(double x)
    {
        // The flag is read on every call, so a change to strict_comparisons applies to the next
        // element processed.
        if (Mcd.RuntimeOptions.strict_comparisons) {
            return x < 0.0 ? Math.Ceiling(x) : Math.Floor(x);
        }
        return mctruncFuzzy(x);
    }

    /// <summary>
    /// v (>= 0) cut down to a whole multiple of |step|, so a negative step also cuts toward zero.
    /// A zero step gives 0, the only whole multiple of 0 (the callers raise no error for it).
    /// </summary>
    internal static double mcFloor(double v, double step)
    {
        // The zero check also keeps v / 0 from producing an infinite or NaN quotient.
        if (step == 0.0) {
            return 0.0;
        }
        double absStep = Math.Abs(step);
        // The sign of the step is dropped, so v 7.5 with step -2 gives 2 * floor(3.75) = 6.
        return absStep * Math.Floor(v / absStep);
    }

    /// <summary>
    /// Fuzzy form of mcFloor.
    /// </summary>
    internal static double mcFloorFuzzy(double v, double step)
    {
        if (step == 0.0) {
            return 0.0;
        }
        double absStep = Math.Abs(step);
        // The tolerant cut lets a quotient just below a whole number count as that number. With v
        // 0.3 and step 0.1 the quotient is 2.9999999999999996, which gives 3 steps
        // (0.30000000000000004), where mcFloor gives 2 steps (0.2).
        return absStep * mctruncFuzzy(v / absStep);
    }

    internal static void mcTruncStrict(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step)
    {
        // Exact mode: each part of the quotient is cut with Math.Truncate.
        mcTruncBy(ref res, ref v, ref step, true);
    }

    internal static void mcTruncFuzzy(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step)
    {
        // Tolerant mode: each part of the quotient goes through mctruncFuzzy.
        mcTruncBy(ref res, ref v, ref step, false);
    }

    /// <summary>
    /// res = step * trunc(v / step), each part of the quotient cut strictly or fuzzily. The
    /// quotient comes from mcdiv, so for a real step and a real v it is exactly v.rp / step.rp: the
    /// result equals TruncSwappedStrict's or TruncSwappedFuzzy's, with an imaginary part of 0. A
    /// zero step gives 0, as in mcFloor.
    /// </summary>
    private static void mcTruncBy(ref Mcd.num_val res, ref Mcd.num_val v, ref Mcd.num_val step, bool strict)
    {
        double stepReal = step.rp;
        double stepImag = step.ip;
        // The quotient stays 0+0i when the step is zero, so mcdiv is not called and res ends as
        // zero.
        Mcd.num_val quotient = default(Mcd.num_val);
        if (stepReal != 0.0 || stepImag != 0.0) {
            mcdiv(ref quotient, ref v, ref step);
        }
        double quotientReal = quotient.rp;
        double quotientImag = quotient.ip;
        // Math.Truncate cuts toward zero like the ceiling and floor split in mctrunc's strict
        // branch. The real and imaginary parts are cut on their own.
        if (strict) {
            quotientReal = Math.Truncate(quotientReal);
            quotientImag = Math.Truncate(quotientImag);
        }
        else {
            quotientReal = mctruncFuzzy(quotientReal);
            quotientImag = mctruncFuzzy(quotientImag);
        }
        // Multiplies the step by the cut quotient as complex numbers: (sr + si i)(qr + qi i) has
        // real part sr*qr - si*qi and imaginary part sr*qi + si*qr. A real step 2 with a cut
        // quotient of 3 gives 6 + 0i.
        res.rp = stepReal * quotientReal - stepImag * quotientImag;
        res.ip = stepReal * quotientImag + stepImag * quotientReal;
    }

    internal static Mcd.MatVal TruncMatrixScalarReal(Mcd.MatVal a, ref Mcd.num_val b)
    {
        // These four real-scalar wrappers pass only b.rp and drop b.ip. The dispatchers choose
        // them only when b.ip is 0.0. The non-Fuzzy ones read strict_comparisons once per call,
        // not once per element.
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
        // The complex-scalar wrappers hand over the whole num_val. With swap false a_ij is the
        // value, and with swap true b is the value.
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
        // Reached only when neither matrix has an imaginary array.
        return mcTruncRealReal(a, b, Mcd.RuntimeOptions.strict_comparisons);
    }

    internal static Mcd.MatVal TruncFuzzyMatricesReal(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncRealReal(a, b, false);
    }

    internal static Mcd.MatVal TruncMatricesComplex(Mcd.MatVal a, Mcd.MatVal b)
    {
        // Reached when at least one matrix is complex. The kernel reads a missing imaginary array
        // as zeros.
        return mcTruncCplxCplx(a, b, Mcd.RuntimeOptions.strict_comparisons);
    }

    internal static Mcd.MatVal TruncFuzzyMatricesComplex(Mcd.MatVal a, Mcd.MatVal b)
    {
        return mcTruncCplxCplx(a, b, false);
    }

    /// <summary>
    /// Strided walk like TruncReal over real a with real scalar b: trunc(a_ij, b), or trunc(b,
    /// a_ij) when swap is set. strict picks TruncSwappedStrict, otherwise TruncSwappedFuzzy (both
    /// take the step first).
    /// </summary>
    private static Mcd.MatVal mcTruncRealScalar(Mcd.MatVal a, double b, bool strict, bool swap)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int count = cols * rows;
        double[] values = new double[count];
        if (count != 0) {
            double[] source = a.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            for (; ; ) {
                double input = source[offset];
                offset++;
                // With swap off, a_ij 7.5 and b -2 give step -2, value 7.5 and output 6. With swap
                // on, a_ij 3 and b -7 give step 3, value -7 and output -6.
                double step = swap ? input : b;
                double value = swap ? b : input;
                // strict arrives as a parameter, so one mode holds for the whole walk.
                double output = strict ? TruncSwappedStrict(step, value) : TruncSwappedFuzzy(step, value);
                if (double.IsInfinity(output)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                values[index] = output;
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (a.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Strided walk like TruncComplex over a with scalar b: trunc(a_ij, b), or trunc(b, a_ij) when
    /// swap is set. A real a (no imaginary array) reads as imaginary parts of 0.
    /// </summary>
    private static Mcd.MatVal mcTruncCplxScalar(Mcd.MatVal a, ref Mcd.num_val b, bool strict, bool swap)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int count = cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0) {
            double[] sourceReal = a.m_rarr;
            double[] sourceImag = a.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            // input and output are reused for every element, and mcTruncBy overwrites both parts
            // of output each time.
            Mcd.num_val input = new Mcd.num_val();
            Mcd.num_val output = new Mcd.num_val();
            for (; ; ) {
                input.rp = sourceReal[offset];
                // A missing imaginary array reads as 0.0, which lets a real matrix paired with a
                // complex scalar use this kernel.
                input.ip = sourceImag == null ? 0.0 : sourceImag[offset];
                offset++;
                // swap makes b the value and a_ij the step, as in mcTruncRealScalar.
                if (swap) {
                    mcTruncBy(ref output, ref b, ref input, strict);
                }
                else {
                    mcTruncBy(ref output, ref input, ref b, strict);
                }
                if (double.IsInfinity(output.ip) || 
                    double.IsInfinity(output.rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                // Only a nonzero imaginary result allocates the imaginary array, so a result whose
                // imaginary parts are all zero stays real.
                if (output.ip != 0.0) {
                    if (imagValues == null) {
                        imagValues = new double[count];
                    }
                    imagValues[index] = output.ip;
                }
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (a.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
    }

    /// <summary>
    /// Element-wise trunc(a_ij, b_ij) of real matrices; each operand keeps its own m_offset and
    /// m_anr. strict picks TruncSwappedStrict, otherwise TruncSwappedFuzzy.
    /// </summary>
    private static Mcd.MatVal mcTruncRealReal(Mcd.MatVal a, Mcd.MatVal b, bool strict)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int count = cols * rows;
        double[] values = new double[count];
        if (count != 0) {
            double[] source = a.m_rarr;
            double[] sourceB = b.m_rarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            // offsetB advances with offset, but at each column end b skips by its own m_anr -
            // rows. a and b can therefore be views with different leading dimensions.
            int offsetB = b.m_offset;
            for (; ; ) {
                // b_ij is the step and a_ij the value. Both elements are read before either offset
                // moves.
                double output = strict ? TruncSwappedStrict(sourceB[offsetB], source[offset]) : TruncSwappedFuzzy(sourceB[offsetB], source[offset]);
                offset++;
                offsetB++;
                if (double.IsInfinity(output)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                values[index] = output;
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (a.Data.m_anr - rows);
                    // b's jump uses b's stride but a's row count, so b is assumed to have at least
                    // a's rows per column.
                    offsetB = offsetB + (b.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(values, null, rows, count / rows);
    }

    /// <summary>
    /// Element-wise trunc(a_ij, b_ij) of matrices at least one of which is complex; each operand
    /// keeps its own m_offset and m_anr, and a missing imaginary array reads as zeros.
    /// </summary>
    private static Mcd.MatVal mcTruncCplxCplx(Mcd.MatVal a, Mcd.MatVal b, bool strict)
    {
        int rows = a.Data.m_rows;
        int cols = a.Data.m_cols;
        int count = cols * rows;
        double[] realValues = new double[count];
        double[] imagValues = null;
        if (count != 0) {
            double[] sourceReal = a.m_rarr;
            double[] sourceImag = a.m_iarr;
            double[] sourceRealB = b.m_rarr;
            double[] sourceImagB = b.m_iarr;
            int index = 0;
            int columnEnd = rows;
            int offset = a.m_offset;
            int offsetB = b.m_offset;
            Mcd.num_val input = new Mcd.num_val();
            Mcd.num_val inputB = new Mcd.num_val();
            Mcd.num_val output = new Mcd.num_val();
            for (; ; ) {
                input.rp = sourceReal[offset];
                // Either operand may lack an imaginary array. Each missing part reads as 0.0
                // independently.
                input.ip = sourceImag == null ? 0.0 : sourceImag[offset];
                inputB.rp = sourceRealB[offsetB];
                inputB.ip = sourceImagB == null ? 0.0 : sourceImagB[offsetB];
                offset++;
                offsetB++;
                // a_ij is the value and b_ij the step, the same roles as in mcTruncRealReal.
                mcTruncBy(ref output, ref input, ref inputB, strict);
                if (double.IsInfinity(output.ip) || 
                    double.IsInfinity(output.rp)) {
                    Mpl.Run.AppException.Raise("floating point error");
                }
                realValues[index] = output.rp;
                if (output.ip != 0.0) {
                    if (imagValues == null) {
                        imagValues = new double[count];
                    }
                    imagValues[index] = output.ip;
                }
                index++;
                if (index >= columnEnd) {
                    if (index >= count) {
                        break;
                    }
                    columnEnd = columnEnd + rows;
                    offset = offset + (a.Data.m_anr - rows);
                    // As in mcTruncRealReal, each operand jumps by its own stride at a column end.
                    offsetB = offsetB + (b.Data.m_anr - rows);
                }
            }
        }
        return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
    }
}
