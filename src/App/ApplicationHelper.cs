/*
 * Static helpers for a WPF desktop app: registry access that logs errors instead of throwing, a
 * startup check for a second running copy, visual-tree parent lookup, reflection-based
 * construction, bitmap conversion, embedded-resource lookup with per-path caches, metric/imperial
 * unit conversion and dispatcher pumping. The three resource methods build keys the same way and
 * search the same ordered resource sets. GetResourceBitmapImage and CheckAndLoadAssemblyResource
 * share one image cache, so a preload serves later lookups. The only mutable shared state is those
 * lazily created caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Common.LogService;
using Microsoft.Win32;

namespace Common.App
{
    /// <summary>
    /// 应用程序助手
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// 注册表读取
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string RegistryGet(RegistryKey root, string subkey, string name)
        {
            // A missing subkey gives a null key and a missing value gives a null object. Both end
            // as string.Empty, the same result as any exception.
            try
            {
                using var key = root.OpenSubKey(subkey);
                // Non-string values such as a DWORD come back as their ToString text.
                return key?.GetValue(name)?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error($"RegistryGet=>{subkey}.{name} ex:{ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 注册表写入
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void RegistrySet(RegistryKey root, string subkey, string name, string value)
        {
            try
            {
                // A blank subkey or name writes nothing and logs nothing.
                if (string.IsNullOrWhiteSpace(subkey) || string.IsNullOrWhiteSpace(name))
                {
                    return;
                }

                // Opened writable. OpenSubKey doesn't create a missing subkey, so key is then null
                // and nothing is written; permission errors land in the catch and are only logged.
                using var key = root.OpenSubKey(subkey, true);
                key?.SetValue(name, value);
            }
            catch (Exception ex)
            {
                Logger.Error($"RegistrySet=>{subkey}.{name}={value} ex:{ex}");
            }
        }

        /// <summary>
        /// 注册表删除
        /// </summary>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        public static void RegistryDelete(RegistryKey root, string subkey, string name)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(subkey) || string.IsNullOrWhiteSpace(name))
                {
                    return;
                }

                using var key = root.OpenSubKey(subkey, true);
                // DeleteValue throws when the value is absent, which lands in the catch below and
                // is only logged.
                key?.DeleteValue(name);
            }
            catch (Exception ex)
            {
                Logger.Error($"RegistryDelete=>{subkey}.{name} ex:{ex}");
            }
        }

        /// <summary>
        /// 注册表是否存在
        /// </summary>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool RegistryIsExist(RegistryKey root, string subkey, string name)
        {
            try
            {
                using var key = root.OpenSubKey(subkey);
                // A value that exists but is empty or whitespace counts as absent.
                return !string.IsNullOrWhiteSpace(key?.GetValue(name)?.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error($"RegistryIsExist=>{subkey}.{name} ex:{ex}");
                return false;
            }
        }
        /// <summary>
        /// 应用程序是否已经启动
        /// </summary>
        public static void IsOnlyRun()
        {
            // Returns normally when no other copy of this product is found; otherwise it hands off
            // to Logger.FatalAndExit.
            try
            {
                var current = Process.GetCurrentProcess();
                // 获取同名进程，筛选对方进程（存在自残性）
                // 在运行时宿主（如 Mono 的 mono-sgen）中，对方进程以宿主为名、模块中含本程序；
                // 读不到模块（已退出或无权访问）的进程不是对方进程
                var program = Path.GetFileName(Assembly.GetEntryAssembly().Location);
                // Example: main module "mono-sgen" and entry file "App.exe" differ, so hosted is
                // true and the search uses "mono-sgen"; for a plain "App.exe" process hosted is
                // false and the process's own name is used.
                var host = Path.GetFileNameWithoutExtension(current.MainModule.FileName);
                var hosted = !string.Equals(host, Path.GetFileNameWithoutExtension(program), StringComparison.OrdinalIgnoreCase);
                var other = Process.GetProcessesByName(hosted ? host : current.ProcessName)?.FirstOrDefault(x =>
                {
                    try
                    {
                        // Not hosted: any same-named process with another Id matches. Hosted: it
                        // must also have loaded a module named like the entry assembly file.
                        return x.Id != current.Id && (!hosted || x.Modules.Cast<ProcessModule>().Any(m => string.Equals(m.ModuleName, program, StringComparison.OrdinalIgnoreCase)));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });

                // 是否存在其他可区分的程序
                if (other is null)
                {
                    return;
                }

                // 获取同名进程路径
                var otherStartInfo = FileVersionInfo.GetVersionInfo(other.MainModule.FileName);
                // Same-named processes count as duplicates only when their files report the same
                // ProductName, so an unrelated program with the same file name doesn't stop
                // startup.
                var currentStartInfo = FileVersionInfo.GetVersionInfo(current.MainModule.FileName);

                if (otherStartInfo.ProductName == currentStartInfo.ProductName)
                {
                    // 程序已经启动
                    Logger.FatalAndExit($"程序:[{otherStartInfo.ProductName}]已经启动/Program is started.", 1235);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including reading the other process's MainModule, is logged and
                // rethrown to the caller.
                Logger.Error("IsOnlyRun=>exception", ex, newLock: true);
                throw;
            }
        }
        /// <summary>
        /// 获取当前机器的处理器总数
        /// </summary>
        /// <returns></returns>
        public static int ProcessorTotal()
        {
            return Environment.ProcessorCount;

        }
        /// <summary>
        /// 获取依赖对象父级强类型
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="reference">依赖对象</param>
        /// <returns>泛型T</returns>
        public static T GetParent<T>(this DependencyObject reference) where T : DependencyObject
        {
            // Starts at the parent, so reference itself is never returned even when it is already
            // a T. When no ancestor is a T, the walk ends at the root and gives null.
            do
            {
                reference = VisualTreeHelper.GetParent(reference);
            }
            while (reference != null && !(reference is T));

            return reference as T;
        }

        /// <summary>
        /// 获取依赖对象父级
        /// </summary>
        /// <param name="reference">依赖对象</param>
        /// <returns></returns>
        public static Window GetParent(this DependencyObject reference)
        {

            // Same walk as GetParent<T>, stopping at the first Window above reference, or null.
            do
            {
                reference = VisualTreeHelper.GetParent(reference);
            }
            while (reference != null && !(reference is Window));

            return reference as Window;

        }
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static T GetInstance<T>()
        {
            // T must have exactly one public constructor, and it must take no parameters, since it
            // is invoked with no arguments.
            var type = typeof(T);
            var cons = type.GetConstructors();
            if (cons == null || cons.Length != 1 || cons[0].GetParameters().Length != 0)
            {
                var msg = $"{nameof(GetInstance)}方法形参类型{type.FullName}构造函数为空或为多元构造函数，配置不正确！";
                Logger.Error(msg);
                throw new Exception(msg);
            }

            foreach (var item in type.GetGenericArguments())
            {
                var cs = item.GetConstructors();
                if (cs == null)
                {
                    var msg = $"{nameof(GetInstance)}方法形参类型{item.FullName}构造函数为空，配置不正确！";
                    Logger.Error(msg);
                    throw new Exception(msg);
                }
            }

            // Invoke(null) calls the parameterless constructor checked above; an exception thrown
            // inside it arrives wrapped in TargetInvocationException.
            return (T)cons[0].Invoke(null);
        }

        /// <summary>
        /// GDI DeleteObject, used by BitmapToSource to free the HBITMAP that GetHbitmap allocates.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Bitmap转为BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage BitmapToImage(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                // PNG is lossless and keeps alpha, so the decoded image matches the source bitmap.
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Rewind so the decoder reads from the first byte just written.
                stream.Position = 0;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad makes EndInit decode the whole stream, which is what lets the using block
                // dispose it before the image is used.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Bitmap转为BitmapSource
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapSource BitmapToSource(Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI bitmap on each call, and the caller must free it.
            var _hBitmap = bitmap.GetHbitmap();
            // Int32Rect.Empty takes the whole bitmap, and the size options keep its pixel size;
            // the pixels are copied into the new source.
            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                _hBitmap,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height)
            );
            // Freed after the copy, so the source stays valid. Without this, every call would
            // leave one GDI handle allocated.
            DeleteObject(_hBitmap);
            return source;
        }

        static List<string> _resourceKeys;
        /// <summary>
        /// Decoded images keyed by request path (or assembly-qualified path), shared by
        /// GetResourceBitmapImage and CheckAndLoadAssemblyResource and created on first use.
        /// </summary>
        static ConcurrentDictionary<string, BitmapImage> _resourceImages;
        /// <summary>
        /// Raw resource bytes for GetResourceBytes, keyed the same way as the image cache.
        /// </summary>
        static ConcurrentDictionary<string, byte[]> _resourceBytes;
        public static BitmapImage GetAppImage(string path)//获取资源文件管理的图片，临时
        {
            // path must be non-empty and start with '/', otherwise null. Nothing is cached, and
            // each call builds a new image.
            if (path[0] != '/') return null;
            return new BitmapImage(new Uri(path, UriKind.Relative));
        }
        /// <summary>
        /// 获取程序资源-Bytes
        /// </summary>
        /// <param name="path"></param>
        /// <param name="assemblyPath"></param>
        /// <returns></returns>
        public static byte[] GetResourceBytes(string path, string assemblyPath = null)
        {
            try
            {
                // An empty path throws on path[0]; the catch below turns that into null.
                if (path[0] != '/')
                    return null;
                if (_resourceBytes == null)
                {
                    _resourceBytes = new ConcurrentDictionary<string, byte[]>();
                }

                // The build stores a resource under its path without the leading '/', in lower case.
                var key = path.Substring(1).ToLowerInvariant();
                var assembly = Assembly.GetExecutingAssembly();
                if (assemblyPath != null)
                {
                    // Example: assemblyPath "/MyLib" becomes "MyLib;", and path "/img/a.png"
                    // becomes "MyLib;component/img/a.png", the cache key; the resources are those
                    // of MyLib. Because path always starts with '/' here, the ternary adds nothing.
                    if (assemblyPath.Length > 0 && assemblyPath[0] == '/')
                        assemblyPath = assemblyPath.Substring(1);
                    if (assemblyPath.Length > 0 && assemblyPath[assemblyPath.Length - 1] != ';')
                        assemblyPath += ';';
                    path = assemblyPath + "component" + (path.StartsWith("/") ? "" : "/") + path;
                    assembly = Assembly.Load(assemblyPath.TrimEnd(';'));
                }

                // The cache is read only after path is rewritten, so one resource asked for with
                // and without assemblyPath sits under two keys.
                if (_resourceBytes.TryGetValue(path, out byte[] bytes))
                {
                    return bytes;
                }

                // Resource sets (the assembly's manifest resources "<assembly name><item>") are tried
                // in this order, a missing one is skipped, and the first one holding the key wins.
                var infos = new string[]
                {
                    ".resources",
                    ".g.zh-Hans.resources",
                    ".g.resources",
                    ".g.en-GB.resources",
                };

                foreach (var item in infos)
                {
                    // Example manifest name: "MyLib.g.resources". A set the assembly lacks gives
                    // null and is skipped.
                    var resources = assembly.GetManifestResourceStream(assembly.GetName().Name + item);
                    if (resources == null) continue;
                    var manager = new ResourceSet(resources);
                    // Only entries stored as streams match; any other object type makes the cast
                    // null, and the next set is tried.
                    using (Stream str = manager.GetObject(key) as UnmanagedMemoryStream)
                    {
                        if (str == null) continue;
                        byte[] imageData = new byte[str.Length];
                        str.Read(imageData, 0, (int)str.Length);
                        // TryAdd keeps the first entry if another thread cached this path
                        // meanwhile; this call still returns its own array.
                        _resourceBytes.TryAdd(path, imageData);
                        return imageData;
                    }
                }
                // assemblyPath is null here when the executing assembly was searched.
                Logger.Warn($"{assemblyPath} -> 未实现的资源  注册表为 {nameof(_resourceBytes)}");
                return null;
            }
            catch (Exception ex)
            {
                // Also reached when Assembly.Load can't find the named assembly.
                Logger.Error($"GetResourceBytes=>{path} ex:{ex}");
                return null;
            }
        }

        /// <summary>
        /// 获得程序所在资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="assemblyPath"></param>
        /// <returns></returns>
        public static BitmapImage GetResourceBitmapImage(string path, string assemblyPath = null)
        {
            // Path handling, lookup key and resource-set order match GetResourceBytes, but the
            // result is a decoded BitmapImage cached in _resourceImages.
            try
            {
                if (path[0] != '/') return null;
                if (_resourceImages == null)
                {
                    _resourceImages = new ConcurrentDictionary<string, BitmapImage>();
                }

                var key = path.Substring(1).ToLowerInvariant();
                var assembly = Assembly.GetExecutingAssembly();
                if (assemblyPath != null)
                {
                    if (assemblyPath.Length > 0 && assemblyPath[0] == '/')
                        assemblyPath = assemblyPath.Substring(1);
                    if (assemblyPath.Length > 0 && assemblyPath[assemblyPath.Length - 1] != ';')
                        assemblyPath += ';';
                    path = assemblyPath + "component" + (path.StartsWith("/") ? "" : "/") + path;
                    assembly = Assembly.Load(assemblyPath.TrimEnd(';'));
                }

                if (_resourceImages.TryGetValue(path, out BitmapImage bitmapImage))
                {
                    return bitmapImage;
                }

                var infos = new string[]
                {
                    ".resources",
                    ".g.zh-Hans.resources",
                    ".g.resources",
                    ".g.en-GB.resources",
                };

                foreach (var item in infos)
                {
                    var resources = assembly.GetManifestResourceStream(assembly.GetName().Name + item);
                    if (resources == null) continue;
                    var manager = new ResourceSet(resources);
                    using (Stream str = manager.GetObject(key) as UnmanagedMemoryStream)
                    {
                        if (str is null) continue;

                        bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        // OnLoad makes EndInit read the whole stream, so the image stays usable
                        // after the using block disposes it.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = str;
                        bitmapImage.EndInit();
                        // Later callers asking for the same path get this same BitmapImage
                        // instance.
                        _resourceImages.TryAdd(path, bitmapImage);
                        return bitmapImage;
                    }
                }

                Logger.Warn($"{assemblyPath} -> 未实现的资源  注册表为 {nameof(_resourceImages)}");
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error($"GetResourceBitmapImage=>{path} ex:{ex}");
                return null;
            }
        }

        /// <summary>
        /// 检查并加载程序资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="assemblyPath"></param>
        public static void CheckAndLoadAssemblyResource(string path, string assemblyPath = null)
        {
            // Fills _resourceImages as GetResourceBitmapImage would but returns nothing, so a
            // later GetResourceBitmapImage call with the same arguments is served from the cache.
            // There is no try/catch, so an empty path or a failed Assembly.Load reaches the
            // caller.
            if (path[0] != '/') return;
            if (_resourceImages == null)
            {
                _resourceImages = new ConcurrentDictionary<string, BitmapImage>();
            }

            var key = path.Substring(1).ToLowerInvariant();
            var assembly = Assembly.GetExecutingAssembly();
            if (assemblyPath != null)
            {
                if (assemblyPath.Length > 0 && assemblyPath[0] == '/')
                    assemblyPath = assemblyPath.Substring(1);
                if (assemblyPath.Length > 0 && assemblyPath[assemblyPath.Length - 1] != ';')
                    assemblyPath += ';';
                path = assemblyPath + "component" + (path.StartsWith("/") ? "" : "/") + path;
                assembly = Assembly.Load(assemblyPath.TrimEnd(';'));
            }

            // Already cached, so there is nothing to load.
            if (_resourceImages.TryGetValue(path, out _))
            {
                return;
            }

            var infos = new string[]
            {
                ".resources",
                ".g.zh-Hans.resources",
                 ".g.resources",
                 ".g.en-GB.resources",
            };

            foreach (var item in infos)
            {
                var resources = assembly.GetManifestResourceStream(assembly.GetName().Name + item);
                if (resources == null) continue;
                var manager = new ResourceSet(resources);
                using (Stream str = manager.GetObject(key) as UnmanagedMemoryStream)
                {
                    if (str is null)
                    {
                        continue;
                    }

                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = str;
                    image.EndInit();
                    _resourceImages.TryAdd(path, image);
                    return;
                }
            }

            // Only logs when no resource set holds the key; the cache is left unchanged.
            Logger.Warn($"{assemblyPath} -> 未实现的资源  注册表为 {nameof(_resourceImages)}");
        }

        /// <summary>
        ///毫米转英寸（OLD）
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double MillimeterToInch(double v)
        {
            // 25.4 mm per inch; for example, 50.8 gives 2.
            return v / 25.4;
        }

        /// <summary>
        /// 毫米转英寸（OLD）
        /// </summary>
        /// <param name="v"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static string MillimeterToInch(double v, bool symbol)
        {
            // F2 rounds to two decimals in the current culture; for example, 25.4 gives "1.00", or
            // "1.00"" with the symbol.
            return symbol ? $"{MillimeterToInch(v):F2}{InchSymbol}" : $"{MillimeterToInch(v):F2}";
        }

        /// <summary>
        /// 毫米转英寸（只显示英寸）
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string MillimeterToInchText(double v)
        {
            // Formats as whole inches plus a fraction in 64ths, reduced to lowest terms.
            var valueInchDouble = MillimeterToInch(v);
            string fieldValueInch = InchSymbol;
            // Anything that rounds below 1.00 at two decimals shows as "0 ""; for example, 20 mm ≈
            // 0.787 in.
            if (Math.Round(valueInchDouble, 2) < 1)
            {
                fieldValueInch = "0 " + fieldValueInch;
            }
            else if (valueInchDouble - Math.Floor(valueInchDouble) > 0)
            {
                // Example: 30 mm ≈ 1.1811 in gives bigInt 1 and tail 0.1811. Then 0.1811 × 64 ≈
                // 11.59 rounds to 12, and 12/64 reduces to 3/16, giving "1 3/16"".
                var bigInt = Math.Floor(valueInchDouble);
                var tailInt = valueInchDouble - bigInt;
                var _denominator = 64;
                var numerator = (int)Math.Round(tailInt * _denominator);
                // A fraction that rounds to 0/64 or 64/64 is whole inches.
                if (numerator % _denominator == 0)
                {
                    // Example: 25.3 mm ≈ 0.996 in passes the first test because it rounds to 1.00.
                    // Then 0.996 × 64 ≈ 63.7 rounds to 64, and 0 + 64/64 returns "1"".
                    return $"{bigInt + numerator / _denominator}" + fieldValueInch;
                }
                // Halves both parts until the numerator is odd, so the denominator stays a power
                // of two: 12/64 → 6/32 → 3/16.
                while (numerator > 0 && numerator % 2 == 0)
                {
                    numerator /= 2;
                    _denominator /= 2;
                }

                fieldValueInch = bigInt + " " + numerator + "/" + _denominator + fieldValueInch;
            }
            else
            {
                // Reached only when the value has no fractional part, so it prints as a whole
                // number; for example, 2 gives "2"".
                fieldValueInch = $"{valueInchDouble}" + fieldValueInch;
            }
            return fieldValueInch;
        }
        /// <summary>
        ///英寸转毫米
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double InchToMillimeter(double v)
        {
            // Inverse of MillimeterToInch: 25.4 mm per inch.
            return v * 25.4;
        }

        /// <summary>
        /// 毫米转英尺
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double MillimeterToFt(double v)
        {
            // 304.8 mm per foot (12 × 25.4); for example, 609.6 gives 2.
            return v / 304.8;
        }
        public static double FtToMillimeter(double v)
        {
            // Inverse of MillimeterToFt.
            return v * 304.8;
        }
        /// <summary>
        /// 平方米转平方英尺
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double SquareMeterToSquareFt(double v)
        {
            // 0.09290 is square metres per square foot to five places (0.3048² = 0.09290304), so 1
            // m² ≈ 10.764 ft².
            return v / 0.09290;
        }

        /// <summary>
        /// 平方米转平方英尺
        /// </summary>
        /// <param name="v"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static string SquareMeterToSquareFt(double v, bool symbol)
        {
            // For example, 1 gives "10.76", or "10.76ft²" with the symbol.
            return symbol ? $"{SquareMeterToSquareFt(v):F2}{FtSquareSymbol}" : $"{SquareMeterToSquareFt(v):F2}";
        }

        /// <summary>
        /// 米转英尺
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static double MetreToFt(double v)
        {
            // 0.3048 m per foot; FtToMetre below is the inverse.
            return v / 0.3048;
        }
        public static double FtToMetre(double v)
        {
            return v * 0.3048;
        }
        //英寸
        public const string InchText = "inch";
        /// <summary>
        /// 英寸符号
        /// </summary>
        public const string InchSymbol = "\"";
        /// <summary>
        /// 平方英尺符号
        /// </summary>
        public const string FtSquareSymbol = "ft²";

        /// <summary>
        /// 执行UI事件队列
        /// </summary>
        /// <param name="action"></param>
        public static void ExcuteUI(Action action)
        {
            // Runs action on the application's dispatcher at Background priority and keeps the
            // caller in a nested message loop until it has run, so other queued UI work goes on
            // being processed meanwhile.
            var frame = new DispatcherFrame();
            var asyncOpo = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback((state) =>
            {
                try
                {
                    // Exceptions from action are logged and not rethrown, and the frame is
                    // released either way, so a throw never leaves the caller stuck in the loop.
                    action();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString(), ex);
                }

                ((DispatcherFrame)state).Continue = false;
            }), frame);

            Dispatcher.PushFrame(frame); // we are stuck at this line, until Continue becomes false

            // If the frame ended before the operation completed, the operation is aborted so the
            // action can't run later.
            if (asyncOpo.Status != DispatcherOperationStatus.Completed)
            {
                asyncOpo.Abort();
            }
        }
        /// <summary>
        /// One delegate, reused by every DoEvents call.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        private static object ExitFrame(object state)
        {
            // state is the DispatcherFrame passed to BeginInvoke; ending it makes PushFrame
            // return.
            DispatcherFrame frame = state as DispatcherFrame;

            frame.Continue = false; // stops the frame

            return null; // return value not used
        }

        /// <summary>
        /// Queues ExitFrame at Background priority on the current thread's dispatcher and pumps a
        /// nested frame. Input and render priorities run ahead of Background, so pending work at
        /// those priorities is processed before the frame ends.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();

            DispatcherOperation dispatcherOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);

            Dispatcher.PushFrame(frame);

            // Same cleanup as ExcuteUI: an operation still pending when the frame ends is aborted.
            if (dispatcherOperation.Status != DispatcherOperationStatus.Completed)
            {
                dispatcherOperation.Abort();
            }
        }
    }
}
