/*
 * Exercises the pac8084W wrapper against a card whose inputs the tests drive themselves through
 * three extra native entry points: pulse counts, a frequency and the digital input levels. Each
 * fact changes a setting or injects a signal, then reads it back through the wrapper. It checks
 * both the return code, where zero means success, and the value that comes out through the ref
 * argument. Several facts also check what a call must leave untouched, such as neighbouring
 * channels, or slot 0 after calls aimed at slot -1.
 */
using System.Runtime.InteropServices;
using System.Text;
using pac8084WNet;
using Xunit;

namespace tests
{
    // The stand-in card's state is shared by the whole process, so every test lives in this one
    // class, which xunit runs one test after another. Each test starts from the state that the
    // constructor sets: slot 0 initialized, default settings, all counts zero.
    public class pac8084WTests
    {
        /// <summary>
        /// Slot 0 is the slot that Init accepts here; slot 1 fails, as
        /// Init_SucceedsOnCardSlotAndFailsOnEmptySlot checks.
        /// </summary>
        const int Slot = 0;

        // Signals on the card's inputs, which only the stand-in can be given.
        [DllImport("pac_i8084W_UWP_x64.dll")]
        static extern short pac_i8084W_Sim_Pulse(int Slot, int Channel, long Pulses);
        /// <summary>
        /// Sets the frequency a channel sees on its input, which ReadFreq and ReadFreqFloat then
        /// report.
        /// </summary>
        [DllImport("pac_i8084W_UWP_x64.dll")]
        static extern short pac_i8084W_Sim_Freq(int Slot, int Channel, float Freq);
        /// <summary>
        /// Sets the level of every input line at once as one bitmask, with bit n for channel n; for
        /// example, 0x05 drives channels 0 and 2 high.
        /// </summary>
        [DllImport("pac_i8084W_UWP_x64.dll")]
        static extern short pac_i8084W_Sim_DI(int Slot, int DI);

        public pac8084WTests()
        {
            // Init runs first so that the reset calls after it act on an initialized slot; a
            // failed Init stops the test here.
            Assert.Equal(0, pac8084W.Init(Slot));
            pac8084W.RecoverDefaultSetting(Slot);
            pac8084W.ClrAllCnt(Slot);
        }

        [Fact]
        public void DriverInfo_GivesVersionDateAndFirmware()
        {
            short firmware = 0;

            Assert.Equal(0x0100, pac8084W.LibVersion());
            // LibDate's string can end in NUL characters, so these are trimmed before the
            // comparison.
            Assert.Equal("2026/12/13", pac8084W.LibDate().TrimEnd('\0'));
            Assert.Equal(0, pac8084W.FirmwareVersion(Slot, ref firmware));
            Assert.Equal(0x0201, firmware);
        }

        [Fact]
        public void Init_SucceedsOnCardSlotAndFailsOnEmptySlot()
        {
            Assert.Equal(0, pac8084W.Init(0));
            Assert.NotEqual(0, pac8084W.Init(1));
        }

        [Fact]
        public void ChannelMode_ReadsBackWhatWasSet()
        {
            short Mode = 0;

            Assert.Equal(0, pac8084W.SetChannelMode(Slot, 2, 4));
            Assert.Equal(0, pac8084W.ReadChannelMode(Slot, 2, ref Mode));
            Assert.Equal(4, Mode);
        }

