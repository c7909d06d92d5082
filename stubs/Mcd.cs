// Stand-in for the worksheet host's runtime value types (namespace Mcd). The real host supplies
// these when it loads the library; this small replacement holds only the members the library
// calls, so that it builds and runs outside the host.
using System;

namespace Mcd
{
    /// <summary>A complex number: real part rp, imaginary part ip.</summary>
    public struct num_val
    {
        public double rp;
        public double ip;

        public num_val(double value)
        {
            rp = value;
            ip = 0.0;
        }
    }

    /// <summary>A unit, held as the exponents of the base units; no exponents is dimensionless.</summary>
    public class Dim
    {
        public static readonly Dim identity = new Dim();

        private readonly double[] m_exponents;

        public Dim(params double[] exponents)
        {
            m_exponents = exponents;
        }

        private double Exponent(int k)
        {
            return k < m_exponents.Length ? m_exponents[k] : 0.0;
        }

        /// <summary>The unit of a one-operand function's result: the operand's own.</summary>
        public static Dim Id(Dim d, uint arg)
        {
            return d;
        }

        /// <summary>The common unit of two operands; raises when they differ.</summary>
        public static Dim Eq(Dim a, Dim b)
        {
            int n = Math.Max(a.m_exponents.Length, b.m_exponents.Length);
            for (int k = 0; k < n; k++)
            {
                if (a.Exponent(k) != b.Exponent(k))
                    Mpl.Run.AppException.Raise("units do not match", uint.MaxValue);
            }
            return a;
        }

        /// <summary>The unit raised to power p (m^2 to the power 0.5 is m).</summary>
        public static Dim Pwr(Dim d, double p)
        {
            double[] exponents = new double[d.m_exponents.Length];
            for (int k = 0; k < exponents.Length; k++)
                exponents[k] = d.m_exponents[k] * p;
            return new Dim(exponents);
        }
    }

    public static class RuntimeOptions
    {
        public static bool strict_comparisons;
    }

    /// <summary>Base of the host's values: a unit, and the text of a string value.</summary>
    public class DimVal
    {
        public Dim m_dim = Dim.identity;

        public virtual string IsString
        {
            get { return null; }
        }
    }

    /// <summary>A scalar.</summary>
    public class NumVal : DimVal
    {
        public num_val Data;

        public double Real
        {
            get { return Data.rp; }
        }
    }

    /// <summary>
    /// A matrix stored column-major: element (i, j) is at m_offset + j * m_anr + i of m_rarr and,
    /// once some element is complex, of m_iarr. A cell may instead hold a nested value.
    /// </summary>
    public class MatVal : DimVal
    {
        public struct Storage
        {
            public int m_rows;
            public int m_cols;
            public int m_anr;
        }

        public Storage Data;
        public double[] m_rarr;
        public double[] m_iarr;
        public int m_offset;
        private object[] m_cells;

        public MatVal(double[] re, double[] im, int rows, int cols)
        {
            Data.m_rows = rows;
            Data.m_cols = cols;
            Data.m_anr = rows;
            m_rarr = re;
            m_iarr = im;
        }

        public MatVal(int rows, int cols) : this(new double[rows * cols], null, rows, cols)
        {
        }

        public MatVal(int n) : this(n, 1)
        {
        }

        public MatVal(double[] v) : this(v, null, v.Length, 1)
        {
        }

        public int Rows
        {
            get { return Data.m_rows; }
        }

        public int Cols
        {
            get { return Data.m_cols; }
        }

        public bool HasPtrs
        {
            get { return m_cells != null; }
        }

        public bool IsUniformScalar
        {
            get { return m_cells == null; }
        }

        /// <summary>Column j as an n x 1 matrix that shares this matrix's storage.</summary>
        public MatVal Column(int j)
        {
            MatVal column = new MatVal(m_rarr, m_iarr, Data.m_rows, 1);
            column.Data.m_anr = Data.m_anr;
            column.m_offset = m_offset + j * Data.m_anr;
            column.m_cells = m_cells;
            column.m_dim = m_dim;
            return column;
        }

        private int Index(int i, int j)
        {
            if (i < 0 || i >= Data.m_rows || j < 0 || j >= Data.m_cols)
                throw new IndexOutOfRangeException();
            return m_offset + j * Data.m_anr + i;
        }

        /// <summary>Cell (i, j): a new NumVal for a number, else the nested value.</summary>
        public object get___nd4735e3a265e16eee03f5971(int i, int j)
        {
            int k = Index(i, j);
            if (m_cells != null && m_cells[k] != null)
                return m_cells[k];
            NumVal value = new NumVal();
            value.m_dim = m_dim;
            value.Data.rp = m_rarr[k];
            value.Data.ip = m_iarr == null ? 0.0 : m_iarr[k];
            return value;
        }

        /// <summary>Copies a NumVal's or a double's value into cell (i, j); keeps any other object.</summary>
        public void set___nd4735e3a265e16eee03f5971(int i, int j, object value)
        {
            int k = Index(i, j);
            NumVal number = value as NumVal;
            if (number == null && !(value is double))
            {
                if (m_cells == null)
                    m_cells = new object[m_rarr.Length];
                m_cells[k] = value;
                return;
            }
            num_val v = number != null ? number.Data : new num_val((double)value);
            if (m_cells != null)
                m_cells[k] = null;
            m_rarr[k] = v.rp;
            if (v.ip != 0.0 && m_iarr == null)
                m_iarr = new double[m_rarr.Length];
            if (m_iarr != null)
                m_iarr[k] = v.ip;
        }

        /// <summary>Element i in column-major order.</summary>
        public object get___n6b86b273ff34fce19d6b804e(int i)
        {
            return get___nd4735e3a265e16eee03f5971(i % Data.m_rows, i / Data.m_rows);
        }

        public void set___n6b86b273ff34fce19d6b804e(int i, object value)
        {
            set___nd4735e3a265e16eee03f5971(i % Data.m_rows, i / Data.m_rows, value);
        }
    }
}
