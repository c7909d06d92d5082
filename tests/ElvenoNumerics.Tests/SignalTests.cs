using Elveno.Numerics;
using Mcd;
using Mpl.Run;
using Xunit;

public class SignalTests
{
    internal static NumVal Num(double rp, double ip = 0.0)
    {
        NumVal v = new NumVal();
        v.Data.rp = rp;
        v.Data.ip = ip;
        return v;
    }

    // Column-major values of a rows x cols matrix.
    static MatVal Mat(int rows, int cols, params double[] values)
    {
        return new MatVal(values, null, rows, cols);
    }

    static double[] Values(object result)
    {
        MatVal m = (MatVal)result;
        double[] values = new double[m.Rows * m.Cols];
        for (int i = 0; i < values.Length; i++)
            values[i] = ((NumVal)m.get___n6b86b273ff34fce19d6b804e(i)).Real;
        return values;
    }

    static void Close(double[] expected, object result)
    {
        double[] actual = Values(result);
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], actual[i], 1e-12 * System.Math.Max(1.0, System.Math.Abs(expected[i])));
    }

    [Fact]
    public void MusicInvertsThePowerOfTheLastColumnsTransforms()
    {
        // Columns 2 and 1 are transformed: fft([1,1,1,1]) = [4,0,0,0], fft([1,0,0,0]) = [1,1,1,1].
        // Divided by 4 rows and squared: bin 0 sums 1 + 1/16, bins 1 and 2 sum 0 + 1/16.
        MatVal x = Mat(4, 3, 5, 6, 7, 8, 1, 0, 0, 0, 1, 1, 1, 1);
        Close(new[] { 16.0 / 17.0, 16.0, 16.0 }, Signal.music(x, Num(2)));
        // A wide matrix has rows / 2 + 1 bins: fft([1,1]) = [2,0], fft([1,0]) = [1,1], over 2 rows.
        Close(new[] { 0.8, 4.0 }, Signal.music(Mat(2, 4, 1, 2, 3, 4, 1, 0, 1, 1), Num(2)));
    }

    [Fact]
    public void MusicWithNoColumnsGivesTheFloorValue()
    {
        Close(new[] { 1e8, 1e8 }, Signal.music(Mat(2, 2, 1, 2, 3, 4), Num(0)));
    }

    [Fact]
    public void GrpdelayOfAPureDelayIsOneAtEveryBin()
    {
        // b = [0, 1] against a = [1, 0]: a delay of one sample at every one of the 2 * 2 bins.
        MatVal x = Mat(2, 2, 0, 1, 1, 0);
        Close(new[] { 1.0, 1.0, 1.0, 1.0 }, Signal.grpdelay(x, Num(2)));
    }

    [Fact]
    public void GrpdelaySumsThePairsAndIgnoresAnOddColumn()
    {
        // Pairs (0,1) and (2,3) each delay by 1, so the sum is 2; column 4 has no partner.
        MatVal x = Mat(2, 5, 0, 1, 1, 0, 0, 1, 1, 0, 7, 3);
        Close(new[] { 2.0, 2.0, 2.0, 2.0 }, Signal.grpdelay(x, Num(2)));
    }

    [Fact]
    public void FunctionsRefuseBadArguments()
    {
        MatVal x = Mat(2, 2, 1, 2, 3, 4);
        AppException e = Assert.Throws<AppException>(() => Signal.music(x, Num(2)));
        Assert.Equal(("integer too large", 2u), (e.Message, e.Argument));
        e = Assert.Throws<AppException>(() => Signal.music(Num(1), Num(1)));
        Assert.Equal(("must be scalar matrix", 1u), (e.Message, e.Argument));
        // The 3-row convolution of 2-row columns does not fit in 2 * 1 points.
        e = Assert.Throws<AppException>(() => Signal.grpdelay(x, Num(1)));
        Assert.Equal(("integer too small", 2u), (e.Message, e.Argument));
        MatVal nested = Mat(2, 2, 1, 2, 3, 4);
        nested.set___nd4735e3a265e16eee03f5971(0, 0, Mat(1, 1, 5));
        e = Assert.Throws<AppException>(() => Signal.grpdelay(nested, Num(2)));
        Assert.Equal(("must be scalar matrix", 1u), (e.Message, e.Argument));
    }
}
