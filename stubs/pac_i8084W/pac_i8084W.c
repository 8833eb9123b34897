/*
 * pac_i8084W.c: a plain stand-in for the card's native driver pac_i8084W_UWP_x64.dll, which
 * can't be had here. It simulates one eight-channel counter/frequency card in slot 0 (slots 1
 * to 7 are empty) so that the wrapper in src/pac8084WNet runs. It exports every function that
 * pac8084W.cs declares, and three pac_i8084W_Sim_* functions, called only by tests and tries,
 * that feed the pulses, the input frequency and the input levels from outside the card.
 * The build compiles it with gcc into libpac_i8084W_UWP_x64.dll.so (see pac_i8084W.targets).
 */
#include <string.h>

#define SLOTS 8
#define CHANNELS 8
#define EEP_WORDS 256

#define CARD_SLOT 0

#define ERR_OK 0
#define ERR_SLOT 1
#define ERR_CHANNEL 2
#define ERR_ADDR 3

#define LIB_VERSION 0x0100
#define LIB_DATE "2026/12/13"
#define FIRMWARE_VERSION 0x0201

#define DEFAULT_MODE 0
#define DEFAULT_XOR 0
#define DEFAULT_LPF_US 1
#define DEFAULT_LPF_STATUS 0
#define DEFAULT_FREQ_MODE 0
#define DEFAULT_FREQ_TIMEOUT 1000
#define DEFAULT_EDGE_MODE 0

static int initialized[SLOTS];

static int mode[CHANNELS];
static int xor_reg[CHANNELS];
static unsigned short lpf_us[CHANNELS];
static int lpf_status[CHANNELS];
static int freq_mode[CHANNELS];
static unsigned short freq_timeout[CHANNELS];
static int edge_mode[CHANNELS];

static long long count[CHANNELS];
static float freq_in[CHANNELS];
static int di_in;
static unsigned short eeprom[EEP_WORDS];

// The slot must hold the card and have been initialized.
static short check_slot(int Slot)
{
    return (Slot >= 0 && Slot < SLOTS && initialized[Slot]) ? ERR_OK : ERR_SLOT;
}

static short check_channel(int Channel)
{
    return (Channel >= 0 && Channel < CHANNELS) ? ERR_OK : ERR_CHANNEL;
}

static short check(int Slot, int Channel)
{
    if (check_slot(Slot) != ERR_OK)
        return ERR_SLOT;
    return check_channel(Channel);
}

// The Sim functions stand for signals on the card's inputs, so they need the card, not an Init.
static short check_card(int Slot, int Channel)
{
    if (Slot != CARD_SLOT)
        return ERR_SLOT;
    return check_channel(Channel);
}

short pac_i8084W_GetLibVersion(void)
{
    return LIB_VERSION;
}

short pac_i8084W_GetFirmwareVersion(int slot, short *firmware)
{
    if (check_slot(slot) != ERR_OK)
        return ERR_SLOT;
    *firmware = FIRMWARE_VERSION;
    return ERR_OK;
}

// libDate is the caller's buffer of 32 bytes.
void pac_i8084W_GetLibDate(unsigned char *libDate)
{
    memset(libDate, 0, 32);
    strncpy((char *)libDate, LIB_DATE, 31);
}

short pac_i8084W_InitDriver(int Slot)
{
    if (Slot != CARD_SLOT)
        return ERR_SLOT;
    initialized[Slot] = 1;
    return ERR_OK;
}

short pac_i8084W_SetChannelMode(int Slot, int Channel, short Mode)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        mode[Channel] = Mode;
    return err;
}

short pac_i8084W_ReadChannelMode(int Slot, int Channel, int *Mode)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *Mode = mode[Channel];
    return err;
}

// The count's low 32 bits, and the bits above them as the overflow.
static short read_count(int Slot, int Channel, int *Cnt32U, int *Overflow)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
    {
        *Cnt32U = (int)(unsigned int)((unsigned long long)count[Channel] & 0xffffffffULL);
        *Overflow = (int)(count[Channel] >> 32);
    }
    return err;
}

short pac_i8084W_ReadCntABPhase(int Slot, int Channel, int *Cnt32U, int *Overflow)
{
    return read_count(Slot, Channel, Cnt32U, Overflow);
}

short pac_i8084W_ReadCntPulseDir(int Slot, int Channel, int *Cnt32U, int *Overflow)
{
    return read_count(Slot, Channel, Cnt32U, Overflow);
}

short pac_i8084W_ReadCntUpDown(int Slot, int Channel, int *Cnt32U, int *Overflow)
{
    return read_count(Slot, Channel, Cnt32U, Overflow);
}

short pac_i8084W_ReadCntUp(int Slot, int Channel, unsigned int *Cnt32U, int *OverFlow)
{
    return read_count(Slot, Channel, (int *)Cnt32U, OverFlow);
}

short pac_i8084W_ReadFreq(int Slot, int Channel, unsigned int *Freq)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *Freq = (unsigned int)(freq_in[Channel] + 0.5f);
    return err;
}

short pac_i8084W_ReadFreq_Float(int Slot, int Channel, float *Freq)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *Freq = freq_in[Channel];
    return err;
}

short pac_i8084W_ClrCnt(int Slot, int Channel)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        count[Channel] = 0;
    return err;
}

short pac_i8084W_ClrCnt_All(int Slot)
{
    short err = check_slot(Slot);
    if (err == ERR_OK)
        memset(count, 0, sizeof(count));
    return err;
}

