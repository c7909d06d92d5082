// Stand-in for the worksheet host's runtime error type (namespace Mpl.Run). The real host
// supplies it when it loads the library; this replacement only keeps the message and the number
// of the argument at fault.
using System;

namespace Mpl.Run
{
    public class AppException : Exception
    {
        /// <summary>The argument at fault, counted from 1; uint.MaxValue when no single one is.</summary>
        public readonly uint Argument;

        public AppException(string message, uint argument) : base(message)
        {
            Argument = argument;
        }

        public static void Raise(string msg)
        {
            Raise(msg, uint.MaxValue);
        }

        public static void Raise(string msg, uint arg)
        {
            throw new AppException(msg, arg);
        }
    }
}
