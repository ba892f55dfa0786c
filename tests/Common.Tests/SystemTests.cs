/*
 * Exercises helpers of the Common library against real system state: registry keys, embedded WPF
 * resources, a compiled child process, machine information, a screen-capture guard and a
 * SQLite-backed cache with its refresh timer. Each test builds its own key, directory or database
 * name from a fresh Guid and removes it in a finally block, so parallel or repeated runs do not
 * collide. Some tests touch process-wide state such as the thread culture, SQLiteWrapper.DbPath
 * and shared singleton instances. The culture is restored and the cache timer is stalled before
 * the database file is deleted.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Common.App;
using Common.Cache;
using Common.Env;
using Common.UIFrame.Utils;
using Microsoft.CSharp;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using Xunit;

namespace Common.Tests
{
    public class SystemTests
    {
        [Fact]
        public void RegistryHelpersWorkOnAnExistingKeyOnly()
        {
            // The random hex suffix keeps the key unique, and the key is created first so the
            // helpers only write values into a subkey that already exists.
            var subkey = "CommonTests-" + Guid.NewGuid().ToString("N");
            Registry.CurrentUser.CreateSubKey(subkey).Dispose();
            try
            {
                ApplicationHelper.RegistrySet(Registry.CurrentUser, subkey, "Name", "value");
                // A single-space value is stored, yet RegistryIsExist reports it as absent, so
                // existence here means a non-blank value.
                ApplicationHelper.RegistrySet(Registry.CurrentUser, subkey, "Blank", " ");
                Assert.Equal("value", ApplicationHelper.RegistryGet(Registry.CurrentUser, subkey, "Name"));
                Assert.True(ApplicationHelper.RegistryIsExist(Registry.CurrentUser, subkey, "Name"));
                Assert.False(ApplicationHelper.RegistryIsExist(Registry.CurrentUser, subkey, "Blank"));

                ApplicationHelper.RegistryDelete(Registry.CurrentUser, subkey, "Name");
                // After RegistryDelete, RegistryGet gives an empty string rather than null.
                Assert.Equal("", ApplicationHelper.RegistryGet(Registry.CurrentUser, subkey, "Name"));
                Assert.False(ApplicationHelper.RegistryIsExist(Registry.CurrentUser, subkey, "Name"));

                // No key is created for a missing subkey.
                ApplicationHelper.RegistrySet(Registry.CurrentUser, subkey + @"\Missing", "Name", "value");
                Assert.Null(Registry.CurrentUser.OpenSubKey(subkey + @"\Missing"));
            }
            finally
            {
                // Removing the whole tree also drops the values written above, even when an
                // assertion failed partway.
                Registry.CurrentUser.DeleteSubKeyTree(subkey);
            }
        }

        [Fact]
        public void GetProgramAndPathSkipsMsiexecAndOddRundllEntries()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            var parts = uninstall.Split('\\');
            // Yields the shallowest prefix of the Uninstall path that is missing. For example, if
            // only SOFTWARE\Microsoft exists, it gives SOFTWARE\Microsoft\Windows. It is null when
            // the full path already exists, and cleanup then leaves the path alone.
            var created = Enumerable.Range(1, parts.Length).Select(n => string.Join("\\", parts, 0, n)).FirstOrDefault(p => Registry.LocalMachine.OpenSubKey(p) == null);
            var id = Guid.NewGuid().ToString("N");
            // Four entries share one DisplayName prefix: a quoted executable, an MsiExec command,
            // a rundll32 call on setupapi and a rundll32 call on a dll path. Only the first and
            // last are expected back.
            var entries = new Dictionary<string, string>
            {
                { "a", "\"C:\\Tool\\uninst.exe\" /S" },
                { "b", "MsiExec.exe /X{12345678-0000-0000-0000-000000000000}" },
                { "c", "rundll32.exe setupapi,InstallHinfSection" },
                { "d", "rundll32.exe C:\\Tool\\Uninst.dll,Remove" },
            };
            try
            {
                foreach (var entry in entries)
                {
                    // Appending the entry letter to the Guid gives each entry its own subkey and
                    // its own DisplayName.
                    using (var key = Registry.LocalMachine.CreateSubKey(uninstall + "\\" + id + entry.Key))
                    {
                        key.SetValue("DisplayName", "Tool " + id + " " + entry.Key);
                        key.SetValue("UninstallString", entry.Value);
                    }
                }

                // With 5 as the second argument both kept entries come back. The quotes around the
                // executable path are stripped, and each result ends in a newline.
                var found = SysUninstall.GetProgramAndPath("Tool " + id, 5);
                // Ordinal sorting makes the comparison independent of the order in which the
                // registry enumerates subkeys.
                Assert.Equal(new[] { "C:\\Tool\\uninst.exe /S\n", "rundll32.exe C:\\Tool\\Uninst.dll,Remove\n" }, found.OrderBy(s => s, StringComparer.Ordinal));
                Assert.Single(SysUninstall.GetProgramAndPath("Tool " + id));
                // A name that matches no DisplayName makes the call throw exactly
                // System.Exception, not a subclass.
                Assert.Throws<Exception>(() => SysUninstall.GetProgramAndPath("Tool " + id + " x"));
            }
            finally
            {
                foreach (var entry in entries)
                {
                    // Passing false for throwOnMissingSubKey lets cleanup run even when creation
                    // stopped partway.
                    Registry.LocalMachine.DeleteSubKeyTree(uninstall + "\\" + id + entry.Key, false);
                }
                // Only the branch this test created is removed, so pre-existing parts of the path
                // stay.
                if (created != null)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(created, false);
                }
            }
        }

        [Fact]
        public void UnitConversions()
        {
            // At 25.4 mm per inch, 50.8 mm is exactly 2 in, compared to 10 decimal places.
            Assert.Equal(2, ApplicationHelper.MillimeterToInch(50.8), 10);
            // 10 mm is about 0.3937 in, shown to two decimals with or without the trailing inch
            // mark.
            Assert.Equal("0.39\"", ApplicationHelper.MillimeterToInch(10, true));
            Assert.Equal("0.39", ApplicationHelper.MillimeterToInch(10, false));
            // 38.1 mm is 1.5 in, written as a whole number plus a fraction. 31.75 mm is 1.25 in,
            // written as 1 1/4.
            Assert.Equal("1 1/2\"", ApplicationHelper.MillimeterToInchText(38.1));
            Assert.Equal("1 1/4\"", ApplicationHelper.MillimeterToInchText(31.75));
            // 25 mm is about 0.98 in and comes out as "0" followed by a space and the mark. The
            // exact 50.8 mm comes out as plain 2".
            Assert.Equal("0 \"", ApplicationHelper.MillimeterToInchText(25));
            Assert.Equal("2\"", ApplicationHelper.MillimeterToInchText(50.8));
            // At 304.8 mm per foot, 609.6 mm is 2 ft. In the same way, 3.048 m below is 10 ft.
            Assert.Equal(2, ApplicationHelper.MillimeterToFt(609.6), 10);
            // 1 m² is about 10.7639 ft², rounded to two decimals with the unit appended.
            Assert.Equal("10.76ft²", ApplicationHelper.SquareMeterToSquareFt(1, true));
            Assert.Equal(10, ApplicationHelper.MetreToFt(3.048), 10);
        }

        /// <summary>
        /// Has only the implicit parameterless constructor, which GetInstance uses to build it.
        /// </summary>
        public class OneConstructor
        {
        }

        [Fact]
        public void GetInstanceCreatesTheType()
        {
            Assert.IsType<OneConstructor>(ApplicationHelper.GetInstance<OneConstructor>());
        }

        [Fact]
        public void GetResourceBytesReadsTheBuiltResourcesOfTheNamedAssembly()
        {
            // The expected bytes come straight from Common's compiled resource set, where the key
            // is lower-case. GetResourceBytes receives a mixed-case path with a leading slash and
            // must return the same bytes.
            using (var set = new ResourceSet(typeof(ApplicationHelper).Assembly.GetManifestResourceStream("Common.g.resources")))
            using (var baml = (Stream)set.GetObject("themes/uiframe.baml"))
            {
                var expected = new MemoryStream();
                baml.CopyTo(expected);
                Assert.Equal(expected.ToArray(), ApplicationHelper.GetResourceBytes("/Themes/UIFrame.baml"));
            }
            // The test project builds xunit.runner.json into Common.Tests.g.resources.
            var json = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xunit.runner.json"));
            // The second argument selects another assembly's resources. The one-argument form,
            // which found the theme above, returns null for this json.
            Assert.Equal(json, ApplicationHelper.GetResourceBytes("/xunit.runner.json", "/Common.Tests"));
            Assert.Null(ApplicationHelper.GetResourceBytes("/xunit.runner.json"));
            // A missing resource gives null instead of an exception.
            Assert.Null(ApplicationHelper.GetResourceBytes("/Themes/Missing.baml"));
        }

        [Fact]
        public void IsOnlyRunEndsASecondCopyWithCode1235()
        {
            // An eight-character Guid suffix keeps this executable and its folder apart from other
            // runs.
            var name = "onlyrun" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var dir = Path.Combine(Path.GetTempPath(), name);
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(dir);
            try
            {
                // Compiles a console program against Common.dll that calls IsOnlyRun, prints ready
                // and then blocks on ReadLine. This keeps the first copy alive while the second
                // starts.
                var options = new CompilerParameters(new[] { "System.dll", Path.Combine(bin, "Common.dll") }, Path.Combine(dir, name + ".exe")) { GenerateExecutable = true };
                var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                    "class P { static void Main() { Common.App.ApplicationHelper.IsOnlyRun(); System.Console.WriteLine(\"ready\"); System.Console.ReadLine(); } }");
                Assert.DoesNotContain(compiled.Errors.Cast<CompilerError>(), e => !e.IsWarning);
                Func<Process> start = () =>
                {
                    // Both copies run under mono with redirected input and output. MONO_PATH
                    // points at the test output folder so Common.dll resolves.
                    var info = new ProcessStartInfo("mono", options.OutputAssembly) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
                    info.EnvironmentVariables["MONO_PATH"] = bin;
                    return Process.Start(info);
                };
                using (var first = start())
                {
                    try
                    {
                        // Mono may first print a note that Common.dll's WPF assembly attributes cannot load.
                        string line;
                        // Skips any leading lines. ready appears only after IsOnlyRun has returned
                        // in the first copy.
                        while ((line = first.StandardOutput.ReadLine()) != null && line != "ready")
                        {
                        }
                        // If output closed before ready, line is null and this assertion fails.
                        Assert.Equal("ready", line);
                        using (var second = start())
                        {
                            // The second copy must end by itself within 60 seconds, since it never
                            // gets past IsOnlyRun. On Unix the status read back is 1235 & 0xFF =
                            // 211, because 1235 = 4 × 256 + 211.
                            Assert.True(second.WaitForExit(60000));
                            // Exit(1235): a Unix exit status keeps the low 8 bits only.
                            Assert.Equal(Environment.OSVersion.Platform == PlatformID.Unix ? 1235 & 0xFF : 1235, second.ExitCode);
                        }
                        // An empty line releases the first copy's ReadLine, so it exits normally
                        // with 0.
                        first.StandardInput.WriteLine();
                        Assert.True(first.WaitForExit(60000));
                        Assert.Equal(0, first.ExitCode);
                    }
                    finally
                    {
                        // Killing a copy that is still running keeps a failed assertion from
                        // leaving the process alive and blocking deletion of the folder.
                        if (!first.HasExited)
                        {
                            first.Kill();
                        }
                    }
                }
                // The working directory is dir, where the first copy logged its start.
                Assert.Contains("Program is started", File.ReadAllText(Path.Combine(dir, "LogError.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ComputerManageLoadFillsEveryProperty()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The culture is switched only around Load, so the values Load captures can be checked
            // against zh-CN. The finally block restores the old culture even when Load throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            var computer = new ComputerManage();
            try
            {
                computer.Load();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("zh-CN", computer.CultureName);
            Assert.Equal(new CultureInfo("zh-CN").DisplayName, computer.Culture);
            Assert.Equal("zh-CN", computer.GetCultureInfo().Name);
            Assert.Equal(TimeZoneInfo.Local.Id, computer.GetTimeZoneInfo().Id);
            // The cast truncates the base offset to whole hours. For example, +5:30 gives 5 and
            // -3:30 gives -3.
            Assert.Equal((int)TimeZoneInfo.Local.BaseUtcOffset.TotalHours, computer.TimeZone);
            Assert.Equal(TimeZoneInfo.Local.DisplayName, computer.TimeZoneName);
            Assert.Equal(Environment.OSVersion.VersionString, computer.OSName);
            // SystemType ends in 64 or 32 to match OS bitness, but it is not the literal Win64.
            Assert.EndsWith(Environment.Is64BitOperatingSystem ? "64" : "32", computer.SystemType);
            Assert.NotEqual("Win64", computer.SystemType);
            Assert.Equal("CPU0", computer.CPUS[0].DeviceID);
            Assert.All(computer.CPUS, c => Assert.False(string.IsNullOrEmpty(c.Name)));
            Assert.NotEmpty(computer.Disks);
            Assert.All(computer.Disks, d => Assert.False(string.IsNullOrEmpty(d.MediaType)));
            // Memory is reported as a decimal string and must parse to a positive ulong.
            Assert.True(ulong.Parse(computer.TotalPhysicalMemory) > 0);
            // At least one adapter entry must carry a four-part dotted IPv4 address.
            Assert.Contains(computer.MacAddressIP, m => m.IpAddress.Split('.').Length == 4);
        }

        [Fact]
        public void HardDiskValGivesTheVolumeSerial()
        {
            var disk = new HardDiskVal();
            Assert.NotEqual("0", disk.HDVal());
            // With no argument, HDVal gives the same serial as for C:\, and that serial is not 0.
            Assert.Equal(disk.HDVal(), disk.HDVal(@"C:\"));
            // A failed call leaves the serial at 0.
            Assert.Equal("0", disk.HDVal(@"Q:\"));
        }

        [Fact]
        public void ScreenShotProtectFollowsTheLastCall()
        {
            // Instance is shared, so HasProtect reflects whichever of Protect or UnProtect ran
            // last. Both calls use the same handle value.
            var protect = ScreenShotProtect.Instance;
            protect.Protect(new IntPtr(1));
            Assert.True(protect.HasProtect);
            protect.UnProtect(new IntPtr(1));
            Assert.False(protect.HasProtect);
        }

        [Fact]
        public void CacheFactoryKeepsOneBaseInfoCacheAndItsTimerReloadsIt()
        {
            // Points SQLiteWrapper at a fresh temp file. The t_b_baseinfo table is written below
            // without being created here.
            var db = Path.Combine(Path.GetTempPath(), "basecache" + Guid.NewGuid().ToString("N") + ".db");
            SQLiteWrapper.DbPath = db;
            BaseInfoCache cache = null;
            try
            {
                // No row for this machine yet: nothing to cache.
                var empty = CacheComponentFactory.Instance.GetCache<BaseInfoCache>("BaseInfoCacheWithoutRow");
                // A huge interval keeps the timer from reloading this cache, the opposite of the 0
                // set further down.
                empty.UpdateSecondTime = int.MaxValue;
                empty.LoadDataIfNull();
                Assert.Empty(empty.DicSet);

                using (var connection = SQLiteWrapper.Open())
                using (var command = new SqliteCommand("insert into t_b_baseinfo (diakserial, companyid, currentloan, originalloanamount, loanperiod) values (@disk, @company, @current, @original, @period)", connection))
                {
                    // The row is keyed by this machine's disk id, which is the value the cache
                    // matches when it loads.
                    command.Parameters.AddWithValue("@disk", BaseInfoCache.Instance.GetDiskId());
                    command.Parameters.AddWithValue("@company", 7);
                    command.Parameters.AddWithValue("@current", 1200.5m);
                    command.Parameters.AddWithValue("@original", 5000m);
                    command.Parameters.AddWithValue("@period", 12);
                    command.ExecuteNonQuery();
                }

                cache = CacheComponentFactory.Instance.GetCache<BaseInfoCache>("BaseInfoCache");
                // Asking again under the same name returns the very same instance.
                Assert.Same(cache, CacheComponentFactory.Instance.GetCache<BaseInfoCache>("BaseInfoCache"));
                cache.LoadDataIfNull();
                // Values come back as strings grouped under companyid "7". 5000m becomes "5000",
                // with no decimals.
                var expected = new Dictionary<string, string> { { "currentLoan", "1200.5" }, { "originalLoanAmount", "5000" }, { "loanPeriod", "12" } };
                Assert.Equal(expected, cache.DicSet["7"]);
                // No row exists for company 8, so loading it adds no key.
                cache.LoadDataIfNull("8");
                Assert.False(cache.DicSet.ContainsKey("8"));

                var loaded = cache.LastDT;
                // With interval 0 the next timer tick must reload the cache and move LastDT past
                // loaded. The spin waits up to 10 seconds for that.
                cache.UpdateSecondTime = 0;
                CacheComponentFactory.Instance.StartUpdateCacheTimer();
                Assert.True(SpinWait.SpinUntil(() => cache.LastDT > loaded, 10000));
            }
            finally
            {
                if (cache != null)
                {
                    // Stalling the timer and pausing briefly lets any reload in progress finish
                    // before the file is deleted.
                    cache.UpdateSecondTime = int.MaxValue;
                    Thread.Sleep(200);
                }
                File.Delete(db);
            }
        }
    }
}
