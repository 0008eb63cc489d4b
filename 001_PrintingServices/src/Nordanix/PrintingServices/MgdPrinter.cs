/*
 * MgdPrinter calls the Windows spooler through Module and keeps the results in managed fields and
 * in a native Printer block. The Get variants list printer names into a Queue, keeping only those
 * whose Module.IsNetworked result matches the requested network state. Open reads one printer's
 * attributes, duplex setting, driver name and paper list. CanDuplex and isNetworked read the
 * Printer block that Open allocates, so they need a successful Open first. On failure, methods
 * store the Win32 error text in LastErrorMessage and return false, and __dtor or Finalize later
 * frees the native blocks.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System;

namespace Nordanix.PrintingServices
{
    // Wrapper for CPrinter, NTWorkstation and PrintMgr
    public partial class MgdPrinter
    {
        /// <summary>
        /// Native blocks stay null until allocated; Open allocates pPrinter, and Finalize frees
        /// each non-null block and sets it back to null.
        /// </summary>
        protected unsafe NTWorkstation* pNtWks;
        protected unsafe PrintMgr* pPrintMgr;
        protected unsafe Printer* pPrinter;
        /// <summary>
        /// Open fills Papers and PaperCount together; Papers always has PaperCount entries, and
        /// PaperCount is never below 0.
        /// </summary>
        public PaperType[] Papers;
        public int PaperCount;
        /// <summary>
        /// Fail sets this, and a later success does not clear it.
        /// </summary>
        public string LastErrorMessage;

        /// <summary>
        /// Copies s into UTF-16 HGlobal memory that must be freed with FreeString, and returns null
        /// instead of throwing on ArgumentException or OutOfMemoryException.
        /// </summary>
        protected static unsafe UInt16* GetUnmanagedString(string s)
        {
            UInt16* q = null;
            try
            {
                IntPtr p = Marshal.StringToHGlobalUni(s);
                q = (UInt16*) p.ToPointer();

                return q;
            }
            catch (System.ArgumentException)
            {
                return null;
            }
            catch (System.OutOfMemoryException)
            {
                return null;
            }
        }

        protected static unsafe void FreeString(UInt16* s)
        {
            IntPtr p = new IntPtr(s);
            Marshal.FreeHGlobal(p);
        }

        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public bool Get([In] string asComputer, [In] Queue q)
        {
            // Uses the same flags as GetLocal, but with Irrelevant, so every enumerated printer is
            // queued.
            return Get(asComputer, q, 8u, Network.Irrelevant);
        }

        public unsafe MgdPrinter()
        {
            pPrinter = null;
            pNtWks = null;
            pPrintMgr = null;
        }

        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public unsafe bool CanDuplex()
        {
            // Any nonzero duplex mode counts as duplex; a printer without a DEVMODE was stored as
            // 0 by Open.
            return pPrinter->sdmDuplex != (short) 0;
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public bool GetLocal([In] string asServer, [In] Queue q)
        {
            // Keeps only the printers for which Module.IsNetworked returns false.
            return Get(asServer, q, 8u, Network.Local);
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public bool GetNetworked([In] string asComputer, [In] Queue q)
        {
            // Uses other enumeration flags than GetLocal and keeps only the printers for which
            // Module.IsNetworked returns true.
            return Get(asComputer, q, 2u, Network.Networked);
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public unsafe bool isNetworked()
        {
            return Module.IsNetworked(pPrinter);
        }
        /// <summary>
        /// Suppresses finalization before running Finalize, so the native blocks are released here
        /// exactly once.
        /// </summary>
        public void __dtor()
        {
            GC.SuppressFinalize(this);
            Finalize();
        }
        private string model = "";

        /// <summary>
        /// Lists through EnumPrintersW, at level 2 with the given flags, the printers of
        /// asComputer (null: this machine) whose network state fits network, and enqueues their
        /// names. Networked is decided by Module.IsNetworked, as isNetworked decides it.
        /// </summary>
        [return:MarshalAsAttribute(UnmanagedType.U1)]
        protected unsafe bool Get([In] string asComputer, [In] Queue q, uint flags, Network network)
        {
            uint needed = 0, returned = 0;
            UInt16* computer = asComputer == null ? null : GetUnmanagedString(asComputer);
            IntPtr buffer = IntPtr.Zero;
            // A scratch Printer reused for each entry; only Attributes is set, which is what
            // Module.IsNetworked is given.
            Printer printer = new Printer();
            try
            {
                // The first call asks for the size of the buffer.
                if (Module.EnumPrintersW(flags, computer, 2u, null, 0u, &needed, &returned) == 0 && needed == 0)
                    return Fail();
                // The buffer is sized from the first call's needed value, and that same size is
                // passed to the second call.
                buffer = Marshal.AllocHGlobal((int) needed);
                if (Module.EnumPrintersW(flags, computer, 2u, (byte*) buffer.ToPointer(), needed, &needed, &returned) == 0)
                    return Fail();
                // The records sit at the start of the buffer, and their strings point into the
                // same buffer, so names are copied out before the finally frees it.
                _PRINTER_INFO_2W* info = (_PRINTER_INFO_2W*) buffer.ToPointer();
                for (uint i = 0; i < returned; i++)
                {
                    printer.Attributes = info[i].Attributes;
                    // Example: with Local, the right side is false, so an entry is queued only
                    // when IsNetworked returns false.
                    if (network == Network.Irrelevant || Module.IsNetworked(&printer) == (network == Network.Networked))
                        q.Enqueue(StringNew.getMgd(info[i].pPrinterName));
                }
                return true;
            }
            finally
            {
                // The finally runs on every path, including the Fail returns; FreeHGlobal with
                // IntPtr.Zero does nothing.
                if (computer != null)
                    FreeString(computer);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Opens the printer and reads its attributes, duplex setting, driver name (its model) and
        /// papers. An unknown name gives false, with LastErrorMessage set.
        /// </summary>
        [return:MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool Open([In] string asPrinter)
        {
            void* handle = null;
            uint needed = 0;
            UInt16* name = GetUnmanagedString(asPrinter);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                if (Module.OpenPrinterW(name, &handle, null) == 0)
                    return Fail();
                // This call only reports the needed size, so its result is ignored.
                Module.GetPrinterW(handle, 2u, null, 0u, &needed);
                buffer = Marshal.AllocHGlobal((int) needed);
                if (Module.GetPrinterW(handle, 2u, (byte*) buffer.ToPointer(), needed, &needed) == 0)
                    return Fail();
                _PRINTER_INFO_2W* info = (_PRINTER_INFO_2W*) buffer.ToPointer();
                // The block is reused across Open calls and reset so that no field from an earlier
                // printer remains.
                if (pPrinter == null)
                    pPrinter = (Printer*) Marshal.AllocHGlobal(sizeof(Printer)).ToPointer();
                *pPrinter = new Printer();
                pPrinter->Attributes = info->Attributes;
                pPrinter->sdmDuplex = info->pDevMode == null ? (short) 0 : info->pDevMode->dmDuplex;
                model = StringNew.getMgd(info->pDriverName) ?? "";

                // DC_PAPERS (2) gives the paper ids, DC_PAPERNAMES (16) their names, 64 characters
                // each and not terminated when they fill all 64.
                PaperCount = Math.Max(0, Module.DeviceCapabilitiesW(name, info->pPortName, 2, null, null));
                // Math.Max turns an error result of -1 into 0, so a failed query gives an empty
                // Papers array.
                Papers = new PaperType[PaperCount];
                // Example: 3 papers give 4 id slots and 193 name characters, each with one spare
                // slot.
                UInt16[] ids = new UInt16[PaperCount + 1];
                UInt16[] names = new UInt16[PaperCount * 64 + 1];
                UInt16* paperName = stackalloc UInt16[65];
                fixed (UInt16* pIds = ids, pNames = names)
                {
                    Module.DeviceCapabilitiesW(name, info->pPortName, 2, pIds, null);
                    Module.DeviceCapabilitiesW(name, info->pPortName, 16, pNames, null);
                    for (int i = 0; i < PaperCount; i++)
                    {
                        // Copies 128 bytes, which is the 64 UTF-16 characters of paper i;
                        // paperName[64] then terminates names that fill all 64.
                        Buffer.MemoryCopy(pNames + i * 64, paperName, 128, 128);
                        paperName[64] = 0;
                        Papers[i] = new PaperType(pIds[i], paperName);
                    }
                }
                return true;
            }
            finally
            {
                // The handle is closed even when a later step fails.
                if (handle != null)
                    Module.ClosePrinter(handle);
                FreeString(name);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The driver name read by Open; empty before it.
        /// </summary>
        public string getModel()
        {
            return model;
        }

        private bool Fail()
        {
            // Reads the code through Marshal.GetLastWin32Error and keeps the system's message text
            // for it.
            LastErrorMessage = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;
            return false;
        }

        /// <summary>
        /// Releases the native parts; a second call finds them null and does nothing.
        /// </summary>
        protected unsafe void Finalize()
        {
            if (pPrinter != null)
            {
                // Module releases the block's contents while it is still valid, and only then is
                // the block itself freed.
                Module.ReleasePrinter(pPrinter);
                Marshal.FreeHGlobal(new IntPtr(pPrinter));
                pPrinter = null;
            }
            if (pPrintMgr != null)
            {
                Module.ReleasePrintMgr(pPrintMgr);
                Marshal.FreeHGlobal(new IntPtr(pPrintMgr));
                pPrintMgr = null;
            }
            if (pNtWks != null)
            {
                // pNtWks is only freed, with no Module release call.
                Marshal.FreeHGlobal(new IntPtr(pNtWks));
                pNtWks = null;
            }
        }
        /// <summary>
        /// Id comes from the paper-id list, and Name is copied into a managed string, so it does
        /// not depend on the buffer passed in.
        /// </summary>
        public class PaperType
        {
            public unsafe PaperType(int nId, UInt16* sName)
            {
                IntPtr p = new IntPtr(sName);

                this.Name = Marshal.PtrToStringUni(p);
                this.Id = nId;

            }
            public string Name;
            public int Id;
        }
        protected enum Network
        {
            /// <summary>
            /// Get checks only for Irrelevant and Networked; Local reaches the filter as "not
            /// networked".
            /// </summary>
            Networked = 2,
            Irrelevant = 0,
            Local = 1
        }
    }
}
