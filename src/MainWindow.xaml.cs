/*
 * Drives a serial link to a sensor from a WPF window. It opens the configured COM port, pulses RTS
 * and repeats a W@PROG request every 50 ms until the device acknowledges. It then requests
 * parameter addresses 0 through NumParameters and mirrors each reply into controls, a bound
 * summary list and sensorParameter. Bytes arriving on the serial port's worker thread are framed
 * in port_DataReceived and handed to OnDataReceived or OnByteReceived on the UI thread through
 * Dispatcher.BeginInvoke, so controls are only touched there. Outgoing frames go through SendData
 * (command, address, an optional four-byte value, CR), which write fills from an int or four
 * characters; the Skip flag set by the demo button suppresses most sending. Settings changes are
 * written one address at a time and followed by a save command, after which the program restarts
 * itself, as it also does after a port change or factory reload.
 */
#region USING_DIRECTIVES

using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

using GarvaNex.Properties;

#endregion // USING_DIRECTIVES

namespace GarvaNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region DEFINES

        //-------------------------------------------------------------
        public string Version = "1.1.0";
        //-------------------------------------------------------------

        public const double LSB = 0.80566; // 3.3V/4096
        /// <summary>
        /// Used three ways: as a sleep length in milliseconds around the RTS pulses and before a
        /// full read, as the number of polling ticks between RTS re-pulses, and as the full-scale
        /// value of the read progress bars.
        /// </summary>
        public const int MAXCOUNT = 100;
        /// <summary>
        /// Temperature in °C added to the computed offset in the AD_uCTemperature conversion; in
        /// that formula a raw count equal to Vref25 yields exactly this value.
        /// </summary>
        public int V25_REF_TEMP = 25;
        /// <summary>
        /// Highest address requested by readAllSensorData, whose loop is inclusive, so 49 reads go
        /// out (addresses 0 to 48); it is also the divisor of that method's progress step.
        /// </summary>
        public int NumParameters = 48;
        /// <summary>
        /// Raw count from the V25 frame, stored on the serial thread so the later temperature
        /// conversion in port_DataReceived can use it without waiting for the UI callback; it stays
        /// 0 until that frame arrives.
        /// </summary>
        public uint Vref25;
        /// <summary>
        /// Raw count from the AVG_Slope frame and the divisor of the temperature conversion; that
        /// conversion only gives a usable result once this frame has been received.
        /// </summary>
        public uint SLOPE;
        /// <summary>
        /// Last raw temperature count, shown beside the converted temperature when the
        /// AD_uCTemperature callback runs.
        /// </summary>
        public uint TempCounts;
        /// <summary>
        /// Last raw supply-voltage count, stored before the volt scaling is applied.
        /// </summary>
        public uint VCCCounts;

        #endregion DEFINES

        #region VARIABLES

        //Calculation
        public int ilength;
        /// <summary>
        /// Cycle times computed by calculateCT for asynchronous and synchronous modes, shown with a
        /// µs suffix.
        /// </summary>
        public int CTAsync;
        public int CTSync;
        /// <summary>
        /// The same cycle times multiplied by four; these are the values written to the cycletime
        /// address, matching the division by four applied when a stored cycle time is displayed.
        /// </summary>
        public int CTAsyncProg;
        public int CTSyncProg;
        /// <summary>
        /// Unrounded cycle-time intermediates; ctasync is only reassigned when ilength is positive,
        /// so a zero or negative length reuses whatever the previous calculation left here.
        /// </summary>
        public double ctasync;
        public double ctsync;
        /// <summary>
        /// Summary rows bound to dp_Main; readAllSensorData and updateGUI clear it, and
        /// OnDataReceived and updateGUI append label/value rows.
        /// </summary>
        private SensorDatas sensors;
        public bool isSend = false;

        //Binds the serial port to the RS232 connector
        private SerialPort comport = new SerialPort();
        /// <summary>
        /// Saved port settings: reloaded in the constructor, copied into the combo boxes by
        /// InitializeControlValues and written back by SavePortSettings.
        /// </summary>
        private Properties.Settings settings = Properties.Settings.Default;
        /// <summary>
        /// 50 ms timer that repeats the W@PROG request until the device acknowledges;
        /// OnProgModeReached stops it.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// 20 ms timer started by the read-position button; each tick sends one R? request.
        /// </summary>
        private DispatcherTimer ContinuouslyTimer = new DispatcherTimer();
        /// <summary>
        /// 15 s connection timeout started in Window_Loaded; if OnProgModeReached or a failed open
        /// has not stopped it first, its tick tells the user that no sensor answered.
        /// </summary>
        private DispatcherTimer ComPortTimer = new DispatcherTimer();

        //Delegates
        public delegate void ByteReceived(string code);
        /// <summary>
        /// Signature used to carry a decoded value as text, plus its address byte, from the serial
        /// thread to OnDataReceived on the UI thread.
        /// </summary>
        public delegate void DataReceived(string code, byte cmd);
        /// <summary>
        /// Carries the programming-mode acknowledgement to OnProgModeReached on the UI thread.
        /// </summary>
        public delegate void ProgModeReached();
        /// <summary>
        /// Matches DependencyObject.SetValue so the progress bars can be set through
        /// Dispatcher.Invoke from inside long blocking loops.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);
        public event DataReceived dataReceivedEvent;
        
        //Charts
        public double[] animatedX = new double[500];
        /// <summary>
        /// Rolling window of the last 500 position values, plotted against animatedX, which holds
        /// the fixed indices 0 to 499; OnDataReceived shifts it left one slot per new sample.
        /// </summary>
        public double[] animatedY = new double[500];
        /// <summary>
        /// Header above the plot showing the newest position; initChart adds it to the plotter only
        /// once.
        /// </summary>
        private Header chartHeader = new Header();
        private TextBlock headerContents = new TextBlock();
        /// <summary>
        /// Y source over animatedY; calling RaiseDataChanged on it makes the plotter redraw after
        /// each shift.
        /// </summary>
        private EnumerableDataSource<double> animatedDataSource;

        //Bools
        private bool progMode = false;
        private bool ComPortOpen = false;
        private bool cmb_port_Selected = false;
        /// <summary>
        /// Demo flag set by OnSkip_Click; while true, SendData's short frame, SendProg, the save,
        /// reset and read-position buttons and the settings-tab requests send nothing over the
        /// port.
        /// </summary>
        private bool Skip = false;

        //Structs
        private PARAM_STRUCT sensorParameter;
        /// <summary>
        /// Subset of parameters exchanged with XML files by the Save and Open menu items; it is
        /// copied from sensorParameter on save and back into it on open.
        /// </summary>
        private USERSETTINGS_STRUCT UserSettings;
        /// <summary>
        /// Polling ticks since the last RTS re-pulse in dispatcherTimer_Tick; reset to 0 after each
        /// pulse.
        /// </summary>
        public int disp_counter;
        #endregion VARIABLES

        //-------------------------------------------------------------
        #region CONSTRUCTOR

        //Init Chart Plotter
        private void initChart()
        {
            // Header text starts at zero and is replaced on each plotted sample while the plotter
            // tab is open.
            headerContents.FontSize = 20;
            headerContents.Text = "Position = 0.00";
            headerContents.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chartHeader.Content = headerContents;
            // Keeps the header from being added a second time when initChart runs again after the
            // port is reopened.
            if (!plotter.Children.Contains(chartHeader))
            {
                plotter.Children.Add(chartHeader);
            }

            for (int i = 0; i < animatedX.Length; i++)
            {
                animatedX[i] = i;
                animatedY[i] = System.Convert.ToDouble((String)lbl_Position.Content);
            }

            // X and Y come from two enumerable sources joined by CompositeDataSource; the identity
            // mappings make each array element the coordinate itself.
            EnumerableDataSource<double> xDataSource = new EnumerableDataSource<double>(animatedX);
            xDataSource.SetXMapping(x => x);
            animatedDataSource = new EnumerableDataSource<double>(animatedY);
            animatedDataSource.SetYMapping(y => y);
            // Draws a 1-pixel black line; the blank PenDescription together with the hidden legend
            // keeps any legend entry out of view.
            plotter.AddLineGraph(new CompositeDataSource(xDataSource, animatedDataSource),new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1),new PenDescription(" "));
            plotter.FitToView();
            plotter.Legend.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Settings are reloaded before InitializeComponent so InitializeControlValues can copy
        /// them into the port combo boxes; the receive handler is hooked here, but the port itself
        /// is opened later in Window_Loaded or by the open button.
        /// </summary>
        public MainWindow()
        {
            //Load used settings
            settings.Reload();
            //Init UI
            InitializeComponent();
            InitializeControlValues();
            //Enable UI
            EnableControls();
            //COM Port Settings
            comport.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
            //Fill COMBOBOX
            cmb_adress.ItemsSource = System.Enum.GetValues(typeof(EEPROMData));
            // The address picker lists the enum values in declared order; btn_read_Click and
            // btn_write_Click use the selected index itself as the address byte.
            cmb_adress.SelectedIndex = 0;

            sensors = new SensorDatas();
            // With the collection as DataContext, rows added or cleared later appear in dp_Main
            // without further code.
            this.dp_Main.DataContext = sensors;
        }
        /// <summary>
        /// Runs on the UI thread, queued by port_DataReceived, and logs ACK or NAK replies to the
        /// console box.
        /// </summary>
        private void OnByteReceived(string code)
        {
            richTextBox1.AppendText(code + "\r");
        }
        /// <summary>
        /// Runs on the UI thread with a decoded value as text and its address byte. The position
        /// address feeds the position label and, on the plotter tab, the chart; every other address
        /// is logged, parsed back to an int where numeric, stored in sensorParameter and reflected
        /// in the matching control or summary row.
        /// </summary>
        private void OnDataReceived(string code, byte cmd)
        {
            if ((byte)EEPROMData.position == cmd)
            {
                //Increase or Decrease Position
                try
                {
                    // A raw reading equal to the configured error value is shown as that value
                    // unscaled; any other reading is multiplied by the resolution, so raw 1234
                    // with a resolution value of 5 shows 6170.
                    if(System.Convert.ToInt32(code) == sensorParameter.ssi.errordata)
                    {
                        lbl_Position.Content = Convert.ToString(sensorParameter.ssi.errordata);
                    }
                    else
                    {
                        lbl_Position.Content = Convert.ToString(System.Convert.ToInt32(code) * sensorParameter.ssi.resolution);
                    }

                    //Update Chart Plotter
                    if (tbc_Window.SelectedIndex == 2) // Plotter Tab
                    {
                        // Shifts the window one place left, dropping the oldest sample, and writes
                        // the newest position into the last slot; this only happens while the
                        // plotter tab (index 2) is selected, so the trace does not advance in the
                        // background.
                        Array.Copy(animatedY, 1, animatedY, 0, animatedY.Length - 1);
                        animatedY[animatedY.Length - 1] = System.Convert.ToDouble((String)lbl_Position.Content);
                        animatedDataSource.RaiseDataChanged();
                        headerContents.Text = string.Format("Position = {0:N2}",lbl_Position.Content);
                    }
                }
                catch (System.InvalidOperationException)
                {
                    //Ignore if window is closed
                }
            }
            else
            {
                // Replies for every address other than position are echoed to the console box and
                // scrolled into view before being applied.
                richTextBox1.AppendText(code + "\r");
                richTextBox1.ScrollToEnd();
                switch ((EEPROMData)cmd)
                {
                    case EEPROMData.firmware:
                        // Firmware, serial number, gradient, cycle time and length add a summary
                        // row as they arrive; readAllSensorData clears the list before requesting,
                        // so one full read yields one row each.
                        sensorParameter.firmware = Convert.ToInt32(code);
                        sensors.Add(new SensorData("FIRMWARE:", sensorParameter.firmware.ToString()));
                        break;
                    case EEPROMData.serialnumber:
                        sensorParameter.serialnumber = Convert.ToInt32(code);
                        sensors.Add(new SensorData("SERIAL NUMBER:", sensorParameter.serialnumber.ToString()));
                        break;
                    case EEPROMData.gradient:
                        // The raw gradient is also copied into txb_Gradient, the box calculateSF
                        // reads.
                        sensorParameter.gradient = Convert.ToInt32(code);
                        txb_Gradient.Text = Convert.ToString(sensorParameter.gradient);
                        sensors.Add(new SensorData("GRADIENT:", sensorParameter.gradient.ToString() + " cm/s"));
                        break;
                    case EEPROMData.chargepump:
                        sensorParameter.chargepump = Convert.ToInt32(code);
                        // Maps the stored stage code to a radio button: 0 selects one stage, 2 two
                        // stages, 3 four stages; any other code leaves the buttons unchanged.
                        // btn_SaveSecure_Click writes the same codes back.
                        switch (sensorParameter.chargepump)
                        {
                            case 0:
                                rdbtn_1Stages.IsChecked = true;
                                break;
                            case 2:
                                rdbtn_2Stages.IsChecked = true;
                                break;
                            case 3:
                                rdbtn_4Stages.IsChecked = true;
                                break;
                        }
                        break;
                    case EEPROMData.cycletime:
                        sensorParameter.cycletime = Convert.ToInt32(code);
                        // Cycle time is stored as four times the displayed figure, so 1628 shows
                        // as 407 µs; integer division drops any remainder.
                        sensors.Add(new SensorData("CYCLETIME:", (sensorParameter.cycletime / 4).ToString() + " µs"));
                        break;
                    case EEPROMData.length:
                        sensorParameter.length = Convert.ToInt32(code);
                        // Length arrives in micrometres; the text box gets whole millimetres, the
                        // unit calculateCT expects, so 500000 becomes 500.
                        txb_Length.Text = Convert.ToString(sensorParameter.length / 1000);
                        sensors.Add(new SensorData("LENGTH:", sensorParameter.length.ToString() + " µm"));
                        break;
                    case EEPROMData.length_inverse:
                        sensorParameter.length_inverse = Convert.ToInt32(code);
                        break;
                    case EEPROMData.startwidth:
                        sensorParameter.startwidth = Convert.ToInt32(code);
                        break;
                    case EEPROMData.blankwidth:
                        sensorParameter.blankwidth = Convert.ToInt32(code);
                        break;
                    case EEPROMData.triminterval:
                        sensorParameter.triminterval = Convert.ToInt32(code);
                        break;
                    case EEPROMData.thresholdmulti:
                        sensorParameter.thresholdmulti = Convert.ToInt32(code);
                        txb_ThresholdMultiplier.Text = sensorParameter.thresholdmulti.ToString()+"%";
                        break;
                    case EEPROMData.modelnumber1_4:
                        // Each model-number block keeps its first four characters
                        // (port_DataReceived passes five). A block of four NUL characters becomes
                        // a single space so the joined model string stays printable.
                        sensorParameter.modelnumber1_4 = code.Remove(4);
                        if (sensorParameter.modelnumber1_4 == "\0\0\0\0")
                        {
                            sensorParameter.modelnumber1_4 = " ";
                        }
                        break;
                    case EEPROMData.modelnumber5_8:
                        sensorParameter.modelnumber5_8 = code.Remove(4);
                        if (sensorParameter.modelnumber5_8 == "\0\0\0\0")
                        {
                            sensorParameter.modelnumber5_8 = " ";
                        }
                        break;
                    case EEPROMData.modelnumber9_12:
                        sensorParameter.modelnumber9_12 = code.Remove(4);
                        if (sensorParameter.modelnumber9_12 == "\0\0\0\0")
                        {
                            sensorParameter.modelnumber9_12 = " ";
                        }
                        break;
                    case EEPROMData.modelnumber13_16:
                        sensorParameter.modelnumber13_16 = code.Remove(4);
                        if (sensorParameter.modelnumber13_16 == "\0\0\0\0")
                        {
                            sensorParameter.modelnumber13_16 = " ";
                        }
                        break;
                    case EEPROMData.modelnumber17_20:
                        // The last block keeps three characters. lbl_Model is rebuilt only when
                        // this block arrives, from whatever the other four blocks hold at that
                        // moment.
                        sensorParameter.modelnumber17_20 = code.Substring(0, 3);
                        if (sensorParameter.modelnumber17_20 == "\0\0\0")
                        {
                            sensorParameter.modelnumber17_20 = " ";
                        }
                        lbl_Model.Content = sensorParameter.modelnumber1_4 + sensorParameter.modelnumber5_8 + sensorParameter.modelnumber9_12 + sensorParameter.modelnumber13_16 + sensorParameter.modelnumber17_20;
                        break;
                    case EEPROMData.scalefactor:
                        sensorParameter.ssi.scalefactor = Convert.ToInt32(code);
                        break;
                    case EEPROMData.offset:
                        sensorParameter.ssi.offset = Convert.ToInt32(code);
                        break;
                    case EEPROMData.resolution:
                        // The resolution code picks a combo entry: five at 0, ten at 1, twenty at
                        // 2, fifty at 3, onehundred at 4, one at 5, and the entry for one is made
                        // visible when that value is reported. saveSettings maps the indices back
                        // the same way; unlisted codes leave the combo unchanged.
                        sensorParameter.ssi.resolution = Convert.ToInt32(code);
                        switch (sensorParameter.ssi.resolution)
                        {
                            case resolution.five:
                                cmb_Resolution.SelectedIndex = 0;
                                break;
                            case resolution.ten:
                                cmb_Resolution.SelectedIndex = 1;
                                break;
                            case resolution.fifty:
                                cmb_Resolution.SelectedIndex = 3;
                                break;
                            case resolution.onehundred:
                                cmb_Resolution.SelectedIndex = 4;
                                break;
                            case resolution.twenty:
                                cmb_Resolution.SelectedIndex = 2;
                                break;
                            case resolution.one:
                                cmb_Resolution.SelectedIndex = 5;
                                cmbi_1u.Visibility = Visibility.Visible;
                                break;
                        }
                        break;
                    case EEPROMData.errorcounter:
                        sensorParameter.ssi.errorcounter = Convert.ToInt32(code);
                        txb_ErrorCounter.Text = sensorParameter.ssi.errorcounter.ToString();
                        break;
                    case EEPROMData.errordata:
                        // This stored error value is the one every incoming position reading is
                        // compared with before scaling.
                        sensorParameter.ssi.errordata = Convert.ToInt32(code);
                        txb_ErrorValue.Text = sensorParameter.ssi.errordata.ToString();
                        break;
                    case EEPROMData.coding:
                        sensorParameter.ssi.dataformat.coding = Convert.ToInt32(code);

                        // A coding value of 1 selects Gray; any other value selects Binary.
                        if (sensorParameter.ssi.dataformat.coding == 1)
                        {
                            rdbtn_Gray.IsChecked = true;
                            rdbtn_Binary.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_Binary.IsChecked = true;
                            rdbtn_Gray.IsChecked = false;
                        }
                        break;
                    case EEPROMData.alarm:
                        sensorParameter.ssi.dataformat.alarm = Convert.ToInt32(code);
                        break;
                    case EEPROMData.nbit:
                        sensorParameter.ssi.dataformat.nbit = Convert.ToInt32(code);
                        // Only 24 and 25 bits have combo entries (indices 0 and 1); any other
                        // length shows a warning and leaves the selection as it was. saveSettings
                        // writes back the index plus 24.
                        switch (sensorParameter.ssi.dataformat.nbit)
                        {
                            case 24:
                                cmb_DataLength.SelectedIndex = 0;
                                break;
                            case 25:
                                cmb_DataLength.SelectedIndex = 1;
                                break;
                            default:
                                MessageBox.Show("Wrong data length!", "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;
                        }
                        break;
                    case EEPROMData.filter:
                        sensorParameter.ssi.dataformat.filter = Convert.ToInt32(code);
                        // Filter values 1, 2, 4 and 8 map to combo indices 0 to 3; any other value
                        // leaves the combo unchanged.
                        switch (sensorParameter.ssi.dataformat.filter)
                        {
                            case 1:
                                cmb_Filter.SelectedIndex = 0;
                                break;
                            case 2:
                                cmb_Filter.SelectedIndex = 1;
                                break;
                            case 4:
                                cmb_Filter.SelectedIndex = 2;
                                break;
                            case 8:
                                cmb_Filter.SelectedIndex = 3;
                                break;
                        }
                        break;
                    case EEPROMData.error:
                        sensorParameter.ssi.measmode.error = Convert.ToInt32(code);
                        break;
                    case EEPROMData.measmode_alarm:
                        sensorParameter.ssi.measmode.alarm = Convert.ToInt32(code);
                        break;
                    case EEPROMData.mode:
                        sensorParameter.ssi.measmode.mode = Convert.ToInt32(code);

                        // A mode of 1 means synchronous; this choice decides which cycle time
                        // saveSettings writes.
                        if (sensorParameter.ssi.measmode.mode == 1)
                        {
                            rdbtn_Synchron.IsChecked = true;
                            rdbtn_Asynchron.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_Synchron.IsChecked = false;
                            rdbtn_Asynchron.IsChecked = true;
                        }
                        break;
                    case EEPROMData.nmagnet:
                        sensorParameter.ssi.measmode.nmagnet = Convert.ToInt32(code);
                        break;
                    case EEPROMData.direction:
                        sensorParameter.ssi.measmode.direction = Convert.ToInt32(code);

                        // A direction of 1 selects Reverse; any other value selects Forward.
                        if (sensorParameter.ssi.measmode.direction == 1)
                        {
                            rdbtn_Reverse.IsChecked = true;
                            rdbtn_Forward.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_Reverse.IsChecked = false;
                            rdbtn_Forward.IsChecked = true;
                        }
                        break;
                    case EEPROMData.voltagelow:
                        sensorParameter.alarm.voltagelow = Convert.ToInt32(code);
                        // Voltage and threshold levels are stored in tenths of a volt: 245
                        // displays as 24.5 V.
                        txb_LowVoltage.Text = ((double)sensorParameter.alarm.voltagelow / 10) + " V";
                        break;
                    case EEPROMData.voltagehigh:
                        sensorParameter.alarm.voltagehigh = Convert.ToInt32(code);
                        txb_HighVoltage.Text = ((double)sensorParameter.alarm.voltagehigh / 10) + " V";
                        break;
                    case EEPROMData.thresholdlow:
                        sensorParameter.alarm.thresholdlow = Convert.ToInt32(code);
                        txb_LowThresholdLevel.Text = ((double)sensorParameter.alarm.thresholdlow / 10) + " V";
                        break;
                    case EEPROMData.thresholdhigh:
                        sensorParameter.alarm.thresholdhigh = Convert.ToInt32(code);
                        txb_HighThresholdLevel.Text = ((double)sensorParameter.alarm.thresholdhigh / 10) + " V";
                        break;
                    case EEPROMData.updateinterval:
                        sensorParameter.alarm.updateinterval = Convert.ToInt32(code);
                        txb_UpdateTime.Text = sensorParameter.alarm.updateinterval.ToString();
                        break;
                    case EEPROMData.autodectection:
                        sensorParameter.hw.AutoDetection = Convert.ToInt32(code);
                        if (sensorParameter.hw.AutoDetection == 1)
                        {
                            rdbtn_AutoDetectON.IsChecked = true;
                            rdbtn_AutoDetectOFF.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_AutoDetectON.IsChecked = false;
                            rdbtn_AutoDetectOFF.IsChecked = true;
                        }
                        break;
                    case EEPROMData.BalluffBit:
                        sensorParameter.hw.BalluffBit = Convert.ToInt32(code);
                        // A value of 1 checks the high-gain button; saveSettings writes 1 or 0
                        // back from that same button.
                        if (sensorParameter.hw.BalluffBit == 1)
                        {       
                            rdbtn_HighGain.IsChecked = true;
                            rdbtn_LowGain.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_HighGain.IsChecked = false;
                            rdbtn_LowGain.IsChecked = true;
                        }
                        break;
                    case EEPROMData.MTSminPeak:
                        sensorParameter.hw.MTSminPeak = Convert.ToInt32(code);
                        break;
                    case EEPROMData.BalluffminPeak:
                        sensorParameter.hw.BalluffminPeak = Convert.ToInt32(code);
                        break;
                    case EEPROMData.btmode:
                        sensorParameter.bt.Mode = Convert.ToInt32(code);
                        // The button matching the stored mode is checked and enabled while the
                        // other is unchecked and disabled; the summary row takes its text from the
                        // enabled button's content.
                        if (sensorParameter.bt.Mode == 1)
                        {
                            rdbtn_BTEnable.IsChecked = true;
                            rdbtn_BTEnable.IsEnabled = true;
                            rdbtn_BTDisable.IsChecked = false;
                            rdbtn_BTDisable.IsEnabled = false;
                            sensors.Add(new SensorData("Bluetooth®:", rdbtn_BTEnable.Content.ToString()));

                        }
                        else
                        {
                            rdbtn_BTEnable.IsChecked = false;
                            rdbtn_BTEnable.IsEnabled = false;
                            rdbtn_BTDisable.IsChecked = true;
                            rdbtn_BTDisable.IsEnabled = true;
                            sensors.Add(new SensorData("Bluetooth®:", rdbtn_BTDisable.Content.ToString()));
                        }
                        break;
                    case EEPROMData.btpassword:
                        sensorParameter.bt.Password = Convert.ToInt32(code);
                        break;
                    case EEPROMData.V25:
                        sensorParameter.temperature.V25 = Convert.ToInt32(code);
                        // The label shows raw counts; the copy used by the temperature conversion
                        // was already stored in Vref25 by port_DataReceived.
                        lbl_VrefTemp.Content = sensorParameter.temperature.V25.ToString();
                        break;
                    case EEPROMData.AVG_Slope:
                        sensorParameter.temperature.AVG_Slope = Convert.ToInt32(code);
                        break;
                    case EEPROMData.BT_Max:
                        sensorParameter.temperature.BT_Max = Convert.ToInt32(code);
                        break;
                    case EEPROMData.Address_H:
                        sensorParameter.bt_adress.Address_h = Convert.ToInt32(code);
                        break;
                    case EEPROMData.Address_L:
                        sensorParameter.bt_adress.Address_l = Convert.ToInt32(code);
                        break;
                    case EEPROMData.AD_Max:
                        sensorParameter.ad_stuct.AD_Max = Convert.ToInt32(code);
                        break;
                    case EEPROMData.AD_Slope:
                        sensorParameter.ad_stuct.AD_Slope = Convert.ToInt32(code);
                        break;
                    case EEPROMData.AD_PeakThreshold:
                        // These analog readings arrive already converted and rounded by
                        // port_DataReceived; only the unit is appended here.
                        lbl_ThresholdPeak.Content = code + " V";
                        break;
                    case EEPROMData.AD_VCC:
                        lbl_InputVoltage.Content = code + " V";
                        break;
                    case EEPROMData.AD_THRESHOLD:
                        lbl_ThresholdPWM.Content = code + " V";
                        break;
                    case EEPROMData.AD_uCTemperature:
                        lbl_µCTemperature.Content = code + " °C";
                        // Shows the raw count that the serial thread stored in TempCounts just
                        // before queuing this callback.
                        lbl_µCTempCounts.Content = Convert.ToString(TempCounts);
                        break;
                    case EEPROMData.Magnet_Type:
                        // Magnet type codes 1 to 4 choose a descriptive label; any other code
                        // leaves the label as it was.
                        int magnetType = Convert.ToInt32(code);
                        if (magnetType == 1)
                        {
                            lbl_MagnetType.Content = "[1] OBMENO Magnet";
                        }else if (magnetType == 2)
                        {
                            lbl_MagnetType.Content = "[2] Alternative Magent";
                        }else if(magnetType == 3)
                        {
                            lbl_MagnetType.Content = "[3] No Magent";
                        }else if(magnetType == 4)
                        {
                            lbl_MagnetType.Content = "[4] Damping Zone";
                        }
                        break;
                }//switch
            }//else
        }
        /// <summary>
        /// Rebuilds the summary list from sensorParameter without waiting for replies and refreshes
        /// the voltage and update-time boxes; saveSettings and MenuItem_Open_Click call it after
        /// changing parameters.
        /// </summary>
        private void updateGUI()
        {
            sensors.Clear();
            sensors.Add(new SensorData("FIRMWARE:", sensorParameter.firmware.ToString()));
            sensors.Add(new SensorData("SERIALNUMBER:", sensorParameter.serialnumber.ToString()));
            // Here gradient is divided by 100 in floating point (280 gives 2.8 m/s) and length by
            // 1000 in integer arithmetic (500000 gives 500 mm).
            sensors.Add(new SensorData("GRADIENT:", ((double)sensorParameter.gradient / 100).ToString()+ " m/s"));
            sensors.Add(new SensorData("CYCLETIME:", (sensorParameter.cycletime / 4).ToString() + " µs"));
            sensors.Add(new SensorData("LENGTH:", (sensorParameter.length / 1000).ToString() + " mm"));
            if (sensorParameter.bt.Mode == 1)
            {
                sensors.Add(new SensorData("Bluetooth®:",rdbtn_BTEnable.Content.ToString()));

            }
            else
            {
                sensors.Add(new SensorData("Bluetooth®:", rdbtn_BTDisable.Content.ToString()));
            }

            txb_LowVoltage.Text = ((double)sensorParameter.alarm.voltagelow / 10) + " V";
            txb_HighVoltage.Text = ((double)sensorParameter.alarm.voltagehigh / 10) + " V";
            txb_HighThresholdLevel.Text = ((double)sensorParameter.alarm.thresholdhigh / 10) + " V";
            txb_LowThresholdLevel.Text = ((double)sensorParameter.alarm.thresholdlow / 10) + " V";
            txb_UpdateTime.Text = sensorParameter.alarm.updateinterval.ToString();
        }
        /// <summary>
        /// Runs on a worker thread raised by SerialPort, not the UI thread, so it touches no
        /// controls: it assembles one frame of at most seven bytes, decodes the value according to
        /// the address byte, and queues the UI work with Dispatcher.BeginInvoke.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string strData = "";
            // Reading needs an open port; if it has been closed, the event is ignored.
            if (!comport.IsOpen)
            {
                return;
            }
            // A value frame is a first byte, the address byte, four data bytes and CR, seven bytes
            // in all; the loops stop at seven even though bbData has room for eight.
            int counter = 0;
            int B = 0;
            byte[] bbData = new byte[8];
            do
            {
                // Convert the input data to an integer
                B = comport.ReadByte();
                // ReadByte blocks until a byte arrives, so a frame split across several receive
                // events is still read whole within this call.
                bbData[counter] = (byte)B;
                counter++;
                // An ACK or NAK first byte starts a short reply that is read up to its CR; if
                // seven bytes pass without one, the whole event is dropped with nothing queued.
                if (B == CMD.ack || B == CMD.nak)
                {
                    do
                    {
                        if (counter == 7)
                        {
                            return;
                        }
                        // Convert the input data to an integer
                        B = comport.ReadByte();
                        bbData[counter] = (byte)B;
                        counter++;
                    } while (B != CMD.CR);
                    // ACK followed by the AT byte is the reply to W@PROG: OnProgModeReached is
                    // queued for the UI thread and progMode is set, which btn_readADC_Click
                    // requires before sending anything.
                    if (bbData[1] == CMD.AT && bbData[0] == CMD.ack)
                    {
                        var ProgModeReachedDelegate = new ProgModeReached(OnProgModeReached);
                        this.Dispatcher.BeginInvoke(ProgModeReachedDelegate);
                        progMode = true;
                    }
                    // Leaves the outer loop; the ACK/NAK logging below still runs for this frame.
                    break;
                }
            } while (bbData[counter] != CMD.CR && counter != 7);

            // ACK and NAK frames are only logged; any other frame is dispatched on the address
            // byte in bbData[1].
            if (bbData[0] == CMD.ack)
            {
                var ByteReceivedDelegate = new ByteReceived(OnByteReceived);
                this.Dispatcher.BeginInvoke(ByteReceivedDelegate, "ACK");
            }
            else if (bbData[0] == CMD.nak)
            {
                var ByteReceivedDelegate = new ByteReceived(OnByteReceived);
                this.Dispatcher.BeginInvoke(ByteReceivedDelegate, "NAK");
            }
            else
            {
                // An address byte that matches no case produces no callback at all.
                switch ((EEPROMData)bbData[1])
                {
                    case EEPROMData.firmware:
                    case EEPROMData.serialnumber:
                    case EEPROMData.gradient:
                    case EEPROMData.chargepump:
                    case EEPROMData.cycletime:
                    case EEPROMData.length:
                    case EEPROMData.length_inverse:
                    case EEPROMData.startwidth:
                    case EEPROMData.blankwidth:
                    case EEPROMData.triminterval:
                    case EEPROMData.thresholdmulti:
                    case EEPROMData.scalefactor:
                    case EEPROMData.offset:
                    case EEPROMData.resolution:
                    case EEPROMData.errordata:
                    case EEPROMData.errorcounter:
                    case EEPROMData.coding:
                    case EEPROMData.alarm:
                    case EEPROMData.nbit:
                    case EEPROMData.filter:
                    case EEPROMData.error:
                    case EEPROMData.measmode_alarm:
                    case EEPROMData.mode:
                    case EEPROMData.nmagnet:
                    case EEPROMData.direction:
                    case EEPROMData.voltagelow:
                    case EEPROMData.voltagehigh:
                    case EEPROMData.thresholdlow:
                    case EEPROMData.thresholdhigh:
                    case EEPROMData.updateinterval:
                    case EEPROMData.autodectection:
                    case EEPROMData.BalluffBit:
                    case EEPROMData.MTSminPeak:
                    case EEPROMData.BalluffminPeak:
                    case EEPROMData.btmode:
                    case EEPROMData.btpassword:
                    case EEPROMData.BT_Max:
                    case EEPROMData.Address_H:
                    case EEPROMData.Address_L:
                    case EEPROMData.AD_Max:
                    case EEPROMData.AD_Slope:
                        //Default Case
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 parameterData = System.Convert.ToUInt32(strData, 16);
                        var dataReceivedDefaultDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedDefaultDelegate, parameterData.ToString(), bbData[1]);
                        break;
                    // Decoded exactly like the group above, through a separate case.
                    case EEPROMData.VCCRef:
                    case EEPROMData.SLOPE:
                    case EEPROMData.Magnet_Type:
                        //Default Case
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 magnetData = System.Convert.ToUInt32(strData, 16);
                        var dataReceivedMagnetDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedMagnetDelegate, magnetData.ToString(), bbData[1]);
                        break;
                    case EEPROMData.V25:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 v25Counts = System.Convert.ToUInt32(strData, 16);
                        // Stored on this thread as well, because the temperature case below needs
                        // it without waiting for the UI callback.
                        Vref25 = v25Counts;
                        var dataReceivedVref_25Delegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedVref_25Delegate, v25Counts.ToString(), bbData[1]);
                        break;
                    case EEPROMData.AVG_Slope:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 slopeCounts = System.Convert.ToUInt32(strData, 16);
                        // Stored for the same reason as Vref25: it is the divisor of the
                        // temperature conversion below.
                        SLOPE = slopeCounts;
                        var dataReceivedAVG_slopeDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedAVG_slopeDelegate, slopeCounts.ToString(), bbData[1]);
                        break;
                    case EEPROMData.AD_THRESHOLD:
                    case EEPROMData.AD_PeakThreshold:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 thresholdCounts = System.Convert.ToUInt32(strData, 16);
                        // Counts times LSB gives millivolts (per the 3.3 V/4096 comment) and
                        // dividing by 1000 gives volts: 2048 counts give 1.65 V, rounded to two
                        // decimals before queuing.
                        double dataThreshold = thresholdCounts * LSB/1000;
                        var dataReceivedThresholdDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedThresholdDelegate, Math.Round(dataThreshold, 2).ToString(), bbData[1]);
                        break;
                    case EEPROMData.AD_VCC:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 vccCounts = System.Convert.ToUInt32(strData, 16);
                        VCCCounts = vccCounts;
                        // Same volt conversion followed by a factor of 8.7: 1000 counts give
                        // 0.80566 V × 8.7 ≈ 7.01 V.
                        double dataVCC = vccCounts * LSB / 1000 * 8.7;
                        var dataReceivedVCCDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedVCCDelegate, Math.Round(dataVCC, 2).ToString(), bbData[1]);
                        break;
                    case EEPROMData.AD_uCTemperature:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        UInt32 tempCounts = System.Convert.ToUInt32(strData, 16);
                        TempCounts = tempCounts;
                        // Temperature = (Vref25 − counts) × 100 / SLOPE + 25, computed in double
                        // so counts above Vref25 give a negative offset instead of wrapping:
                        // Vref25 1700, counts 1650 and SLOPE 430 give 50 × 100 / 430 + 25 ≈ 36.63
                        // °C. It relies on the V25 and AVG_Slope frames having been read earlier.
                        double DataTemp = ((((double)Vref25 - tempCounts) * 100) / SLOPE) + V25_REF_TEMP;
                        var DataReceivedTempDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(DataReceivedTempDelegate, Math.Round(DataTemp,2).ToString() , bbData[1]);
                        break;
                    case EEPROMData.modelnumber1_4:
                    case EEPROMData.modelnumber5_8:
                    case EEPROMData.modelnumber9_12:
                    case EEPROMData.modelnumber13_16:
                    case EEPROMData.modelnumber17_20:
                        // Copies bytes 2 to 6 as characters, five in all; OnDataReceived trims
                        // them to four, or three for the last block.
                        for (int i = 2; i < 7; i++)
                        {
                            strData = strData + (char)bbData[i];
                        }
                        var dataReceivedModelDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedModelDelegate, strData, bbData[1]);
                        break;
                    case EEPROMData.position:
                        strData = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", bbData[2], bbData[3], bbData[4], bbData[5]);
                        // Parsed as signed: Convert.ToInt32 with base 16 reads the string as two's
                        // complement, so FFFFFFFF becomes −1.
                        Int32 positionData = System.Convert.ToInt32(strData, 16);
                        var dataReceivedPositionDelegate = new DataReceived(OnDataReceived);
                        this.Dispatcher.BeginInvoke(dataReceivedPositionDelegate, positionData.ToString(), bbData[1]);
                        break;
                }
            }
        }
        /// <summary>
        /// Queued from the serial thread once the device acknowledges W@PROG: stops the polling and
        /// timeout timers, swaps the connection layout for the progress bar, reads all parameters
        /// and switches to the main tab and its SSI settings tab.
        /// </summary>
        private void OnProgModeReached()
        {
            dispatcherTimer.Stop();
            ComPortTimer.Stop();
            System.Threading.Thread.Sleep(10);
            txtConInfo.Text = "Reading Sensor Data...";
            System.Threading.Thread.Sleep(10);
            LayoutRoot.Visibility = Visibility.Hidden;
            progressBar2.Visibility = Visibility.Visible;

            // Runs synchronously on the UI thread; the replies it triggers are applied through the
            // Dispatcher.Invoke calls inside it.
            readAllSensorData();

            this.tbc_Window.SelectedIndex = 1; // Main
            this.tbc_Settings.SelectedIndex = 0; // SSI Settings
        }
        //-------------------------------------------------------------
        public void tbc_SettingsChanged(object sender, RoutedEventArgs e)
        {
            // Outside demo mode, opening settings tab 2 requests the five analog readings and
            // opening tab 1 sends one R? request.
            if (Skip == false)
            {
                if (this.tbc_Settings.SelectedIndex == 2)
                {
                    btn_readADC_Click(this, null);
                }
                if (this.tbc_Settings.SelectedIndex == 1)
                {
                    comport.Write("R?\r");
                    Thread.Sleep(20);
                }
            }
        }
        #endregion CONSTRUCTOR
        //-------------------------------------------------------------
        #region EVENT_HANDLERS
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbc_Window.SelectedIndex = 0;
            version.Text = "Version: " + this.Version;

            //Restore the users setting
            cmb_port.Items.Clear();
            // Lists the ports present now, then preselects the port name saved in the settings.
            foreach (string s in SerialPort.GetPortNames())
            {
                cmb_port.Items.Add(s);
            }
            cmb_port.SelectedValue = settings.Port;
            cmb_port.SelectedValue = cmb_port.SelectedValue;
            ComPortTimer.Tick += new EventHandler(ComPortTimer_Tick);
            // The 15 s no-answer timeout starts before the connection attempt; OnProgModeReached
            // or a failed open stops it.
            ComPortTimer.Interval = new TimeSpan(0, 0, 0, 15);
            ComPortTimer.Start();
            // On success RTS is driven low, raised for 100 ms and dropped again before the first
            // W@PROG; the 50 ms timer then repeats the request and the chart is prepared.
            if (openSerialPort())
            {
                if (comport.RtsEnable == true)
                {
                    comport.RtsEnable = false;
                }
                comport.RtsEnable = true;
                System.Threading.Thread.Sleep(MAXCOUNT);
                comport.RtsEnable = false;
                SendProg();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                dispatcherTimer.Start();
                initChart();
            }
        }
        /// <summary>
        /// Copies the saved port settings into the combo box texts; openCOMPort and
        /// SavePortSettings later parse these texts, not the settings object.
        /// </summary>
        private void InitializeControlValues()
        {
            cmb_port.Text = settings.Port.ToString();
            cmb_parity.Text = settings.Parity.ToString();
            cmb_stopbits.Text = settings.StopBits.ToString();
            cmb_databits.Text = settings.DataBits.ToString();
            cmb_baudrate.Text = settings.Baudrate.ToString();
        }
        private void EnableControls()
        {
        }
        /// <summary>
        /// Parses the combo texts back into settings and persists them; int.Parse and Enum.Parse
        /// throw on text they cannot parse. Called from OnClose and RestartApplication, so a port
        /// chosen before a restart is the one the next instance opens.
        /// </summary>
        private void SavePortSettings()
        {
            settings.Baudrate = int.Parse(cmb_baudrate.Text);
            settings.DataBits = int.Parse(cmb_databits.Text);
            settings.Parity = (Parity)Enum.Parse(typeof(Parity), cmb_parity.Text);
            settings.StopBits = (StopBits)Enum.Parse(typeof(StopBits), cmb_stopbits.Text);
            settings.Port = cmb_port.Text;
            settings.Save();
        }
        /// <summary>
        /// Resends W@PROG on every tick; after 101 ticks (about 5 s) it pulses RTS low, high and
        /// low with 100 ms between steps, blocking the UI thread for about 200 ms, and restarts the
        /// count.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            SendProg();
            disp_counter++;
            if (disp_counter > MAXCOUNT)
            {
                comport.RtsEnable = false;
                System.Threading.Thread.Sleep(MAXCOUNT);
                comport.RtsEnable = true;
                System.Threading.Thread.Sleep(MAXCOUNT);
                comport.RtsEnable = false;
                disp_counter = 0;
            }
        }
        /// <summary>
        /// Reached only if no programming-mode acknowledgement arrived within 15 s; both timers are
        /// stopped first so the message appears once.
        /// </summary>
        private void ComPortTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            ComPortTimer.Stop();
            System.Windows.MessageBox.Show("No OBMENO Sensor connected to the selected:" + comport.PortName + "\r Please Select a new COM Port", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            canvas_Wait.Visibility = Visibility.Hidden;
            txtConInfo.Text = "Please select new COM Port";
        }
        /// <summary>
        /// Recomputes cycle times and scale factor from the text boxes, as pressing Return in
        /// either box does.
        /// </summary>
        private void btn_Calculate_Click(object sender, RoutedEventArgs e)
        {
            calculateCT();
            calculateSF();
        }
        /// <summary>
        /// Derives cycle times from the length in mm: asynchronous mode uses one of three linear
        /// formulas (1–299, 300–600, above 600), synchronous mode always uses the above-600
        /// formula; each is rounded and labelled, and the charge-pump stages are chosen from the
        /// length.
        /// </summary>
        private void calculateCT()
        {
            // An empty box keeps the previous ilength; text that is not an integer throws
            // FormatException to the caller.
            if ("" != txb_Length.Text)
            {
                ilength = Convert.ToInt32(txb_Length.Text);
            }

            // For 500 mm the middle range applies: 500000 / 343 + 170 ≈ 1627.7.
            if ((ilength > 0) && (ilength <= 299))
            {
                ctasync = ((ilength * 1000) / 167.0) + 528;
            }
            if ((ilength > 299) && (ilength <= 600))
            {
                ctasync = ((ilength * 1000) / 343.0) + 170;
            }
            if ((ilength > 600))
            {
                ctasync = ((ilength * 1000) / 668.0) + 208;
            }
            // Continuing 500 mm: 1627.7 / 4 = 406.9, plus 0.5 gives 407.4, Convert.ToInt16 rounds
            // to 407, shown as 407µs and programmed as 407 × 4 = 1628.
            CTAsync = Convert.ToInt16((ctasync / 4.0) + 0.5);
            CTAsyncProg = CTAsync * 4;
            lbl_CycleTimeAsync.Content = CTAsync + "µs";
            lbl_CycleTimeProgAsync.Content = Convert.ToString(CTAsyncProg);

            // For 500 mm: 500000 / 668 + 208 ≈ 956.5, then 956.5 / 4 + 0.5 ≈ 239.6, rounded to 240
            // and programmed as 960.
            ctsync = ((ilength * 1000) / 668.0) + 208;
            CTSync = Convert.ToInt16((ctsync / 4.0) + 0.5);
            CTSyncProg = CTSync * 4;
            lbl_CycleTimeSync.Content = CTSync + "µs";
            lbl_CycleTimeProgSync.Content = Convert.ToString(CTSyncProg);

            // Stages follow the length: up to 440 mm one stage, 441 to 1200 two, above 1200 four;
            // btn_SaveSecure_Click writes the choice as 0, 2 or 3.
            if (ilength <=440)
            {
                rdbtn_1Stages.IsChecked = true;
            }
            if ((ilength >440) && (ilength <= 1200))
            {
                rdbtn_2Stages.IsChecked = true;
            }
            if (ilength > 1200)
            {
                rdbtn_4Stages.IsChecked = true;
            }

        }
        /// <summary>
        /// Scale factor = gradient × 4096 / 100, rounded: a gradient of 280 gives 11468.8, shown as
        /// 11469. An empty box gives 0; only the label changes, nothing is written to the device.
        /// </summary>
        private void calculateSF()
        {
            int gradient = 0;
            int scalefactor = 0;

            if ("" != txb_Gradient.Text)
            {
                gradient = Convert.ToInt32(txb_Gradient.Text);
            }
            double sf = gradient * 4096 / 100.0;
            scalefactor = Convert.ToInt32(Math.Round(sf));
            lbl_ScaleFactor.Content = Convert.ToString(scalefactor);
        }
        //-------------------------------------------------------------
        private void edt_Length_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                calculateCT();
                calculateSF();
            }
        }
        private void edt_Gradient_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                calculateCT();
                calculateSF();
            }
        }
        /// <summary>
        /// Close handler that persists the port settings.
        /// </summary>
        private void OnClose(object sender, System.ComponentModel.CancelEventArgs args)
        {
            SavePortSettings();
        }
        private void mtssensor_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hl = sender as Hyperlink;
            if (hl != null)
            {
                Process.Start(hl.NavigateUri.ToString());
            }
        }
        private void OnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Enters demo mode: Skip suppresses later sends, the polling and timeout timers stop and
        /// the window jumps to the main tab with no device data.
        /// </summary>
        private void OnSkip_Click(object sender, RoutedEventArgs e)
        {
            Skip = true;
            dispatcherTimer.Stop();
            ComPortTimer.Stop();
            Item0.Text = "COM Port DEMO.";
            this.tbc_Window.SelectedIndex = 1; // Main
            this.tbc_Settings.SelectedIndex = 0; // SSI Settings
        }
        //-------------------------------------------------------------
        private void SendData(byte cmd, byte adr)
        {
            // Short request frame of three bytes: command, address, CR, logged as the command
            // character and decimal address. The 2 ms sleep spaces consecutive frames, such as the
            // 49 reads of readAllSensorData.
            if (Skip == false)
            {
                byte[] bData = new byte[3];
                bData[0] = cmd;
                bData[1] = adr;
                bData[2] = CMD.CR;

                comport.Write(bData, 0, bData.Length);
                richTextBox1.AppendText("[" + Convert.ToChar(cmd) + "]" + "[" + adr + "]" + "\r");
                System.Threading.Thread.Sleep(2);
            }
        }
        /// <summary>
        /// Long frame: command, address, four data bytes, CR. data holds the value least
        /// significant byte first, as write builds it, so copying data[3] down to data[0] puts the
        /// most significant byte on the wire first, the order port_DataReceived decodes. The write
        /// callers shown here test Skip before reaching it.
        /// </summary>
        private void SendData(byte cmd, byte adr, byte[] data)
        {
            byte[] bData = new byte[7];
            bData[0] = cmd;
            bData[1] = adr;
            bData[2] = data[3];
            bData[3] = data[2];
            bData[4] = data[1];
            bData[5] = data[0];
            bData[6] = CMD.CR;

            comport.Write(bData, 0, bData.Length);
            // The log lists the bytes in array order, least significant first, so 300 appears as
            // 2C-01-00-00.
            richTextBox1.AppendText("[" + Convert.ToChar(cmd) + "]" + "[" + adr + "]" + "[" + BitConverter.ToString(data) + "]" + "\r");
            System.Threading.Thread.Sleep(2);
        }
        /// <summary>
        /// Sends W@PROG; the InvalidOperationException that Write throws on a closed port is
        /// swallowed so a polling tick does not fail.
        /// </summary>
        private void SendProg()
        {
            if (Skip == false)
            {
                try
                {
                    comport.Write("W@PROG\r");
                    Thread.Sleep(10);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
        }
        /// <summary>
        /// Requests the single address chosen in cmb_adress; the selected index is the address
        /// byte.
        /// </summary>
        private void btn_read_Click(object sender, RoutedEventArgs e)
        {
            SendData((byte)SERCMD.READ, (byte)cmb_adress.SelectedIndex);
        }
        /// <summary>
        /// Writes txb_data to the selected address: model-number blocks as four characters, every
        /// other address as a 32-bit integer. Any parse or copy failure, including text longer than
        /// four characters for a model block or no selection, shows Invalid Data and sends nothing.
        /// </summary>
        private void btn_write_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                try
                {
                    switch ((EEPROMData)Convert.ToByte(cmb_adress.SelectedIndex))
                    {
                        case EEPROMData.modelnumber1_4:
                        case EEPROMData.modelnumber5_8:
                        case EEPROMData.modelnumber9_12:
                        case EEPROMData.modelnumber13_16:
                        case EEPROMData.modelnumber17_20:
                            // Positions not covered by the text stay '\0', so a three-letter entry
                            // is sent with a trailing NUL.
                            char[] chars = new char[4];
                            txb_data.Text.CopyTo(0, chars, 0, txb_data.Text.Length);
                            write(Convert.ToByte(cmb_adress.SelectedIndex), chars);
                            break;
                        default:
                            write(Convert.ToByte(cmb_adress.SelectedIndex), Convert.ToInt32(txb_data.Text));
                            break;
                    }
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("Invalid Data", "Exception!", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// Reverses the four characters into cdata so SendData's own reversal sends them in text
        /// order: "AB12" goes out as A, B, 1, 2. Each character is truncated to its low byte.
        /// </summary>
        private void write(byte adr, char[] data)
        {
            byte[] cdata = new byte[4];
            cdata[0] = (byte)data[3];
            cdata[1] = (byte)data[2];
            cdata[2] = (byte)data[1];
            cdata[3] = (byte)data[0];
            SendData((byte)SERCMD.WRITE, adr, cdata);
        }
        /// <summary>
        /// Splits val into bytes least significant first: 300 (0x12C) becomes 2C 01 00 00, which
        /// SendData sends as 00 00 01 2C. Negative values go out in two's complement.
        /// </summary>
        private void write(byte adr, int val)
        {
            byte[] cdata = new byte[4];
            cdata[0] = (byte)val;
            cdata[1] = (byte)(val >> 8);
            cdata[2] = (byte)(val >> 16);
            cdata[3] = (byte)(val >> 24);

            SendData((byte)SERCMD.WRITE, adr, cdata);
        }
        /// <summary>
        /// Sends the SAVE command with address 0; no parameter is written first.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                SendData((byte)SERCMD.SAVE, 0);
            }
        }
        /// <summary>
        /// Turns each character into its code in lowercase hex followed by a space: "AB" gives "41
        /// 42 ".
        /// </summary>
        private string StringToHex(string Hexstring)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < Hexstring.Length; i++)
            {
                sb.Append(Convert.ToInt32(Hexstring[i]).ToString("x") + " ");
            }
            return sb.ToString();
        }
        private void btn_saveSettings_Click(object sender, RoutedEventArgs e)
        {
            if(Skip == false)
            {
                saveSettings();
            }
        }
        /// <summary>
        /// Writes the SSI and hardware settings address by address, each followed by a progress
        /// update (0, 9, 18 … 90) and a 10 ms pause, then sends SAVE, rereads everything, rebuilds
        /// the summary and restarts the program. Continuous position polling is stopped before the
        /// first write.
        /// </summary>
        private void saveSettings()
        {
            if(Skip == false)
            {
                if (ContinuouslyTimer.IsEnabled)
                {
                    ContinuouslyTimer.Stop();
                    this.btn_ReadPosition.Content = "Start Read";
                }
                int iErrorCounter;
                int iErrorData;
                double vprogress = 0;

                ProgressBar3.Value = 0;
                // Dispatcher.Invoke at Background priority, called on the UI thread, lets pending
                // higher-priority work such as rendering and queued serial callbacks run before
                // the value is set, so the bar moves during this blocking method.
                UpdateProgressBarDelegate updProgress = new UpdateProgressBarDelegate(ProgressBar3.SetValue);
                if (rdbtn_Gray.IsChecked == true)
                {
                    write((byte)EEPROMData.coding, 1);
                }
                else
                {
                    write((byte)EEPROMData.coding, 0);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                // Data-length index 0 or 1 becomes 24 or 25 bits, the inverse of the mapping in
                // OnDataReceived.
                write((byte)EEPROMData.nbit, cmb_DataLength.SelectedIndex + 24);
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                // Combo index back to resolution code; an index outside 0–5 writes nothing for
                // this address.
                switch (cmb_Resolution.SelectedIndex)
                {
                    case 0:
                        write((byte)EEPROMData.resolution, resolution.five);
                        break;
                    case 1:
                        write((byte)EEPROMData.resolution, resolution.ten);
                        break;
                    case 3:
                        write((byte)EEPROMData.resolution, resolution.fifty);
                        break;
                    case 4:
                        write((byte)EEPROMData.resolution, resolution.onehundred);
                        break;
                    case 2:
                        write((byte)EEPROMData.resolution, resolution.twenty);
                        break;
                    case 5:
                        write((byte)EEPROMData.resolution, resolution.one);
                        break;
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                // Cycle times are recomputed from the current length box, and only the one
                // matching the chosen mode is written after the mode; a non-numeric length throws
                // here.
                calculateCT();
                if (rdbtn_Synchron.IsChecked == true)
                {
                    write((byte)EEPROMData.mode, 1);
                    write((byte)EEPROMData.cycletime, CTSyncProg);
                }
                else
                {
                    write((byte)EEPROMData.mode, 0);
                    write((byte)EEPROMData.cycletime, CTAsyncProg);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                if (rdbtn_Reverse.IsChecked == true)
                {
                    write((byte)EEPROMData.direction, 1);
                }
                else
                {
                    write((byte)EEPROMData.direction, 0);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                // Filter index 0–3 becomes 1, 2, 4 or 8; an index outside that range writes
                // nothing for this address.
                switch (cmb_Filter.SelectedIndex)
                {
                    case 0:
                        write((byte)EEPROMData.filter, 1);
                        break;
                    case 1:
                        write((byte)EEPROMData.filter, 2);
                        break;
                    case 2:
                        write((byte)EEPROMData.filter, 4);
                        break;
                    case 3:
                        write((byte)EEPROMData.filter, 8);
                        break;
                }
               
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                // A non-numeric error counter, or one below 1, is replaced by 1 in the box and on
                // the device, after a message.
                try
                {
                    iErrorCounter = Convert.ToInt32(txb_ErrorCounter.Text);
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("Pleasee enter a valid Error Counter (1 ... 4294967295)", "Exception!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    txb_ErrorCounter.Text = "1";
                    iErrorCounter = Convert.ToInt32(txb_ErrorCounter.Text);
                }
                if (iErrorCounter < 1)
                {
                    System.Windows.MessageBox.Show("Please enter a valid Error Counter (1 ... 4294967295)", "Exception!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    txb_ErrorCounter.Text = "1";
                    iErrorCounter = Convert.ToInt32(txb_ErrorCounter.Text);
                }
                write((byte)EEPROMData.errorcounter, iErrorCounter);
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                try
                {
                    iErrorData = Convert.ToInt32(txb_ErrorValue.Text);
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("Please enter a valid Error Value (0 ... 16777215)", "Exception!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    txb_ErrorValue.Text = "0";
                    iErrorData = Convert.ToInt32(txb_ErrorValue.Text);
                }
                // The error value must fit in 24 bits (0 to 16777215); text that fails to parse or
                // falls outside that range is replaced by 0.
                if (iErrorData < 0 || iErrorData>16777215)
                {
                    System.Windows.MessageBox.Show("Please enter a valid Error Value (0 ... 16777215)", "Exception!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    txb_ErrorValue.Text = "0";
                    iErrorData = Convert.ToInt32(txb_ErrorValue.Text);
                }
                write((byte)EEPROMData.errordata, iErrorData);
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                if (rdbtn_AutoDetectON.IsChecked == true)
                {
                    write((byte)EEPROMData.autodectection, 1);
                }
                else
                {
                    write((byte)EEPROMData.autodectection, 0);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                if (rdbtn_HighGain.IsChecked == true)
                {
                    write((byte)EEPROMData.BalluffBit, 1);
                }
                else
                {
                    write((byte)EEPROMData.BalluffBit, 0);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                vprogress += 9;
                System.Threading.Thread.Sleep(10);
                if (rdbtn_BTEnable.IsChecked == true)
                {
                    write((byte)EEPROMData.btmode, 1);
                }
                else
                {
                    write((byte)EEPROMData.btmode, 0);
                }
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                // The bar is set back to empty after the last write.
                vprogress = 0;
                System.Threading.Thread.Sleep(10);
                // SAVE follows the last write; the full read-back and summary rebuild then run
                // before the restart.
                SendData((byte)SERCMD.SAVE, 0);
                readAllSensorData();
                updateGUI(); 
                this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                tb_Measurement.Visibility = Visibility.Hidden;

                RestartApplication();
            }
        }

        /// <summary>
        /// Saves the port settings, closes the port and this window, waits 200 ms and starts
        /// GarvaNex.exe from the current directory, so the new instance reconnects with the saved
        /// port; the executable path is built from the working directory.
        /// </summary>
        private void RestartApplication() {
            SavePortSettings();
            comport.Close();
            Close();

            Thread.Sleep(200);
            Process app = new Process();
            app.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            app.StartInfo.FileName = Environment.CurrentDirectory + "\\GarvaNex.exe";
            app.Start();
        }
        #endregion EVENT_HANDLERS
        //-------------------------------------------------------------
        #region FUNCTION_IMPLEMENTATION
        private bool openCOMPort()
        {
            // Returns true on failure, not on success. An open port is closed instead, which
            // counts as success; otherwise the port is configured from the combo texts and opened,
            // with access, I/O and argument errors reported through the return value.
            bool error = false;
            if (comport.IsOpen)
            {
                ContinuouslyTimer.Stop();
                comport.Close();
                Item0.Text = "COM Port closed.";
            }
            else
            {
                try
                {
                    comport.BaudRate = int.Parse(cmb_baudrate.Text);
                    comport.DataBits = int.Parse(cmb_databits.Text);
                    comport.StopBits = (StopBits)Enum.Parse(typeof(StopBits), cmb_stopbits.Text);
                    comport.Parity = (Parity)Enum.Parse(typeof(Parity), cmb_parity.Text);
                    comport.PortName = cmb_port.Text;
                    txtConInfo.Text = "Connecting: " + comport.PortName + "...";
                    if (comport.IsOpen) { comport.Close(); }
                    comport.Open();
                }
                catch (UnauthorizedAccessException) { error = true; }
                catch (System.IO.IOException) { error = true; }
                catch (ArgumentException) { error = true; }

            }
            if (error == false)
            {
                Item0.Text = "COM Port open.";
            }
            else
            {
                Item0.Text = "COM Port closed.";
            }
            // Demo mode overrides the status text whatever the outcome.
            if (Skip == true)
            {
                Item0.Text = "COM Port DEMO.";
            }
            return error;
        }
        /// <summary>
        /// Spaces are removed and each remaining pair of hex digits becomes one byte: "41 42" gives
        /// 0x41, 0x42. An odd digit count makes the last Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Byte[] HexToByte(string msg)
        {
            msg = msg.Replace(" ", "");
            byte[] comBuffer = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
            {
                comBuffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            }
            return comBuffer;
        }
        private void btn_readAll_Click(object sender, RoutedEventArgs e)
        {
            readAllSensorData();
        }
        /// <summary>
        /// Requests each address from 0 to NumParameters in turn after clearing the summary;
        /// replies come back asynchronously and OnDataReceived applies them. Each request costs
        /// about 22 ms of sleeps, so a full pass blocks the UI thread for roughly 1.2 s.
        /// </summary>
        private void readAllSensorData()
        {
            if (Skip == false)
            {
                double vprogress = 0;
                progressBar1.Value = 0;
                UpdateProgressBarDelegate updProgress2 = new UpdateProgressBarDelegate(progressBar2.SetValue);
                UpdateProgressBarDelegate updProgress = new UpdateProgressBarDelegate(progressBar1.SetValue);
                sensors.Clear();
                Thread.Sleep(MAXCOUNT);
                for (byte i = 0; i <= NumParameters; i++)
                {
                    isSend = false;
                    SendData((byte)SERCMD.READ, i);
                    Thread.Sleep(10);
                    // Progress goes to progressBar2 while the first tab (index 0) is shown and to
                    // progressBar1 when the expert tab is selected; with any other tab the reads
                    // run without progress. The Invoke also lets queued reply callbacks run
                    // between requests.
                    if (this.tbc_Window.SelectedIndex == 0)
                    {
                        try
                        {
                            this.Dispatcher.Invoke(updProgress2, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                        }
                        catch (System.UnauthorizedAccessException)
                        {
                            System.Windows.MessageBox.Show("Error on reading data", "UnauthorizedAccessException!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        catch (System.IO.IOException)
                        {
                            System.Windows.MessageBox.Show("Error on reading data", "IOException!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        catch (System.ArgumentException)
                        {
                            System.Windows.MessageBox.Show("Error on reading data", "ArgumentException!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        catch(Exception)
                        {
                            System.Windows.MessageBox.Show("Error on reading data", "Exception!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    else if (this.tb_ExpertSettings.IsSelected == true)
                    {
                        this.Dispatcher.Invoke(updProgress, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, vprogress });
                    }
                    // 100 / 48 is integer division, so the bar advances by 2 per address and the
                    // last value set is 96.
                    vprogress += MAXCOUNT / NumParameters;
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// Wraps openCOMPort with user feedback and returns true only if the port ended up open; a
        /// failed open also stops the connection timeout, and closing an already open port returns
        /// false after relabelling the button Open.
        /// </summary>
        private bool openSerialPort()
        {
            if (openCOMPort() == true)
            {
                System.Windows.MessageBox.Show("Could not open COM Port: " + comport.PortName + "\rMost likely it is already in use, has been removed, or is unavailable.", "COM Port: " + comport.PortName + " Unavalible!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ComPortTimer.Stop();
                return false;
            }
            if (comport.IsOpen)
            {
                btn_openCOMPORT.Content = "Close";
                Item0.Text = "COM Port open.";
            }
            else
            {
                btn_openCOMPORT.Content = "Open";
                Item0.Text = "COM Port closed.";
                ComPortTimer.Stop();
            }
            if (Skip == true)
            {
                Item0.Text = "COM Port DEMO.";
            }
            return comport.IsOpen;
        }
        /// <summary>
        /// Runs the same connection sequence as Window_Loaded after copying the selected port into
        /// cmb_port1.
        /// </summary>
        private void btn_openCOMPORT_Click(object sender, RoutedEventArgs e)
        {
            cmb_port1.SelectedValue = cmb_port.SelectedValue;
            if (openSerialPort())
            {
                if (comport.RtsEnable == true)
                {
                    comport.RtsEnable = false;
                }
                comport.RtsEnable = true;
                System.Threading.Thread.Sleep(MAXCOUNT);
                comport.RtsEnable = false;
                SendProg();
                // Removing the handler before adding it leaves a single tick subscription however
                // often the port is reopened.
                dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                dispatcherTimer.Start();
                initChart();
            }
        }
        private void btn_sendProg_Click(object sender, RoutedEventArgs e)
        {
            SendProg();
        }
        private void MenuItem_Login_Click(object sender, RoutedEventArgs e)
        {
            tbc_Window.SelectedIndex = 4;
        }
        private void MenuItem_CalculateCT_Click(object sender, RoutedEventArgs e)
        {

        }
        private void MenuItem_CalculateSF_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Toggles continuous polling; the remove-then-add keeps one tick subscription however
        /// often the button is pressed.
        /// </summary>
        private void btn_ReadPosition_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                if (!ContinuouslyTimer.IsEnabled)
                {
                    ContinuouslyTimer.Tick -= new EventHandler(ContinuouslyTimer_Tick);
                    ContinuouslyTimer.Tick += new EventHandler(ContinuouslyTimer_Tick);
                    ContinuouslyTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                    ContinuouslyTimer.Start();
                    this.btn_ReadPosition.Content = "Stop Read";
                }
                else
                {
                    ContinuouslyTimer.Stop();
                    this.btn_ReadPosition.Content = "Start Read";
                }
            }
        }
        /// <summary>
        /// Each tick sends one R? request and then sleeps 20 ms on the UI thread.
        /// </summary>
        private void ContinuouslyTimer_Tick(object sender, EventArgs e)
        {
            if (Skip == false)
            {
                comport.Write("R?\r");
                System.Threading.Thread.Sleep(20);
            }
        }
        /// <summary>
        /// Only after the programming-mode acknowledgement: sends five two-character read requests
        /// 20 ms apart; their replies are handled by address like any other frame.
        /// </summary>
        private void btn_readADC_Click(object sender, RoutedEventArgs e)
        {
            if (progMode)
            {
                comport.Write("R?\r");
                Thread.Sleep(20);

                comport.Write("R}\r");
                Thread.Sleep(20);

                comport.Write("R~\r");
                Thread.Sleep(20);

                comport.Write("R[\r");
                Thread.Sleep(20);

                comport.Write("R{\r");
                Thread.Sleep(20);
            }
        }
        /// <summary>
        /// After confirmation sends RELOAD_PARA and restarts the program; the second Skip test
        /// repeats the outer one.
        /// </summary>
        private void btn_ReloadFactory_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to reload the Factory Parameters?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if ((result == MessageBoxResult.Yes) && (Skip == false))
                {
                    SendData((byte)SERCMD.RELOAD_PARA, 0);
                    RestartApplication();
                }
            }
        }
        private void btn_SaveAsFactory_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                SendData((byte)SERCMD.SAVE_FACTORY, 0);
            }
        }
        private void btn_SaveAsUser_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                SendData((byte)SERCMD.SAVE, 0);
            }
        }
        /// <summary>
        /// Sends R| once; the bootloader button sends the same request before handing over.
        /// </summary>
        private void btn_reset_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                comport.Write("R|\r");
                Thread.Sleep(20);
            }
        }
        private void btn_Chart_Click(object sender, RoutedEventArgs e)
        {
            this.tbc_Window.SelectedIndex = 2; // Plotter
        }
        private void btn_ChartClose_Click(object sender, RoutedEventArgs e)
        {
            this.tbc_Window.SelectedIndex = 1; // Main
        }
        /// <summary>
        /// Sends R|, waits 200 ms, releases the port, starts the flash loader executable from the
        /// current directory and closes this window.
        /// </summary>
        private void btn_Bootloader_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == false)
            {
                comport.Write("R|\r");
                Thread.Sleep(200);
                comport.Close();
                Process app = new Process();
                app.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                app.StartInfo.FileName = Environment.CurrentDirectory + "\\STMicroelectronics flash loader.exe";
                app.Start();
                this.Close();
            }
        }
        private void btn_reloadPara_Click_1(object sender, RoutedEventArgs e)
        {
            SendData((byte)SERCMD.RELOAD_PARA, 0);
        }
        /// <summary>
        /// Serializes sensorParameter to SSI_Settings followed by the serial number and .xml in the
        /// current directory, reads that file back and lists each element as name, tab, value; an
        /// element whose next node is whitespace, one with child elements, becomes a dashed
        /// separator instead.
        /// </summary>
        private void MenuItem_ExpertReport_Click(object sender, RoutedEventArgs e)
        {
            this.tbc_Window.SelectedIndex = 5;
            string dataSensor = "";

            // Test XML Ausgabe
            string FileName = "SSI_Settings" + sensorParameter.serialnumber + ".xml";
            XmlSerializer SensorSerializer = new XmlSerializer(sensorParameter.GetType());
            StreamWriter Sensor_SW = new StreamWriter(FileName);
            SensorSerializer.Serialize(Sensor_SW, sensorParameter);
            Sensor_SW.Close();

            List list = new List();
            FlowDocReader2.Document.Blocks.Clear();

            XmlReader Sensor_Reader = XmlReader.Create(FileName);
            while (Sensor_Reader.Read())
            {
                switch (Sensor_Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        dataSensor = Sensor_Reader.Name.ToString();
                        // Moves to the node after the start tag: text for a leaf element,
                        // whitespace for one that contains children.
                        Sensor_Reader.Read();
                        if (Sensor_Reader.NodeType == XmlNodeType.Whitespace)
                        {
                            dataSensor = "------------------------";
                        }
                        else
                        {
                            dataSensor = dataSensor + ":\t" + Sensor_Reader.Value;
                        }

                        Run run_items = new Run(dataSensor);
                        Paragraph par_items = new Paragraph(run_items);
                        ListItem listItem = new ListItem(par_items);
                        list.ListItems.Add(listItem);
                        break;
                }
            }
            Sensor_Reader.Close();
            FlowDocReader2.Document.Blocks.Add(list);
        }
        /// <summary>
        /// Fills the report tab from sensorParameter with the same unit conversions as the summary;
        /// any exception is swallowed, leaving the remaining fields as they were.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.tbc_Window.SelectedIndex = 3;
                tx_RepVersion.Text = "Version: " + this.Version;
                tx_RepSerialNum.Text = sensorParameter.serialnumber.ToString();

                tx_RepModel.Text = sensorParameter.modelnumber1_4 + sensorParameter.modelnumber5_8 + sensorParameter.modelnumber9_12 + sensorParameter.modelnumber13_16 + sensorParameter.modelnumber17_20;
                tx_RepFirmware.Text = sensorParameter.firmware.ToString();
                tx_RepGradient.Text = ((double)sensorParameter.gradient / 100).ToString()+ " m/s";
                tx_RepLength.Text = (sensorParameter.length / 1000).ToString() + " mm";
                tx_RepCycleTime.Text = (sensorParameter.cycletime / 4).ToString() + " µs";
                tx_RepScale.Text = sensorParameter.ssi.scalefactor.ToString();
                // Charge-pump code 0 is 1 stage, 2 is 2 stages and any other code is reported as 4
                // stages.
                if (sensorParameter.chargepump == 0)
                {
                    tx_RepChargePump.Text = "1 Stage";
                }
                else if (sensorParameter.chargepump == 2)
                {
                    tx_RepChargePump.Text = "2 Stage";
                }
                else
                {
                    tx_RepChargePump.Text = "4 Stage";
                }
                tx_RepThreshold.Text = sensorParameter.thresholdmulti.ToString() + "%";
                if (sensorParameter.bt.Mode == 1)
                {
                    tx_RepBTMode.Text = "Enable";
                }
                else
                {
                    tx_RepBTMode.Text = "Disable";
                }
                // The two address halves are joined as decimal text, not combined numerically: 12
                // and 345 print as 12345.
                tx_RepBTAddress.Text = sensorParameter.bt_adress.Address_h.ToString() + sensorParameter.bt_adress.Address_l.ToString();
                if (sensorParameter.ssi.dataformat.coding == 0)
                {
                    tx_RepFormat.Text = "Binary";
                }
                else
                {
                    tx_RepFormat.Text = "Gray";
                }
                tx_RepDataLenght.Text = sensorParameter.ssi.dataformat.nbit.ToString()+ " bits";
                tx_RepResolution.Text = sensorParameter.ssi.resolution.ToString() + " µm";
                if (sensorParameter.ssi.measmode.mode == 0)
                {
                    tx_RepMeasMode.Text = "Asynchron";
                }
                else
                {
                    tx_RepMeasMode.Text = "Synchron";
                }
                if (sensorParameter.ssi.measmode.direction == 0)
                {
                    tx_RepDirection.Text = "Forward";
                }
                else
                {
                    tx_RepDirection.Text = "Reverse";
                }
                // Filter values other than 1, 2, 4 and 8 leave the previous text.
                if (sensorParameter.ssi.dataformat.filter == 1)
                {
                    tx_RepFilter.Text = "No Filter";
                }
                else if (sensorParameter.ssi.dataformat.filter == 2)
                {
                    tx_RepFilter.Text = "Grad 2";
                }
                else if (sensorParameter.ssi.dataformat.filter == 4)
                {
                    tx_RepFilter.Text = "Grad 4";
                }
                else if (sensorParameter.ssi.dataformat.filter == 8)
                {
                    tx_RepFilter.Text = "Grad 8";
                }
                tx_RepErrorCounter.Text = sensorParameter.ssi.errorcounter.ToString();
                tx_RepError_Value.Text = sensorParameter.ssi.errordata.ToString();
                if(sensorParameter.hw.AutoDetection == 1)
                {
                    tx_RepADMode.Text = "Enable";
                }
                else
                {
                    tx_RepADMode.Text = "Disable";
                }
                if (sensorParameter.hw.BalluffBit == 0)
                {
                    tx_RepADGain.Text = "Low";
                }
                else
                {
                    tx_RepADGain.Text = "High";
                }
                tx_RepADHighPeak.Text = sensorParameter.hw.BalluffminPeak.ToString();
                tx_RepADLowPeak.Text = sensorParameter.hw.MTSminPeak.ToString();
            }
            catch (Exception)
            { 
            }
        }
        private void btn_Report_Close_Click(object sender, RoutedEventArgs e)
        {
            this.tbc_Window.SelectedIndex = 1; // Main
        }

        /// <summary>
        /// Copies the eight SSI fields from sensorParameter into UserSettings and writes them as
        /// XML to the file chosen in the dialog; cancelling writes nothing. The values are those
        /// last read or loaded, not unsaved edits in the controls.
        /// </summary>
        private void MenuItem_Save_Click(object sender, RoutedEventArgs e)
        {
            UserSettings.resolution = sensorParameter.ssi.resolution;
            UserSettings.errorcounter = sensorParameter.ssi.errorcounter;
            UserSettings.errordata = sensorParameter.ssi.errordata;
            UserSettings.coding = sensorParameter.ssi.dataformat.coding;
            UserSettings.nbit = sensorParameter.ssi.dataformat.nbit;
            UserSettings.filter = sensorParameter.ssi.dataformat.filter;
            UserSettings.mode = sensorParameter.ssi.measmode.mode;
            UserSettings.direction = sensorParameter.ssi.measmode.direction;

            XmlSerializer LocalSerializer = new XmlSerializer(UserSettings.GetType());

            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog1.FileName = "SSI_Settings";
            saveFileDialog1.DefaultExt = ".xml";
            saveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*"; // Filter files by extension
            // Show save file dialog box
            Nullable<bool> result = saveFileDialog1.ShowDialog();
            if (result == true)
            {
                StreamWriter Local_SW = new StreamWriter(saveFileDialog1.FileName);
                LocalSerializer.Serialize(Local_SW, UserSettings);
                Local_SW.Close();
            }
        }

        /// <summary>
        /// Loads UserSettings from an XML file and applies each field only if it holds an accepted
        /// value, warning per field otherwise; error counter and error value are taken unchecked.
        /// Any failure closes the reader and shows Invalid File.
        /// </summary>
        private void MenuItem_Open_Click(object sender, RoutedEventArgs e)
        {
            XmlSerializer LocalSerializer = new XmlSerializer(UserSettings.GetType());

            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            openFileDialog1.DefaultExt = ".xml";
            openFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*"; // Filter files by extension
            Nullable<bool> result = openFileDialog1.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                StreamReader Local_SR = new StreamReader(openFileDialog1.FileName);

                try
                {
                    UserSettings = (USERSETTINGS_STRUCT)LocalSerializer.Deserialize(Local_SR);

                    // Resolution is checked against the six known codes; an unknown code is
                    // skipped without a warning.
                    if ((UserSettings.resolution == resolution.one)
                      || (UserSettings.resolution == resolution.five)
                      || (UserSettings.resolution == resolution.ten)
                      || (UserSettings.resolution == resolution.twenty)
                      || (UserSettings.resolution == resolution.fifty)
                      || (UserSettings.resolution == resolution.onehundred))
                    {
                        sensorParameter.ssi.resolution = UserSettings.resolution;
                        switch (sensorParameter.ssi.resolution)
                        {
                            case resolution.five:
                                cmb_Resolution.SelectedIndex = 0;
                                break;
                            case resolution.ten:
                                cmb_Resolution.SelectedIndex = 1;
                                break;
                            case resolution.fifty:
                                cmb_Resolution.SelectedIndex = 3;
                                break;
                            case resolution.onehundred:
                                cmb_Resolution.SelectedIndex = 4;
                                break;
                            case resolution.twenty:
                                cmb_Resolution.SelectedIndex = 2;
                                break;
                            case resolution.one:
                                cmb_Resolution.SelectedIndex = 5;
                                cmbi_1u.Visibility = Visibility.Visible;
                                break;
                        }
                    }
                    sensorParameter.ssi.errorcounter = UserSettings.errorcounter;
                    txb_ErrorCounter.Text = sensorParameter.ssi.errorcounter.ToString();
                    sensorParameter.ssi.errordata = UserSettings.errordata;
                    txb_ErrorValue.Text = sensorParameter.ssi.errordata.ToString();

                    if ((UserSettings.coding == 1) || (UserSettings.coding == 0))
                    {
                        sensorParameter.ssi.dataformat.coding = UserSettings.coding;
                        if (sensorParameter.ssi.dataformat.coding == 1)
                        {
                            rdbtn_Gray.IsChecked = true;
                            rdbtn_Binary.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_Binary.IsChecked = true;
                            rdbtn_Gray.IsChecked = false;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Error in reading Coding data from file", "Information", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    
                    if ((UserSettings.nbit == 24) || (UserSettings.nbit == 25))
                    {
                        sensorParameter.ssi.dataformat.nbit = UserSettings.nbit;
                        switch (sensorParameter.ssi.dataformat.nbit)
                        {
                            case 24:
                                cmb_DataLength.SelectedIndex = 0;
                                break;
                            case 25:
                                cmb_DataLength.SelectedIndex = 1;
                                break;
                        }
                          }
                    else
                    {
                        System.Windows.MessageBox.Show("Error in reading Data length from file", "Information", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    if ((UserSettings.filter == 1) || (UserSettings.filter == 2) || (UserSettings.filter == 4) || (UserSettings.filter == 8))
                    {
                        sensorParameter.ssi.dataformat.filter = UserSettings.filter;
                        switch (sensorParameter.ssi.dataformat.filter)
                        {
                            case 1:
                                cmb_Filter.SelectedIndex = 0;
                                break;
                            case 2:
                                cmb_Filter.SelectedIndex = 1;
                                break;
                            case 4:
                                cmb_Filter.SelectedIndex = 2;
                                break;
                            case 8:
                                cmb_Filter.SelectedIndex = 3;
                                break;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Error in reading Filter data from file", "Information", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    // A valid mode also recomputes cycle times from the current length box and
                    // stores the one for that mode in sensorParameter.
                    if ((UserSettings.mode == 1) || (UserSettings.mode == 0))
                    {
                        sensorParameter.ssi.measmode.mode = UserSettings.mode;
                        calculateCT();
                        if (sensorParameter.ssi.measmode.mode == 1)
                        {
                            rdbtn_Synchron.IsChecked = true;
                            rdbtn_Asynchron.IsChecked = false;
                            sensorParameter.cycletime = CTSyncProg;
                        }
                        else
                        {
                            rdbtn_Synchron.IsChecked = false;
                            rdbtn_Asynchron.IsChecked = true;
                            sensorParameter.cycletime = CTAsyncProg;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Error in Measuring Mode data from file", "Information", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    if ((UserSettings.direction == 1) || (UserSettings.direction == 0))
                    {
                        sensorParameter.ssi.measmode.direction = UserSettings.direction;
                        if (sensorParameter.ssi.measmode.direction == 1)
                        {
                            rdbtn_Reverse.IsChecked = true;
                            rdbtn_Forward.IsChecked = false;
                        }
                        else
                        {
                            rdbtn_Reverse.IsChecked = false;
                            rdbtn_Forward.IsChecked = true;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Error in direction data from file", "Information", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    // Refreshes the summary and, outside demo mode, offers to write the loaded
                    // values through saveSettings, which ends by restarting the program.
                    updateGUI();
                    Local_SR.Close();
                    if(Skip == false)
                    {
                        MessageBoxResult result1 = System.Windows.MessageBox.Show("Do you want to save the parameters loaded from the file?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result1 == MessageBoxResult.Yes)
                        {
                            saveSettings();
                        }
                    }
                }
                catch (Exception)
                {
                    Local_SR.Close();
                    System.Windows.MessageBox.Show("Invalid File", "Exception!", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        private void btn_reload_Click(object sender, RoutedEventArgs e)
        {
            readAllSensorData();
        }

        /// <summary>
        /// Polling stops before the port closes so no further R? writes reach a closed port; then
        /// the window closes.
        /// </summary>
        private void btn_disconnect_Click(object sender, RoutedEventArgs e)
        {
            ContinuouslyTimer.Stop();
            comport.Close();
            MessageBox.Show("Serial communication disconnected", "COM Port disconnected", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            this.Close();
        }

        /// <summary>
        /// The viewer foreground is black while printing and white afterwards; the document's own
        /// foreground is set to black.
        /// </summary>
        private void btn_Report_Print_Click(object sender, RoutedEventArgs e)
        {
            FlowDocReader2.Foreground = Brushes.Black;
            FlowDocReader2.Print();
            FlowDocReader2.Foreground = Brushes.White;
            FlowDocReader2.Document.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same print sequence for the first report viewer; invalid-operation, access, I/O and
        /// argument exceptions from printing are ignored.
        /// </summary>
        private void btn_Report_Print1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FlowDocReader1.Foreground = Brushes.Black;
                FlowDocReader1.Print();
                FlowDocReader1.Foreground = Brushes.White;
                FlowDocReader1.Document.Foreground = Brushes.Black;
            }
            catch (System.InvalidOperationException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.ArgumentException)
            {
            }
        }
        /// <summary>
        /// Writes the charge-pump code (0, 2 or 3) for the checked stage button; unlike
        /// saveSettings it sends no SAVE and does not restart. With no button checked nothing is
        /// written.
        /// </summary>
        private void btn_SaveSecure_Click(object sender, RoutedEventArgs e)
        {
            if (Skip == true)
            {
                return;
            }
            if (rdbtn_1Stages.IsChecked == true)
            {
                write((byte)EEPROMData.chargepump, 0);
            }
            else if (rdbtn_2Stages.IsChecked == true)
            {
                write((byte)EEPROMData.chargepump, 2);
            }
            else if (rdbtn_4Stages.IsChecked == true)
            {
                write((byte)EEPROMData.chargepump, 3);
            }
        }
        /// <summary>
        /// Returns to the main tab (index 1) after calling Login.
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            Login();
            tbc_Window.SelectedIndex = 1;
        }

        private void Login() {
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            tbc_Window.SelectedIndex = 1;
        }
        private void tbc_Window_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            
        }
        #endregion FUNCTION_IMPLEMENTATION

        /// <summary>
        /// Closing the port list restarts the program: RestartApplication saves cmb_port's text as
        /// the port, and the new instance opens it on load.
        /// </summary>
        private void cmb_port_DropDownClosed(object sender, EventArgs e)
        {
            ContinuouslyTimer.Stop();
            ComPortTimer.Stop();
            canvas_Wait.Visibility = Visibility.Hidden;
            txtConInfo.Text = "New Port Selected.";
            txtConInfo2.Visibility = Visibility.Visible;
            RestartApplication();
        }

        #region COLLECTION_DEFINITIONS

        /// <summary>
        /// Observable list of summary rows; the binding on dp_Main updates as rows are added or
        /// cleared.
        /// </summary>
        public class SensorDatas : System.Collections.ObjectModel.ObservableCollection<SensorData> { }

        /// <summary>
        /// One label/value row of the summary; the setters raise PropertyChanged, while the
        /// constructor assigns the fields directly and raises nothing.
        /// </summary>
        public class SensorData : System.ComponentModel.INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(String name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                }
            }

            string item;
            string data;

            public string Item
            {
                get { return item; }
                set
                {
                    item = value;
                    this.NotifyPropertyChanged("item");
                }
            }
            public string Data
            {
                get { return data; }
                set
                {
                    data = value;
                    this.NotifyPropertyChanged("data");
                }
            }

            public SensorData(string item, string data)
            {
                this.item = item;
                this.data = data;
            }
        }
        #endregion COLLECTION_DEFINITIONS

    }//END CLASS
}//namespace