// The card powers up with its default settings.
__attribute__((constructor)) static void recover_defaults(void)
{
    int ch;
    for (ch = 0; ch < CHANNELS; ch++)
    {
        mode[ch] = DEFAULT_MODE;
        xor_reg[ch] = DEFAULT_XOR;
        lpf_us[ch] = DEFAULT_LPF_US;
        lpf_status[ch] = DEFAULT_LPF_STATUS;
        freq_mode[ch] = DEFAULT_FREQ_MODE;
        freq_timeout[ch] = DEFAULT_FREQ_TIMEOUT;
        edge_mode[ch] = DEFAULT_EDGE_MODE;
    }
}

void pac_i8084W_RecoverDefaultSetting(int Slot)
{
    if (check_slot(Slot) == ERR_OK)
        recover_defaults();
}

short pac_i8084W_ReadXorRegister(int Slot, int Channel, int *XorReg)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *XorReg = xor_reg[Channel];
    return err;
}

short pac_i8084W_SetXorRegister(int Slot, int Channel, short XorReg)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        xor_reg[Channel] = XorReg;
    return err;
}

short pac_i8084W_ReadLowPassFilter_Us(int Slot, int Channel, unsigned short *Us)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *Us = lpf_us[Channel];
    return err;
}

short pac_i8084W_SetLowPassFilter_Us(int Slot, int Channel, unsigned short Us)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        lpf_us[Channel] = Us;
    return err;
}

void pac_i8084W_ReadLowPassFilter_Status(int Slot, int Channel, int *Status)
{
    if (check(Slot, Channel) == ERR_OK)
        *Status = lpf_status[Channel];
}

void pac_i8084W_SetLowPassFilter_Status(int Slot, int Channel, short Status)
{
    if (check(Slot, Channel) == ERR_OK)
        lpf_status[Channel] = Status;
}

void pac_i8084W_ReadFreqMode(int Slot, int Channel, int *Mode)
{
    if (check(Slot, Channel) == ERR_OK)
        *Mode = freq_mode[Channel];
}

void pac_i8084W_SetFreqMode(int Slot, int Channel, short Mode)
{
    if (check(Slot, Channel) == ERR_OK)
        freq_mode[Channel] = Mode;
}

// A failed read gives 0.
unsigned short pac_i8084W_ReadFreqTimeoutValue(int Slot, int Channel)
{
    return check(Slot, Channel) == ERR_OK ? freq_timeout[Channel] : 0;
}

void pac_i8084W_SetFreqTimeoutValue(int Slot, int Channel, unsigned short TimeOutValue)
{
    if (check(Slot, Channel) == ERR_OK)
        freq_timeout[Channel] = TimeOutValue;
}

// Bit n is channel n, inverted where that channel's XOR register is 1.
static short read_di(int Slot, int *DI)
{
    int ch, mask = 0;
    if (check_slot(Slot) != ERR_OK)
        return ERR_SLOT;
    for (ch = 0; ch < CHANNELS; ch++)
        if (xor_reg[ch] == 1)
            mask |= 1 << ch;
    *DI = (di_in ^ mask) & 0xff;
    return ERR_OK;
}

short pac_i8084W_ReadDI_Xor(int Slot, int *DI)
{
    return read_di(Slot, DI);
}

// The simulated levels are steady, so they pass the low-pass filter unchanged.
short pac_i8084W_ReadDI_XorLPF(int Slot, int *DI)
{
    return read_di(Slot, DI);
}

short pac_i8084W_SetEdgeDetectMode(int Slot, int Channel, int EdgeMode)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        edge_mode[Channel] = EdgeMode;
    return err;
}

short pac_i8084W_GetEdgeDetectMode(int Slot, int Channel, int *EdgeMode)
{
    short err = check(Slot, Channel);
    if (err == ERR_OK)
        *EdgeMode = edge_mode[Channel];
    return err;
}

static short check_eep(int Slot, int Addr)
{
    if (check_slot(Slot) != ERR_OK)
        return ERR_SLOT;
    return (Addr >= 0 && Addr < EEP_WORDS) ? ERR_OK : ERR_ADDR;
}

short pac_i8084W_EepWriteWord(int Slot, int Addr, int Value)
{
    short err = check_eep(Slot, Addr);
    if (err == ERR_OK)
        eeprom[Addr] = (unsigned short)(Value & 0xffff);
    return err;
}

short pac_i8084W_EepReadWord(int Slot, int Addr, int *Value)
{
    short err = check_eep(Slot, Addr);
    if (err == ERR_OK)
        *Value = eeprom[Addr];
    return err;
}

// Signed pulses on a channel's input, added to its count.
short pac_i8084W_Sim_Pulse(int Slot, int Channel, long long Pulses)
{
    short err = check_card(Slot, Channel);
    if (err == ERR_OK)
        count[Channel] += Pulses;
    return err;
}

// The frequency on a channel's input, in Hz.
short pac_i8084W_Sim_Freq(int Slot, int Channel, float Freq)
{
    short err = check_card(Slot, Channel);
    if (err == ERR_OK)
        freq_in[Channel] = Freq;
    return err;
}

// The eight input levels, bit n for channel n.
short pac_i8084W_Sim_DI(int Slot, int DI)
{
    short err = check_card(Slot, 0);
    if (err == ERR_OK)
        di_in = DI & 0xff;
    return err;
}
