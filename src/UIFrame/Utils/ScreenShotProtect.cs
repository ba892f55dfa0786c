/*
 * Keeps a window out of screen captures through the Win32 SetWindowDisplayAffinity call and tracks
 * whether protection was last switched on. One shared instance, built in the static constructor,
 * serves all callers; Protect and UnProtect act on whichever window handle they get.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 防截屏
    /// </summary>
    public class ScreenShotProtect
    {
        [DllImport("user32.dll", EntryPoint = "SetWindowDisplayAffinity")]
        private static extern uint SetWindowDisplayAffinity(IntPtr hwnd, uint dwAffinity);
        /// <summary>
        /// Affinity values for SetWindowDisplayAffinity: WDA_NONE shows the window normally,
        /// WDA_MONITOR shows it only on a monitor, WDA_EXCLUDEFROMCAPTURE leaves it on screen but
        /// out of captured images.
        /// </summary>
        private const uint WDA_NONE = 0x00000000;
        private const uint WDA_MONITOR = 0x00000001;
        private const uint WDA_EXCLUDEFROMCAPTURE = 0x00000011;

        /// <summary>
        /// One flag for the whole instance, not per handle: HasProtect reports only the most recent
        /// Protect or UnProtect call, whatever window it was made for, set whatever the API
        /// returned.
        /// </summary>
        private bool isProtect;

        static readonly ScreenShotProtect instance;
        /// <summary>
        /// 返回单例
        /// </summary>
        public static ScreenShotProtect Instance
        {     
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return instance; }
        }

        static ScreenShotProtect()
        {
            instance = new ScreenShotProtect();
        }

        private ScreenShotProtect() 
        {
            this.isProtect = false;
        }
        /// <summary>
        /// 获取当前窗体的状态
        /// </summary>
        public bool HasProtect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return isProtect; }
        }

        /// <summary>
        /// 保护指定窗口不被截图截屏
        /// </summary>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
public void Protect(IntPtr handle)
        {
            SetWindowDisplayAffinity(handle,WDA_EXCLUDEFROMCAPTURE);//对句柄窗口进行防截图截屏
            isProtect = true;           //窗口的保护状态为  防截图
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public void UnProtect(IntPtr handle)
        {
            SetWindowDisplayAffinity(handle, WDA_NONE); //解除窗口防截图截屏
            isProtect = false;          //窗体的保护状态为  不防截图
        }
    }


}
