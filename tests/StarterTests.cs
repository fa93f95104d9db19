/*
 * Tests for the starter's DSPD check, its trial arithmetic and ConfigRegistry's licence and trial
 * records. One test also runs the built starter end to end under mono. Every test shares the
 * record store folder and ConfigRegistry's static VOLUME_NUM. The constructor and Dispose both
 * delete the store, so each test begins with no licence or trial record.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using iwb.OpenSTAGE.Common;
using Microsoft.Win32;
using Xunit;

// the tests share the record store and ConfigRegistry's static fields
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iwb.OpenSTAGEStarter.Tests
{
    public class StarterTests : IDisposable
    {
        private static readonly string Store = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
            CommonProperties.COMPANYNAME + "\\" + CommonProperties.FLDNAME);

        public StarterTests()
        {
            // Clearing the store on construction as well as on Dispose removes records left behind
            // by a run that stopped early.
            Dispose();
        }

        public void Dispose()
        {
            DeleteStore(Store);
        }

        private static void DeleteStore(string store)
        {
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        [Fact]
        public void DspdCheck_NeedsTheKeyAndAnExistingInstallDir()
        {
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Points Mono's registry at a new empty temp folder, so Registry.LocalMachine starts
            // without the DSPD key.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            MethodInfo check = typeof(Form1).Assembly.GetType("iwb.OpenSTAGEStarter.Program")
                .GetMethod("IsInstallDSPD", BindingFlags.NonPublic | BindingFlags.Static);
            string installDir = Path.Combine(registry, "dspd");

            Assert.False((bool)check.Invoke(null, null));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\dnp\dspd\settings"))
                key.SetValue("InstallDir", installDir);
            // The key alone is not enough: the check also needs the folder named by InstallDir to
            // exist.
            Assert.False((bool)check.Invoke(null, null));
            Directory.CreateDirectory(installDir);
            Assert.True((bool)check.Invoke(null, null));
        }

        [Fact]
        public void FirstStart_RecordsTodayAndGivesThirtyDays_AnotherPcsLicenceDoesNotCount()
        {
            // Only another PC's licence record exists, so CheckLicense must treat the PC as
            // unlicensed and start a fresh 30-day trial.
            new ConfigRegistry().SaveRegistryString("{0000" + ConfigRegistry.REG_VALUE_ENABLE_FIX, "other PC");

            Assert.Equal(30, new Form1(null).CheckLicense(DateTime.Today));
            string record = new ConfigRegistry().LoadRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, "");
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), ConfigRegistry.getDateOrVolumeNum(record, true));
        }

        [Fact]
        public void Trial_StartedThirtyDaysBack_IsOver()
        {
            // Worked example: the first call records today minus 30 and returns 30. The next call
            // gives 30 - 29 = 1, and the last gives 30 - 30 = 0.
            Assert.Equal(30, new Form1(null).CheckLicense(DateTime.Today.AddDays(-30)));
            Assert.Equal(1, new Form1(null).CheckLicense(DateTime.Today.AddDays(-1)));
            Assert.Equal(0, new Form1(null).CheckLicense(DateTime.Today));
        }

        [Fact]
        public void Trial_RecordedOnAnotherVolume_IsNotValid()
        {
            Form1 form = new Form1(null);
            // The trial record is written while VOLUME_NUM reads "ZZZZZZZZ". A later check through
            // a new Form1 is expected to return 0, the not-valid result.
            ConfigRegistry.VOLUME_NUM = "ZZZZZZZZ";
            form.CheckLicense(DateTime.Today);

            Assert.Equal(0, new Form1(null).CheckLicense(DateTime.Today));
        }

        [Fact]
        public void Start_RunsTheMainProgramWithTheArgument()
        {
            // the starter as the README starts it, from the root; xdotool presses its focused Start button
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string root = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", ".."));
            string log = Path.Combine(bin, "started.log");
            File.Delete(log);
            // Path.Combine keeps an absolute Store unchanged but resolves a relative one under
            // root, where the starter runs.
            DeleteStore(Path.Combine(root, Store));
            // The quotes pass "--open sample" through as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "Starter.exe") + "\" \"--open sample\"");
            info.UseShellExecute = false;
            info.WorkingDirectory = root;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = "stubs/dspd";

            using (Process starter = Process.Start(info))
            {
                // Makes up to 60 tries half a second apart, about 30 seconds in all. Each try
                // focuses the window titled exactly Starter and presses space on its focused
                // button, until the log appears.
                for (int i = 0; i < 60 && !File.Exists(log); i++)
                {
                    Process.Start("xdotool", "search --onlyvisible --name ^Starter$ windowfocus key space").WaitForExit();
                    Thread.Sleep(500);
                }
                // The starter closes itself after starting the main program, so it is expected to
                // exit within 10 seconds.
                Assert.True(starter.WaitForExit(10000));
            }
            Assert.Equal("--open sample", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void LicenceRecord_RoundTrip_ReplacesAnotherPcsRecord()
        {
            ConfigRegistry registry = new ConfigRegistry();
            string otherPc = "{0000" + ConfigRegistry.REG_VALUE_ENABLE_FIX;
            string thisPc = "{1111" + ConfigRegistry.REG_VALUE_ENABLE_FIX;

            Assert.Null(registry.LoadRegistryString(thisPc, ""));
            registry.SaveRegistryString(otherPc, "other PC");
            // When only another PC's record exists, loading this PC's name returns that record's
            // path. CheckLicense treats this case as unlicensed.
            Assert.EndsWith(otherPc, registry.LoadRegistryString(thisPc, ""));
            registry.SaveRegistryString(thisPc, "this PC");
            Assert.Equal("this PC", registry.LoadRegistryString(thisPc, ""));
        }

        [Fact]
        public void TrialRecord_RoundTrip_OtherVolume_Remove()
        {
            ConfigRegistry registry = new ConfigRegistry();
            // Builds a record in the layout CheckLicense writes, with '1' at every date position.
            string record = "{" + string.Concat(ConfigRegistry.VOLUME_NUM.Select(c => "1" + c))
                + ConfigRegistry.REG_VALUE_DATE + Properties.Resources.TXT_TRIAL_KEY_B;

            registry.SaveRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, record);
            Assert.Equal(record, registry.LoadRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, "default"));
            ConfigRegistry.VOLUME_NUM = "ZZZZZZZZ";
            // After VOLUME_NUM changes, the same record loads as the default value, and once the
            // key is removed the load returns null.
            Assert.Equal("default", registry.LoadRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, "default"));
            registry.RemoveRegistryKey_T();
            Assert.Null(registry.LoadRegistryString_T(ConfigRegistry.REG_VALUE_TRIAL, "default"));
        }
    }
}
