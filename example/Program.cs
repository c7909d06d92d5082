// Does the worksheet host's part: reads a matrix from a text file, passes it and an integer to
// one of the library's functions as host values, and prints the resulting vector (both are real).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Elveno.Numerics;
using Mcd;
using Mpl.Run;

class Program
{
    static int Main(string[] args)
    {
        // A function is chosen only when exactly three arguments are given and the name matches.
        // Any other count or name leaves it null, which leads to the usage message and exit code
        // 2.
        Func<object, object, object> function = args.Length != 3 ? null
            : args[0] == "music" ? Signal.music
            : args[0] == "grpdelay" ? Signal.grpdelay
            : null;
        if (function == null)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- music|grpdelay FILE N");
            return 2;
        }
        // Blank lines are skipped and each other line is split on whitespace and parsed in the
        // invariant culture. A malformed number throws FormatException here, outside the try
        // block.
        double[][] rows = File.ReadAllLines(args[1])
            .Where(line => line.Trim().Length != 0)
            .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray())
            .ToArray();
        // n comes from the first row. A later row that is shorter throws when read below, and one
        // that is longer has its extra values dropped.
        int m = rows.Length, n = rows[0].Length;
        double[] values = new double[m * n];
        // Turns the row-major text into column-major order: the rows [1 2] and [3 4] become values
        // [1, 3, 2, 4].
        for (int j = 0; j < n; j++)
            for (int i = 0; i < m; i++)
                values[j * m + i] = rows[i][j];
        NumVal count = new NumVal();
        count.Data = new num_val(double.Parse(args[2], CultureInfo.InvariantCulture));
        try
        {
            MatVal result = (MatVal)function(new MatVal(values, null, m, n), count);
            // Only the real part of each element is printed, in column-major order, using the
            // round-trip format.
            for (int i = 0; i < result.Rows * result.Cols; i++)
                Console.WriteLine(((NumVal)result.get___n6b86b273ff34fce19d6b804e(i)).Real.ToString("R", CultureInfo.InvariantCulture));
            return 0;
        }
        catch (AppException e)
        {
            // An Argument of uint.MaxValue means no single argument is at fault.
            Console.Error.WriteLine(e.Argument == uint.MaxValue
                ? "error: " + e.Message
                : "error: " + e.Message + " (argument " + e.Argument + ")");
            return 1;
        }
    }
}
