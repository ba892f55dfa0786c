/*
 * Runs the real Logger in a separate process so that FatalAndExit can end that process without
 * ending the test. The test emits a small executable whose Main calls Warn and then FatalAndExit
 * with code 42, copies the library beside it, pre-fills an oversized error log, and starts the
 * executable under mono in a temp folder. It then checks the exit code and the two log files the
 * child wrote to its working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Common.LogService;
using Xunit;

namespace Common.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// A child process (its own current directory) runs Logger.Warn then Logger.FatalAndExit, so the
        /// test host is neither ended nor moved.
        /// </summary>
        [Fact]
        public void FatalAndExitLogsThroughPrintLogAndEndsTheProcessWithItsCode()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logger-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // AssemblyBuilderAccess.Save lets the emitted assembly be written to dir as a file
                // that mono can run.
                var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("FatalChild"), AssemblyBuilderAccess.Save, dir);
                var type = asm.DefineDynamicModule("FatalChild", "FatalChild.exe").DefineType("Program", TypeAttributes.Public);
                var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                var il = main.GetILGenerator();
                il.Emit(OpCodes.Ldstr, "low disk");
                // GetMethod by name alone needs Warn and FatalAndExit to each have a single public
                // overload; the values pushed before each call must match its parameters, first a
                // string and then a string and an int.
                il.Emit(OpCodes.Call, typeof(Logger).GetMethod(nameof(Logger.Warn)));
                il.Emit(OpCodes.Ldstr, "no licence");
                il.Emit(OpCodes.Ldc_I4, 42);
                il.Emit(OpCodes.Call, typeof(Logger).GetMethod(nameof(Logger.FatalAndExit)));
                // A method body must end in ret to be valid IL, even though the call before it
                // ends the process.
                il.Emit(OpCodes.Ret);
                type.CreateType();
                // The entry point has to be set before Save writes the file.
                asm.SetEntryPoint(main);
                asm.Save("FatalChild.exe");
                // The child resolves its reference to Logger from the folder it runs in.
                File.Copy(typeof(Logger).Assembly.Location, Path.Combine(dir, "Common.dll"));
                // Above 5 MB the error log starts over.
                File.WriteAllBytes(Path.Combine(dir, "LogError.txt"), new byte[5 * 1024 * 1024 + 1]);

                // WorkingDirectory makes the child write its log files into dir.
                var start = new ProcessStartInfo("mono", "FatalChild.exe") { WorkingDirectory = dir, UseShellExecute = false };
                using (var child = Process.Start(start))
                {
                    // The wait is bounded so a hung child fails the test instead of blocking it.
                    Assert.True(child.WaitForExit(60000));
                    Assert.Equal(42, child.ExitCode);
                }
                // TrimEnd drops the trailing newline so EndsWith can check the level and text of
                // the last entry.
                Assert.EndsWith("：WARN low disk", File.ReadAllText(Path.Combine(dir, "CLog.txt")).TrimEnd());
                string error = File.ReadAllText(Path.Combine(dir, "LogError.txt"));
                Assert.True(error.Length < 100, "the oversized log was not restarted");
                Assert.EndsWith("：FATAL no licence", error.TrimEnd());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
