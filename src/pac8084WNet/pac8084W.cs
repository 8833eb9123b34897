/*
 * Exposes a native x64 library for a counter module to .NET as static methods that take a slot
 * number and, for most calls, a channel number. Each public method calls one P/Invoke declaration
 * in the nested class and forwards its arguments. Where the native side writes an int through a
 * ref parameter, the wrapper reads it into a local and narrows it to the low 16 bits before
 * handing it back. Most wrappers return the native short status code, but the void wrappers drop
 * it, so callers of those cannot see whether the call succeeded.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace pac8084WNet
{
    public class pac8084W
    {
        /// <summary>
        /// Holds the DllImport declarations, so the native library is loaded the first time any of
        /// them is called; if the DLL cannot be found, that call throws DllNotFoundException.
        /// </summary>
        private class NativeMethods
        {
            //---pac_i8084W_UWP_x64.dll---//
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_GetLibVersion();
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_GetFirmwareVersion(int slot, ref short firmware);
            /// <summary>
            /// The buffer is passed with no length, so the native function only gets a pointer to
            /// it and the caller decides how large it is.
            /// </summary>
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_GetLibDate(byte[] libDate);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_InitDriver(int Slot);

            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_SetChannelMode(int Slot, int Channel, short Mode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadCntABPhase(int Slot, int Channel, ref int Cnt32U, ref int Overflow);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadCntPulseDir(int Slot, int Channel, ref int Cnt32U, ref int Overflow);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadCntUpDown(int Slot, int Channel, ref int Cnt32U, ref int Overflow);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadFreq(int Slot, int Channel, ref uint Freq);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadFreq_Float(int Slot, int Channel, ref float Freq);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadCntUp(int Slot, int Channel, ref uint Cnt32U, ref int OverFlow);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ClrCnt(int Slot, int Channel);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ClrCnt_All(int Slot);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_RecoverDefaultSetting(int Slot);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadXorRegister(int Slot, int Channel, ref int XorReg);

            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_SetXorRegister(int Slot, int Channel, short XorReg);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadChannelMode(int Slot, int Channel, ref int Mode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadLowPassFilter_Us(int Slot, int Channel, ref ushort Us);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_SetLowPassFilter_Us(int Slot, int Channel, ushort Us);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_ReadLowPassFilter_Status(int Slot, int Channel, ref int Status);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_SetLowPassFilter_Status(int Slot, int Channel, short Status);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_ReadFreqMode(int Slot, int Channel, ref int Mode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_SetFreqMode(int Slot, int Channel, short Mode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern ushort pac_i8084W_ReadFreqTimeoutValue(int Slot, int Channel);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern void pac_i8084W_SetFreqTimeoutValue(int Slot, int Channel, ushort TimeOutValue);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadDI_Xor(int Slot, ref int DI);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_ReadDI_XorLPF(int Slot, ref int DI);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_SetEdgeDetectMode(int Slot, int Channel, int EdgeMode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_GetEdgeDetectMode(int Slot, int Channel, ref int EdgeMode);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_EepWriteWord(int Slot, int Addr, int Value);
            [DllImport("pac_i8084W_UWP_x64.dll")]
            public static extern short pac_i8084W_EepReadWord(int Slot, int Addr, ref int Value);

        }

        public static short LibVersion()
        {
            return NativeMethods.pac_i8084W_GetLibVersion();

        }

        /// <summary>
        /// Passes firmware straight through by ref, so the native call writes into the caller's
        /// variable directly with no narrowing.
        /// </summary>
        public static short FirmwareVersion(int slot, ref short firmware)
        {
            return NativeMethods.pac_i8084W_GetFirmwareVersion(slot, ref firmware);
        }

        public static string LibDate()
        {
            // Allocates 32 bytes for the native call to fill; zero bytes it leaves untouched at
            // the end are removed by AscArr2Str.
            byte[] lib_Date = new Byte[32];

            NativeMethods.pac_i8084W_GetLibDate(lib_Date);
            // The conversion trims trailing NUL characters, so a buffer starting with 'A','B' and
            // then zeros comes back as "AB".
            return AscArr2Str(lib_Date);
        }

        public static short Init(int slot)
        {
            return NativeMethods.pac_i8084W_InitDriver(slot);
        }

        public static short SetLED(int slot, uint led)
        {
            return 0;
        }

        //Transform an ASCII byte array into a String
        private static String AscArr2Str(byte[] b)
        {
            // Encoding.ASCII replaces any byte above 0x7F with '?' before the widening to UTF-16.
            byte[] unicodeBytes = Encoding.Convert(Encoding.ASCII, Encoding.Unicode, b);

            // TrimEnd removes only trailing NULs; a NUL inside the text followed by non-zero bytes
            // stays in the result.
            return Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length).TrimEnd('\0');
        }

        //Convert Byte array to a String
        public static string Arr2Str(Byte[] buffer)
        {
            // Unlike AscArr2Str, this reads the buffer as little-endian UTF-16 at two bytes per
            // character and does not trim NULs.
            return new System.Text.UnicodeEncoding().GetString(buffer, 0, buffer.Length);
        }

        public static short SetChannelMode(int Slot, int Channel, short Mode)
        {
            return NativeMethods.pac_i8084W_SetChannelMode(Slot, Channel, Mode);
        }

        public static short ReadChannelMode(int Slot, int Channel, ref short Mode)
        {
            // The native call fills a 32-bit int, so the wrapper reads into a local and copies
            // only the low half into the caller's short.
            int mode = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadChannelMode(Slot, Channel, ref mode);
            // Masking keeps the low 16 bits, and the cast under default unchecked arithmetic sends
            // 0x8000 to 0xFFFF to negative values, so 0xFFFF becomes -1.
            Mode = (short)(mode & 0xffff);
            return errorcode;
        }

        public static void RecoverDefaultSetting(int Slot)
        {
            NativeMethods.pac_i8084W_RecoverDefaultSetting(Slot);
        }

        public static short ReadPulseDir(int Slot, int Channel, ref int Cnt32U, ref short Overflow)
        {
            int overflow = 0;
            // Cnt32U goes straight through by ref; only the overflow value is read into a local
            // and narrowed.
            short errorcode = NativeMethods.pac_i8084W_ReadCntPulseDir(Slot, Channel, ref Cnt32U, ref overflow);
            Overflow = (short)(overflow & 0xffff);
            return errorcode;
        }

        public static short ReadUpDown(int Slot, int Channel, ref int Cnt32U, ref short Overflow)
        {
            int overflow = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadCntUpDown(Slot, Channel, ref Cnt32U, ref overflow);
            Overflow = (short)(overflow & 0xffff);
            return errorcode;
        }

        public static short ReadFreq(int Slot, int Channel, ref uint Freq)
        {
            return NativeMethods.pac_i8084W_ReadFreq(Slot, Channel, ref Freq);
        }

        public static short ReadFreqFloat(int Slot, int Channel, ref float Freq)
        {
            return NativeMethods.pac_i8084W_ReadFreq_Float(Slot, Channel, ref Freq);
        }

        /// <summary>
        /// OverFlow is ushort here, unlike the other counter reads, so an overflow value of 0xFFFF
        /// comes back as 65535 and not -1.
        /// </summary>
        public static short ReadUpCnt(int Slot, int Channel, ref uint Cnt32U, ref ushort OverFlow)
        {
            int overflow = 0;
            // The native declaration takes Cnt32U as uint, so the 32-bit count is handed back
            // unsigned without any narrowing.
            short errorcode = NativeMethods.pac_i8084W_ReadCntUp(Slot, Channel, ref Cnt32U, ref overflow);
            OverFlow = (ushort)(overflow & 0xffff);
            return errorcode;
        }

        public static short ReadABPhase(int Slot, int Channel, ref int Cnt32U, ref short Overflow)
        {
            int overflow = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadCntABPhase(Slot, Channel, ref Cnt32U, ref overflow);
            Overflow = (short)(overflow & 0xffff);
            return errorcode;
        }

        /// <summary>
        /// The native call returns a short status, which this void wrapper drops.
        /// </summary>
        public static void ClrCnt(int Slot, int Channel)
        {
            NativeMethods.pac_i8084W_ClrCnt(Slot, Channel);
        }

        /// <summary>
        /// As with ClrCnt, the native status from clearing every channel on the slot is dropped.
        /// </summary>
        public static void ClrAllCnt(int Slot)
        {
            NativeMethods.pac_i8084W_ClrCnt_All(Slot);
        }

        /// <summary>
        /// Uses the same low-16-bit narrowing as ReadChannelMode, so a register value of 0x0001FFFF
        /// comes back as -1.
        /// </summary>
        public static short ReadXor(int Slot, int Channel, ref short XorReg)
        {
            int xor_reg = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadXorRegister(Slot, Channel, ref xor_reg);
            XorReg = (short)(xor_reg & 0xffff);
            return errorcode;
        }

        /// <summary>
        /// The short is passed as is; the native declaration also takes a short, so no conversion
        /// happens.
        /// </summary>
        public static short SetXor(int Slot, int Channel, short XorReg)
        {
            return NativeMethods.pac_i8084W_SetXorRegister(Slot, Channel, XorReg);
        }

        public static short ReadLowPassFilter_Us(int Slot, int Channel, ref ushort Us)
        {
            return NativeMethods.pac_i8084W_ReadLowPassFilter_Us(Slot, Channel, ref Us);
        }

        public static short SetLowPassFilter_Us(int Slot, int Channel, ushort Us)
        {
            return NativeMethods.pac_i8084W_SetLowPassFilter_Us(Slot, Channel, Us);
        }

        /// <summary>
        /// The local starts at 0 and the native function returns nothing, so Status is 0 unless the
        /// native call writes to it.
        /// </summary>
        public static void ReadLowPassFilter_Status(int Slot, int Channel, ref short Status)
        {
            int status = 0;
            NativeMethods.pac_i8084W_ReadLowPassFilter_Status(Slot, Channel, ref status);
            Status = (short)(status & 0xffff);
        }

        public static void SetLowPassFilter_Status(int Slot, int Channel, short Status)
        {
            NativeMethods.pac_i8084W_SetLowPassFilter_Status(Slot, Channel, Status);
        }

        /// <summary>
        /// Same pattern as ReadLowPassFilter_Status: the native function is void, and Mode is the
        /// narrowed low half of a local that starts at 0.
        /// </summary>
        public static void ReadFreqMode(int Slot, int Channel, ref short Mode)
        {
            int mode = 0;
            NativeMethods.pac_i8084W_ReadFreqMode(Slot, Channel, ref mode);
            Mode = (short)(mode & 0xffff);
        }

        public static void SetFreqMode(int Slot, int Channel, short Mode)
        {
            NativeMethods.pac_i8084W_SetFreqMode(Slot, Channel, Mode);
        }

        /// <summary>
        /// The timeout comes back as the return value itself, with no status code to check.
        /// </summary>
        public static ushort ReadFreqTimeoutValue(int Slot, int Channel)
        {
            return NativeMethods.pac_i8084W_ReadFreqTimeoutValue(Slot, Channel);
        }

        public static void SetFreqTimeoutValue(int Slot, int Channel, ushort TimeOutValue)
        {
            NativeMethods.pac_i8084W_SetFreqTimeoutValue(Slot, Channel, TimeOutValue);
        }

        /// <summary>
        /// Narrows the native int to its low 16 bits the same way as ReadChannelMode, reading the
        /// whole slot with no channel argument.
        /// </summary>
        public static short ReadDI_Xor(int Slot, ref short DI)
        {
            int di = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadDI_Xor(Slot, ref di);
            DI = (short)(di & 0xffff);
            return errorcode;
        }

        /// <summary>
        /// Same narrowing as ReadDI_Xor but calls the low-pass-filtered native read.
        /// </summary>
        public static short ReadDI_XorLPF(int Slot, ref short DI)
        {
            int di = 0;
            short errorcode = NativeMethods.pac_i8084W_ReadDI_XorLPF(Slot, ref di);
            DI = (short)(di & 0xffff);
            return errorcode;
        }

        /// <summary>
        /// The native status is dropped, and Mode stays at the narrowed 0 from the local unless the
        /// native call writes to it.
        /// </summary>
        public static void GetEdgeMode(int Slot, int Channel, ref short Mode)
        {
            int mode = 0;
            NativeMethods.pac_i8084W_GetEdgeDetectMode(Slot, Channel, ref mode);
            Mode = (short)(mode & 0xffff);
        }

        /// <summary>
        /// The short widens implicitly to the int the native side expects, with sign extension, and
        /// the returned status is dropped.
        /// </summary>
        public static void SetEdgeMode(int Slot, int Channel, short Mode)
        {
            NativeMethods.pac_i8084W_SetEdgeDetectMode(Slot, Channel, Mode);
        }

        /// <summary>
        /// The short widens to int with sign extension, so data of -1 reaches the native call as
        /// 0xFFFFFFFF, not 0x0000FFFF.
        /// </summary>
        public static short WriteEEP(int slot, int addr, short data)
        {
            return NativeMethods.pac_i8084W_EepWriteWord(slot, addr, data);
        }

        public static short ReadEEP(int slot, int addr, ref short data)
        {
            int data_value = 0;
            short errorcode = NativeMethods.pac_i8084W_EepReadWord(slot, addr, ref data_value);
            // No mask is applied, but the unchecked cast still keeps only the low 16 bits, so
            // 0x1234ABCD becomes (short)0xABCD, which is -21555.
            data = (short)data_value;
            return errorcode;
        }
    }
}
