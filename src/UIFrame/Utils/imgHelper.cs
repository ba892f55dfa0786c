/*
 * Recolours an image: every pixel whose red, green and blue each lie within a tolerance of a given
 * colour takes the new colour's red, green and blue, keeping its own alpha. SetImageColorAll
 * copies the image into a 32-bit ARGB bitmap, edits its pixels in place through LockBits and an
 * unsafe pointer, and asks ScanColor about each pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class imgHelper
    {
        #region Image Modify

        /// <summary>
        /// The input image is disposed before returning, so the caller must not use p_Image
        /// afterwards and owns the returned Bitmap instead; p_Float is the largest allowed
        /// difference per channel, 0 for exact matches.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
        /// <summary>
        /// 图片色彩修改（相似颜色批量改变颜色）
        /// </summary>
        /// <param name="p_Image">原图片</param>
        /// <param name="p_OdlColor">原色彩</param>
        /// <param name="p_NewColor">新色彩</param>
        /// <param name="p_Float">相似值</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static System.Drawing.Image SetImageColorAll(System.Drawing.Image p_Image, System.Drawing.Color p_OdlColor, System.Drawing.Color p_NewColor, int p_Float) {
            #region 色彩替换
            //缓存变量
            System.Drawing.Image img = p_Image;
            int imgWidth = img.Width;
            int imgHeight = img.Height;

            //原图的Bitmap影射
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imgWidth, imgHeight);
            // Drawing into a new Bitmap gives a Format32bppArgb surface whatever the source's
            // format, so the loop can step 4 bytes per pixel.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            g.DrawImage(img, 0, 0, imgWidth, imgHeight);
            g.Dispose();

            //影射原图的快速锁定区域
            System.Drawing.Imaging.BitmapData imgData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, imgWidth, imgHeight), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Stride can exceed width * 4 when rows are padded; srcOffset is that padding, skipped
            // after each row so srcBytes lands on the next row's first pixel.
            int srcOffset = imgData.Stride - imgWidth * 4;

            int pixel = 0;
            //像素色彩分量值
            byte pixelR = 0, pixelG = 0, pixelB = 0, pixelA = 0;

            // 原图Bitmap的初始内存地址
            IntPtr p_Src = imgData.Scan0;
            unsafe
            {
                // In memory each pixel is stored B, G, R, A, hence the reversed indexes when
                // reading.
                byte* srcBytes = (byte*)(void*)p_Src; //原图像素地址
                for (int y = 0; y < imgHeight; ++y)
                {
                    for (int x = 0; x < imgWidth; ++x, srcBytes += 4)
                    {
                        //原图像素内存地址中的像素色彩分量
                        pixel = System.Drawing.Color.FromArgb(srcBytes[3], srcBytes[2], srcBytes[1], srcBytes[0]).ToArgb();

                        //分离原图色彩
                        pixelA = (byte)((pixel >> 24) & 0xFF);
                        pixelR = (byte)((pixel >> 16) & 0xFF);
                        pixelG = (byte)((pixel >> 8) & 0xFF);
                        pixelB = (byte)(pixel & 0xFF);

                        //色彩相似匹配
                        if (ScanColor(System.Drawing.Color.FromArgb(pixelA, pixelR, pixelG, pixelB), p_OdlColor, p_Float))
                        {
                            // Only red, green and blue change; alpha stays as read, so a
                            // transparent pixel remains transparent even when it matches.
                            pixelR = p_NewColor.R;
                            pixelG = p_NewColor.G;
                            pixelB = p_NewColor.B;
                        }

                        // The packed ARGB int is written back low byte first, restoring the B, G,
                        // R, A order.
                        pixel = System.Drawing.Color.FromArgb(pixelA, pixelR, pixelG, pixelB).ToArgb();

                        //原图像素对应内存段的复值
                        srcBytes[0] = (byte)pixel;
                        srcBytes[1] = (byte)(pixel >> 8);
                        srcBytes[2] = (byte)(pixel >> 16);
                        srcBytes[3] = (byte)(pixel >> 24);
                    }
                    srcBytes += srcOffset;
                }
            }
            #endregion 

            //解除原图快速锁定区域
            bmp.UnlockBits(imgData);
            img.Dispose();

            //返回新图片
            return bmp;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
private static bool ScanColor(System.Drawing.Color p_CurrentlyColor, System.Drawing.Color p_CompareColor, int p_Float) {
            // Alpha is ignored. With tolerance 10, (100,120,130) against (105,118,140) differs by
            // 5, 2 and 10 and matches; with 9 the blue difference of 10 fails it.
            int r = p_CurrentlyColor.R - p_CompareColor.R;
            int g = p_CurrentlyColor.G - p_CompareColor.G;
            int b = p_CurrentlyColor.B - p_CompareColor.B;
            return (r < 0 ? -r : r) <= p_Float && (g < 0 ? -g : g) <= p_Float && (b < 0 ? -b : b) <= p_Float;
        }
        #endregion
    }
}
