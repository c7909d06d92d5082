/*
 * Computes elementwise absolute value, arccosine, inverse hyperbolic cosine and arccotangent for
 * NumVal scalars and MatVal matrices, and declares imports from the C runtime and KERNEL32. Each
 * Scalar method sets the result's m_dim from the argument's, calls a num_val kernel, and raises
 * "floating point error" when either part is infinite. Each Matrix method sends a matrix with
 * HasPtrs to a Nested method, which applies the Scalar or Matrix method cell by cell. Otherwise it
 * picks a Real or Complex method by whether m_iarr is null. Those methods walk a strided
 * column-major source into a dense result, and arccosine and arccotangent are built from mcasin
 * and mcatan as pi/2 minus the result with the imaginary part negated.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using Mpl.Run;
using Mcd;

internal partial class Module1
{
	/// <summary>
	/// These static fields are marked FixedAddressValueType, so each value-type field keeps one
	/// address for its lifetime and that address can be taken and held. None of the methods here
	/// reads or writes them.
	/// </summary>
	[FixedAddressValueType]
	internal static e.Progress.State progressState1;

	[FixedAddressValueType]
	internal static bool progressFlag;

	[FixedAddressValueType]
	internal static e.Progress.State progressState2;

	[FixedAddressValueType]
	internal static e.Progress.State progressState3;

	[FixedAddressValueType]
	internal static int progressCount1;

	[FixedAddressValueType]
	internal static int progressCount2;

	[FixedAddressValueType]
	internal static e.Progress.State progressState4;

	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// These are pointers to entries that are themselves pointers to parameterless unmanaged
	/// functions. With __exit_list_size_app_domain they describe a list of such entries.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	[FixedAddressValueType]
	internal static int nativeInitState;

	[FixedAddressValueType]
	internal static unsafe void* nativeInitPointer;

	/// <summary>
	/// KERNEL32 DecodePointer reverses EncodePointer and returns the original pointer.
	/// SuppressUnmanagedCodeSecurity skips the stack walk for unmanaged-code permission on each
	/// call.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern unsafe void* DecodePointer(void* Ptr);

	/// <summary>
	/// The C runtime's _encoded_null returns the encoded form of a null pointer, so it can be
	/// compared with values produced by EncodePointer.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* _encoded_null();

	/// <summary>
	/// KERNEL32 EncodePointer returns an encoded form of Ptr that only DecodePointer in the same
	/// process turns back into Ptr.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* EncodePointer(void* Ptr);

    // The native entry point is not named in this build, so calling it fails as an unresolved import.
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void NativeBufferCall(sbyte* p0, ulong p1) => throw new EntryPointNotFoundException();

    /// <summary>
    /// This and the following math imports bind the C runtime functions with Cdecl. SetLastError
    /// makes the marshaller capture the Win32 last error after each call.
    /// </summary>
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sinh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double sinh(double p0);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cosh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double cosh(double p0);

    /// <summary>
    /// ldexp returns p0 times 2 to the power p1, so ldexp(3.0, 2) is 12.0.
    /// </summary>
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ldexp", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double ldexp(double p0, int p1);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "tanh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double tanh(double p0);

    /// <summary>
    /// modf returns the fractional part and stores the integer part through p1, both with p0's
    /// sign. So 2.75 returns 0.75 and stores 2.0, and -2.75 returns -0.75 and stores -2.0.
    /// </summary>
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "modf", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double modf(double p0, double* p1);

    // As NativeBufferCall: its native entry point is not named in this build.
    [SuppressUnmanagedCodeSecurity]
    internal static double NativeDoubleFromInt(int p0) => throw new EntryPointNotFoundException();

    /// <summary>
    /// _isnan returns nonzero when p0 is NaN and zero otherwise.
    /// </summary>
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_isnan", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _isnan(double p0);

    /// <summary>
    /// No EntryPoint is given, so the method name itself is the symbol looked up in the DLL.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, PreserveSig = true)]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_amsg_exit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    /// <summary>
    /// __security_init_cookie sets up the C runtime's stack buffer-overrun check cookie.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, PreserveSig = true)]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Sleep suspends the calling thread for p0 milliseconds.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// _cexit runs the C runtime's exit-time cleanup without ending the process.
    /// </summary>
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__FrameUnwindFilter", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);


	/// <summary>
	/// Complex modulus with scaling. The smaller magnitude is divided by the larger, so the squared
	/// ratio is at most 1 and never overflows even when the parts themselves would. The result is
	/// written as a real number in r.
	/// </summary>
	internal static void mcabs(ref num_val r, ref num_val a)
	{
		double absImag;
		// The modulus is always real, so the imaginary part of the result is cleared before any
		// branch.
		r.ip = 0.0;
		double ip = a.ip;
		// These shortcuts on an axis return |x| directly, without a square root, so a real input
		// gives exactly |rp|.
		if (ip == 0.0)
		{
			r.rp = Math.Abs(a.rp);
			return;
		}
		double rp = a.rp;
		if (rp == 0.0)
		{
			r.rp = Math.Abs(ip);
			return;
		}
		double realOverImag;
		double absReal = Math.Abs(rp);
		absImag = Math.Abs(ip);
		// The larger of the two magnitudes is factored out. Example: 3+4i takes the else branch
		// with realOverImag = 0.75. That gives sqrt(1.5625) = 1.25, times 4 = 5.
		if (absReal > absImag)
		{
			double imagOverReal = ip / rp;
			r.rp = Math.Sqrt(1.0 + imagOverReal * imagOverReal) * absReal;
		}
		else
		{
			realOverImag = rp / ip;
			r.rp = Math.Sqrt(1.0 + realOverImag * realOverImag) * absImag;
		}
	}

	/// <summary>
	/// Scalar absolute value. The result is real. It can still overflow when the true modulus
	/// exceeds double range: 1.5E+308 + 1.5E+308i gives about 2.12E+308, which becomes infinity and
	/// is raised.
	/// </summary>
	internal static NumVal AbsScalar(NumVal a)
	{
		NumVal result = new NumVal();
		Dim dim = a.m_dim;
		Dim resultDim;
		// The unit is compared by reference. The Dim.identity instance is reused, and any other
		// unit is passed through Dim.Id(dim, 1u).
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		result.m_dim = resultDim;
		mcabs(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			// An infinite part in the result is reported here. A NaN part is not, since IsInfinity
			// is false for NaN.
			AppException.Raise("floating point error");
		}
		return result;
	}

	/// <summary>
	/// Matrix absolute value. With HasPtrs, the cells hold objects and go to AbsNested, which sets
	/// no m_dim of its own. Otherwise the Real or Complex kernel builds a new MatVal, and the unit
	/// is set on it afterwards.
	/// </summary>
	internal static MatVal AbsMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AbsNested(mx);
		}
		MatVal result;
		Dim dim = mx.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			result = AbsReal(mx);
		}
		else
		{
			result = AbsComplex(mx);
		}
		result.m_dim = resultDim;
		return result;
	}

	/// <summary>
	/// Applies absolute value cell by cell, column by column, to a matrix of objects. Each cell
	/// must be a NumVal or a single-column MatVal. Any other cell is raised against argument 1, and
	/// the partly filled result is returned.
	/// </summary>
	internal static MatVal AbsNested(MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		MatVal result = new MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				NumVal scalar = element as NumVal;
				if ((object)scalar != null)
				{
					value = AbsScalar(scalar);
				}
				else
				{
					MatVal vector = element as MatVal;
					if ((object)vector == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					// Only column vectors are accepted, so a 1 by 3 row vector is refused here.
					if (vector.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					value = AbsMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}

	/// <summary>
	/// mcabs always gives a zero imaginary part. So imagValues is never allocated, and the result
	/// holds only real values even for complex input.
	/// </summary>
	internal static MatVal AbsComplex(MatVal x)
	{
		int rows = x.Data.m_rows;
		// count is the element count. An empty matrix skips the loop and yields empty arrays of
		// the same shape. Note that count / rows would divide by zero if m_rows were 0.
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		double[] realValues = new double[count];
		// Elements are read column by column starting at m_offset. After each column, offset
		// jumps by m_anr - rows to reach the next column's start. Example: with m_rows = 2 and
		// m_anr = 5, the columns start at offsets 0, 5 and 10.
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
				offset++;
				mcabs(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					AppException.Raise("floating point error");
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
				// index counts elements written and columnEnd is where the current column ends.
				// Leaving a column either finishes, when index reaches count, or moves to the next
				// column.
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(realValues, imagValues, rows, count / rows);
	}

	/// <summary>
	/// Real absolute value with the same strided column walk as AbsComplex. Math.Abs maps -0.0 to
	/// 0.0 and leaves NaN as NaN. Only an infinite input trips the error check.
	/// </summary>
	internal static MatVal AbsReal(MatVal x)
	{
		int offset;
		int rows = x.Data.m_rows;
		int index;
		int count = x.Data.m_cols * rows;
		int columnEnd;
		double output;
		double[] values = new double[count];
		if (count != 0)
		{
			double[] source = x.m_rarr;
			index = 0;
			columnEnd = rows;
			offset = x.m_offset;
			while (true)
			{
				double input = source[offset];
				offset++;
				output = Math.Abs(input);
				if (double.IsInfinity(output))
				{
					AppException.Raise("floating point error");
				}
				values[index] = output;
				index++;
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(values, null, rows, count / rows);
	}

	/// <summary>
	/// Complex arccosine from acos z = pi/2 - asin z. Example: asin(2) = pi/2 + 1.317i, so acos(2)
	/// = 0 - 1.317i. For 0.5 the result is the real pi/3.
	/// </summary>
	internal static void mcacos(ref num_val r, ref num_val a)
	{
		mcasin(ref r, ref a);
		r.rp = Math.PI / 2 - r.rp;
		r.ip = -r.ip;
	}

	/// <summary>
	/// Same computation as mcacos. AcosComplex and AcosReal call this one.
	/// </summary>
	internal static void AcosValue(ref num_val r, ref num_val a)
	{
		mcasin(ref r, ref a);
		r.rp = Math.PI / 2 - r.rp;
		r.ip = -r.ip;
	}

	/// <summary>
	/// Scalar arccosine. It applies the pi/2 - asin transform inline and then checks the result for
	/// infinity, as AbsScalar does.
	/// </summary>
	internal static NumVal AcosScalar(NumVal a)
	{
		NumVal result = new NumVal();
		Dim dim = a.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		result.m_dim = resultDim;
		mcasin(ref result.Data, ref a.Data);
		result.Data.rp = Math.PI / 2 - result.Data.rp;
		result.Data.ip = -result.Data.ip;
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return result;
	}

	/// <summary>
	/// Dispatch as in AbsMatrix. A real matrix still goes to AcosReal, which may return complex
	/// values.
	/// </summary>
	internal static MatVal AcosMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcosNested(mx);
		}
		MatVal result;
		Dim dim = mx.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			result = AcosReal(mx);
		}
		else
		{
			result = AcosComplex(mx);
		}
		result.m_dim = resultDim;
		return result;
	}

	/// <summary>
	/// Cell-by-cell arccosine with the same cell rules and early return as AbsNested.
	/// </summary>
	internal static MatVal AcosNested(MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		MatVal result = new MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				NumVal scalar = element as NumVal;
				if ((object)scalar != null)
				{
					value = AcosScalar(scalar);
				}
				else
				{
					MatVal vector = element as MatVal;
					if ((object)vector == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					value = AcosMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}

	/// <summary>
	/// Complex arccosine over the strided source. The imaginary array is created at the first
	/// nonzero imaginary result. Earlier positions keep the zeros a new double array starts with.
	/// </summary>
	internal static MatVal AcosComplex(MatVal x)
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
			num_val input = default(num_val);
			num_val output = default(num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				AcosValue(ref output, ref input);
				if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
				{
					AppException.Raise("floating point error");
				}
				realValues[index] = output.rp;
				double ip = output.ip;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(realValues, imagValues, rows, count / rows);
	}

	/// <summary>
	/// Real input outside [-1, 1] gives a complex arccosine, so this method also allocates
	/// imagValues on demand. Example: the column [0.5; 2] gives real parts [pi/3, 0] and, from the
	/// second element on, imaginary parts [0, -1.317].
	/// </summary>
	internal static MatVal AcosReal(MatVal x)
	{
		int offset;
		int rows = x.Data.m_rows;
		int index;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		int columnEnd;
		double ip;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] source = x.m_rarr;
			index = 0;
			columnEnd = rows;
			offset = x.m_offset;
			num_val input = default(num_val);
			num_val output = default(num_val);
			// The input's imaginary part is set once before the loop. Each step only replaces rp.
			input.ip = 0.0;
			while (true)
			{
				input.rp = source[offset];
				offset++;
				AcosValue(ref output, ref input);
				if (double.IsInfinity(output.ip) || double.IsInfinity(output.rp))
				{
					AppException.Raise("floating point error");
				}
				realValues[index] = output.rp;
				ip = output.ip;
				if (ip != 0.0)
				{
					if (imagValues == null)
					{
						imagValues = new double[count];
					}
					imagValues[index] = ip;
				}
				index++;
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(realValues, imagValues, rows, count / rows);
	}

	/// <summary>
	/// Complex inverse hyperbolic cosine with the real part kept non-negative. The constant added
	/// in the large-magnitude branches is ln 2, used where sqrt(x^2 - 1) is close to |x|. Values
	/// beyond 1E+153 take those branches so no square is formed that would overflow.
	/// </summary>
	internal static void mcacosh(ref num_val res, ref num_val a)
	{
		double imagPart;
		double rp = a.rp;
		double ip = a.ip;
		double realPart;
		if (ip == 0.0)
		{
			// On the real axis below -1 the result is ln(|x| + sqrt(x^2 - 1)) + pi i, with -rp
			// standing for |x|. Example: -2 gives ln(3.732) = 1.317, so the result is 1.317 + pi
			// i.
			if (rp < -1.0)
			{
				realPart = ((!(rp > -1E+153)) ? (Math.Log(0.0 - rp) + 0.6931471805599453) : Math.Log(Math.Sqrt(rp * rp - 1.0) - rp));
				imagPart = Math.PI;
			}
			else if (rp >= -1.0 && rp < 1.0)
			{
				realPart = 0.0;
				// For x in [-1, 1) the result is purely imaginary. Since 1 - rp > 0 here, SignOf
				// gives 1 and the imaginary part is acos(rp). So 0 gives pi/2 i and -1 gives pi i.
				imagPart = SignOf(1.0 - rp, 0.0) * Math.Acos(rp);
			}
			else
			{
				// For x at or above 1 the result is real. 1 gives ln(1) = 0, and 2 gives 1.317.
				realPart = ((!(rp < 1E+153)) ? (Math.Log(rp) + 0.6931471805599453) : Math.Log(Math.Sqrt(rp * rp - 1.0) + rp));
				imagPart = 0.0;
			}
		}
		else
		{
			double distPlus;
			double distMinus;
			double negImag;
			double halfPlus;
			double halfMinus;
			if (rp == 0.0)
			{
				// Very large imaginary inputs on the imaginary axis use ln|y| + ln 2 for the real
				// part. The imaginary part is pi/2 carrying y's sign.
				if (ip > 1E+153)
				{
					realPart = Math.Log(ip) + 0.6931471805599453;
					imagPart = Math.PI / 2;
				}
				else if (ip < -1E+153)
				{
					negImag = 0.0 - ip;
					realPart = Math.Log(negImag) + 0.6931471805599453;
					imagPart = -Math.PI / 2;
				}
				else
				{
					double imagHypot = Math.Sqrt(ip * ip + 1.0);
					negImag = 0.0 - ip;
					double imagSign;
					// ip is nonzero here, so imagSign is simply the sign of ip.
					imagSign = SignOf(ip, 1.0);
					// imagHypot is sqrt(y^2 + 1), so ln(sqrt(imagHypot^2 - 1) + imagHypot) is
					// asinh(|y|) written through the acosh formula. The sign product makes the real
					// part non-negative for y != 0. For y = 1: imagHypot ≈ 1.414 and the real part
					// is ln(1 + 1.414) ≈ 0.881.
					realPart = -(Math.Log(Math.Sqrt(imagHypot * imagHypot - 1.0) + imagHypot) * (SignOf(negImag, 0.0) * imagSign));
					imagPart = imagSign * (Math.PI / 2);
				}
			}
			else
			{
				double absReal = Math.Abs(rp);
				if (!(absReal > 1E+153) && !(Math.Abs(ip) > 1E+153))
				{
					// distPlus and distMinus are the distances from (rp, ip) to -1 and to +1. Half
					// their sum, halfSum, is at least 1 in exact arithmetic and gives the real part
					// as acosh(halfSum). Half their difference, halfDiff, gives the imaginary part
					// as acos(halfDiff).
					double shiftedReal = rp + 1.0;
					double imagSquared = ip * ip;
					distPlus = Math.Sqrt(shiftedReal * shiftedReal + imagSquared);
					shiftedReal = rp - 1.0;
					distMinus = Math.Sqrt(shiftedReal * shiftedReal + imagSquared);
					halfMinus = distMinus * 0.5;
					halfPlus = distPlus * 0.5;
					double halfSum = halfPlus + halfMinus;
					// In exact arithmetic halfSum is at least 1. Rounding can push it just below
					// 1, which would give the square root a negative argument and return NaN, so
					// it is raised to 1.
					if (halfSum < 1.0)
					{
						halfSum = 1.0;
					}
					negImag = 0.0 - ip;
					// ip is nonzero here, so the two SignOf factors are opposite and their product
					// is -1, which makes the real part positive. Example 1 + i: distPlus = 2.236
					// and distMinus = 1, so halfSum = 1.618 and the real part is ln(2.890) =
					// 1.061.
					realPart = -(Math.Log(Math.Sqrt(halfSum * halfSum - 1.0) + halfSum) * (SignOf(ip, 1.0 - rp) * SignOf(negImag, rp)));
				}
				else
				{
					double absImag = Math.Abs(ip);
					double plusRatio;
					double minusRatio;
					// For huge operands each distance is rescaled by the larger of |rp| and |ip|,
					// so no intermediate square overflows. Example: rp = 1E+200, ip = 1 gives
					// distPlus ≈ distMinus ≈ 1E+200, and the real part becomes ln(1E+200) + ln 2.
					if (absReal > absImag)
					{
						plusRatio = (rp + 1.0) / rp;
						double imagOverReal = ip / rp;
						minusRatio = (rp - 1.0) / rp;
						double imagOverRealSquared = imagOverReal * imagOverReal;
						distPlus = Math.Sqrt(plusRatio * plusRatio + imagOverRealSquared) * absReal;
						distMinus = Math.Sqrt(minusRatio * minusRatio + imagOverRealSquared) * absReal;
					}
					else
					{
						plusRatio = (rp + 1.0) / ip;
						minusRatio = (rp - 1.0) / ip;
						distPlus = Math.Sqrt(plusRatio * plusRatio + 1.0) * absImag;
						distMinus = Math.Sqrt(minusRatio * minusRatio + 1.0) * absImag;
					}
					// With ip nonzero, negImagSign is the opposite of ipSign. The product is -1,
					// and the real part is ln(distPlus + distMinus), the large-argument form of
					// acosh(halfSum).
					double ipSign = ((ip >= 0.0) ? 1 : (-1));
					negImag = 0.0 - ip;
					int negImagSign;
					if (negImag == 0.0)
					{
						negImagSign = ((rp >= 0.0) ? 1 : (-1));
					}
					else
					{
						negImagSign = ((negImag >= 0.0) ? 1 : (-1));
					}
					halfMinus = distMinus * 0.5;
					halfPlus = distPlus * 0.5;
					realPart = -((Math.Log(halfPlus + halfMinus) + 0.6931471805599453) * (negImagSign * ipSign));
				}
				// For 1 + i, halfDiff = (2.236 - 1) / 2 = 0.618, and acos gives 0.905. Together
				// with the real part this gives acosh(1 + i) = 1.061 + 0.905i.
				double halfDiff = halfPlus - halfMinus;
				// When the two distances are equal or very close, the difference halfPlus -
				// halfMinus loses everything to cancellation. It is then recomputed as
				// 2*rp/(distPlus + distMinus), which is algebraically the same value.
				if (halfDiff == 0.0)
				{
					halfDiff = rp * 2.0 / (distMinus + distPlus);
				}
				// Rounding can leave halfDiff slightly outside [-1, 1], where Math.Acos returns
				// NaN. So it is clamped first.
				if (halfDiff > 1.0)
				{
					halfDiff = 1.0;
				}
				else if (halfDiff < -1.0)
				{
					halfDiff = -1.0;
				}
				// acos lies in [0, pi], and multiplying by ip's sign puts the imaginary part in
				// [-pi, pi] with the same sign as ip.
				double imagSign = ((ip >= 0.0) ? 1 : (-1));
				imagPart = Math.Acos(halfDiff) * imagSign;
			}
		}
		// All of a's fields were copied to locals at the start. So the same num_val passed as both
		// res and a still gives the correct result.
		res.rp = realPart;
		res.ip = imagPart;
	}

	/// <summary>
	/// Scalar inverse hyperbolic cosine, with the unit and infinity handling of AbsScalar.
	/// </summary>
	internal static NumVal AcoshScalar(NumVal a)
	{
		NumVal result = new NumVal();
		Dim dim = a.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		result.m_dim = resultDim;
		mcacosh(ref result.Data, ref a.Data);
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return result;
	}

	/// <summary>
	/// Dispatch as in AbsMatrix, into AcoshNested, AcoshReal or AcoshComplex.
	/// </summary>
	internal static MatVal AcoshMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcoshNested(mx);
		}
		MatVal result;
		Dim dim = mx.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			result = AcoshReal(mx);
		}
		else
		{
			result = AcoshComplex(mx);
		}
		result.m_dim = resultDim;
		return result;
	}

	/// <summary>
	/// Cell-by-cell acosh with the same cell rules and early return as AbsNested.
	/// </summary>
	internal static MatVal AcoshNested(MatVal x)
	{
		int rows = x.Data.m_rows;
		int cols = x.Data.m_cols;
		MatVal result = new MatVal(rows, cols);
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				object element = x.get___nd4735e3a265e16eee03f5971(row, col);
				object value;
				NumVal scalar = element as NumVal;
				if ((object)scalar != null)
				{
					value = AcoshScalar(scalar);
				}
				else
				{
					MatVal vector = element as MatVal;
					if ((object)vector == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					if (vector.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return result;
					}
					value = AcoshMatrix(vector);
				}
				result.set___nd4735e3a265e16eee03f5971(row, col, value);
			}
		}
		return result;
	}

	/// <summary>
	/// Complex acosh over the strided source, with imagValues created at the first nonzero
	/// imaginary result.
	/// </summary>
	internal static MatVal AcoshComplex(MatVal x)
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
			num_val input = default(num_val);
			num_val output = default(num_val);
			while (true)
			{
				input.rp = sourceReal[offset];
				input.ip = sourceImag[offset];
				offset++;
				mcacosh(ref output, ref input);
				double ip = output.ip;
				double rp = output.rp;
				if (double.IsInfinity(ip) || double.IsInfinity(rp))
				{
					AppException.Raise("floating point error");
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
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(realValues, imagValues, rows, count / rows);
	}

	/// <summary>
	/// Real input below 1 yields complex values, so imagValues can appear here too. Example: the
	/// column [2; 0] gives real parts [1.317, 0] and, created at the second element, imaginary
	/// parts [0, pi/2].
	/// </summary>
	internal static MatVal AcoshReal(MatVal x)
	{
		int offset;
		int rows = x.Data.m_rows;
		int index;
		int count = x.Data.m_cols * rows;
		double[] imagValues = null;
		int columnEnd;
		double ip;
		double[] realValues = new double[count];
		if (count != 0)
		{
			double[] source = x.m_rarr;
			index = 0;
			columnEnd = rows;
			offset = x.m_offset;
			num_val input = default(num_val);
			num_val output = default(num_val);
			input.ip = 0.0;
			while (true)
			{
				input.rp = source[offset];
				offset++;
				mcacosh(ref output, ref input);
				double rp = output.rp;
				ip = output.ip;
				if (double.IsInfinity(rp) || double.IsInfinity(ip))
				{
					AppException.Raise("floating point error");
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
				if (index < columnEnd)
				{
					continue;
				}
				if (index >= count)
				{
					break;
				}
				columnEnd += rows;
				offset += x.Data.m_anr - rows;
			}
		}
		return new MatVal(realValues, imagValues, rows, count / rows);
	}

	/// <summary>
	/// Returns +1 or -1 from a's sign, and from b's sign only when a compares equal to zero. So
	/// -0.0 as a defers to b, and b = -0.0 gives +1. NaN as a gives -1, and NaN as b with a zero
	/// also gives -1.
	/// </summary>
	internal static double SignOf(double a, double b)
	{
		if (a != 0.0)
		{
			if (a >= 0.0)
			{
				return 1.0;
			}
			return -1.0;
		}
		if (!(b >= 0.0))
		{
			return -1.0;
		}
		return 1.0;
	}

	/// <summary>
	/// Complex arccotangent as pi/2 - atan z. For real input the result lies in (0, pi): 1 gives
	/// pi/4, 0 gives pi/2, and -1 gives 3pi/4.
	/// </summary>
	internal static void AcotValue(ref num_val r, ref num_val a)
	{
		mcatan(ref r, ref a);
		r.rp = Math.PI / 2 - r.rp;
		r.ip = -r.ip;
	}

	/// <summary>
	/// At the poles +i and -i, mcatan's imaginary part is infinite, so the negated copy is infinite
	/// too and the error is raised.
	/// </summary>
	internal static NumVal AcotScalar(NumVal a)
	{
		NumVal result = new NumVal();
		Dim dim = a.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		result.m_dim = resultDim;
		mcatan(ref result.Data, ref a.Data);
		result.Data.rp = Math.PI / 2 - result.Data.rp;
		result.Data.ip = -result.Data.ip;
		if (double.IsInfinity(result.Data.ip) || double.IsInfinity(result.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return result;
	}

	/// <summary>
	/// Dispatch as in AbsMatrix, into the Acot nested, real and complex paths.
	/// </summary>
	internal static MatVal AcotMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcotNested(mx);
		}
		MatVal result;
		Dim dim = mx.m_dim;
		Dim resultDim;
		if ((object)dim == (object)Dim.identity)
		{
			resultDim = dim;
		}
		else
		{
			resultDim = Dim.Id(dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			result = AcotReal(mx);
		}
		else
		{
			result = AcotComplex(mx);
		}
		result.m_dim = resultDim;
		return result;
	}

	/// <summary>
	/// Reads an integer argument: the value of a real scalar that is a whole number. Anything else,
	/// a matrix, a complex or a fractional value, raises against argument arg.
	/// </summary>
	internal static double IntegerArgument(object v, uint arg)
	{
		NumVal scalar = v as NumVal;
		// NaN fails the Floor comparison because NaN never equals itself. Infinity passes, since
		// Math.Floor returns it unchanged.
		if ((object)scalar == null || scalar.Data.ip != 0.0 || Math.Floor(scalar.Data.rp) != scalar.Data.rp)
		{
			AppException.Raise("must be integer", arg);
		}
		return scalar.Data.rp;
	}

	/// <summary>
	/// Complex arcsine, principal branch. A real argument in [-1, 1] gives a real result; a real
	/// argument beyond it takes the upper side of the cut, so asin(2) = pi/2 + 1.317i.
	/// </summary>
	internal static void mcasin(ref num_val r, ref num_val a)
	{
		// Real inputs in [-1, 1] use Math.Asin, so the imaginary part is exactly 0.0. Everything
		// else goes through System.Numerics.Complex.Asin.
		if (a.ip == 0.0 && Math.Abs(a.rp) <= 1.0)
		{
			r.rp = Math.Asin(a.rp);
			r.ip = 0.0;
			return;
		}
		System.Numerics.Complex asin = System.Numerics.Complex.Asin(new System.Numerics.Complex(a.rp, a.ip));
		r.rp = asin.Real;
		r.ip = asin.Imaginary;
	}

	/// <summary>
	/// Complex arctangent, principal branch. A real argument gives a real result; at the poles +i
	/// and -i the imaginary part is infinite.
	/// </summary>
	internal static void mcatan(ref num_val r, ref num_val a)
	{
		// On the real axis Math.Atan gives a real result in (-pi/2, pi/2). Off it,
		// System.Numerics.Complex.Atan handles the general case.
		if (a.ip == 0.0)
		{
			r.rp = Math.Atan(a.rp);
			r.ip = 0.0;
			return;
		}
		System.Numerics.Complex atan = System.Numerics.Complex.Atan(new System.Numerics.Complex(a.rp, a.ip));
		r.rp = atan.Real;
		r.ip = atan.Imaginary;
	}
}
