using System.Runtime.InteropServices;

// Native types that Module.cs and MgdPrinter use. Module.cs reads them at fixed byte offsets of a
// 32-bit layout, where every string or pointer is a 4-byte slot; only the fields that code reads
// by name are named.

public struct HINSTANCE__ { }
public struct HRSRC__ { }
public struct HKEY__ { }
public struct HDC__ { }
public struct _s__ThrowInfo { }
public struct PrintMgr { }
public struct NTWorkstation { }
public struct AuthorizationMgr { }

[StructLayout(LayoutKind.Sequential, Size = 276)]
public struct _OSVERSIONINFOW { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct _RTL_CRITICAL_SECTION { }

[StructLayout(LayoutKind.Sequential, Size = 12)]
public struct _PRINTER_DEFAULTSW { }

/// <summary>
/// DEVMODEW: 220 bytes, with dmDuplex after the 32-character device name and the fields before it.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 220)]
public struct _devicemodeW
{
    [FieldOffset(94)] public short dmDuplex;
}

/// <summary>
/// PRINTER_INFO_2W, as the spooler fills it at level 2; its pointers take the platform's size.
/// </summary>
public unsafe struct _PRINTER_INFO_2W
{
    public ushort* pServerName, pPrinterName, pShareName, pPortName, pDriverName, pComment, pLocation;
    public _devicemodeW* pDevMode;
    public ushort* pSepFile, pPrintProcessor, pDatatype, pParameters;
    public void* pSecurityDescriptor;
    public uint Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
}

public unsafe struct hostent
{
    public sbyte* h_name;
    public sbyte** h_aliases;
    public short h_addrtype, h_length;
    public sbyte** h_addr_list;
}

public struct in_addr
{
    public uint S_addr;
}

/// <summary>
/// Error: code at +4, source at +8, messages (an ATL.CAtlArray of strings) at +12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
public struct Error { }

/// <summary>
/// An Error followed by the system error code at +28.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct SystemError { }

/// <summary>
/// Port: name string at +12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct Port { }

/// <summary>
/// A Port with the host string at +20 and the resolved address string at +28.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct IPPort { }

[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct LPRPort { }

/// <summary>
/// Lock flag at +4, critical section at +8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct PrinterBase { }

/// <summary>
/// A PrinterBase followed by the ints at +52 and +56 that IsValidPrinter reads, the spooler's
/// attributes and the duplex setting of its device mode.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 68)]
public struct Printer
{
    [FieldOffset(60)] public uint Attributes;
    [FieldOffset(64)] public short sdmDuplex;
}

/// <summary>
/// An array of Printer pointers laid out as ATL.CAtlArray: data, count, capacity, grow-by.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct Printers { }

namespace ATL
{
    public struct CAtlBaseModule { }

    /// <summary>
    /// A string: one 4-byte slot pointing at its UTF-16 characters, which CStringData precedes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CStringT { }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CSimpleStringT { }

    /// <summary>
    /// An array of strings: data, count, capacity, grow-by.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CAtlArray { }

    /// <summary>
    /// The 16 bytes before a string's characters: manager, length +4, allocated length +8,
    /// reference count +12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CStringData { }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CRegKey { }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct CCriticalSection { }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct CComCriticalSection { }

    /// <summary>
    /// A hash map: bins +0, count +4, bin count +8, load factors +12 to +20, rehash thresholds +24
    /// and +28, lock count +32, block size +36, blocks +40, free list +44.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 48)]
    public struct CAtlMap { }

    /// <summary>
    /// An ANSI conversion buffer: the pointer in use, then a 128-byte inline buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 132)]
    public struct CW2AEX { }
}

namespace std
{
    /// <summary>
    /// An owning pointer to a Printers object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct unique_ptr { }
}
