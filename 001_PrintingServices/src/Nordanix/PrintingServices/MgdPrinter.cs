using System.Collections;
using System.Runtime.InteropServices;
using System;

namespace Nordanix.PrintingServices
{
    // Wrapper for CPrinter, NTWorkstation and PrintMgr
    public partial class MgdPrinter
    {
        protected unsafe NTWorkstation* pNtWks;
        protected unsafe PrintMgr* pPrintMgr;
        protected unsafe Printer* pPrinter;
        public PaperType[] Papers;
        public int PaperCount;
        public string LastErrorMessage;

        /// <summary>
        /// Returns null instead of throwing when conversion or allocation fails, so callers must
        /// check for null and release non-null results with FreeString.
        /// </summary>
        protected static unsafe UInt16* GetUnmanagedString(string s)
        {
            UInt16* q = null;
            try
            {
                IntPtr p = Marshal.StringToHGlobalAuto(s);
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
            // Lists printers whatever their network location.
            return Get(asComputer, q, 8u, Network.Irrelevant);
        }

        /// <summary>
        /// Native pointers stay null until a Get call fills them.
        /// </summary>
        public unsafe MgdPrinter()
        {
            pPrinter = null;
            pNtWks = null;
            pPrintMgr = null;
        }

        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public unsafe bool CanDuplex()
        {
            // Requires pPrinter to be set first; any non-zero duplex setting counts as duplex
            // support.
            return pPrinter->sdmDuplex != (short) 0;
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public bool GetLocal([In] string asServer, [In] Queue q)
        {
            return Get(asServer, q, 8u, Network.Local);
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public bool GetNetworked([In] string asComputer, [In] Queue q)
        {
            Get(asComputer, q, 2u, Network.Networked);
            return true;
        }
        [return:MarshalAsAttribute(UnmanagedType.U1)] 
        public unsafe bool isNetworked()
        {
            // Requires pPrinter to be set first.
            return Module.jy(pPrinter);
        }
        public void __dtor()
        {
            // Finalization is suppressed before running Finalize directly, so cleanup runs once
            // here and not again from the finalizer.
            GC.SuppressFinalize(this);
            Finalize();
        }
        public class PaperType
        {
            public unsafe PaperType(int nId, UInt16* sName)
            {
                IntPtr p = new IntPtr(sName);

                // The name is copied into a managed string, so the native buffer may be freed once
                // construction ends.
                this.Name = Marshal.PtrToStringUni(p);
                this.Id = nId;

            }
            public string Name;
            public int Id;
        }
        /// <summary>
        /// Selects which printers Get lists.
        /// </summary>
        protected enum Network
        {
            Networked = 2,
            Irrelevant = 0,
            Local = 1
        }
    }
}
