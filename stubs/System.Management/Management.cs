// Stand-in for the WMI part of the framework's System.Management (which Mono does not implement): the
// members Common calls (ManagementClass(name).GetInstances(), the collection, ManagementObject["Property"])
// answering the properties it reads of Win32_DiskDrive, Win32_Processor and Win32_ComputerSystem from /sys
// and /proc of this machine.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// A WMI instance: its properties by name (null when this machine does not report one).
    /// </summary>
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName] => this.values[propertyName];
    }

    /// <summary>
    /// A WMI instance of a class.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
    }

    /// <summary>
    /// A WMI class, named such as "Win32_DiskDrive".
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            this.className = path;
        }

        /// <summary>
        /// The instances of the class read now from this machine.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            switch (this.className.ToLowerInvariant())
            {
                case "win32_diskdrive":
                    return new ManagementObjectCollection(Machine.DiskDrives());
                case "win32_processor":
                    return new ManagementObjectCollection(Machine.Processors());
                case "win32_computersystem":
                    return new ManagementObjectCollection(new[] { Machine.ComputerSystem() });
                default:
                    throw new NotSupportedException(this.className);
            }
        }
    }

    /// <summary>
    /// The instances GetInstances found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> items)
        {
            this.items = items.ToList();
        }

        public IEnumerator GetEnumerator() => this.items.GetEnumerator();
    }

    /// <summary>
    /// Reads the three classes from /sys and /proc.
    /// </summary>
    internal static class Machine
    {
        private static string Read(string path)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();
                return text.Length == 0 ? null : text;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static ManagementObject Instance(params object[] pairs)
        {
            var mo = new ManagementObject();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                mo.values[(string)pairs[i]] = pairs[i + 1];
            }
            return mo;
        }

        /// <summary>
        /// Block devices backed by hardware (a device link, not a CD-ROM), in name order.
        /// </summary>
        internal static IEnumerable<ManagementObject> DiskDrives()
        {
            var names = Directory.Exists("/sys/block") ? Directory.GetDirectories("/sys/block").Select(Path.GetFileName) : Enumerable.Empty<string>();
            foreach (string name in names.Where(n => !n.StartsWith("sr")).OrderBy(n => n, StringComparer.Ordinal))
            {
                string dir = "/sys/block/" + name;
                if (!Directory.Exists(dir + "/device"))
                {
                    continue;
                }
                string driver = (Read(dir + "/device/uevent") ?? "").Split('\n').FirstOrDefault(l => l.StartsWith("DRIVER="))?.Substring(7);
                yield return Instance(
                    "Model", Read(dir + "/device/model") ?? Read(dir + "/device/name") ?? driver,
                    "SerialNumber", Read(dir + "/device/serial") ?? Read(dir + "/serial") ?? Read(dir + "/device/wwid"),
                    "MediaType", Read(dir + "/removable") == "1" ? "Removable Media" : "Fixed hard disk media");
            }
        }

        /// <summary>
        /// One instance per processor package ("physical id" in /proc/cpuinfo), as CPU0, CPU1...
        /// </summary>
        internal static IEnumerable<ManagementObject> Processors()
        {
            var cpus = (Read("/proc/cpuinfo") ?? "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Select(l => l.Split(new[] { ':' }, 2)).Where(kv => kv.Length == 2)
                    .GroupBy(kv => kv[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim()))
                .Where(d => d.ContainsKey("processor"))
                .ToList();
            uint n = 0;
            foreach (var package in cpus.GroupBy(d => Get(d, "physical id") ?? "0"))
            {
                var cpu = package.First();
                yield return Instance(
                    "DeviceID", "CPU" + n++,
                    "Name", Get(cpu, "model name") ?? Get(cpu, "Hardware") ?? Get(cpu, "Processor") ?? Get(cpu, "cpu model") ?? Get(cpu, "isa"),
                    "ProcessorId", ProcessorId(cpu));
            }
        }

        private static string Get(Dictionary<string, string> d, string key)
        {
            return d.TryGetValue(key, out string v) && v.Length > 0 ? v : null;
        }

        /// <summary>
        /// Linux names of the CPUID leaf 1 EDX feature bits, bit 0 first (null: reserved).
        /// </summary>
        private static readonly string[] EdxFlags =
        {
            "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", null, "sep", "mtrr", "pge", "mca", "cmov",
            "pat", "pse36", "pn", "clflush", null, "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe"
        };

        /// <summary>
        /// As Windows gives it: on x86 CPUID leaf 1 EDX then EAX (rebuilt from the flags and family/model/stepping),
        /// on ARM the MIDR register (from implementer, variant, architecture, part and revision).
        /// </summary>
        private static string ProcessorId(Dictionary<string, string> cpu)
        {
            if (int.TryParse(Get(cpu, "cpu family"), out int family) && int.TryParse(Get(cpu, "model"), out int model)
                && int.TryParse(Get(cpu, "stepping"), out int stepping))
            {
                var flags = new HashSet<string>((Get(cpu, "flags") ?? "").Split(' '));
                uint edx = 0;
                for (int bit = 0; bit < 32; bit++)
                {
                    if (EdxFlags[bit] != null && flags.Contains(EdxFlags[bit]))
                    {
                        edx |= 1u << bit;
                    }
                }
                int baseFamily = Math.Min(family, 15);
                uint eax = (uint)(stepping & 0xF | (model & 0xF) << 4 | baseFamily << 8 | (model >> 4 & 0xF) << 16 | (family - baseFamily & 0xFF) << 20);
                return edx.ToString("X8") + eax.ToString("X8");
            }
            string[] midr = { Get(cpu, "CPU implementer"), Get(cpu, "CPU variant"), Get(cpu, "CPU part"), Get(cpu, "CPU revision") };
            if (midr.All(v => v != null))
            {
                Func<string, uint> num = v => v.StartsWith("0x") ? uint.Parse(v.Substring(2), NumberStyles.HexNumber) : uint.Parse(v);
                return (num(midr[0]) << 24 | num(midr[1]) << 20 | 0xFu << 16 | num(midr[2]) << 4 | num(midr[3])).ToString("X16");
            }
            return null;
        }

        internal static ManagementObject ComputerSystem()
        {
            string memTotal = (Read("/proc/meminfo") ?? "").Split('\n').FirstOrDefault(l => l.StartsWith("MemTotal:"));
            ulong.TryParse(memTotal?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1], out ulong kb);
            return Instance("TotalPhysicalMemory", kb * 1024);
        }
    }
}
