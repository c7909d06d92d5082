using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using Mpl.Run;
using Mcd;

internal partial class Module1
{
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

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	[FixedAddressValueType]
	internal static int nativeInitState;

	[FixedAddressValueType]
	internal static unsafe void* nativeInitPointer;

	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern unsafe void* DecodePointer(void* Ptr);

	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* _encoded_null();

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* EncodePointer(void* Ptr);

    // The native entry point is not named in this build, so calling it fails as an unresolved import.
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void NativeBufferCall(sbyte* p0, ulong p1) => throw new EntryPointNotFoundException();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sinh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double sinh(double p0);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cosh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double cosh(double p0);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ldexp", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double ldexp(double p0, int p1);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "tanh", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double tanh(double p0);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "modf", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double modf(double p0, double* p1);

    // As NativeBufferCall: its native entry point is not named in this build.
    [SuppressUnmanagedCodeSecurity]
    internal static double NativeDoubleFromInt(int p0) => throw new EntryPointNotFoundException();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_isnan", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _isnan(double p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, PreserveSig = true)]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_amsg_exit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, PreserveSig = true)]
    internal static extern void __security_init_cookie();

    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__FrameUnwindFilter", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);


	/// <summary>
	/// Modulus of a complex value. The larger component is factored out, so |z| = max * sqrt(1 +
	/// (min/max)^2), and no square overflows for components near double.MaxValue. Example: 3 + 4i
	/// gives 4 * sqrt(1 + 0.5625) = 5.
	/// </summary>
	internal static void mcabs(ref num_val r, ref num_val a)
	{
		double num6;
		// The modulus is real, so the imaginary part is always cleared. This happens first, before
		// either early return.
		r.ip = 0.0;
		double ip = a.ip;
		// With a zero component the modulus is just the other component's magnitude. Returning
		// early also avoids dividing by zero in the ratio below.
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
		double num;
		double num2 = Math.Abs(rp);
		num6 = Math.Abs(ip);
		if (num2 > num6)
		{
			double num3 = ip / rp;
			r.rp = Math.Sqrt(1.0 + num3 * num3) * num2;
		}
		else
		{
			num = rp / ip;
			r.rp = Math.Sqrt(1.0 + num * num) * num6;
		}
	}

