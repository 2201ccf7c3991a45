using System;
using System.Runtime.InteropServices;

namespace HkExchangeSystem
{
    #region Win32 类
    //窗口消息枚举
    public enum Message
    {
        /// <summary>
        /// Standard Win32 message codes, meant as the wMsg argument of Win32.SendMessage: key down,
        /// key up and mouse wheel.
        /// </summary>
        WM_KEYDOWN = 0x100,
        WM_KEYUP = 0x101,
        WM_MOUSEWHEEL = 0x20a
    }

    //Win32函数库
    public static class Win32
    {
        /// <summary>
        /// Binds the ANSI export SendMessageA of user32.dll. wParam and lParam are raw pointers, so
        /// callers pack their own values into IntPtr, and the IntPtr result is whatever the target
        /// window returns.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern IntPtr SendMessage(
            IntPtr hwnd,
            int wMsg,
            IntPtr wParam,
            IntPtr lParam);
    }
    #endregion
}
