/*
 * Turns plt text into JPEG bytes. ImageData splits the decoded text on '[' into point groups, and
 * Generate draws them scaled to a requested size with Y flipped. Thumbnail over bytes first
 * renders at the points' own size through Generate, then decodes that image and resizes it through
 * Thumbnail over an Image, which PltHelper2.GetImage also calls directly. Every drawing is run by
 * SaveBitmap, which takes a drawing callback, encodes the result as JPEG and may render again.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// plt图像操作
    /// </summary>
    public class PltImageHelper
    {
        /// <summary>
        /// 质量最大范围
        /// </summary>
        private const double maxArea = 100;

        /// <summary>
        /// 生成图像
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="data">数据</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>图像</returns>
        public static byte[] Generate(byte[] data, string path, int width = 0, int height = 0)
        {
            // With a zero width or height, or with no points, the input bytes come back unchanged,
            // so the result is the plt text rather than an image.
            if (0 == width || 0 == height)
            {
                return data;
            }
            var groups = ImageData(data).Where(it => 0 < it.Count).ToList();
            if (0 == groups.Count)
            {
                return data;
            }
            var left = groups.Min(g => g.Min(n => n.X));
            var right = groups.Max(g => g.Max(n => n.X));
            var top = groups.Min(g => g.Min(n => n.Y));
            var bottom = groups.Max(g => g.Max(n => n.Y));
            // A pen width of 0 draws one-pixel lines whatever the scale transform, so lines do not
            // thicken when scaled up.
            using (var pen = new Pen(Color.Black, 0))
            {
                return SaveBitmap(width, height, (graphics) =>
                {
                    graphics.Clear(Color.White);
                    // The point extent is stretched to fill the bitmap on each axis separately: X
                    // from 0 to 99 is 100 units, so a width of 200 scales X by 2.
                    graphics.ScaleTransform(width / (right - left + 1f), height / (bottom - top + 1f));
                    foreach (var group in groups)
                    {
                        if (1 < group.Count)
                        {
                            // Y is measured down from the highest value, so larger Y is drawn
                            // higher, unlike in PltHelper2.GetImage.
                            graphics.DrawLines(pen, group.Select(n => new Point(n.X - left, bottom - n.Y)).ToArray());
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        /// <param name="data">分组数据</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="quality">精度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        /// <returns>缩略图</returns>
        public static byte[] Thumbnail(byte[] data, int width = 0, int height = 0, int quality = 100, bool startOrigin = false)
        {
            var groups = ImageData(data).Where(it => 0 < it.Count).ToList();
            if (0 == groups.Count)
            {
                return new byte[0];
            }
            // The inclusive extent makes Generate draw at one unit per pixel, so this first pass
            // has the native size of the points before any resizing.
            var imageWidth = groups.Max(g => g.Max(n => n.X)) - groups.Min(g => g.Min(n => n.X)) + 1;
            var imageHeight = groups.Max(g => g.Max(n => n.Y)) - groups.Min(g => g.Min(n => n.Y)) + 1;
            // Generate does not return the raw bytes here, because both sizes are at least 1 and
            // groups is non-empty.
            using (var stream = new MemoryStream(Generate(data, null, imageWidth, imageHeight)))
            {
                using (var image = Image.FromStream(stream))
                {
                    return Thumbnail(image, width, height, quality, startOrigin);
                }
            }
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        /// <param name="source">源图像</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="quality">精度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        /// <returns>缩略图</returns>
        public static byte[] Thumbnail(Image source, int width = 0, int height = 0, int quality = 100, bool startOrigin = false)
        {
            // Quality outside 1 to 100 becomes 100, including the 0 that PltHelper2.GetImage
            // passes for up to 70 groups.
            if (quality <= 0 || 100 < quality)
            {
                quality = 100;
            }
            // A positive width and height give a thumbnail of that size, else the source's size.
            var bitmapWidth = 0 < width && 0 < height ? width : source.Width;
            var bitmapHeight = 0 < width && 0 < height ? height : source.Height;
            return SaveBitmap(bitmapWidth, bitmapHeight, (graphics) =>
            {
                graphics.Clear(Color.White);
                if(0 < width && 0 < height)
                {
                    if (startOrigin)
                    {
                        // startOrigin stretches the source over the whole target and ignores its
                        // proportions.
                        graphics.DrawImage(source, new System.Drawing.Rectangle(0, 0, width, height));
                    }
                    else
                    {
                        // Scaled to fit, keeping its proportions, and centred.
                        var scale = Math.Min((double)width / source.Width, (double)height / source.Height);
                        // For example, a 200 by 100 source in a 100 by 100 target gives a scale of
                        // 0.5, a 100 by 50 drawing and a top offset of 25.
                        var drawWidth = (int)Math.Round(source.Width * scale);
                        var drawHeight = (int)Math.Round(source.Height * scale);
                        graphics.DrawImage(source, new System.Drawing.Rectangle((int)Math.Floor((width - drawWidth) / 2d), (int)Math.Floor((height - drawHeight) / 2d), drawWidth, drawHeight));
                    }
                }
                else
                {
                    // Without a target size the source is copied at its own size, re-encoded at
                    // the given quality.
                    graphics.DrawImage(source, new Point(0, 0));
                }
            }, quality: quality);
        }

        /// <summary>
        /// 绘制辉光码
        /// </summary>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="action">绘制之前</param>
        /// <param name="quality">JPEG质量</param>
        /// <returns>二进制流</returns>
        private static byte[] SaveBitmap(int width, int height, Action<Graphics> action, int retryCount = 0, int quality = 50)
        {
            // Callers leave retryCount at 0, so it is 1 on the first pass; the check below returns
            // once it exceeds 3, so at most four renders happen.
            retryCount = 1 + retryCount;
            var tFormat = ImageFormat.Jpeg;
            // The quality value becomes the JPEG encoder's Quality setting. Generate uses the
            // default of 50, while Thumbnail passes its own value.
            var encoderParams = new EncoderParameters(1) { Param = new EncoderParameter[] { new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality) } };
            var encoder = ImageCodecInfo.GetImageEncoders().Single(it => it.FormatID == tFormat.Guid);
            using var bitmap = new Bitmap(width, height);
            using var tStream = new MemoryStream();
            using var graphics = Graphics.FromImage(bitmap);
            action(graphics);
            bitmap.Save(tStream, encoder, encoderParams);
            byte[] buffer = tStream.ToArray();
            tStream.Close();
            graphics.Dispose();
            bitmap.Dispose();
            // Output above 50000 bytes is returned at once. Smaller output is rendered and encoded
            // again with the same callback and quality after a forced garbage collection, up to
            // the pass limit.
            if (50000 < buffer.Length || 3 < retryCount)
            {
                return buffer;
            }
            System.GC.Collect();
            return SaveBitmap(width, height, action, retryCount, quality);
        }

        /// <summary>
        /// 获取图像
        /// </summary>
        /// <param name="data">图形数据</param>
        /// <param name="encoding">编码</param>
        /// <returns>图像</returns>
        private static List<List<Point>> ImageData(byte[] data, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            var result = new List<List<Point>>();
            var tContent = encoding.GetString(data);
            foreach (var tPart in tContent.Split('['))
            {
                // Parts are the pieces between '[' characters; the empty piece before the first
                // '[' and a bare header are skipped.
                if ("{0 0 0}{0 0 }" == tPart)
                {
                    continue;
                }
                if ("" == tPart)
                {
                    continue;
                }
                // Header blocks are removed before the spaces, since removing spaces first would
                // change the block text. For "[ {0 0 0}{0 0 }X1Y2X3Y4 {0 0 0}{0 0 }" this leaves
                // "X1Y2X3Y4", which splits on 'X' into "", "1Y2" and "3Y4" and gives (1, 2) and
                // (3, 4).
                var tData = tPart.Replace("{0 0 0}{0 0 }", "");
                tData = tData.Replace(" ", "");
                tData = tData.Replace("{0 0 0}{0 0 }", "");
                tData = tData.Replace("{0 0 0}{0 0 }", "");
                var tSComLines = tData.Split('\n');
                var tGroup = new List<Point>();
                foreach (var tLine in tSComLines)
                {
                    var tSubLine = tLine.Trim();
                    if (string.Empty == tSubLine)
                    {
                        continue;
                    }
                    var tPoints = tSubLine.Split('X');
                    foreach (var tPoint in tPoints)
                    {
                        if (0 == tPoint.Trim().Length)
                        {
                            continue;
                        }
                        string[] tXY = tPoint.Split('Y');
                        // Any other text in a part, such as a different brace block, makes
                        // int.Parse throw, and a piece without 'Y' makes the index throw.
                        tGroup.Add(new Point(int.Parse(tXY[0]), int.Parse(tXY[1])));
                    }
                }
                // A part that yields no points is still added as an empty group, which the callers
                // filter out.
                result.Add(tGroup);
            }
            return result;
        }

        /// <summary>
        /// 获取图像
        /// </summary>
        /// <param name="originalWidth">图像宽度</param>
        /// <param name="originalHeight">图像高度</param>
        /// <returns>切分大小</returns>
        private static (double width, double height) CutSize(double originalWidth, double originalHeight)
        {
            var ratio = originalHeight / originalWidth;
            var width = Math.Sqrt(ratio * maxArea);
            var height = width / ratio;
            return (width, height);
        }
    }
}