	internal static NumVal AbsScalar(NumVal a)
	{
		NumVal numVal = new NumVal();
		Dim m_dim = a.m_dim;
		Dim m_dim2;
		// A dimensionless value keeps the shared identity instance. Otherwise Dim.Id builds the
		// result's dimension from the operand's with argument 1u.
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		numVal.m_dim = m_dim2;
		mcabs(ref numVal.Data, ref a.Data);
		// Any infinite component in the result is reported as a floating point error rather than
		// returned.
		if (double.IsInfinity(numVal.Data.ip) || double.IsInfinity(numVal.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return numVal;
	}

	internal static MatVal AbsMatrix(MatVal mx)
	{
		// A matrix that holds nested values is handled element by element. Only flat numeric
		// storage goes through the real or complex paths.
		if (mx.HasPtrs)
		{
			return AbsNested(mx);
		}
		MatVal matVal;
		Dim m_dim = mx.m_dim;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		// A missing imaginary array marks purely real data, which takes the cheaper real path.
		if (mx.m_iarr == null)
		{
			matVal = AbsReal(mx);
		}
		else
		{
			matVal = AbsComplex(mx);
		}
		// The dimension is attached after the element work, so the element routines never see
		// units.
		matVal.m_dim = m_dim2;
		return matVal;
	}

	internal static MatVal AbsNested(MatVal x)
	{
		int num3 = x.Data.m_rows;
		int num2 = x.Data.m_cols;
		// The result has the same shape. Each cell holds either a processed scalar or a processed
		// column vector.
		MatVal rhs = new MatVal(num3, num2);
		for (int j = 0; j < num2; j++)
		{
			for (int i = 0; i < num3; i++)
			{
				object obj = x.get___nd4735e3a265e16eee03f5971(i, j);
				object t;
				NumVal rhs2 = obj as NumVal;
				if ((object)rhs2 != null)
				{
					t = AbsScalar(rhs2);
				}
				else
				{
					MatVal retVal = obj as MatVal;
					if ((object)retVal == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					// Nested entries must be column vectors. Anything wider raises instead of
					// recursing.
					if (retVal.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					// Recursing through AbsMatrix lets a column vector that itself holds nested
					// entries be walked in turn.
					t = AbsMatrix(retVal);
				}
				rhs.set___nd4735e3a265e16eee03f5971(i, j, t);
			}
		}
		return rhs;
	}

	internal static MatVal AbsComplex(MatVal x)
	{
		int num = x.Data.m_rows;
		// num2 is the element count. An empty matrix skips the loop and yields empty arrays of the
		// same shape. Note that num2 / num would divide by zero if m_rows were 0.
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		double[] s = new double[num2];
		// Elements are read column by column starting at m_offset. After each column, j jumps by
		// m_anr - num to reach the next column's start. Example: with m_rows = 2 and m_anr = 5,
		// the columns start at offsets 0, 5 and 10.
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			double[] array2 = x.m_iarr;
			int k = 0;
			int num3 = num;
			int j = x.m_offset;
			num_val rhs = default(num_val);
			num_val rhs2 = default(num_val);
			while (true)
			{
				rhs.rp = rhs_[j];
				rhs.ip = array2[j];
				j++;
				mcabs(ref rhs2, ref rhs);
				double num4 = rhs2.ip;
				double rp = rhs2.rp;
				if (double.IsInfinity(num4) || double.IsInfinity(rp))
				{
					AppException.Raise("floating point error");
				}
				s[k] = rp;
				// The imaginary output array is only created once some element has a nonzero
				// imaginary part. An all-real result therefore stays a real matrix, with a null
				// imaginary array.
				if (num4 != 0.0)
				{
					if (array == null)
					{
						array = new double[num2];
					}
					array[k] = num4;
				}
				k++;
				if (k < num3)
				{
					continue;
				}
				if (k >= num2)
				{
					break;
				}
				num3 += num;
				j += x.Data.m_anr - num;
			}
		}
		return new MatVal(s, array, num, num2 / num);
	}

	internal static MatVal AbsReal(MatVal x)
	{
		int i;
		int num = x.Data.m_rows;
		int j;
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		int num3;
		double num4;
		double[] s = new double[num2];
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			j = 0;
			num3 = num;
			i = x.m_offset;
			while (true)
			{
				double rhs_2 = rhs_[i];
				i++;
				// Math.Abs of a finite double is finite, so only an infinite input trips this
				// check.
				num4 = Math.Abs(rhs_2);
				if (double.IsInfinity(num4))
				{
					AppException.Raise("floating point error");
				}
				s[j] = num4;
				j++;
				if (j < num3)
				{
					continue;
				}
				if (j >= num2)
				{
					break;
				}
				num3 += num;
				i += x.Data.m_anr - num;
			}
		}
		return new MatVal(s, array, num, num2 / num);
	}

	internal static void mcacos(ref num_val r, ref num_val a)
	{
		mcasin(ref r, ref a);
		// acos(z) = pi/2 - asin(z), and the imaginary part negates along with it. For z = 0 the
		// result is pi/2.
		r.rp = 1.5707963267948966 - r.rp;
		r.ip = -r.ip;
	}

	internal static void AcosValue(ref num_val r, ref num_val a)
	{
		mcasin(ref r, ref a);
		r.rp = 1.5707963267948966 - r.rp;
		r.ip = -r.ip;
	}

	internal static NumVal AcosScalar(NumVal a)
	{
		NumVal numVal = new NumVal();
		Dim m_dim = a.m_dim;
		double val_;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		numVal.m_dim = m_dim2;
		mcasin(ref numVal.Data, ref a.Data);
		numVal.Data.rp = 1.5707963267948966 - numVal.Data.rp;
		// The negated imaginary part is kept in val_ so the overflow test can read it without
		// another field access.
		val_ = (numVal.Data.ip = -numVal.Data.ip);
		if (double.IsInfinity(val_) || double.IsInfinity(numVal.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return numVal;
	}

	internal static MatVal AcosMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcosNested(mx);
		}
		MatVal matVal;
		Dim m_dim = mx.m_dim;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			matVal = AcosReal(mx);
		}
		else
		{
			matVal = AcosComplex(mx);
		}
		matVal.m_dim = m_dim2;
		return matVal;
	}

	internal static MatVal AcosNested(MatVal x)
	{
		int num3 = x.Data.m_rows;
		int num2 = x.Data.m_cols;
		MatVal rhs = new MatVal(num3, num2);
		for (int j = 0; j < num2; j++)
		{
			for (int i = 0; i < num3; i++)
			{
				object obj = x.get___nd4735e3a265e16eee03f5971(i, j);
				object t;
				NumVal rhs2 = obj as NumVal;
				if ((object)rhs2 != null)
				{
					t = AcosScalar(rhs2);
				}
				else
				{
					MatVal retVal = obj as MatVal;
					if ((object)retVal == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					if (retVal.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					t = AcosMatrix(retVal);
				}
				rhs.set___nd4735e3a265e16eee03f5971(i, j, t);
			}
		}
		return rhs;
	}

	internal static MatVal AcosComplex(MatVal x)
	{
		int num = x.Data.m_rows;
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		double[] array2 = new double[num2];
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			double[] array3 = x.m_iarr;
			int k = 0;
			int num3 = num;
			int j = x.m_offset;
			num_val rhs = default(num_val);
			num_val rhs2 = default(num_val);
			while (true)
			{
				rhs.rp = rhs_[j];
				rhs.ip = array3[j];
				j++;
				AcosValue(ref rhs2, ref rhs);
				if (double.IsInfinity(rhs2.ip) || double.IsInfinity(rhs2.rp))
				{
					AppException.Raise("floating point error");
				}
				array2[k] = rhs2.rp;
				double num4 = rhs2.ip;
				if (num4 != 0.0)
				{
					if (array == null)
					{
						array = new double[num2];
					}
					array[k] = num4;
				}
				k++;
				if (k < num3)
				{
					continue;
				}
				if (k >= num2)
				{
					break;
				}
				num3 += num;
				j += x.Data.m_anr - num;
			}
		}
		return new MatVal(array2, array, num, num2 / num);
	}

	internal static MatVal AcosReal(MatVal x)
	{
		int i;
		int num = x.Data.m_rows;
		int j;
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		int num3;
		double num4;
		double[] array2 = new double[num2];
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			j = 0;
			num3 = num;
			i = x.m_offset;
			num_val rhs = default(num_val);
			num_val rhs2 = default(num_val);
			// Real input carries a zero imaginary part into the complex routine. The output can
			// still be complex, for example when |x| > 1.
			rhs.ip = 0.0;
			while (true)
			{
				rhs.rp = rhs_[i];
				i++;
				AcosValue(ref rhs2, ref rhs);
				if (double.IsInfinity(rhs2.ip) || double.IsInfinity(rhs2.rp))
				{
					AppException.Raise("floating point error");
				}
				array2[j] = rhs2.rp;
				num4 = rhs2.ip;
				// Entries with |x| <= 1 give real results here, so the imaginary array appears
				// only if some element falls outside that range.
				if (num4 != 0.0)
				{
					if (array == null)
					{
						array = new double[num2];
					}
					array[j] = num4;
				}
				j++;
				if (j < num3)
				{
					continue;
				}
				if (j >= num2)
				{
					break;
				}
				num3 += num;
				i += x.Data.m_anr - num;
			}
		}
		return new MatVal(array2, array, num, num2 / num);
	}

	internal static void mcacosh(ref num_val res, ref num_val a)
	{
		double num6;
		double rp = a.rp;
		double ip = a.ip;
		double num2;
		if (ip == 0.0)
		{
			if (rp < -1.0)
			{
				// Below -1E+153, rp*rp would overflow, so acosh(|x|) is taken as ln(2|x|) (ln 2 =
				// 0.6931471805599453). For x = -2 the exact branch gives ln(sqrt(3) + 2) ≈ 1.317,
				// with imaginary part pi.
				num2 = ((!(rp > -1E+153)) ? (Math.Log(0.0 - rp) + 0.6931471805599453) : Math.Log(Math.Sqrt(rp * rp - 1.0) - rp));
				num6 = 3.141592653589793;
			}
			else if (rp >= -1.0 && rp < 1.0)
			{
				num2 = 0.0;
				// For -1 <= rp < 1 the result is purely imaginary, i*acos(rp). SignOf(1 - rp, 0)
				// is +1 across this whole range, so acos keeps its sign. For rp = 0 this gives
				// i*pi/2.
				num6 = SignOf(1.0 - rp, 0.0) * Math.Acos(rp);
			}
			else
			{
				// At or above 1E+153, squaring rp would overflow, so ln(2*rp) is used. The two
				// forms agree to double precision long before this bound. rp = 1 gives exactly 0.
				num2 = ((!(rp < 1E+153)) ? (Math.Log(rp) + 0.6931471805599453) : Math.Log(Math.Sqrt(rp * rp - 1.0) + rp));
				num6 = 0.0;
			}
		}
		else
		{
			double num3;
			double num4;
			double num5;
			double local15;
			double num11;
			double num13;
			if (rp == 0.0)
			{
				// A purely imaginary argument iy gives acosh = asinh(|y|) + i*(pi/2)*sign(y).
				// Beyond 1E+153 the square of y is skipped for the same overflow reason as the
				// real branches.
				if (ip > 1E+153)
				{
					num2 = Math.Log(ip) + 0.6931471805599453;
					num6 = 1.5707963267948966;
				}
				else if (ip < -1E+153)
				{
					num5 = 0.0 - ip;
					num2 = Math.Log(num5) + 0.6931471805599453;
					num6 = -1.5707963267948966;
				}
				else
				{
					double sgn_ = Math.Sqrt(ip * ip + 1.0);
					num5 = 0.0 - ip;
					double num9;
					num9 = SignOf(ip, 1.0);
					// sgn_ is sqrt(y^2 + 1), so ln(sqrt(sgn_^2 - 1) + sgn_) is asinh(|y|) written
					// through the acosh formula. The sign product makes the real part non-negative
					// for y != 0. For y = 1: sgn_ ≈ 1.414 and the real part is ln(1 + 1.414) ≈
					// 0.881.
					num2 = -(Math.Log(Math.Sqrt(sgn_ * sgn_ - 1.0) + sgn_) * (SignOf(num5, 0.0) * num9));
					num6 = num9 * 1.5707963267948966;
				}
			}
			else
			{
				double num7 = Math.Abs(rp);
				if (!(num7 > 1E+153) && !(Math.Abs(ip) > 1E+153))
				{
					// num3 and num4 are the distances from (rp, ip) to +1 and to -1. Half their
					// sum, num12, is at least 1 in exact arithmetic and gives the real part as
					// acosh(num12). Half their difference, num17, gives the imaginary part as
					// acos(num17).
					double num8 = rp + 1.0;
					local15 = ip * ip;
					num3 = Math.Sqrt(num8 * num8 + local15);
					num8 = rp - 1.0;
					num4 = Math.Sqrt(num8 * num8 + local15);
					num13 = num4 * 0.5;
					num11 = num3 * 0.5;
					double num12 = num11 + num13;
					// Rounding can push the half-sum just below 1, which would give sqrt of a
					// negative number. Clamping to 1 keeps the real part at 0 instead of NaN.
					if (num12 < 1.0)
					{
						num12 = 1.0;
					}
					num5 = 0.0 - ip;
					num2 = -(Math.Log(Math.Sqrt(num12 * num12 - 1.0) + num12) * (SignOf(ip, 1.0 - rp) * SignOf(num5, rp)));
				}
				else
				{
					double num14 = Math.Abs(ip);
					double num15;
					double num16;
					// For huge operands each distance is rescaled by the larger of |rp| and |ip|,
					// so no intermediate square overflows. Example: rp = 1E+200, ip = 1 gives num3
					// ≈ num4 ≈ 1E+200, and the real part becomes ln(1E+200) + ln 2.
					if (num7 > num14)
					{
						num15 = (rp + 1.0) / rp;
						local15 = ip / rp;
						num16 = (rp - 1.0) / rp;
						double num18 = local15 * local15;
						num3 = Math.Sqrt(num15 * num15 + num18) * num7;
						num4 = Math.Sqrt(num16 * num16 + num18) * num7;
					}
					else
					{
						num15 = (rp + 1.0) / ip;
						num16 = (rp - 1.0) / ip;
						num3 = Math.Sqrt(num15 * num15 + 1.0) * num14;
						num4 = Math.Sqrt(num16 * num16 + 1.0) * num14;
					}
					double rp2 = ((ip >= 0.0) ? 1 : (-1));
					num5 = 0.0 - ip;
					int ip2;
					if (num5 == 0.0)
					{
						ip2 = ((rp >= 0.0) ? 1 : (-1));
					}
					else
					{
						ip2 = ((num5 >= 0.0) ? 1 : (-1));
					}
					num13 = num4 * 0.5;
					num11 = num3 * 0.5;
					// The ln 2 term stands for the factor 2 dropped by approximating acosh(t) as
					// ln(2t) when t is huge.
					num2 = -((Math.Log(num11 + num13) + 0.6931471805599453) * ((double)ip2 * rp2));
				}
				double num17 = num11 - num13;
				// When the two distances are equal or very close, the difference num11 - num13
				// loses everything to cancellation. It is then recomputed as 2*rp/(num3 + num4),
				// which is algebraically the same value.
				if (num17 == 0.0)
				{
					num17 = rp * 2.0 / (num4 + num3);
				}
				// Rounding can leave num17 slightly outside [-1, 1], where Math.Acos returns NaN.
				// So it is clamped first.
				if (num17 > 1.0)
				{
					num17 = 1.0;
				}
				else if (num17 < -1.0)
				{
					num17 = -1.0;
				}
				double sgn_ = ((ip >= 0.0) ? 1 : (-1));
				// The imaginary part takes the sign of ip, so conjugate inputs give conjugate
				// results.
				num6 = Math.Acos(num17) * sgn_;
			}
		}
		res.rp = num2;
		res.ip = num6;
	}

	internal static NumVal AcoshScalar(NumVal a)
	{
		NumVal numVal = new NumVal();
		Dim m_dim = a.m_dim;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		numVal.m_dim = m_dim2;
		mcacosh(ref numVal.Data, ref a.Data);
		if (double.IsInfinity(numVal.Data.ip) || double.IsInfinity(numVal.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return numVal;
	}

	internal static MatVal AcoshMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcoshNested(mx);
		}
		MatVal matVal;
		Dim m_dim = mx.m_dim;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			matVal = AcoshReal(mx);
		}
		else
		{
			matVal = AcoshComplex(mx);
		}
		matVal.m_dim = m_dim2;
		return matVal;
	}

