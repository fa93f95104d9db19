/*
 * Runs the starter's single window. On load it checks the licence or trial through ConfigRegistry,
 * then either closes after an error box or shows the licence state. The Start button launches the
 * main program beside the starter with the argument given to the form, then closes. The first
 * check that finds no trial record writes today as the trial's start, and later checks count days
 * from that start.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using iwb.OpenSTAGE.Common;

namespace iwb.OpenSTAGEStarter
{
    public partial class Form1 : Form
    {
        private readonly string startArg;
        private readonly ConfigRegistry configRegistry;

        public Form1(string startArg)
        {
            InitializeComponent();
            this.startArg = startArg;
            configRegistry = new ConfigRegistry();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // A null result means licensed, and a lifted comparison with null is false, so only an
            // ended or invalid trial reaches the error box.
            int? daysLeft = CheckLicense(DateTime.Today);
            if (daysLeft <= 0)
            {
                MessageProperties.ShowErrorMessage(Handle, MessageProperties.GetMessage(MessageProperties.MSG_TRIAL_INVALID));
                Close();
                return;
            }
            labelState.Text = daysLeft == null
                ? Properties.Resources.TXT_LICENSED
                : string.Format(Properties.Resources.TXT_TRIAL_DAYS, daysLeft);
        }

        /// <summary>
        /// Licence and trial check; the first start records the trial's start date
        /// </summary>
        /// <returns>null when licensed, else the trial's days left: 0 or less when over or not valid on this PC</returns>
        internal int? CheckLicense(DateTime today)
        {
            // A non-empty value that does not end in REG_VALUE_ENABLE_FIX counts as this PC's
            // licence. A null value, an empty value or another PC's record path falls through to
            // the trial check.
            string license = configRegistry.LoadRegistryString(ConfigRegistry.REG_VALUE_ENABLE, Properties.Resources.TXT_EMPTY);
            // another PC's record comes back as its path
            if (!string.IsNullOrEmpty(license) && !license.EndsWith(ConfigRegistry.REG_VALUE_ENABLE_FIX))
            {
                return null;
            }

            string trial = configRegistry.LoadRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, Properties.Resources.TXT_EMPTY);
            // No trial record exists yet, so this is the first start: a record is built, saved and
            // then read back as the start date below.
            if (trial == null)
            {
                // date characters at even positions, volume characters at odd ones
                string date = today.ToString("yyyyMMdd");
                StringBuilder record = new StringBuilder("{");
                // With date digits d0..d7 and volume characters v0..v7, the record begins
                // "{d0v0d1v1...d7v7". If VOLUME_NUM is shorter than 8, the later date digits are
                // appended without a partner.
                for (int i = 0; i < date.Length; i++)
                {
                    record.Append(date[i]);
                    if (i < ConfigRegistry.VOLUME_NUM.Length)
                        record.Append(ConfigRegistry.VOLUME_NUM[i]);
                }
                trial = record + ConfigRegistry.REG_VALUE_DATE + Properties.Resources.TXT_TRIAL_KEY_B;
                configRegistry.SaveRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, trial);
            }
            else if (trial == Properties.Resources.TXT_EMPTY)
            {
                // The default value came back. The tests show this happens when the record was
                // written under another VOLUME_NUM, so the trial is not valid on this PC.
                return 0;
            }

            DateTime start;
            if (!DateTime.TryParseExact(ConfigRegistry.getDateOrVolumeNum(trial, true), "yyyyMMdd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
            {
                return 0;
            }
            // Worked example: a start 29 days before today gives 30 - 29 = 1, and a start 30 days
            // back gives 0. A start after today gives more than 30.
            return CommonProperties.TRIAL_DAYS - (today.Date - start).Days;
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            Process.Start(Path.Combine(Application.StartupPath, CommonProperties.MAIN_EXE_NAME), startArg);
            Close();
        }
    }
}
