using System;
using System.Runtime.InteropServices;

namespace DORLANIA.GDIPlus
{
    /// <summary>
    /// GDI+ 平面接口（gdiplus.dll）的平台调用声明
    /// </summary>
    public static class GDI_Plus_Interop
    {
        /// <summary>
        /// 由 BITMAPINFO 和图象数据创建 GDI+ 位图，返回 GDI+ 状态（0 为成功）
        /// </summary>
        /// <param name="pBitmapInfo">BITMAPINFO 结构的地址</param>
        /// <param name="pBitmapData">图象数据开始地址</param>
        /// <param name="pBitmap">创建的 GpBitmap 句柄</param>
        [DllImport("gdiplus.dll", ExactSpelling = true)]
        public static extern int GdipCreateBitmapFromGdiDib(IntPtr pBitmapInfo, IntPtr pBitmapData, out IntPtr pBitmap);
    }
}