	internal static MatVal AcoshNested(MatVal x)
	{
		int num3 = x.Data.m_rows;
		int num2 = x.Data.m_cols;
		MatVal rhs = new MatVal(num3, num2);
		for (int j = 0; j < num2; j++)
		{
			for (int i = 0; i < num3; i++)
			{
				object obj = x.get___nd4735e3a265e16eee03f5971(i, j);
				object t;
				NumVal rhs2 = obj as NumVal;
				if ((object)rhs2 != null)
				{
					t = AcoshScalar(rhs2);
				}
				else
				{
					MatVal retVal = obj as MatVal;
					if ((object)retVal == null)
					{
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					if (retVal.Data.m_cols != 1)
					{
						AppException.Raise("must be vector", 1u);
						AppException.Raise("must be a scalar or a vector", 1u);
						return rhs;
					}
					t = AcoshMatrix(retVal);
				}
				rhs.set___nd4735e3a265e16eee03f5971(i, j, t);
			}
		}
		return rhs;
	}

	internal static MatVal AcoshComplex(MatVal x)
	{
		int num = x.Data.m_rows;
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		double[] array2 = new double[num2];
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			double[] array3 = x.m_iarr;
			int k = 0;
			int num3 = num;
			int j = x.m_offset;
			num_val rhs = default(num_val);
			num_val rhs2 = default(num_val);
			while (true)
			{
				rhs.rp = rhs_[j];
				rhs.ip = array3[j];
				j++;
				mcacosh(ref rhs2, ref rhs);
				double num4 = rhs2.ip;
				double rp = rhs2.rp;
				if (double.IsInfinity(num4) || double.IsInfinity(rp))
				{
					AppException.Raise("floating point error");
				}
				array2[k] = rp;
				if (num4 != 0.0)
				{
					if (array == null)
					{
						array = new double[num2];
					}
					array[k] = num4;
				}
				k++;
				if (k < num3)
				{
					continue;
				}
				if (k >= num2)
				{
					break;
				}
				num3 += num;
				j += x.Data.m_anr - num;
			}
		}
		return new MatVal(array2, array, num, num2 / num);
	}

