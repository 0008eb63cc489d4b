using System;
using System.Runtime.InteropServices;

namespace Nordanix.PrintingServices{

class StringNew
{
    /// <summary>
    /// Reads a null-terminated UTF-16 string from native memory into a managed string.
    /// </summary>
    public static unsafe string getMgd(ushort* s)
    {
        IntPtr q = new IntPtr(s);
        return Marshal.PtrToStringUni(q);
    }
    /// <summary>
    /// The buffer comes from StringToHGlobalUni and must be released with free.
    /// </summary>
    public static unsafe ushort* get(string s)
    {
        IntPtr q = Marshal.StringToHGlobalUni(s);
        return (ushort*)q.ToPointer();
    }
    public static unsafe void free(ushort* s)
    {
        IntPtr q = new IntPtr(s);
        Marshal.FreeHGlobal(q);
    }
}

}
