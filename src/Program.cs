/*
 * Starts the desktop application: it fixes the thread cultures, installs a last-chance exception
 * handler, checks that a required product is installed and then runs the main form in a single
 * instance guarded by a named mutex.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using iwb.OpenSTAGE.Common;
using Microsoft.Win32;

namespace iwb.OpenSTAGEStarter
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Invariant culture for both UI resources and formatting, so number and date parsing
            // does not follow the user's regional settings.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            
            // Prevent UI Crash
            AppDomain.CurrentDomain.UnhandledException += TopLevelErrorHandler;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            Application.DoEvents();
            
            // Without the required install the user sees an error and the program exits before any
            // mutex or form is created.
            if (!IsInstallDSPD())
            {
                MessageProperties.ShowErrorMessage(IntPtr.Zero, MessageProperties.GetMessage(MessageProperties.MSG_KEYERR_DSPD));
                return;
            }

            using (Mutex appStarterMutex = new Mutex(false, Properties.Resources.MUTEX_APP_STATER))
            {
                // A zero timeout makes the check non-blocking; a second instance fails to acquire
                // the mutex and exits without showing anything.
                if (appStarterMutex.WaitOne(0, false))
                {
                    var args = Environment.GetCommandLineArgs();
                    // Index 0 holds the program path, so only the first user argument, if any, is
                    // passed to the form.
                    var startArg = (args.Length >= 2) ? args[1] : null;

                    // Create the main form and run it
                    Application.Run(new Form1(startArg));
                }

                GC.KeepAlive(appStarterMutex);
            }
        }

        private static bool IsInstallDSPD()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine)
                {
                    using (RegistryKey dspdKey = key.OpenSubKey(@"SOFTWARE\dnp\dspd\settings"))
                    {
                        if (dspdKey == null)
                            return false;
                        // Installed means the key exists, InstallDir is a string value and that
                        // directory exists; any exception, such as denied registry access, counts
                        // as not installed.
                        string installDir = dspdKey.GetValue("InstallDir") as string;

                        if (installDir == null)
                            return false;

                        if (!System.IO.Directory.Exists(installDir))
                            return false;

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// exception printed app crash
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void TopLevelErrorHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // Shows only the exception message, without type or stack trace.
            var message = ((Exception)args.ExceptionObject).Message;
            MessageBox.Show(message);
        }
    }
}