	internal static MatVal AcoshReal(MatVal x)
	{
		int i;
		int num = x.Data.m_rows;
		int j;
		int num2 = x.Data.m_cols * num;
		double[] array = null;
		int num3;
		double num4;
		double[] array2 = new double[num2];
		if (num2 != 0)
		{
			double[] rhs_ = x.m_rarr;
			j = 0;
			num3 = num;
			i = x.m_offset;
			num_val rhs = default(num_val);
			num_val rhs2 = default(num_val);
			// Real inputs below 1 give imaginary or complex results, so the imaginary output array
			// is created lazily, as in the complex path.
			rhs.ip = 0.0;
			while (true)
			{
				rhs.rp = rhs_[i];
				i++;
				mcacosh(ref rhs2, ref rhs);
				double rp = rhs2.rp;
				num4 = rhs2.ip;
				if (double.IsInfinity(rp) || double.IsInfinity(num4))
				{
					AppException.Raise("floating point error");
				}
				array2[j] = rp;
				if (num4 != 0.0)
				{
					if (array == null)
					{
						array = new double[num2];
					}
					array[j] = num4;
				}
				j++;
				if (j < num3)
				{
					continue;
				}
				if (j >= num2)
				{
					break;
				}
				num3 += num;
				i += x.Data.m_anr - num;
			}
		}
		return new MatVal(array2, array, num, num2 / num);
	}

