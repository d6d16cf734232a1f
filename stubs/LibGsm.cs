// Hands GSM 06.10 to Debian's libgsm1 (libgsm.so.1), the served library that does the coding,
// for the stand-ins of Windows ACM and of the GSM codec.
using System;
using System.Runtime.InteropServices;

internal sealed class LibGsm : IDisposable
{
    public const int FrameSamples = 160;
    public const int FrameBytes = 33;
    const int GSM_OPT_WAV49 = 4;

    [DllImport("libgsm.so.1")] static extern IntPtr gsm_create();
    [DllImport("libgsm.so.1")] static extern void gsm_destroy(IntPtr gsm);
    [DllImport("libgsm.so.1")] static extern int gsm_option(IntPtr gsm, int option, ref int value);
    [DllImport("libgsm.so.1")] static extern unsafe void gsm_encode(IntPtr gsm, short* samples, byte* frame);
    [DllImport("libgsm.so.1")] static extern unsafe int gsm_decode(IntPtr gsm, byte* frame, short* samples);

    IntPtr handle;

    /// <summary>
    /// wav49: the Microsoft GSM 6.10 layout, two frames in a 65-byte block.
    /// </summary>
    public LibGsm(bool wav49)
    {
        handle = gsm_create();
        if (wav49)
        {
            int on = 1;
            gsm_option(handle, GSM_OPT_WAV49, ref on);
        }
    }

    public unsafe void Encode(short[] samples, int sampleOffset, byte[] frame, int frameOffset)
    {
        fixed (short* s = &samples[sampleOffset])
        fixed (byte* f = &frame[frameOffset])
            gsm_encode(handle, s, f);
    }

    public unsafe void Decode(byte[] frame, int frameOffset, short[] samples, int sampleOffset)
    {
        fixed (byte* f = &frame[frameOffset])
        fixed (short* s = &samples[sampleOffset])
            gsm_decode(handle, f, s);
    }

    public void Dispose()
    {
        if (handle != IntPtr.Zero)
            gsm_destroy(handle);
        handle = IntPtr.Zero;
    }
}
