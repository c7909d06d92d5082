/*
 * Tests three helpers of Module1 directly: the integer-argument check, which must raise an
 * AppException that names the argument number, the complex modulus, and complex division. The
 * inputs include values near 1e300, whose squared parts exceed the double range.
 */
using Mcd;
using Mpl.Run;
using Xunit;

public class Module1Tests
{
    [Fact]
    public void IntegerArgumentTakesOnlyAWholeRealScalar()
    {
        Assert.Equal(3.0, Module1.IntegerArgument(SignalTests.Num(3), 2u));
        // Each rejected value (non-whole, complex, a matrix, null) must be reported against
        // argument 2, the number passed in.
        foreach (object bad in new object[] { SignalTests.Num(2.5), SignalTests.Num(2, 1), new MatVal(1, 1), null })
        {
            AppException e = Assert.Throws<AppException>(() => Module1.IntegerArgument(bad, 2u));
            Assert.Equal(2u, e.Argument);
        }
    }

    [Theory]
    [InlineData(-3, 0, 3)]
    [InlineData(0, -4, 4)]
    [InlineData(4, 3, 5)]
    [InlineData(3, -4, 5)]
    [InlineData(3e300, 4e300, 5e300)]
    public void McabsIsTheModulusOnEveryBranch(double rp, double ip, double modulus)
    {
        num_val r = new num_val(), a = new num_val { rp = rp, ip = ip };
        // r.ip is preset to 9 so that the check below proves mcabs clears the imaginary part
        // rather than leaving it.
        r.ip = 9;
        Module1.mcabs(ref r, ref a);
        Assert.Equal(modulus, r.rp, modulus * 1e-15);
        Assert.Equal(0.0, r.ip);
    }

    [Fact]
    public void McdivDividesComplexAndRealValues()
    {
        // (1+2i)/(3+4i) = (1+2i)(3-4i)/25 = (11+2i)/25, which gives 0.44 + 0.08i.
        num_val r = new num_val(), a = new num_val { rp = 1, ip = 2 }, b = new num_val { rp = 3, ip = 4 };
        Module1.mcdiv(ref r, ref a, ref b);
        Assert.Equal(0.44, r.rp, 15);
        Assert.Equal(0.08, r.ip, 15);
        a = new num_val(1);
        b = new num_val(4);
        Module1.mcdiv(ref r, ref a, ref b);
        Assert.Equal((0.25, 0.0), (r.rp, r.ip));
        // (1+i)/(1-i) = i, scaled by 1e300 so that forming |b| squared directly would overflow.
        a = new num_val { rp = 1e300, ip = 1e300 };
        b = new num_val { rp = 1e300, ip = -1e300 };
        Module1.mcdiv(ref r, ref a, ref b);
        Assert.Equal(0.0, r.rp, 15);
        Assert.Equal(1.0, r.ip, 15);
    }
}