	/// <summary>
	/// Returns the sign of a as +1 or -1, treating 0 as positive. When a is exactly zero, the sign
	/// of b decides instead, and b = 0 also yields +1. Example: SignOf(0, -3) = -1.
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

	internal static void AcotValue(ref num_val r, ref num_val a)
	{
		mcatan(ref r, ref a);
		// acot(z) = pi/2 - atan(z). Example: z = 1 gives pi/2 - pi/4 = pi/4.
		r.rp = 1.5707963267948966 - r.rp;
		r.ip = -r.ip;
	}

	internal static NumVal AcotScalar(NumVal a)
	{
		NumVal numVal = new NumVal();
		Dim m_dim = a.m_dim;
		double val_;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		numVal.m_dim = m_dim2;
		mcatan(ref numVal.Data, ref a.Data);
		numVal.Data.rp = 1.5707963267948966 - numVal.Data.rp;
		val_ = (numVal.Data.ip = -numVal.Data.ip);
		if (double.IsInfinity(val_) || double.IsInfinity(numVal.Data.rp))
		{
			AppException.Raise("floating point error");
		}
		return numVal;
	}

	internal static MatVal AcotMatrix(MatVal mx)
	{
		if (mx.HasPtrs)
		{
			return AcotNested(mx);
		}
		MatVal matVal;
		Dim m_dim = mx.m_dim;
		Dim m_dim2;
		if ((object)m_dim == (object)Dim.identity)
		{
			m_dim2 = m_dim;
		}
		else
		{
			m_dim2 = Dim.Id(m_dim, 1u);
		}
		if (mx.m_iarr == null)
		{
			matVal = AcotReal(mx);
		}
		else
		{
			matVal = AcotComplex(mx);
		}
		matVal.m_dim = m_dim2;
		return matVal;
	}

