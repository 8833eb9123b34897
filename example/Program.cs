using System;

namespace example
{
    // Prints the driver's version and date, inits the card in the given slot (0 when none is
    // given) and reads channel 0 as an Up Counter.
    static class Program
    {
        static void Main(string[] args)
        {
            int slot = args.Length > 0 ? int.Parse(args[0]) : 0;
            short FirmwareVersion = 0;
            uint cnt = 0;
            ushort overflow = 0;

            Console.WriteLine("LibVersion: {0:X4}", pac8084WNet.pac8084W.LibVersion());
            Console.WriteLine("LibDate: {0}", pac8084WNet.pac8084W.LibDate());

            if (pac8084WNet.pac8084W.Init(slot) != 0)
            {
                Console.WriteLine("Init Failed!!");
                return;
            }
            pac8084WNet.pac8084W.FirmwareVersion(slot, ref FirmwareVersion);
            Console.WriteLine("Init OK!! Firmware: {0:X4}", FirmwareVersion);

            // Mode 3 is Up Counter, as in the page's mode list.
            pac8084WNet.pac8084W.SetChannelMode(slot, 0, 3);
            pac8084WNet.pac8084W.ClrCnt(slot, 0);
            pac8084WNet.pac8084W.ReadUpCnt(slot, 0, ref cnt, ref overflow);
            Console.WriteLine("CH0 count: {0}, overflow: {1}", cnt, overflow);
        }
    }
}
