/*
 * Drives an eight-channel counter module through the pac8084WNet.pac8084W library: the user picks
 * a slot, chooses a counting mode per channel, then sets, reads or clears each channel. Each
 * channel's controls are held in parallel arrays indexed 0 to 7. Every button handler finds its
 * channel by matching the sender's Name against one of those arrays. The shared slot field gates
 * the hardware calls in the set, read and clear handlers. It stays -1 until Init succeeds, and
 * while it is -1 those handlers show an error dialog instead of calling the module. The mode
 * combo's selected index is passed straight through as the channel mode and also picks which read
 * call decodes the channel.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System;
using Windows.UI.Popups;

namespace i8084W_Basic_Info_Csharp
{
    public sealed partial class MainPage : Page
    {


        /// <summary>
        /// Parallel arrays of each channel's controls; position i in every array belongs to channel
        /// i, so the order built in the constructor must match across all six arrays.
        /// </summary>
        ComboBox[] mode_cbx;
        Button[] set_btn;
        TextBox[] value_txt;
        TextBox[] over_txt;
        Button[] read_btn;
        Button[] clear_btn;


        /// <summary>
        /// Slot of the initialized module, or -1 when none is ready; set by
        /// slot_cbx_SelectionChanged and checked by the set, read and clear handlers.
        /// </summary>
        int slot = -1;

        /// <summary>
        /// Created once and reused whenever a button needs the module but slot is still -1.
        /// </summary>
        MessageDialog messageDialog;

        public MainPage()
        {
            this.InitializeComponent();

            messageDialog = new MessageDialog("Module initialization failed, please select correct slot.");

            mode_cbx = new ComboBox[] { M0_cbx, M1_cbx, M2_cbx, M3_cbx, M4_cbx, M5_cbx, M6_cbx, M7_cbx };
            set_btn = new Button[] { S0_btn, S1_btn, S2_btn, S3_btn, S4_btn, S5_btn, S6_btn, S7_btn };
            value_txt = new TextBox[] { V0_txt, V1_txt, V2_txt, V3_txt, V4_txt, V5_txt, V6_txt, V7_txt };
            over_txt = new TextBox[] { O0_txt, O1_txt, O2_txt, O3_txt, O4_txt, O5_txt, O6_txt, O7_txt };
            read_btn = new Button[] { R0_btn, R1_btn, R2_btn, R3_btn, R4_btn, R5_btn, R6_btn, R7_btn };
            clear_btn = new Button[] { C0_btn, C1_btn, C2_btn, C3_btn, C4_btn, C5_btn, C6_btn, C7_btn };
            // Every channel starts on mode index 0 with placeholder text until a read fills in
            // values.
            for (short i = 0; i < 8; i++)
            {
                mode_cbx[i].SelectedIndex = 0;
                value_txt[i].Text = "--";
                over_txt[i].Text = "--";
            }



            // The version is shown as four upper-case hex digits, so a value of 258 displays as
            // 0102.
            Library_ver_txt.Text = String.Format("{0:X4}", pac8084WNet.pac8084W.LibVersion());
            Library_date_txt.Text = pac8084WNet.pac8084W.LibDate();


        }


        private void slot_cbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            short FirmwareVersion = 0;


            // The combo index is used directly as the slot number, so its items must be listed in
            // slot order.
            slot = slot_cbx.SelectedIndex;

            // A return of 0 counts as success; any other result resets slot to -1 so later buttons
            // refuse to act.
            if (pac8084WNet.pac8084W.Init(slot) == 0)
            {
                // Firmware is queried only after a successful Init and uses the same four-digit
                // hex format.
                pac8084WNet.pac8084W.FirmwareVersion(slot, ref FirmwareVersion);
                Firmware_ver_txt.Text = String.Format("{0:X4}", FirmwareVersion);
                Status_txt.Text = "Init OK!!";
            }
            else
            {
                Status_txt.Text = "Init Failed!!";
                slot = -1;
            }
        }
        /// <summary>
        /// Couples channels in pairs (0-1, 2-3, 4-5, 6-7). Pulse/Dir, Up/Down and A/B Phase use
        /// both inputs of a pair, so the odd channel is driven from the even one. Frequency and Up
        /// Counter give each channel its own controls.
        /// </summary>
        private void Mode_cbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            short index;
            short channel = 0;

            ComboBox ms = sender as ComboBox;
            // If no combo name matches the sender, channel stays 0.
            for (index = 0; index < 8; index++)
            {
                if (mode_cbx[index].Name == ms.Name)
                {
                    channel = index;
                    break;
                }
            }

            switch (ms.SelectedIndex)
            {
                case 0:
                case 1:
                case 4:
                    // For an even channel, the odd partner is given the same mode and its controls
                    // are locked. Assigning its SelectedIndex raises this handler again for the
                    // odd combo when the value changes. That pass sets the even combo to the index
                    // it already has, so no further event follows.
                    if (channel % 2 == 0)
                    {
                        mode_cbx[channel + 1].IsEnabled = false;
                        mode_cbx[channel + 1].SelectedIndex = ms.SelectedIndex;
                        set_btn[channel + 1].IsEnabled = false;
                        value_txt[channel + 1].IsEnabled = false;
                        value_txt[channel].Text = "--";
                        over_txt[channel + 1].IsEnabled = false;
                        over_txt[channel].Text = "--";
                        read_btn[channel + 1].IsEnabled = false;
                        clear_btn[channel + 1].IsEnabled = false;
                    }
                    else
                    {
                        // Choosing a paired mode on the odd combo disables it and pushes the mode
                        // to the even channel, whose own handler then runs the even branch.
                        mode_cbx[channel].IsEnabled = false;
                        mode_cbx[channel - 1].SelectedIndex = ms.SelectedIndex;
                        set_btn[channel].IsEnabled = false;
                        value_txt[channel].IsEnabled = false;
                        value_txt[channel].Text = "--";
                        over_txt[channel].IsEnabled = false;
                        over_txt[channel].Text = "--";
                        read_btn[channel].IsEnabled = false;
                        clear_btn[channel].IsEnabled = false;
                    }
                    break;
                case 2:
                case 3:
                    // Returning to mode 2 or 3 on an even channel re-enables the odd partner and
                    // gives it the same mode; picking 2 or 3 on an odd channel changes only that
                    // channel.
                    if (channel % 2 == 0)
                    {
                        mode_cbx[channel + 1].IsEnabled = true;
                        mode_cbx[channel + 1].SelectedIndex = ms.SelectedIndex;
                        set_btn[channel + 1].IsEnabled = true;
                        value_txt[channel + 1].IsEnabled = true;
                        over_txt[channel + 1].IsEnabled = true;
                        read_btn[channel + 1].IsEnabled = true;
                        clear_btn[channel + 1].IsEnabled = true;
                    }
                    break;


            }
        }
        async void Set_btn_Click(object sender, RoutedEventArgs e)
        {
            short index;
            short channel = 0;
            Button sn = sender as Button;
            if (slot == -1)
            {
                await messageDialog.ShowAsync();
                return;
            }
            // Matching by Name maps, for example, S3_btn to channel 3.
            for (index = 0; index < 8; index++)
            {
                if (set_btn[index].Name == sn.Name)
                {
                    channel = index;
                    break;
                }
            }

            // The combo index is written as the hardware mode, and ClrCnt always follows for the
            // same channel, so every Set also clears that channel's counter.
            pac8084WNet.pac8084W.SetChannelMode(slot, channel, (short)mode_cbx[channel].SelectedIndex);
            pac8084WNet.pac8084W.ClrCnt(slot, channel);
        }
        async void Read_btn_Click(object sender, RoutedEventArgs e)
        {
            short index;
            short channel = 0;

            uint freq = 0;

            ushort updown = 0;

            Int32 pulse = 0;
            short dir = 0;

            Int32 a = 0;
            short b = 0;

            Button bn = sender as Button;
            if (slot == -1)
            {
                await messageDialog.ShowAsync();
                return;
            }
            for (index = 0; index < 8; index++)
            {
                if (read_btn[index].Name == bn.Name)
                {
                    channel = index;
                    break;
                }
            }


            // The read call follows the combo's current index. This can differ from the mode last
            // written if the combo was changed without pressing Set.
            switch (mode_cbx[channel].SelectedIndex)
            {
                case 0:
                    pac8084WNet.pac8084W.ReadPulseDir(slot, channel, ref pulse, ref dir);
                    value_txt[channel].Text = pulse.ToString();
                    over_txt[channel].Text = dir.ToString();
                    break;
                case 1:
                    pac8084WNet.pac8084W.ReadUpDown(slot, channel, ref a, ref b);
                    value_txt[channel].Text = a.ToString();
                    over_txt[channel].Text = b.ToString();
                    break;
                case 2:
                    pac8084WNet.pac8084W.ReadFreq(slot, channel, ref freq);
                    value_txt[channel].Text = freq.ToString();
                    // Frequency mode yields a single value, so the second box shows a marker
                    // instead.
                    over_txt[channel].Text = "-none-";
                    break;
                case 3:
                    // freq is reused here to hold the up-counter value.
                    pac8084WNet.pac8084W.ReadUpCnt(slot, channel, ref freq, ref updown);
                    value_txt[channel].Text = freq.ToString();
                    over_txt[channel].Text = updown.ToString();
                    break;
                case 4:
                    pac8084WNet.pac8084W.ReadABPhase(slot, channel, ref a, ref b);
                    value_txt[channel].Text = a.ToString();
                    over_txt[channel].Text = b.ToString();
                    break;
            }


        }
        async void Clear_btn_Click(object sender, RoutedEventArgs e)
        {
            short index;
            short channel = 0;

            uint freq = 0;

            ushort updown = 0;

            Int32 pulse = 0;
            short dir = 0;

            Int32 a = 0;
            short b = 0;
            Button cn = sender as Button;
            if (slot == -1)
            {
                await messageDialog.ShowAsync();
                return;
            }
            for (index = 0; index < 8; index++)
            {
                if (clear_btn[index].Name == cn.Name)
                {
                    channel = index;
                    break;
                }
            }

            // The channel is cleared first and then read back with the same per-mode dispatch as
            // Read_btn_Click, so the boxes show the values after the clear.
            pac8084WNet.pac8084W.ClrCnt(slot, channel);

            switch (mode_cbx[channel].SelectedIndex)
            {
                case 0:
                    pac8084WNet.pac8084W.ReadPulseDir(slot, channel, ref pulse, ref dir);
                    value_txt[channel].Text = pulse.ToString();
                    over_txt[channel].Text = dir.ToString();
                    break;
                case 1:
                    pac8084WNet.pac8084W.ReadUpDown(slot, channel, ref a, ref b);
                    value_txt[channel].Text = a.ToString();
                    over_txt[channel].Text = b.ToString();
                    break;
                case 2:
                    pac8084WNet.pac8084W.ReadFreq(slot, channel, ref freq);
                    value_txt[channel].Text = freq.ToString();
                    over_txt[channel].Text = "-none-";
                    break;
                case 3:
                    pac8084WNet.pac8084W.ReadUpCnt(slot, channel, ref freq, ref updown);
                    value_txt[channel].Text = freq.ToString();
                    over_txt[channel].Text = updown.ToString();
                    break;
                case 4:
                    pac8084WNet.pac8084W.ReadABPhase(slot, channel, ref a, ref b);
                    value_txt[channel].Text = a.ToString();
                    over_txt[channel].Text = b.ToString();
                    break;
            }
        }

        private void Exit_btn_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this page.
            Application.Current.Exit();
        }



    }
}