	/// <summary>
	/// Reads an integer argument: the value of a real scalar that is a whole number. Anything else,
	/// a matrix, a complex or a fractional value, raises against argument arg.
	/// </summary>
	internal static double IntegerArgument(object v, uint arg)
	{
		NumVal numVal = v as NumVal;
		if ((object)numVal == null || numVal.Data.ip != 0.0 || Math.Floor(numVal.Data.rp) != numVal.Data.rp)
		{
			AppException.Raise("must be integer", arg);
		}
		return numVal.Data.rp;
	}

	/// <summary>
	/// Complex arcsine, principal branch. A real argument in [-1, 1] gives a real result; a real
	/// argument beyond it takes the upper side of the cut, so asin(2) = pi/2 + 1.317i.
	/// </summary>
	internal static void mcasin(ref num_val r, ref num_val a)
	{
		if (a.ip == 0.0 && Math.Abs(a.rp) <= 1.0)
		{
			r.rp = Math.Asin(a.rp);
			r.ip = 0.0;
			return;
		}
		System.Numerics.Complex z = System.Numerics.Complex.Asin(new System.Numerics.Complex(a.rp, a.ip));
		r.rp = z.Real;
		r.ip = z.Imaginary;
	}

	/// <summary>
	/// Complex arctangent, principal branch. A real argument gives a real result; at the poles +i
	/// and -i the imaginary part is infinite.
	/// </summary>
	internal static void mcatan(ref num_val r, ref num_val a)
	{
		if (a.ip == 0.0)
		{
			r.rp = Math.Atan(a.rp);
			r.ip = 0.0;
			return;
		}
		System.Numerics.Complex z = System.Numerics.Complex.Atan(new System.Numerics.Complex(a.rp, a.ip));
		r.rp = z.Real;
		r.ip = z.Imaginary;
	}
}
