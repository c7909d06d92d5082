// Stand-ins for the compiler-runtime and Windows types that Module1's declarations name. The
// host program and the C runtime supply the real ones; nothing here is read or written.

namespace e
{
    public static class Progress
    {
        public struct State
        {
        }
    }
}

public struct _EXCEPTION_POINTERS
{
}
