using System;

internal partial class Module1
{
    /// <summary>
    /// Resolves a metadata method token from the module returned by ThisModuleHandle into a native
    /// entry point callable without reflection.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical]
    internal static unsafe delegate*<void*> GetFunctionPointerFromToken(delegate*<void*> methodToken)
    {
        var moduleHandle = Module1.ThisModuleHandle();
        // The token travels in the pointer's bits; narrowing to int keeps only the low 32 bits,
        // where a metadata token fits.
        var methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        IntPtr functionPointer = methodHandle.GetFunctionPointer();

        return (delegate*<void*>)functionPointer.ToPointer();
    }

    /// <summary>
    /// The module whose tokens GetFunctionPointerFromToken resolves: this assembly's own.
    /// </summary>
    internal static ModuleHandle ThisModuleHandle()
    {
        return typeof(Module1).Module.ModuleHandle;
    }
}
