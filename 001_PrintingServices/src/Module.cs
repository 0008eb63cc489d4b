partial class Module
{
    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void delete(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140_1.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-libraryloader-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-libraryloader-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* LockResource(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-libraryloader-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-libraryloader-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern HRSRC__* FindResourceW(HINSTANCE__* p0, ushort* p1, ushort* p2);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-libraryloader-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern HRSRC__* FindResourceExW(HINSTANCE__* p0, ushort* p1, ushort* p2, ushort p3);

    [System.Runtime.InteropServices.DllImportAttribute("atl140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern HINSTANCE__* lq(ATL.CAtlBaseModule* p0, int p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-interlocked-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int InterlockedIncrement(int* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-interlocked-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int InterlockedDecrement(int* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void lr(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* memmove(void* p0, void* p1, uint p2);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)]
    public static unsafe extern uint wcslen(ushort* p0);

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int __CxxQueryExceptionSize();

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int __CxxDetectRethrow(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("VCRUNTIME140.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void free(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern uint GetLastError();

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* @new(uint p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* ls(uint p0);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int EnumPrintersW(uint p0, ushort* p1, uint p2, byte* p3, uint p4, uint* p5, uint* p6);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern ushort* wcsstr(ushort* p0, ushort* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-stdio-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int _vscwprintf(ushort* p0, sbyte* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-stdio-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int vswprintf(ushort* p0, ushort* p1, sbyte* p2);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-runtime-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static extern void lu();

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-locale-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static extern int iswctype(ushort p0, ushort p1);

    [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int RegCloseKey(HKEY__* p0);

    [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int RegOpenKeyExW(HKEY__* p0, ushort* p1, uint p2, uint p3, HKEY__** p4);

    [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int RegQueryValueExW(HKEY__* p0, ushort* p1, uint* p2, uint* p3, byte* p4, uint* p5);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int _wcsicmp(ushort* p0, ushort* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-runtime-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static extern void lv();

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-interlocked-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int InterlockedExchange(int* p0, int p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-nls-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)]
    public static extern uint GetACP();

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-nls-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int GetLocaleInfoA(uint p0, uint p1, sbyte* p2, int p3);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-nls-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)]
    public static extern uint GetThreadLocale();

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-sysinfo-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int GetVersionExW(_OSVERSIONINFOW* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int wcscmp(ushort* p0, ushort* p1);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-heap-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* malloc(uint p0);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int GetPrinterW(void* p0, uint p1, byte* p2, uint p3, uint* p4);

    [System.Runtime.InteropServices.DllImportAttribute("gdi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int DeleteDC(HDC__* p0);

    [System.Runtime.InteropServices.DllImportAttribute("gdi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int GetDeviceCaps(HDC__* p0, int p1);

    [System.Runtime.InteropServices.DllImportAttribute("gdi32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern HDC__* CreateDCW(ushort* p0, ushort* p1, ushort* p2, _devicemodeW* p3);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int DeviceCapabilitiesW(ushort* p0, ushort* p1, ushort p2, ushort* p3, _devicemodeW* p4);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-synch-l1-2-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-synch-l1-2-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-synch-l1-2-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-synch-l1-2-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int ClosePrinter(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int OpenPrinterW(ushort* p0, void** p1, _PRINTER_DEFAULTSW* p2);

    [System.Runtime.InteropServices.DllImportAttribute("winspool.drv", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int EnumPortsW(ushort* p0, uint p1, byte* p2, uint p3, uint* p4, uint* p5);

    [System.Runtime.InteropServices.DllImportAttribute("ws2_32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern hostent* gethostbyname(sbyte* p0);

    [System.Runtime.InteropServices.DllImportAttribute("ws2_32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern sbyte* inet_ntoa(in_addr p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-stringansi-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, ushort* p4, int p5);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-stringansi-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int WideCharToMultiByte(uint p0, uint p1, ushort* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-core-string-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int lstrlenW(ushort* p0);

    [System.Runtime.InteropServices.DllImportAttribute("api-ms-win-crt-runtime-l1-1-0.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static extern void lw();

    [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern void* LocalFree(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)]
    public static unsafe extern uint FormatMessageW(uint p0, void* p1, uint p2, uint p3, ushort* p4, uint p5, sbyte** p6);

    [System.Runtime.InteropServices.DllImportAttribute("ws2_32.dll", ExactSpelling = true)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public static unsafe extern int lx(void* p0, uint p1, void* p2);

    /// <summary>
    /// Calls DestroyString on nElements consecutive string slots starting at pElements. Each slot
    /// holds one 4-byte character pointer, so the loop steps by 4 bytes; with three slots, element
    /// moves from pElements to +4 and then to +8.
    /// </summary>
    public static unsafe void DestructStrings(ATL.CStringT* pElements, uint nElements)
    {
        // The guard turns a zero count into a no-op. Without it, the do-while would run its body
        // once, and the unsigned countdown would wrap past zero.
        if (0 < nElements)
        {
            uint remaining;
            remaining = nElements;
            ATL.CStringT* element;
            element = pElements;
            do
            {
                Module.DestroyString(element);
                element = (ATL.CStringT*)((ulong)element + 4);
                remaining = remaining - 1;
            } while (remaining > 0);
        }
    }

    /// <summary>
    /// Destroys the string in place, then releases the object itself only when bit 0 of s is set.
    /// It returns q either way, so a caller that passes 0 keeps the memory for reuse.
    /// </summary>
    public static unsafe void* DeleteString(ATL.CStringT* q, uint s)
    {
        Module.DestroyString(q);
        if ((s & 1) != 0)
            Module.delete(q);
        return q;
    }

    public static unsafe void PrepareWrite(ATL.CSimpleStringT* q, int nLength)
    {
        int newLength;
        ATL.CStringData* data;
        int allocLength;

        // The character pointer stored at q points 16 bytes past a header. The header holds the
        // length at +4, the allocated size at +8 and the reference count at +12, as AllocateString
        // lays them out.
        data = (ATL.CStringData*)(*(int*)q - 16);
        // The requested size is raised to the current length, so a write never shrinks the buffer
        // below the characters it already holds. With length 10 and nLength 3, room for 10 is
        // still ensured.
        if (*(int*)((ulong)data + 4) > nLength)
            nLength = *(int*)((ulong)data + 4);
        // With more than one reference the block is shared, so it gets a private copy instead of
        // being written in place. Otherwise the other holders would see the change.
        if (*(int*)((ulong)data + 12) > 1)
            Module.ForkString(q, nLength);
        else
        {
            // A block owned by this string alone is reallocated only when it is too small. A large
            // enough block is reused untouched.
            allocLength = *(int*)((ulong)data + 8);
            if (allocLength < nLength)
            {
                newLength = allocLength;
                // Above 1024 characters the size grows by a fixed 1024; at or below it, the size
                // doubles. So 10 becomes 20, and 2000 becomes 3024.
                if (newLength > 1024)
                    newLength = newLength + 1024;
                else
                    newLength = newLength << 1;
                // The growth step may still fall short of the request, so it is raised to nLength.
                // With alloc 0 and nLength 1, doubling gives 0 and the result is 1; with alloc 10
                // and nLength 50 it is 50.
                if (newLength < nLength)
                    newLength = nLength;
                Module.ReallocateString(q, newLength);
            }
        }
    }

    public static void ThrowOutOfMemory()
    {
        // This negative value is always thrown by ThrowHResult. That is why AllocateString,
        // SetErrorContext and ConvertToAnsi can treat the call as the end of their path.
        Module.ThrowHResult(-2147024882);
    }

    public static unsafe ATL.CStringT* AssignString(ATL.CStringT* q, ushort* pszSrc)
    {
        int length;

        // wcslen is not called on a null source. Null becomes length 0, so SetString copies
        // nothing and leaves the string empty.
        if (pszSrc == null)
            length = 0;
        else
            length = (int)Module.wcslen(pszSrc);
        // SetString replaces the whole content, reallocating or forking first as PrepareWrite
        // decides.
        Module.SetString((ATL.CSimpleStringT*)q, pszSrc, length);
        return q;
    }

    public static unsafe ATL.CAtlArray* GetErrorMessages(Error* q)
    {
        // The message array is embedded in the error at offset 12. Its fields follow in turn: data
        // pointer, count, allocated size and grow step, which end at +28.
        return (ATL.CAtlArray*)((ulong)q + 12);
    }

    /// <summary>
    /// Every error reports position -1 here, whatever q holds.
    /// </summary>
    public static unsafe int GetErrorPosition(Error* q)
    {
        return -1;
    }

    public static unsafe uint GetErrorCode(Error* q)
    {
        // The code at +4 and the source at +8 are the fields InitError clears before the message
        // array.
        return (uint)(*(int*)((ulong)q + 4));
    }

    public static unsafe int GetErrorSource(Error* q)
    {
        return *(int*)((ulong)q + 8);
    }

    public static unsafe void DestroyStringArray(ATL.CAtlArray* q)
    {
        uint data, count;
        ATL.CStringT* element;

        // A null data pointer means the array never allocated, so there is nothing to destroy or
        // free.
        data = (uint)(*(int*)(long)q);
        if (data != 0)
        {
            count = (uint)(*(int*)((ulong)q + 4));
            if (0 < count)
            {
                // Each element is a 4-byte string pointer. Each string drops its reference before
                // the pointer block itself is freed.
                element = (ATL.CStringT*)data;
                do
                {
                    Module.DestroyString(element);
                    element = (ATL.CStringT*)((ulong)element + 4);
                    count = count - 1;
                } while (count > 0);
            }
            // The array's fields are not reset afterwards, so the array must not be used again
            // until it is reinitialized.
            Module.free(*(void**)(long)q);
        }
    }

    public static unsafe int GetSystemErrorCode(SystemError* q)
    {
        // The system error code sits at +28, just past the embedded message array. InitSystemError
        // stores it there.
        return *(int*)((ulong)q + 28);
    }

    /// <summary>
    /// Wraps info in the characters 40 and 41 (the UTF-16 parentheses) and appends the result to
    /// message 0, the method name set by SetErrorContext. With Method "Open" and info "x", that
    /// message becomes "Open(x)". A null info gives "Open()".
    /// </summary>
    public static unsafe void AppendErrorInfo(SystemError* q, ushort* info)
    {
        SystemError* closingMessages;
        int length;
        ATL.CSimpleStringT* message;
        SystemError* textMessages;
        SystemError* openingMessages;

        openingMessages = (SystemError*)((ulong)q + 12);
        // The count at +4 of the array must be above zero before element 0 is touched. Otherwise a
        // negative HRESULT is thrown instead of reading past an empty array.
        if (0 >= (uint)(*(int*)((ulong)openingMessages + 4)))
            Module.ThrowHResult(-2147024809);
        // The array's data pointer is read again before each of the three appends. Each append
        // only edits the string held in slot 0, and the slot is re-read rather than cached.
        Module.AppendChar((ATL.CSimpleStringT*)(*(int*)(long)openingMessages), 40);
        textMessages = (SystemError*)((ulong)q + 12);
        if (0 >= (uint)(*(int*)((ulong)textMessages + 4)))
            Module.ThrowHResult(-2147024809);
        message = (ATL.CSimpleStringT*)(*(int*)(long)textMessages);
        // A null info is turned into length 0 so that wcslen never sees null. AppendString then
        // copies nothing.
        if (info == null)
            length = 0;
        else
            length = (int)Module.wcslen(info);
        Module.AppendString(message, info, length);
        closingMessages = (SystemError*)((ulong)q + 12);
        if (0 >= (uint)(*(int*)((ulong)closingMessages + 4)))
            Module.ThrowHResult(-2147024809);
        Module.AppendChar((ATL.CSimpleStringT*)(*(int*)(long)closingMessages), 41);
    }

    public static unsafe ushort* GetStringBuffer(ATL.CSimpleStringT* q)
    {
        // The returned pointer stays valid only until the next write through PrepareWrite, which
        // may move the characters to a new block.
        return *(ushort**)q;
    }

    public static unsafe ATL.CStringT* AppendAssign(ATL.CStringT* q, ushort* pszSrc)
    {
        int length;

        // Works like AssignString, but adds after the existing characters through AppendString. A
        // null source leaves the string unchanged.
        if (pszSrc == null)
            length = 0;
        else
            length = (int)Module.wcslen(pszSrc);
        Module.AppendString((ATL.CSimpleStringT*)q, pszSrc, length);
        return q;
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool TryGetPaperId(Printer* q, short* paperId)
    {
        return false;
    }

    public static unsafe void ReleasePrinter(Printer* q)
    {
    }

    public static unsafe ATL.CStringT* GetAddress(IPPort* q)
    {
        // The host string pointer at +20 is resolved on every call, so each call does a fresh
        // lookup. The returned string at +28 holds the result or is empty.
        Module.ResolveHostAddress(q, *(int*)((ulong)q + 20));
        return (ATL.CStringT*)((ulong)q + 28);
    }

    public static unsafe void CloseRegKey(ATL.CRegKey* q)
    {
        uint key;

        // A zero handle means no key is open. After closing, the field is zeroed, so a second call
        // does nothing.
        key = (uint)(*(int*)(long)q);
        if (key != 0)
        {
            Module.RegCloseKey((HKEY__*)(long)key);
            *(int*)(long)q = 0;
        }
    }

    public static unsafe void ReleaseAuthorizationMgr(AuthorizationMgr* q)
    {
    }

    public static uint GetPortKind()
    {
        return 3;
    }

    public static unsafe ATL.CStringT* GetPortName(Port* q)
    {
        return (ATL.CStringT*)((ulong)q + 12);
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool StringEquals(ATL.CStringT* str1, ushort* psz2)
    {
        // The comparison is an exact, case-sensitive match of the stored characters against psz2.
        return Module.wcscmp(*(ushort**)(long)str1, psz2) == 0;
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool IsValidPrinter(Printer* q)
    {
        // Both conditions must hold: the value at +56, read as unsigned, must be above 2, and the
        // value at +52 must be non-zero. A negative int at +56 counts as a large unsigned value
        // and passes the first test.
        return (uint)(*(int*)((ulong)q + 56)) > 2 && *(int*)((ulong)q + 52) != 0;
    }

    /// <summary>
    /// Same pattern as DeleteString. DestroyPort releases the name, and bit 0 of s decides whether
    /// the object's memory goes too.
    /// </summary>
    public static unsafe void* DeletePort(Port* q, uint s)
    {
        Module.DestroyPort(q);
        if ((s & 1) != 0)
            Module.delete(q);
        return q;
    }

    public static unsafe void UnlockPrinter(PrinterBase* q)
    {
        // The critical section at +8 is left only when the byte at +4 is non-zero. An object whose
        // byte is clear is left as it is.
        if (*(byte*)((ulong)q + 4) != 0)
            Module.LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((ulong)q + 8));
    }

    public static unsafe void DestroyCriticalSection(ATL.CCriticalSection* q)
    {
        // The critical-section record begins at q, so q is passed as is.
        Module.DeleteCriticalSection((_RTL_CRITICAL_SECTION*)q);
    }

    public static unsafe ATL.CCriticalSection* ConstructCriticalSection(ATL.CCriticalSection* q)
    {
        try
        {
            // Initialization failure surfaces as an exception here. Any exception is turned into
            // the same negative HRESULT ThrowOutOfMemory uses, so callers see one kind of failure.
            Module.InitializeCriticalSection((_RTL_CRITICAL_SECTION*)q);
        }
        catch
        {
            Module.ThrowHResult(-2147024882);
        }
        return q;
    }

    /// <summary>
    /// Only sets fields; no bins or node blocks are allocated here. The bins pointer at +0, the
    /// count at +4 and the block chain at +40 start at zero. RemoveAllNodes frees those fields and
    /// resets them to zero.
    /// </summary>
    public static unsafe ATL.CAtlMap* InitializeMap(ATL.CAtlMap* q, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
    {
        uint loRehash;
        float bins;

        *(int*)(long)q = 0;
        *(int*)((ulong)q + 4) = 0;
        *(int*)((ulong)q + 8) = (int)nBins;
        *(int*)((ulong)q + 32) = 0;
        *(int*)((ulong)q + 36) = (int)nBlockSize;
        *(int*)((ulong)q + 40) = 0;
        *(int*)((ulong)q + 44) = 0;
        *(float*)((ulong)q + 12) = fOptimalLoad;
        *(float*)((ulong)q + 16) = fLoThreshold;
        *(float*)((ulong)q + 20) = fHiThreshold;
        // The rehash limits come from the bin count times each threshold, truncated to unsigned.
        // With 17 bins and a high threshold of 2.25, the upper limit at +24 is 38.
        bins = (float)nBins;
        *(uint*)((ulong)q + 24) = (uint)(bins * fHiThreshold);
        // With 17 bins and a low threshold of 0.25, the product 4.25 truncates to 4.
        loRehash = (uint)(bins * fLoThreshold);
        *(int*)((ulong)q + 28) = (int)loRehash;
        // Any lower limit under 17 is stored as 0, so the example value 4 becomes 0 at +28.
        if (loRehash < 17)
            *(int*)((ulong)q + 28) = 0;
        return q;
    }

    public static unsafe void DestroyMap(ATL.CAtlMap* q)
    {
        // Freeing the bins and node blocks is all the teardown the map needs.
        Module.RemoveAllNodes(q);
    }

    public static unsafe void* DeleteLprPort(LPRPort* q, uint s)
    {
        Module.DestroyLprPort(q);
        if ((s & 1) != 0)
            Module.delete(q);
        return q;
    }

    public static unsafe void DestroyPrintersPointer(std.unique_ptr* q)
    {
        Printers* printers;

        // The pointer holds a Printers object or null. Null skips both the teardown and the
        // delete.
        printers = *(Printers**)(long)q;
        if (printers != null)
        {
            Module.DestroyPrinters(printers);
            Module.delete(printers);
        }
    }

    public static unsafe void ReleasePrintMgr(PrintMgr* q)
    {
    }

    public static unsafe void FreeAnsiBuffer(ATL.CW2AEX* q)
    {
        uint buffer;

        buffer = (uint)(*(int*)(long)q);
        // Only a buffer that is not the inline space at q+4 came from malloc. A null pointer left
        // by a null source goes to free, which does nothing with null under the C standard.
        if (buffer != (uint)((ulong)q + 4))
            Module.free((void*)(long)buffer);
    }

    /// <summary>
    /// The caller must first store q+4 in the pointer at q, as ResolveHostAddress does. Short
    /// results are written into that inline space, and only longer ones get a malloc'd buffer.
    /// </summary>
    public static unsafe void ConvertToAnsi(ATL.CW2AEX* q, ushort* psz, uint nCodePage)
    {
        sbyte* buffer;
        int size, length;

        unchecked
        {
            // A null source stores a null result pointer and converts nothing.
            if (psz == null)
                *(int*)(long)q = 0;
            else
            {
                // The length includes the terminator, so the converted text is terminated. Two
                // bytes are reserved per UTF-16 unit: "printer01" gives length 10 and size 20,
                // which fits inline.
                length = Module.lstrlenW(psz) + 1;
                size = length << 1;
                // Above 128 bytes the inline space is replaced with a heap buffer. A 64-character
                // name gives 65 and then 130, so it is malloc'd. The pointer is stored before the
                // null check, so FreeAnsiBuffer releases it later.
                if (size > 128)
                {
                    buffer = (sbyte*)Module.malloc((uint)size);
                    *(sbyte**)(long)q = buffer;
                    if (buffer == null)
                        Module.ThrowHResult(-2147024882);
                }
                // A zero result from the conversion means failure. ThrowLastError turns the
                // thread's error code into an exception.
                if (Module.WideCharToMultiByte(nCodePage, 0, psz, length, *(sbyte**)(long)q, size, null, null) == 0)
                    Module.ThrowLastError();
            }
        }
    }

    public static void ThrowLastError()
    {
        uint error, result;

        // Reads the code left by the last failing call on this thread.
        error = Module.GetLastError();
        // Zero and values with the high bit set pass through unchanged.
        // Marshal.ThrowExceptionForHR throws only for negative values, so a zero code returns
        // without throwing.
        if ((int)error <= 0)
            result = error;
        else
            result = error & 65535 | 2147942400;
        Module.ThrowHResult((int)result);
    }

    /// <summary>
    /// Reports failure as a returned HRESULT instead of throwing: 0 on success. The exception code
    /// -1073741801 maps to the same value ThrowOutOfMemory uses, and any other code maps to
    /// -2147467259.
    /// </summary>
    public static unsafe int InitCriticalSection(ATL.CComCriticalSection* q)
    {
        int result = 0;
        int error;

        try
        {
            Module.InitializeCriticalSection((_RTL_CRITICAL_SECTION*)q);
        }
        catch
        {
            if (-1073741801 != System.Runtime.InteropServices.Marshal.GetExceptionCode())
                error = -2147467259;
            else
                error = -2147024882;
            result = error;
        }
        return result;
    }

    /// <summary>
    /// The system code goes in first because InitError clears only offsets 4 to 24 and leaves +28
    /// alone.
    /// </summary>
    public static unsafe void InitSystemError(SystemError* q, ushort* Method, ushort* Caller, uint code)
    {
        *(int*)((ulong)q + 28) = (int)code;
        // InitError must run before SetErrorContext, on memory that holds no messages yet. It
        // zeroes the array pointer without freeing it, and SetErrorContext then builds a fresh
        // two-slot array.
        Module.InitError(q);
        Module.SetErrorContext(q, Method, Caller);
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool GrowBuffer(ATL.CAtlArray* q, uint nNewSize)
    {
        uint growBy, initialSize, newMaxSize, grownSize;
        void* initial;
        ATL.CStringT* buffer;
        uint maxSize;

        // Only capacity changes here, measured in 4-byte slots; the count at +4 stays as it is. A
        // request within the current maximum returns true at once.
        maxSize = (uint)(*(int*)((ulong)q + 8));
        if (nNewSize > maxSize)
        {
            // With no buffer yet, the first allocation takes the larger of the grow step and the
            // request. With grow step 0 and request 2 it allocates 2 slots, 8 bytes.
            if (*(int*)(long)q == 0)
            {
                growBy = (uint)(*(int*)((ulong)q + 12));
                if (growBy > nNewSize)
                    initialSize = growBy;
                else
                {
                    initialSize = nNewSize;
                }
                initial = Module.malloc(initialSize << 2);
                *(void**)(long)q = initial;
                // On failure the data pointer has already been set to null and the maximum stays
                // unchanged, so the array is still consistently empty.
                if (initial == null)
                {
                    return false;
                }
                *(int*)((ulong)q + 8) = (int)initialSize;
            }
            else
            {
                growBy = (uint)(*(int*)((ulong)q + 12));
                if (growBy == 0)
                {
                    // A zero grow step is derived from the count: count/8 clamped to the range 4
                    // to 1024. A count of 40 gives 5, and a count of 10 gives 1, which is raised
                    // to 4.
                    growBy = (uint)(*(int*)((ulong)q + 4)) >> 3;
                    if (growBy < 4)
                        growBy = 4;
                    else if (growBy > 1024)
                        growBy = 1024;
                }
                // The new maximum is the larger of the old maximum plus the step and the request.
                // A maximum of 40 with step 5 and a request of 41 gives 45.
                grownSize = growBy + maxSize;
                if (nNewSize < grownSize)
                    newMaxSize = grownSize;
                else
                {
                    newMaxSize = nNewSize;
                }
                // If this allocation fails, the old buffer and its strings stay in place and false
                // is returned.
                buffer = (ATL.CStringT*)Module.malloc(newMaxSize << 2);
                if (buffer == null)
                {
                    return false;
                }
                // Only the count's worth of string pointers is copied. Each block keeps its
                // reference count, since ownership simply moves to the new buffer.
                Module.memmove(buffer, *(ATL.CStringT**)(long)q, (uint)(*(int*)((ulong)q + 4) << 2));
                Module.free(*(void**)(long)q);
                *(ATL.CStringT**)(long)q = buffer;
                *(int*)((ulong)q + 8) = (int)newMaxSize;
            }
        }
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool SetCount(ATL.CAtlArray* q, uint nNewSize, int nGrowBy)
    {
        uint count, data, remaining;
        ATL.CStringT* element;

        unchecked
        {
            // -1 keeps the stored grow step; any other value replaces it before growth is
            // computed.
            if (nGrowBy != -1)
                *(int*)((ulong)q + 12) = nGrowBy;
            // A new size of 0 releases every string and the buffer, and zeroes the pointer, count
            // and maximum. The grow step is kept.
            if (nNewSize == 0)
            {
                data = (uint)(*(int*)(long)q);
                if (data != 0)
                {
                    remaining = (uint)(*(int*)((ulong)q + 4));
                    if (0 < remaining)
                    {
                        element = (ATL.CStringT*)data;
                        do
                        {
                            Module.DestroyString(element);
                            element = (ATL.CStringT*)((ulong)element + 4);
                            remaining = remaining - 1;
                        } while (remaining > 0);
                    }
                    Module.free(*(void**)(long)q);
                    *(int*)(long)q = 0;
                }
                *(int*)((ulong)q + 4) = 0;
                *(int*)((ulong)q + 8) = 0;
            }
            else if (nNewSize > (uint)(*(int*)((ulong)q + 8)))
            {
                // Past the maximum, the buffer grows first. If that fails, false is returned with
                // the count and the strings untouched.
                if (!Module.GrowBuffer(q, nNewSize))
                    return false;
                count = (uint)(*(int*)((ulong)q + 4));
                // Slots from the old count up to the new size each get their own empty string.
                // Growing from 2 to 5 constructs slots 2, 3 and 4.
                Module.ConstructStrings((ATL.CStringT*)((ulong)count * 4 + (ulong)(*(ATL.CStringT**)(long)q)), nNewSize - count);
                *(int*)((ulong)q + 4) = (int)nNewSize;
            }
            else
            {
                count = (uint)(*(int*)((ulong)q + 4));
                // Within capacity, the tail is either filled with empty strings or released.
                // Shrinking from 5 to 2 destroys slots 2 to 4; an equal size changes nothing but
                // the stored count.
                if (nNewSize > count)
                    Module.ConstructStrings((ATL.CStringT*)((ulong)count * 4 + (ulong)(*(ATL.CStringT**)(long)q)), nNewSize - count);
                else if (count > nNewSize)
                    Module.DestructStrings((ATL.CStringT*)((ulong)nNewSize * 4 + (ulong)(*(ATL.CStringT**)(long)q)), count - nNewSize);
                *(int*)((ulong)q + 4) = (int)nNewSize;
            }
            return true;
        }
    }

    /// <summary>
    /// Throws the exception that matches the HRESULT, so E_OUTOFMEMORY gives OutOfMemoryException.
    /// </summary>
    public static void ThrowHResult(int hr)
    {
        // Marshal.ThrowExceptionForHR throws only for failure values, so a zero or positive hr
        // returns normally.
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
    }

    /// <summary>
    /// Allocates a string block with room for nAlloc characters and one reference, holding the
    /// first nLength characters of psz, and returns the address of its characters.
    /// </summary>
    private static unsafe ushort* AllocateString(int nAlloc, ushort* psz, int nLength)
    {
        byte* data;
        ushort* chars;

        // The block is 16 header bytes plus nAlloc+1 wide characters, the extra one for the
        // terminator. nAlloc 0 gives 18 bytes.
        data = (byte*)Module.malloc((uint)(16 + (nAlloc + 1) * 2));
        if (data == null)
            Module.ThrowOutOfMemory();
        *(int*)data = 0;
        *(int*)(data + 4) = nLength;
        *(int*)(data + 8) = nAlloc;
        *(int*)(data + 12) = 1;
        // Callers store this character address, not the block address. DestroyString, PrepareWrite
        // and SetLength step back 16 bytes from it to reach the header.
        chars = (ushort*)(data + 16);
        if (nLength > 0)
            Module.memmove(chars, psz, (uint)(nLength * 2));
        // The terminator goes after the copied length, not after nAlloc, so unused capacity beyond
        // it is left unset.
        chars[nLength] = 0;
        return chars;
    }

    /// <summary>
    /// Drops one reference to the string's block and frees the block when none is left.
    /// </summary>
    public static unsafe void DestroyString(ATL.CStringT* q)
    {
        int* data;

        data = (int*)(*(int*)q - 16);
        // Several strings may share one block. Only the release that brings the count at +12 to
        // zero or below frees it, and the atomic decrement keeps concurrent releases from both
        // freeing.
        if (Module.InterlockedDecrement((int*)((ulong)data + 12)) <= 0)
            Module.free(data);
    }

    /// <summary>
    /// Each of the nElements slots gets an empty string of its own.
    /// </summary>
    public static unsafe void ConstructStrings(ATL.CStringT* pElements, uint nElements)
    {
        uint i;

        // Each slot gets a separate 18-byte block with one reference, rather than a shared empty
        // block.
        for (i = 0; i < nElements; i++)
            *(int*)((ulong)pElements + (ulong)(i * 4)) = (int)(long)Module.AllocateString(0, null, 0);
    }

    /// <summary>
    /// Replaces a shared buffer with a private copy that has room for nLength characters.
    /// </summary>
    public static unsafe void ForkString(ATL.CSimpleStringT* q, int nLength)
    {
        ushort* chars;

        chars = (ushort*)(long)(*(int*)q);
        *(int*)q = (int)(long)Module.AllocateString(nLength, chars, *(int*)((long)chars - 12));
        // The address of the local pointer serves as a string object, so one reference is dropped
        // from the old block. Other holders keep it alive, because PrepareWrite forks only when
        // the count is above 1.
        Module.DestroyString((ATL.CStringT*)&chars);
    }

    /// <summary>
    /// Grows a buffer this string owns alone to nLength characters, keeping its characters.
    /// </summary>
    public static unsafe void ReallocateString(ATL.CSimpleStringT* q, int nLength)
    {
        ushort* chars;

        chars = (ushort*)(long)(*(int*)q);
        *(int*)q = (int)(long)Module.AllocateString(nLength, chars, *(int*)((long)chars - 12));
        // Frees the old block directly, without checking its count. This is only correct because
        // PrepareWrite calls it when this string holds the only reference.
        Module.free((void*)((long)chars - 16));
    }

    /// <summary>
    /// Sets the length and writes the terminator after it.
    /// </summary>
    private static unsafe void SetLength(ATL.CSimpleStringT* q, int nLength)
    {
        *(int*)(*(int*)q - 12) = nLength;
        ((ushort*)(long)(*(int*)q))[nLength] = 0;
    }

    public static unsafe void SetString(ATL.CSimpleStringT* q, ushort* pszSrc, int nLength)
    {
        // PrepareWrite may replace the block, so the character pointer is read from q only after
        // it returns.
        Module.PrepareWrite(q, nLength);
        if (nLength > 0)
            Module.memmove((ushort*)(long)(*(int*)q), pszSrc, (uint)(nLength * 2));
        // SetLength relies on PrepareWrite having made room for nLength characters plus the
        // terminator.
        Module.SetLength(q, nLength);
    }

    public static unsafe void AppendString(ATL.CSimpleStringT* q, ushort* pszSrc, int nLength)
    {
        int length;

        // The old length is read before PrepareWrite, because it locates where the new characters
        // go. Appending "cd" to "ab" copies to index 2 and sets the length to 4.
        length = *(int*)(*(int*)q - 12);
        Module.PrepareWrite(q, length + nLength);
        // The destination is re-read from q after PrepareWrite, since a fork or reallocation moves
        // the characters.
        if (nLength > 0)
            Module.memmove((ushort*)(long)(*(int*)q) + length, pszSrc, (uint)(nLength * 2));
        Module.SetLength(q, length + nLength);
    }

    public static unsafe void AppendChar(ATL.CSimpleStringT* q, ushort ch)
    {
        // The parameter's own address serves as a one-character source, so no terminator is
        // needed.
        Module.AppendString(q, &ch, 1);
    }

    /// <summary>
    /// Empties the Error part: code, source and the message array.
    /// </summary>
    public static unsafe void InitError(SystemError* q)
    {
        int i;

        // Clears the six ints from +4 to +24: code, source, and the array's data pointer, count,
        // maximum and grow step. +0 and the system code at +28 are kept.
        for (i = 4; i < 28; i += 4)
            *(int*)((ulong)q + (ulong)i) = 0;
    }

    /// <summary>
    /// Records the method and its caller as the error's two messages, method first.
    /// </summary>
    public static unsafe void SetErrorContext(SystemError* q, ushort* Method, ushort* Caller)
    {
        ATL.CAtlArray* messages;

        messages = (ATL.CAtlArray*)((ulong)q + 12);
        // The -1 keeps the array's grow step. On the fresh array left by InitError this allocates
        // two slots and fills them with empty strings.
        if (!Module.SetCount(messages, 2, -1))
            Module.ThrowOutOfMemory();
        // Slot 0 receives Method and slot 1 receives Caller. A null for either leaves that slot
        // empty.
        Module.AssignString((ATL.CStringT*)(long)(*(int*)messages), Method);
        Module.AssignString((ATL.CStringT*)((ulong)(*(int*)messages) + 4), Caller);
    }

    /// <summary>
    /// Frees the bins and the chain of node blocks, each of which starts with the next block's
    /// address, and leaves the map empty.
    /// </summary>
    public static unsafe void RemoveAllNodes(ATL.CAtlMap* q)
    {
        int block, next;

        // The bins pointer at +0 goes to free even when it is null, which free ignores.
        Module.free((void*)(long)(*(int*)q));
        block = *(int*)((ulong)q + 40);
        while (block != 0)
        {
            // The next block's address is read before the current block is freed, since it is
            // stored inside that block.
            next = *(int*)(long)block;
            Module.free((void*)(long)block);
            block = next;
        }
        *(int*)q = 0;
        *(int*)((ulong)q + 4) = 0;
        *(int*)((ulong)q + 40) = 0;
        *(int*)((ulong)q + 44) = 0;
    }

    public static unsafe void DestroyPort(Port* q)
    {
        Module.DestroyString(Module.GetPortName(q));
    }

    public static unsafe void DestroyLprPort(LPRPort* q)
    {
        // The strings at +28 and +20 are released before the Port part, whose name sits at +12.
        Module.DestroyString((ATL.CStringT*)((ulong)q + 28));
        Module.DestroyString((ATL.CStringT*)((ulong)q + 20));
        Module.DestroyPort((Port*)q);
    }

    /// <summary>
    /// Releases and deletes each printer, then frees the array.
    /// </summary>
    public static unsafe void DestroyPrinters(Printers* q)
    {
        uint i;
        Printer* printer;

        // The count at +4 bounds the walk over the pointer array at +0. Each entry is a 4-byte
        // Printer pointer.
        for (i = 0; i < (uint)(*(int*)((ulong)q + 4)); i++)
        {
            printer = (Printer*)(long)(*(int*)((ulong)(*(int*)q) + (ulong)(i * 4)));
            // Null entries are skipped, so a partly filled array can be torn down.
            if (printer != null)
            {
                Module.ReleasePrinter(printer);
                Module.delete(printer);
            }
        }
        // The array is freed but its fields are not reset, so the object must not be used
        // afterwards.
        Module.free((void*)(long)(*(int*)q));
    }

    /// <summary>
    /// Resolves the host name and stores its dotted address in the string at +28; a name that
    /// does not resolve leaves that string empty.
    /// </summary>
    public static unsafe void ResolveHostAddress(IPPort* q, int host)
    {
        ATL.CW2AEX ansi;
        hostent* entry;
        ushort* address = stackalloc ushort[16];

        *(int*)&ansi = (int)(long)((byte*)&ansi + 4);
        // The host name is converted with the current ANSI code page from GetACP, since
        // gethostbyname takes a narrow string.
        Module.ConvertToAnsi(&ansi, (ushort*)(long)host, Module.GetACP());
        entry = Module.gethostbyname((sbyte*)(long)(*(int*)&ansi));
        // The ANSI buffer is freed right after the lookup. The hostent result does not point into
        // it, so only entry is used from here on.
        Module.FreeAnsiBuffer(&ansi);
        // A name that does not resolve takes this path: null is assigned, which leaves the address
        // string empty.
        if (entry == null)
        {
            Module.AssignString((ATL.CStringT*)((ulong)q + 28), null);
            return;
        }
        Module.MultiByteToWideChar(0, 0, Module.inet_ntoa(*(in_addr*)entry->h_addr_list[0]), -1, address, 16);
        Module.AssignString((ATL.CStringT*)((ulong)q + 28), address);
    }

    /// <summary>
    /// A printer is networked when its attributes hold PRINTER_ATTRIBUTE_NETWORK (0x10).
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool IsNetworked(Printer* q)
    {
        return (q->Attributes & 16) != 0;
    }
}