        [Fact]
        public void CounterReads_SplitCountIntoLow32BitsAndOverflow()
        {
            int Cnt32U = 0;
            short Overflow = 0;
            uint UpCnt = 0;
            ushort OverFlow = 0;

            // A negative count: -5 is 0xFFFFFFFB with all bits above it set.
            pac_i8084W_Sim_Pulse(Slot, 0, -5);
            Assert.Equal(0, pac8084W.ReadPulseDir(Slot, 0, ref Cnt32U, ref Overflow));
            // Each signed reader returns the low 32 bits of the count as an int and the next 16
            // bits as a short. So -5 gives (-5, -1): the low word is 0xFFFFFFFB and the next 16
            // bits are 0xFFFF.
            Assert.Equal((-5, (short)-1), (Cnt32U, Overflow));
            Assert.Equal(0, pac8084W.ReadUpDown(Slot, 0, ref Cnt32U, ref Overflow));
            Assert.Equal((-5, (short)-1), (Cnt32U, Overflow));
            Assert.Equal(0, pac8084W.ReadABPhase(Slot, 0, ref Cnt32U, ref Overflow));
            Assert.Equal((-5, (short)-1), (Cnt32U, Overflow));
            // ReadUpCnt returns the same bits unsigned: 0xFFFF reads as 65535 instead of -1.
            Assert.Equal(0, pac8084W.ReadUpCnt(Slot, 0, ref UpCnt, ref OverFlow));
            Assert.Equal((0xFFFFFFFBu, (ushort)65535), (UpCnt, OverFlow));

            // Above int.MaxValue the up-counter stays positive.
            pac_i8084W_Sim_Pulse(Slot, 1, 3000000000);
            pac8084W.ReadUpCnt(Slot, 1, ref UpCnt, ref OverFlow);
            // 3000000000 fits in 32 bits, so the overflow is 0. As an int it would read negative,
            // but the uint keeps it at 3000000000.
            Assert.Equal((3000000000u, (ushort)0), (UpCnt, OverFlow));

            // An overflow of 40000 reads signed as -25536 and unsigned through ReadUpCnt.
            pac_i8084W_Sim_Pulse(Slot, 2, (40000L << 32) + 7);
            pac8084W.ReadPulseDir(Slot, 2, ref Cnt32U, ref Overflow);
            // Shifting 40000 left by 32 puts it in the overflow field, and 7 is the low word. As a
            // short, 40000 wraps to 40000 - 65536 = -25536.
            Assert.Equal((7, (short)-25536), (Cnt32U, Overflow));
            pac8084W.ReadUpDown(Slot, 2, ref Cnt32U, ref Overflow);
            Assert.Equal((7, (short)-25536), (Cnt32U, Overflow));
            pac8084W.ReadABPhase(Slot, 2, ref Cnt32U, ref Overflow);
            Assert.Equal((7, (short)-25536), (Cnt32U, Overflow));
            pac8084W.ReadUpCnt(Slot, 2, ref UpCnt, ref OverFlow);
            Assert.Equal((7u, (ushort)40000), (UpCnt, OverFlow));
        }

        [Fact]
        public void Frequency_ReadsInputAndKeepsModeAndTimeout()
        {
            uint Freq = 0;
            float FreqFloat = 0;
            short Mode = 0;

            pac_i8084W_Sim_Freq(Slot, 3, 1500.25f);
            Assert.Equal(0, pac8084W.ReadFreq(Slot, 3, ref Freq));
            // The integer reader gives 1500 for an input of 1500.25, while ReadFreqFloat keeps the
            // fraction.
            Assert.Equal(1500u, Freq);
            Assert.Equal(0, pac8084W.ReadFreqFloat(Slot, 3, ref FreqFloat));
            Assert.Equal(1500.25f, FreqFloat);

            pac8084W.SetFreqMode(Slot, 3, 1);
            pac8084W.ReadFreqMode(Slot, 3, ref Mode);
            Assert.Equal(1, Mode);

            pac8084W.SetFreqTimeoutValue(Slot, 3, 250);
            Assert.Equal(250, pac8084W.ReadFreqTimeoutValue(Slot, 3));
        }

        [Fact]
        public void Clearing_ClrCntClearsOnlyItsChannelAndClrAllCntAll()
        {
            uint UpCnt = 0;
            ushort OverFlow = 0;

            // Each channel gets a different count (channel n gets 100 + n), so a clear that hit
            // the wrong channel would show up.
            for (int Channel = 0; Channel < 8; Channel++)
                pac_i8084W_Sim_Pulse(Slot, Channel, 100 + Channel);

            pac8084W.ClrCnt(Slot, 4);
            pac8084W.ReadUpCnt(Slot, 4, ref UpCnt, ref OverFlow);
            Assert.Equal(0u, UpCnt);
            // Channel 5 still reads its 105 pulses, which shows that ClrCnt(4) cleared only
            // channel 4.
            pac8084W.ReadUpCnt(Slot, 5, ref UpCnt, ref OverFlow);
            Assert.Equal(105u, UpCnt);

            pac8084W.ClrAllCnt(Slot);
            for (int Channel = 0; Channel < 8; Channel++)
            {
                pac8084W.ReadUpCnt(Slot, Channel, ref UpCnt, ref OverFlow);
                Assert.Equal((0u, (ushort)0), (UpCnt, OverFlow));
            }
        }

        [Fact]
        public void Inputs_XorRegisterInvertsItsChannelsBit()
        {
            short XorReg = 0;
            short DI = 0;

            Assert.Equal(0, pac8084W.SetXor(Slot, 1, 1));
            Assert.Equal(0, pac8084W.ReadXor(Slot, 1, ref XorReg));
            Assert.Equal(1, XorReg);

            // Channels 0 and 2 are high; channel 1 is low but reads high through its XOR.
            pac_i8084W_Sim_DI(Slot, 0x05);
            Assert.Equal(0, pac8084W.ReadDI_Xor(Slot, ref DI));
            // The input mask 0x05 XOR the set bit for channel 1 (0x02) gives 0x07.
            Assert.Equal(0x07, DI);
            // DI is reset to 0 so that the 0x07 below must come from ReadDI_XorLPF itself and not
            // from the earlier read.
            DI = 0;
            Assert.Equal(0, pac8084W.ReadDI_XorLPF(Slot, ref DI));
            Assert.Equal(0x07, DI);
        }

