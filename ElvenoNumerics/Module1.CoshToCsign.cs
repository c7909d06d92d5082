/*
 * Evaluates cosh, cot, coth, csc, csch and csign on each element of a scalar, a dense real or
 * complex matrix, or a matrix whose cells hold further scalars or column vectors. Each function
 * has the same layers. An mc-prefixed kernel works on one num_val pair of real and imaginary
 * parts. A Scalar wrapper sets the result's dimension and rejects infinite parts. A Matrix
 * dispatcher sends cell-holding matrices to a Nested walker and otherwise picks a Real or Complex
 * loop by whether an imaginary array exists. Those loops walk the strided source column by column
 * into new dense arrays, and the Nested walkers call back into the dispatcher for vector cells.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// Writes cosh of a into res, which the callers pass by reference so the result can go straight
	/// into a NumVal's Data field. A purely real input takes the Math.Cosh branch and gets an exact
	/// zero imaginary part.
	/// </summary>
	internal static void mccosh(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		double rp = a.rp;
		// Real parts beyond 1e12 in magnitude are reported as overflow before any arithmetic.
		// Math.Cosh already returns infinity for real parts far below that, past about 710, and
		// the callers catch that case separately as a floating point error.
		if (Math.Abs(rp) > 1000000000000.0)
		{
			Mpl.Run.AppException.Raise("overflow", uint.MaxValue);
		}
		double ip = a.ip;
		if (ip != 0.0)
		{
			// Uses cosh(x+iy) = cosh x cos y + i sinh x sin y; a zero real part leaves cos y.
			if (rp != 0.0)
			{
				res.rp = Math.Cos(ip) * Math.Cosh(rp);
				res.ip = Math.Sin(ip) * Math.Sinh(rp);
			}
			else
			{
				res.rp = Math.Cos(ip);
				res.ip = 0.0;
			}
		}
		else
		{
			res.rp = Math.Cosh(rp);
			res.ip = 0.0;
		}
	}
	/// <summary>
	/// Builds a new NumVal and leaves a's dimension alone. The result's dimension is
	/// Mcd.Dim.identity when the input's is that same object, and otherwise comes from
	/// Mcd.Dim.Id(dim, 1u). The test compares references, so a distinct object equal to identity
	/// still goes through Id.
	/// </summary>
	internal static Mcd.NumVal CoshScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		Mcd.Dim dim = a.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		result.m_dim = resultDim;
		Module1.mccosh(ref result.Data, ref a.Data);
		// An input such as cosh(800) passes the 1e12 test in mccosh but overflows to infinity, and
		// it is reported here.
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	/// <summary>
	/// Matrices flagged HasPtrs go to CoshNested and skip the dimension step below. Otherwise a
	/// null imaginary array marks a purely real matrix for CoshReal, and anything else goes to
	/// CoshComplex.
	/// </summary>
	internal static Mcd.MatVal CoshMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CoshNested(mx);
		}
		Mcd.Dim dim = mx.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CoshReal(mx) : Module1.CoshComplex(mx));
		// The Real and Complex loops build their matrix from arrays and sizes only, so the
		// dimension is attached afterwards.
		result.m_dim = resultDim;
		return result;
	}
	/// <summary>
	/// Walks the cells column by column. A NumVal cell goes through CoshScalar, and a one-column
	/// MatVal cell goes through CoshMatrix, which recurses again if that vector itself holds cells.
	/// Any other cell, or a vector with more than one column, is reported through Raise.
	/// </summary>
	internal static Mcd.MatVal CoshNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		// The result has the same shape as the source, and its cells are filled one at a time by
		// the setter below.
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CoshScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						// If Raise returns, this stops the walk and hands back a result whose
						// later cells were never set.
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CoshMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	/// <summary>
	/// Copies each element's two parts into a num_val, applies mccosh, and writes the parts into
	/// dense column-major arrays holding rows × cols values. The imaginary output array is created
	/// only at the first nonzero imaginary result. If every result is real, for instance a column
	/// of inputs like 0+2i where mccosh returns cos 2 with an exact zero imaginary part, the
	/// returned matrix has no imaginary array.
	/// </summary>
	internal static Mcd.MatVal CoshComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		// An empty matrix skips the loop entirely. The loop has no entry test, so without this
		// guard it would read source[offset] at least once.
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			// columnEnd is the output index where the current column stops. offset indexes both
			// source arrays, starting at m_offset.
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				Module1.mccosh(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				realValues[index] = rp;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index >= columnEnd)
				{
					if (index >= count)
					{
						break;
					}
					columnEnd += rows;
					// Moves offset from the end of one column to the start of the next by skipping
					// the m_anr − rows source slots that hold no element. For rows = 2, m_anr = 4,
					// m_offset = 0 and three columns, the elements read are at 0, 1, 4, 5, 8 and
					// 9.
					offset += x.Data.m_anr - rows;
				}
			}
		}
		// count / rows gives back the column count. The arrays passed here are dense, so column c
		// starts at c × rows whatever the source's stride was.
		return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
	}
	/// <summary>
	/// Uses the same strided column walk as CoshComplex but reads only m_rarr and calls Math.Cosh
	/// directly. No num_val is built and the 1e12 overflow test is not made, so large inputs show
	/// up only as an infinite result and the floating point error.
	/// </summary>
	internal static Mcd.MatVal CoshReal(Mcd.MatVal x)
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
			while (true)
			{
				double input = source[offset];
				offset++;
				double output = Math.Cosh(input);
				if (double.IsInfinity(output))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// Computes cot(x+iy) as (sin 2x − i sinh 2y) / (cosh 2y − cos 2x), and hands the real-axis
	/// case to the double overload. The denominator comes from direct subtraction unless it is
	/// below 0.25. In that case cosh 2y and cos 2x are both near 1, subtraction would lose most
	/// digits, and the denominator is rebuilt from a power series instead.
	/// </summary>
	internal static void mccot(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		double rp = a.rp;
		// Arguments this large are spaced too widely in double precision for their sines to keep
		// many correct digits, so this limit is reported as lost significance rather than
		// overflow.
		if (Math.Abs(rp) > 1000000000000.0)
		{
			Mpl.Run.AppException.Raise("significance lost", uint.MaxValue);
		}
		double ip = a.ip;
		if (ip == 0.0)
		{
			res.rp = Module1.mccot(rp);
			res.ip = 0.0;
		}
		else
		{
			double twiceImag = ip * 2.0;
			double twiceReal = rp * 2.0;
			double denominator = Module1.cosh(twiceImag) - Math.Cos(twiceReal);
			double sine = Math.Sin(twiceReal);
			double negativeSinh = -Module1.sinh(twiceImag);
			// A value below 0.25 forces cos 2x above 0.75 and cosh 2y below 1.25, so x lies near
			// some kπ and y is small.
			if (Math.Abs(denominator) < 0.25)
			{
				double quotient = rp / Math.PI;
				// Rounds x/π half away from zero by adding or subtracting 0.5 before truncating. x
				// = 3.2 gives a quotient of 1.0186 and nearest 1, and x = −3.2 gives −1.
				long nearest = ((!(quotient >= 0.0)) ? ((long)(quotient - 0.5)) : ((long)(quotient + 0.5)));
				double fourImagSquared = ip * 4.0 * ip;
				double imagPower = fourImagSquared;
				double multiple = (double)nearest;
				// Subtracts nearest × π in three pieces that sum to π, so x − kπ keeps its low
				// digits when x is close to kπ. Because cos 2x has period π, the shift does not
				// change the denominator's value. The difference is then doubled to the angle s =
				// 2x′.
				double reduced = (rp - multiple * 3.141592651605606 - multiple * 1.9841871479187034E-09 - multiple * 1.1442377452219664E-17) * 2.0;
				// reduced now holds −s², the factor between successive cosine-side powers.
				// realPower starts at s² and imagPower at t² = 4y², where t = 2y.
				reduced = -(reduced * reduced);
				int order = 2;
				double realPower = -reduced;
				double factorial = 2.0;
				// The series is cosh t − cos s = Σ over k ≥ 1 of (t^(2k) − (−s²)^k)/(2k)!, and
				// this first term, for k = 1, is (s² + t²)/2. For x = 3.2 and y = 0.01: s ≈
				// 0.116815 and t = 0.02, so the first term is (0.013645 + 0.0004)/2 ≈ 0.0070225.
				double sum = 0.0 + (realPower + fourImagSquared) * 0.5;
				// A zero first term skips the loop, and the zero denominator is then reported
				// below.
				if (sum != 0.0)
				{
					double previous;
					do
					{
						previous = sum;
						order += 2;
						// order steps through 4, 6, 8 and so on. factorial goes from 2! to 4! =
						// 24, then 6! = 720, each time multiplying in (order − 1) × order.
						factorial = (order - 1) * order * factorial;
						imagPower = fourImagSquared * imagPower;
						realPower *= reduced;
						// Terms are added until one no longer changes the sum in double precision.
						// Both |s| and t stay below 1 on this path, so the terms shrink fast. In
						// the example the next term, (t⁴ − s⁴)/24 ≈ −7.8e-6, brings the sum to
						// about 0.0070147.
						sum = (realPower + imagPower) / factorial + sum;
					}
					while (sum != previous);
				}
				denominator = sum;
			}
			// A zero denominator means the input hit a pole, and it is reported as overflow before
			// the division.
			if (denominator == 0.0)
			{
				Mpl.Run.AppException.Raise("overflow", uint.MaxValue);
			}
			res.rp = sine / denominator;
			res.ip = negativeSinh / denominator;
		}
	}
	/// <summary>
	/// Used by the scalar kernel for zero imaginary parts and directly by CotReal for every
	/// element.
	/// </summary>
	internal static double mccot(double x)
	{
		// The same real-axis limits as the complex form: too few digits above 1e12, and an exact
		// pole (x = 0) is reported instead of dividing.
		if (Math.Abs(x) > 1000000000000.0)
		{
			Mpl.Run.AppException.Raise("significance lost", uint.MaxValue);
		}
		double sine = Math.Sin(x);
		if (sine == 0.0)
		{
			Mpl.Run.AppException.Raise("overflow", uint.MaxValue);
		}
		return Math.Cos(x) / sine;
	}
	/// <summary>
	/// Same wrapper shape as CoshScalar, built around mccot.
	/// </summary>
	internal static Mcd.NumVal CotScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		Mcd.Dim dim = a.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		result.m_dim = resultDim;
		Module1.mccot(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	/// <summary>
	/// Dispatches the same way as CoshMatrix.
	/// </summary>
	internal static Mcd.MatVal CotMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CotNested(mx);
		}
		Mcd.Dim dim = mx.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CotReal(mx) : Module1.CotComplex(mx));
		result.m_dim = resultDim;
		return result;
	}
	/// <summary>
	/// Same cell rules as CoshNested, with CotScalar and CotMatrix applied to the cells.
	/// </summary>
	internal static Mcd.MatVal CotNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CotScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CotMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	/// <summary>
	/// Same strided walk as CoshComplex, calling mccot per element. A purely real element goes
	/// through the double overload, gets an exact zero imaginary part, and so adds no imaginary
	/// array on its own.
	/// </summary>
	internal static Mcd.MatVal CotComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				Module1.mccot(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				realValues[index] = rp;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
	}
	/// <summary>
	/// Calls the double overload of mccot, so every element gets the 1e12 and exact-zero checks
	/// that CoshReal does not make.
	/// </summary>
	internal static Mcd.MatVal CotReal(Mcd.MatVal x)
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
			while (true)
			{
				double input = source[offset];
				offset++;
				double output = Module1.mccot(input);
				if (double.IsInfinity(output))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// Computes coth(x+iy). The real part is cosh x sinh x / D and the imaginary part is −sin y cos
	/// y / D, with D = sin²y cosh²x + cos²y sinh²x. A zero real part uses coth(iy) = −i cot y, a
	/// zero imaginary part uses 1/tanh x, and the origin is a singularity. Unlike mccot, no 1e12
	/// limit is applied to either part.
	/// </summary>
	internal static void mccoth(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		double rp = a.rp;
		double ip = a.ip;
		double real;
		double imag;
		if (rp != 0.0)
		{
			if (ip != 0.0)
			{
				double cosImag = Math.Cos(ip);
				double sinhReal = Module1.sinh(rp);
				double sinImag = Math.Sin(ip);
				double coshReal = Module1.cosh(rp);
				// For x = 1 and y = π/2, cos y ≈ 0, so D ≈ cosh²1 ≈ 2.381. The real part is then
				// about cosh 1 sinh 1 / cosh²1 = tanh 1 ≈ 0.7616, and the imaginary part is near
				// 0.
				double denominator = sinImag * sinImag * coshReal * coshReal + cosImag * cosImag * sinhReal * sinhReal;
				real = coshReal * sinhReal / denominator;
				imag = -(sinImag * cosImag) / denominator;
			}
			else
			{
				real = 1.0 / Module1.tanh(rp);
				imag = 0.0;
			}
		}
		else if (ip != 0.0)
		{
			real = 0.0;
			imag = -(Math.Cos(ip) / Math.Sin(ip));
		}
		else
		{
			// The return leaves res unwritten if Raise returns for a zero input.
			Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
			return;
		}
		res.rp = real;
		res.ip = imag;
	}
	/// <summary>
	/// Same wrapper shape as CoshScalar, built around mccoth.
	/// </summary>
	internal static Mcd.NumVal CothScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		Mcd.Dim dim = a.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		result.m_dim = resultDim;
		Module1.mccoth(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	internal static Mcd.MatVal CothMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CothNested(mx);
		}
		Mcd.Dim dim = mx.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CothReal(mx) : Module1.CothComplex(mx));
		result.m_dim = resultDim;
		return result;
	}
	/// <summary>
	/// Same cell rules as CoshNested, with CothScalar and CothMatrix applied to the cells.
	/// </summary>
	internal static Mcd.MatVal CothNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CothScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CothMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	/// <summary>
	/// Same strided walk and lazy imaginary array as CoshComplex, calling mccoth per element.
	/// </summary>
	internal static Mcd.MatVal CothComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				Module1.mccoth(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				realValues[index] = rp;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
	}
	/// <summary>
	/// Divides 1 by Module1.tanh for each element. No singularity test is made for a zero input
	/// here, and only an infinite quotient is caught.
	/// </summary>
	internal static Mcd.MatVal CothReal(Mcd.MatVal x)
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
			while (true)
			{
				double input = source[offset];
				offset++;
				double output = 1.0 / Module1.tanh(input);
				if (double.IsInfinity(output))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// Computes csc(x+iy) = (sin x cosh y − i cos x sinh y) / (cos²x sinh²y + sin²x cosh²y). For
	/// |y| above 706 the result is returned as 0 straight away, before the range and singularity
	/// checks. There csc shrinks like 2e^(−|y|), while the squared cosh y and sinh y in the
	/// denominator would exceed the double range.
	/// </summary>
	internal static void mccsc(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		double ip = a.ip;
		if (ip != 0.0 && Math.Abs(ip) > 706.0)
		{
			res.rp = 0.0;
			res.ip = 0.0;
			return;
		}
		double rp = a.rp;
		if (rp != 0.0 && Math.Abs(rp) > 1000000000000.0)
		{
			Mpl.Run.AppException.Raise("significance lost", uint.MaxValue);
		}
		Mcd.num_val magnitude = default(Mcd.num_val);
		// The real part of mcabs's result is tested for zero, and a zero is reported as a
		// singularity. Other poles, at nonzero multiples of π, are left to the division and to the
		// callers' infinity checks.
		Module1.mcabs(ref magnitude, ref a);
		if (magnitude.rp == 0.0)
		{
			Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
		}
		ip = a.ip;
		if (ip != 0.0)
		{
			double realPart = a.rp;
			double imagPart = ip;
			double sinReal = Math.Sin(realPart);
			double coshImag = Module1.cosh(imagPart);
			double cosReal = Math.Cos(realPart);
			double sinhImag = Module1.sinh(imagPart);
			double denominator = cosReal * cosReal * sinhImag * sinhImag + sinReal * sinReal * coshImag * coshImag;
			res.rp = coshImag * sinReal / denominator;
			res.ip = -(sinhImag * cosReal) / denominator;
		}
		else
		{
			// On the real axis the result is 1/sin x. For example, x = π/6 gives 1/0.5 = 2.
			res.rp = 1.0 / Math.Sin(a.rp);
			res.ip = 0.0;
		}
	}
	/// <summary>
	/// Same wrapper shape as CoshScalar, built around mccsc.
	/// </summary>
	internal static Mcd.NumVal CscScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		Mcd.Dim dim = a.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		result.m_dim = resultDim;
		Module1.mccsc(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	internal static Mcd.MatVal CscMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CscNested(mx);
		}
		Mcd.Dim dim = mx.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CscReal(mx) : Module1.CscComplex(mx));
		result.m_dim = resultDim;
		return result;
	}
	/// <summary>
	/// Same cell rules as CoshNested, with CscScalar and CscMatrix applied to the cells.
	/// </summary>
	internal static Mcd.MatVal CscNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CscScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CscMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	/// <summary>
	/// Same strided walk as CoshComplex, calling mccsc per element. Inputs with |y| above 706 give
	/// 0 in both parts.
	/// </summary>
	internal static Mcd.MatVal CscComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				Module1.mccsc(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				realValues[index] = rp;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
	}
	/// <summary>
	/// Unlike the other Real loops, this one repeats the kernel's input checks inline instead of
	/// calling mccsc. A magnitude above 1e12 reports lost significance and an exact zero reports a
	/// singularity. If Raise returns, break ends the walk and the remaining entries of values stay
	/// 0.
	/// </summary>
	internal static Mcd.MatVal CscReal(Mcd.MatVal x)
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
			while (true)
			{
				double input = source[offset];
				offset++;
				if (Math.Abs(input) > 1000000000000.0)
				{
					Mpl.Run.AppException.Raise("significance lost", uint.MaxValue);
					break;
				}
				if (input == 0.0)
				{
					Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
					break;
				}
				double output = 1.0 / Math.Sin(input);
				if (double.IsInfinity(output))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// Computes csch(x+iy) = (sinh x cos y − i cosh x sin y) / (sin²y cosh²x + cos²y sinh²x). It
	/// applies a cutoff to zero when |x| &gt; 706, the same limit mccsc applies to y, and has
	/// separate branches for the real and imaginary axes.
	/// </summary>
	internal static void mccsch(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		double rp = a.rp;
		double ip = a.ip;
		double real;
		double imag;
		// The cutoff is tested before any singularity check, so a large x with any y gives 0.
		if (rp > 706.0 || rp < -706.0)
		{
			real = 0.0;
			imag = 0.0;
		}
		else if (ip == 0.0)
		{
			if (rp == 0.0)
			{
				Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
			}
			real = 1.0 / Module1.sinh(rp);
			imag = 0.0;
		}
		else if (rp == 0.0)
		{
			double sinImag = Math.Sin(ip);
			if (sinImag == 0.0)
			{
				Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
			}
			real = 0.0;
			// csch(iy) = 1/(i sin y) = −i / sin y. For y = π/2 this gives −i.
			imag = -1.0 / sinImag;
		}
		else
		{
			double cosImag = Math.Cos(ip);
			double sinhReal = Module1.sinh(rp);
			double sinImag = Math.Sin(ip);
			double coshReal = Module1.cosh(rp);
			double denominator = sinImag * sinImag * coshReal * coshReal + cosImag * cosImag * sinhReal * sinhReal;
			real = cosImag * sinhReal / denominator;
			imag = -(coshReal * sinImag) / denominator;
		}
		res.rp = real;
		res.ip = imag;
	}
	/// <summary>
	/// Real-only form used by CschReal. It has the zero test of the complex kernel but not its 706
	/// cutoff.
	/// </summary>
	internal static double mccsch(double y)
	{
		if (y == 0.0)
		{
			Mpl.Run.AppException.Raise("singularity", uint.MaxValue);
		}
		return 1.0 / Module1.sinh(y);
	}
	/// <summary>
	/// Same wrapper shape as CoshScalar, built around mccsch.
	/// </summary>
	internal static Mcd.NumVal CschScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		Mcd.Dim dim = a.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		result.m_dim = resultDim;
		Module1.mccsch(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	internal static Mcd.MatVal CschMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CschNested(mx);
		}
		Mcd.Dim dim = mx.m_dim;
		Mcd.Dim resultDim = (((object)dim != (object)Mcd.Dim.identity) ? Mcd.Dim.Id(dim, 1u) : dim);
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CschReal(mx) : Module1.CschComplex(mx));
		result.m_dim = resultDim;
		return result;
	}
	/// <summary>
	/// Same cell rules as CoshNested, with CschScalar and CschMatrix applied to the cells.
	/// </summary>
	internal static Mcd.MatVal CschNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CschScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CschMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	/// <summary>
	/// Same strided walk and lazy imaginary array as CoshComplex, calling mccsch per element.
	/// </summary>
	internal static Mcd.MatVal CschComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				Module1.mccsch(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				realValues[index] = rp;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(realValues, imagValues, rows, count / rows);
	}
	/// <summary>
	/// Calls the double overload of mccsch for each element, so a zero element is reported as a
	/// singularity.
	/// </summary>
	internal static Mcd.MatVal CschReal(Mcd.MatVal x)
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
			while (true)
			{
				double input = source[offset];
				offset++;
				double output = Module1.mccsch(input);
				if (double.IsInfinity(output))
				{
					Mpl.Run.AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// Returns a real sign for a complex value. It takes the sign of the real part, or of the
	/// imaginary part when the real part is zero, and gives 0 only for 0. Examples: (−5, 7) gives
	/// −1, (0, 3) gives 1 and (0, −2) gives −1. Negative zero compares equal to 0.0, so it counts
	/// as zero here.
	/// </summary>
	internal static void mccsign(ref Mcd.num_val res, ref Mcd.num_val a)
	{
		// The imaginary part is cleared first, so every branch returns a real value.
		res.ip = 0.0;
		double rp = a.rp;
		if (rp == 0.0 && a.ip == 0.0)
		{
			res.rp = 0.0;
		}
		else if (rp > 0.0 || (rp == 0.0 && a.ip > 0.0))
		{
			res.rp = 1.0;
		}
		else
		{
			res.rp = -1.0;
		}
	}
	/// <summary>
	/// Unlike the other wrappers, this one does not carry the input's dimension over, so the result
	/// is always dimensionless.
	/// </summary>
	internal static Mcd.NumVal CsignScalar(Mcd.NumVal a)
	{
		Mcd.NumVal result = new Mcd.NumVal();
		result.m_dim = Mcd.Dim.identity;
		Module1.mccsign(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			Mpl.Run.AppException.Raise("floating point error");
		}
		return result;
	}
	/// <summary>
	/// Same dispatch as CoshMatrix, except that any non-nested result gets Mcd.Dim.identity as its
	/// dimension.
	/// </summary>
	internal static Mcd.MatVal CsignMatrix(Mcd.MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return Module1.CsignNested(mx);
		}
		Mcd.MatVal result = ((mx.m_iarr == null) ? Module1.CsignReal(mx) : Module1.CsignComplex(mx));
		result.m_dim = Mcd.Dim.identity;
		return result;
	}
	/// <summary>
	/// Same cell rules as CoshNested, with CsignScalar and CsignMatrix applied to the cells.
	/// </summary>
	internal static Mcd.MatVal CsignNested(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		Mcd.MatVal result = new Mcd.MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				Mcd.NumVal scalar = element as Mcd.NumVal;
				if ((object)scalar != null)
				{
					value = Module1.CsignScalar(scalar);
				}
				else
				{
					Mcd.MatVal vector = element as Mcd.MatVal;
					if ((object)vector == null)
					{
						Mpl.Run.AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						Mpl.Run.AppException.Raise("must be vector", 1u);
						return result;
					}
					value = Module1.CsignMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}
	internal static Mcd.MatVal CsignComplex(Mcd.MatVal x)
	{
		int rows = x.Data.m_rows;
		int count = x.Data.m_cols * rows;
		double[] values = new double[count];
		if (count != 0)
		{
			double[] sourceReal = x.m_rarr;
			double[] sourceImag = x.m_iarr;
			int index = 0;
			int columnEnd = rows;
			int offset = x.m_offset;
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				// The sign is always real and finite, so no imaginary array and no infinity test.
				Module1.mccsign(ref output, ref input);
				values[index] = output.rp;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
	/// <summary>
	/// input.ip keeps its default 0 for every element, so mccsign sees a real number and the result
	/// follows the sign of the real part alone.
	/// </summary>
	internal static Mcd.MatVal CsignReal(Mcd.MatVal x)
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
			Mcd.num_val output = default(Mcd.num_val);
			Mcd.num_val input = default(Mcd.num_val);
			while (true)
			{
				input.rp = source[offset];
				offset++;
				Module1.mccsign(ref output, ref input);
				values[index] = output.rp;
				index++;
				if (index >= columnEnd)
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
		return new Mcd.MatVal(values, null, rows, count / rows);
	}
}
