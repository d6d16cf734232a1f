/*
 * Declares the managed entry points into the native watchdog library WdInterface.dll, all with the
 * C calling convention, plus an enumeration and structures that mirror its data. The 16-bit id
 * returned by WatchdogThreadStartWd is what WatchdogThreadKeepAliveWd and WatchdogThreadStopWd
 * take. Two overloads pin a managed variable, so the pointer-taking imports can be called without
 * an unsafe context at the call site.
 */
using System;
using System.Runtime.InteropServices;

namespace TurboVUi
{
    class WatchdogNative
    {
        //-------------------------------------------------
        //DLLs Imports
        //-------------------------------------------------

        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Open")]
        public static extern unsafe int WatchdogOpen(int * RevInOut,int ct);

        /// <summary>
        /// The form Watchdog calls: the revision by reference, ct 0 as 012 passes it.
        /// </summary>
        public static unsafe int WatchdogOpen(ref int RevInOut)
        {
            // fixed pins RevInOut so the garbage collector cannot move it during the native call;
            // any value written through the pointer lands in the caller's variable.
            fixed (int* rev = &RevInOut)
                return WatchdogOpen(rev, 0);
        }

        #region bool WatchdogConfig(...)
        /// <summary>
        /// Uses default bool marshalling, so the native return is read as a 4-byte Win32 BOOL; the
        /// float array is passed as a pointer to its first element.
        /// </summary>
        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Config")]
        public static extern bool WatchdogConfig(float fMaxTime, float fMinTime, float fRstHold, float[] fMaxOutTime);
        #endregion

        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetWdBits")]
        public static extern unsafe bool WatchdogSetWdBits(byte* bits);

        /// <summary>
        /// Same pinning pattern as WatchdogOpen: only the single byte that bits refers to is pinned
        /// and passed.
        /// </summary>
        public static unsafe bool WatchdogSetWdBits(ref byte bits)
        {
            fixed (byte* b = &bits)
                return WatchdogSetWdBits(b);
        }
        /// <summary>
        /// The returned id is the value to pass to WatchdogThreadKeepAliveWd and
        /// WatchdogThreadStopWd.
        /// </summary>
        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThreadStartWd")]
        public static extern UInt16 WatchdogThreadStartWd();
        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThreadStopWd")]
        public static extern void WatchdogThreadStopWd(UInt16 id);
        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThreadKeepAliveWd")]
        public static extern bool WatchdogThreadKeepAliveWd(UInt16 threadId);
        /// <summary>
        /// Takes a raw pointer, so nothing is marshalled on the caller's behalf; the memory behind
        /// it is used directly, for example a pinned WD_STATUS.
        /// </summary>
        [DllImport("WdInterface.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetWdStatus")]
        public static extern bool WatchdogGetStatus(IntPtr WdStatus);
        //-------------------------------------------------
        //Platform Enumerations
        //-------------------------------------------------
        public enum WD_STATES :
        byte
        {
            /// <summary>
            /// Byte-backed with implicit values 0 through 5 in declaration order, so State in
            /// WD_STATUS takes one byte.
            /// </summary>
            WD_RESET
            , WD_WAITING
            , WD_RUNNING
            , WD_TRIGERED
            , WD_SET_RESET
            , WD_DISABLED
        }
        //-------------------------------------------------
        //Structs
        //------------------------------------------------- 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WD_CONFIG
        {
            /// <summary>
            /// Example: a MaxTime of 500 units means 1000 ms.
            /// </summary>
            public UInt16 MaxTime;		//Time unit is 2ms
            public UInt16 MinTime;		//Time unit is 2ms
            public UInt16 RstHold;		//Time unit is 2ms
            public UInt16 EnableThreadMask;
            public UInt16 MaxOutHoldTime1;//Config time for WD Out#1
            public UInt16 MaxOutHoldTime2;//Config time for WD Out#2
        }

        /// <summary>
        /// Pack = 1 removes padding, so offsets follow the field sizes exactly: WD_CONFIG takes 12
        /// bytes, then 1, 2, 32, 1, 1, 1 and 200, for 250 bytes in total. Without it, CfgWaitTmr
        /// would be aligned after nReboots with a padding byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct WD_STATUS
        {
            public WD_CONFIG Cfg;
            public byte nReboots;
            public UInt16 CfgWaitTmr;
            /// <summary>
            /// A fixed buffer stored inline in the struct; its 16 entries match WD_MAX_THREADS, and
            /// reading it requires an unsafe context.
            /// </summary>
            public fixed ushort Elapsed[16];
            public WD_STATES State;
            public byte ResetStatus;
            public byte IO;              //BIT0 Output0 readeback,  BIT1 Output1 readeback, BIT2 Input
            public fixed byte Extra[200];
        }
        //-------------------------------------------------
        //Constants
        //-------------------------------------------------
        private const int WD_MAX_THREADS = 16;
    }
}