        [Fact]
        public void LowPassFilter_ReadsBackTimeAndStatus()
        {
            ushort Us = 0;
            short Status = 0;

            Assert.Equal(0, pac8084W.SetLowPassFilter_Us(Slot, 4, 500));
            Assert.Equal(0, pac8084W.ReadLowPassFilter_Us(Slot, 4, ref Us));
            Assert.Equal(500, Us);

            pac8084W.SetLowPassFilter_Status(Slot, 4, 1);
            pac8084W.ReadLowPassFilter_Status(Slot, 4, ref Status);
            Assert.Equal(1, Status);
        }

        [Fact]
        public void EdgeMode_ReadsBackWhatWasSet()
        {
            short Mode = 0;

            pac8084W.SetEdgeMode(Slot, 5, 2);
            pac8084W.GetEdgeMode(Slot, 5, ref Mode);
            Assert.Equal(2, Mode);
        }

        [Fact]
        public void EEPROM_KeepsWordsIncludingMinusOne()
        {
            short data = 0;

            Assert.Equal(0, pac8084W.WriteEEP(Slot, 10, 1234));
            Assert.Equal(0, pac8084W.WriteEEP(Slot, 11, -1));
            Assert.Equal(0, pac8084W.ReadEEP(Slot, 10, ref data));
            Assert.Equal(1234, data);
            Assert.Equal(0, pac8084W.ReadEEP(Slot, 11, ref data));
            Assert.Equal(-1, data);
        }

        [Fact]
        public void RecoverDefaultSetting_PutsChangedSettingsBack()
        {
            short Mode = 0, XorReg = 0, Status = 0, FreqMode = 0, EdgeMode = 0;
            ushort Us = 0;

            pac8084W.SetChannelMode(Slot, 6, 4);
            pac8084W.SetXor(Slot, 6, 1);
            pac8084W.SetLowPassFilter_Us(Slot, 6, 500);
            pac8084W.SetLowPassFilter_Status(Slot, 6, 1);
            pac8084W.SetFreqMode(Slot, 6, 1);
            pac8084W.SetFreqTimeoutValue(Slot, 6, 250);
            pac8084W.SetEdgeMode(Slot, 6, 2);

            pac8084W.RecoverDefaultSetting(Slot);

            pac8084W.ReadChannelMode(Slot, 6, ref Mode);
            pac8084W.ReadXor(Slot, 6, ref XorReg);
            pac8084W.ReadLowPassFilter_Us(Slot, 6, ref Us);
            pac8084W.ReadLowPassFilter_Status(Slot, 6, ref Status);
            pac8084W.ReadFreqMode(Slot, 6, ref FreqMode);
            pac8084W.GetEdgeMode(Slot, 6, ref EdgeMode);
            // After RecoverDefaultSetting, every setting is back at its default. Mode, XOR, filter
            // status, frequency mode and edge mode read 0, the filter time reads 1, and the
            // frequency timeout reads 1000.
            Assert.Equal((0, 0, 1, 0, 0, 1000, 0),
                (Mode, XorReg, Us, Status, FreqMode, pac8084W.ReadFreqTimeoutValue(Slot, 6), EdgeMode));
        }

        [Fact]
        public void Arr2Str_DecodesUtf16Bytes()
        {
            // Encoding.Unicode yields UTF-16 little-endian bytes, so a correct decode returns the
            // same text.
            Assert.Equal("CH0 Up Counter", pac8084W.Arr2Str(Encoding.Unicode.GetBytes("CH0 Up Counter")));
        }

        [Fact]
        public void UninitializedSlot_FailsAndChangesNothing()
        {
            short Mode = 0;
            uint UpCnt = 0;
            ushort OverFlow = 0;

            // What the page does after a failed Init: every call goes to slot -1.
            pac8084W.SetChannelMode(Slot, 0, 3);
            pac_i8084W_Sim_Pulse(Slot, 0, 7);
            Assert.NotEqual(0, pac8084W.SetChannelMode(-1, 0, 4));
            pac8084W.ClrCnt(-1, 0);
            Assert.NotEqual(0, pac8084W.ReadUpCnt(-1, 0, ref UpCnt, ref OverFlow));
            // The failed read leaves UpCnt at the 0 it started with.
            Assert.Equal(0u, UpCnt);

            pac8084W.ReadChannelMode(Slot, 0, ref Mode);
            Assert.Equal(3, Mode);
            // Slot 0 still reads 7, so ClrCnt(-1, 0) did not clear channel 0 of slot 0.
            pac8084W.ReadUpCnt(Slot, 0, ref UpCnt, ref OverFlow);
            Assert.Equal(7u, UpCnt);
        }
    }
}
