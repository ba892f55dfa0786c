/*
 * Converts between plt text and lists of PltGraph, and also measures, draws and transforms point
 * lists. In plt text each group is a "[ {...}" header, then XnYn coordinate pairs, then a closing
 * " {...}". Raw bytes are decoded by GetContent, cut down by Trim, and split into groups by the
 * regex in GetGraphs; GetContent over graphs writes the same bracket form back out. The GetImage
 * overloads all lead into the array overload, which draws the groups as polylines and hands the
 * bitmap to PltImageHelper.Thumbnail. The mirroring, rotating and moving methods change the list
 * passed in, element by element, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Common
{
    /// <summary>
    /// Plt图形转换操作2
    /// </summary>
    public class PltHelper2
    {
        /// <summary>
        /// plt内容转图像分组数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="width">图像宽</param>
        /// <param name="height">图像高</param>
        /// <param name="encoding">编码</param>
        /// <returns>分组</returns>
        public static List<PltGraph> GetGraphs(byte[] data, bool cardinality = false, int width = 0, int height = 0, Encoding encoding = null)
        {
            // Bytes are decoded with the given encoding, or with UTF-8 when none is given, before
            // any parsing.
            var content = GetContent(data, encoding);
            return GetGraphs(content, cardinality, width, height);
        }

        /// <summary>
        /// plt内容转换分组数据
        /// </summary>
        /// <param name="content">辉光码内容</param>
        /// <param name="cardinality">是否基数计算</param>
        /// <param name="width">图像宽度</param>
        /// <param name="height">图像高度</param>
        /// <param name="encoding">编码</param>
        /// <returns>分组</returns>
        public static List<PltGraph> GetGraphs(string content, bool cardinality = false, int width = 0, int height = 0, Encoding encoding = null)
        {
            // Carriage returns, the text up to "TP;" and the marker section are stripped first, so
            // the regex below sees only group text.
            content = Trim(content);
            var groups = new List<PltGraph>();
            // Group 1 is everything between the first brace block after "[ " and the next " {"
            // block, so for "[ {0 0 0}{0 0 }X1Y2X3Y4 {0 0 0}{0 0 }" it holds "{0 0 }X1Y2X3Y4". The
            // lazy quantifiers keep each match to one group, and Singleline lets a group run over
            // newlines.
            var result = Regex.Matches(content, "\\[ \\{.*?\\}(.*?) \\{.*?\\}", RegexOptions.Singleline);
            int id = 0, pid = 0;
            for (var i = 0; i < result.Count; i++)
            {
                var text = result[i].Groups[1].Value;
                // Only pairs of unsigned integers are taken: the digits inside the leftover brace
                // block never form an XnYn pair, and a pair written with a minus sign does not
                // match and is left out.
                var sublines = Regex.Matches(text, "X\\d+Y\\d+");
                var points = new List<Point>();
                var group = new PltGraph();
                for (var j = 0; j < sublines.Count; j++)
                {
                    var matches = Regex.Matches(sublines[j].Value, "\\d+");
                    // Each matched pair holds exactly two digit runs, with the X value first; a
                    // value too large for int makes int.Parse throw.
                    var x = int.Parse(matches[0].Value);
                    var y = int.Parse(matches[1].Value);
                    points.Add(new Point(x, y));
                }
                group.Points = points;
                // Ids count up from 0 in match order, so they are also indexes into the returned
                // list.
                group.Id = id++;
                if (0 == group.Id)
                {
                    group.Pid = group.Id;
                    pid = id - 1;
                }
                else
                {
                    // Without cardinality every group is its own parent. With it, even Ids start a
                    // new parent and odd Ids take the Id of the even group before them, so Ids 0,
                    // 1, 2, 3 get Pid 0, 0, 2, 2.
                    if (!cardinality || 0 == group.Id % 2)
                    {
                        group.Pid = group.Id;
                        // id has already been incremented, so id - 1 equals group.Id here; it is
                        // remembered for the odd group that follows.
                        pid = id - 1;
                    }
                    else
                    {
                        group.Pid = pid;
                    }
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// 获取plt内容
        /// </summary>
        /// <param name="data">辉光码内容</param>
        /// <param name="encoding">编码</param>
        /// <returns>文本</returns>
        public static string GetContent(byte[] data, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            return encoding.GetString(data);
        }

        /// <summary>
        /// 图形组转pltcontent
        /// </summary>
        /// <param name="graphs">图形分组</param>
        /// <returns>plt内容</returns>
        public static string GetContent(List<PltGraph> graphs)
        {
            return string.Concat(graphs.Select(g => GetContent(g.Points)));
        }

        /// <summary>
        /// 坐标点转换plt内容
        /// </summary>
        /// <param name="points">坐标点</param>
        /// <returns>plt内容</returns>
        public static string GetContent(List<Point> points)
        {
            var builder = new StringBuilder();
            // Each group gets the fixed header and trailer that the regex in GetGraphs expects,
            // with the points written between them without separators, for example "[ {0 0 0}{0 0
            // }X1Y2X3Y4 {0 0 0}{0 0 }" and a newline.
            builder.Append("[ {0 0 0}{0 0 }");
            foreach (var point in points)
            {
                builder.AppendFormat("X{0}Y{1}", point.X, point.Y);
            }
            builder.Append(" {0 0 0}{0 0 }\n");
            return builder.ToString();
        }

        /// <summary>
        /// 根据PltContent生成图像
        /// </summary>
        /// <param name="content">pltcontent</param>
        /// <param name="cardinality">选择</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        public static byte[] GetImage(string content, bool cardinality = false, int width = 0, int height = 0, bool startOrigin = false)
        {
            // The text is parsed with the same cardinality flag; width, height and startOrigin are
            // used only for drawing.
            return GetImage(GetGraphs(content, cardinality), cardinality, width, height, startOrigin);
        }

        /// <summary>
        /// 获取候选点图像
        /// </summary>
        /// <param name="graphs">图形分组</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        /// <returns>图形信息</returns>
        public static byte[] GetImage(IEnumerable<PltGraph> graphs, bool cardinality = false, int width = 0, int height = 0, bool startOrigin = false)
        {
            return GetImage(graphs.Select(it => it.Points).ToArray(), cardinality, width, height, startOrigin);
        }

        /// <summary>
        /// 获取候选点图像
        /// </summary>
        /// <param name="points">坐标点</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        /// <returns>图形信息</returns>
        public static byte[] GetImage(IEnumerable<Point> points, bool cardinality = false, int width = 0, int height = 0, bool startOrigin = false)
        {
            return GetImage(new IEnumerable<Point>[] { points }, cardinality, width, height, startOrigin);
        }

        /// <summary>
        /// 获取候选点图像
        /// </summary>
        /// <param name="datas">坐标点分组</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="startOrigin">起始点是否为原点</param>
        /// <returns>图形信息</returns>
        public static byte[] GetImage(IEnumerable<Point>[] datas, bool cardinality = false, int width = 0, int height = 0, bool startOrigin = false)
        {
            var granularity = 0;
            // When there are more than 70 groups, granularity becomes 50 and is passed to
            // Thumbnail as the JPEG quality; at 0, Thumbnail falls back to quality 100.
            if (70 < datas.Count())
            {
                for (var i = 0; i < datas.Length; i++)
                {
                    granularity = 50;
                    break;
                }
            }
            // Groups with no points are dropped; if none remain, the result is an empty array
            // rather than an image.
            var groups = datas.Select(it => it.ToList()).Where(it => 0 < it.Count).ToList();
            if (0 == groups.Count)
            {
                return new byte[0];
            }
            var left = groups.Min(it => it.Min(p => p.X));
            var top = groups.Min(it => it.Min(p => p.Y));
            var right = groups.Max(it => it.Max(p => p.X));
            var bottom = groups.Max(it => it.Max(p => p.Y));
            // The bitmap covers exactly the extent of the points: X from 10 to 20 gives a width of
            // 11. Each point is shifted by left and top so the lowest X and Y land on pixel 0. Y
            // is not flipped, so larger Y is drawn lower.
            using (var bitmap = new Bitmap(right - left + 1, bottom - top + 1))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var pen = new Pen(Color.Black))
                {
                    graphics.Clear(Color.White);
                    foreach (var group in groups)
                    {
                        // DrawLines needs at least two points, so single-point groups are not
                        // drawn but still widen the bounds above.
                        if (1 < group.Count)
                        {
                            graphics.DrawLines(pen, group.Select(p => new Point(p.X - left, p.Y - top)).ToArray());
                        }
                    }
                }
                // The bitmap is handed over as an Image while still open, and it is disposed only
                // after the thumbnail bytes are produced.
                return PltImageHelper.Thumbnail(bitmap, width, height, granularity, startOrigin);
            }
        }

        /// <summary>
        /// 获取边界范围
        /// </summary>
        /// <param name="data">辉光代码数据</param>
        /// <returns>边界</returns>
        public static Rectangle GetBound(byte[] data)
        {
            return GetBound(GetContent(data));
        }

        /// <summary>
        /// 获取边界范围
        /// </summary>
        /// <param name="content">辉光代码内容</param>
        /// <returns>边界</returns>
        public static Rectangle GetBound(string content)
        {
            return GetBound(GetGraphs(content));
        }

        /// <summary>
        /// 获取边界范围
        /// </summary>
        /// <param name="graphs">分组</param>
        /// <returns>边界</returns>
        public static Rectangle GetBound(List<PltGraph> graphs)
        {
            return GetBound(graphs.SelectMany(g => g.Points));
        }

        /// <summary>
        /// 获取边界范围
        /// </summary>
        /// <param name="points">坐标点</param>
        /// <returns>边界</returns>
        public static Rectangle GetBound(IEnumerable<Point> points)
        {
            // Sorting by X and by Y gives the extremes; an empty sequence yields 0 for all four
            // values and so a 1 by 1 rectangle at the origin. Width and height count pixels
            // inclusively: X from 3 to 7 gives a width of 5.
            var left = points.OrderBy(it => it.X).Select(it => it.X).FirstOrDefault();
            var right = points.OrderBy(it => it.X).Select(it => it.X).LastOrDefault();
            var top = points.OrderBy(it => it.Y).Select(it => it.Y).FirstOrDefault();
            var bottom = points.OrderBy(it => it.Y).Select(it => it.Y).LastOrDefault();
            return new Rectangle(left, top, right - left + 1, bottom - top + 1);
        }

        /// <summary>
        /// X轴镜像
        /// </summary>
        /// <param name="points">坐标点</param>
        public static void MirroringX(List<Point> points)
        {
            // Each X is reflected within its own range, so the extent stays in place: with X from
            // 2 to 10, a point at 3 moves to 10 - 3 + 2 = 9. An empty list makes Min throw.
            var min = points.Min(p => p.X);
            var max = points.Max(p => p.X);
            for (var i = 0; i < points.Count; i++)
            {
                points[i] = new Point(max - points[i].X + min, points[i].Y);
            }
        }

        /// <summary>
        /// Y轴镜像
        /// </summary>
        /// <param name="points">坐标点</param>
        public static void MirroringY(List<Point> points)
        {
            // The same reflection is applied to Y: with Y from 0 to 8, a point at 1 moves to 7.
            var min = points.Min(p => p.Y);
            var max = points.Max(p => p.Y);
            for (var i = 0; i < points.Count; i++)
            {
                points[i] = new Point(points[i].X, max - points[i].Y + min);
            }
        }

        /// <summary>
        /// 坐标旋转
        /// </summary>
        /// <param name="points">坐标点</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="originType">旋转原点类型</param>
        /// <param name="originPoint">旋转原点</param>
        public static void Rotate(List<Point> points, double angle, PltRotateType originType = PltRotateType.SelfCetner, Point? originPoint = null)
        {
            var bound = GetBound(points);
            // For None and SelfCetner the pivot is the centre of the inclusive bound, so X from 0
            // to 10 gives 5; any other type pivots on (0, 0). An originPoint, when given, replaces
            // either choice.
            var center = new PointF(
                originType == PltRotateType.None || originType == PltRotateType.SelfCetner ? bound.X + (bound.Width - 1) / 2f : 0,
                originType == PltRotateType.None || originType == PltRotateType.SelfCetner ? bound.Y + (bound.Height - 1) / 2f : 0
            );
            if (originPoint != null)
            {
                center = originPoint.Value;
            }
            using var matrix = new Matrix();
            // RotateAt takes the angle in degrees.
            matrix.RotateAt((float)angle, center);
            var pts = points.Select(i => new PointF(i.X, i.Y)).ToArray();
            matrix.TransformPoints(pts);
            for (var i = 0; i < points.Count; i++)
            {
                // Results are rounded back to whole coordinates; Math.Round sends halves to the
                // nearest even value, so 2.5 becomes 2 and 3.5 becomes 4.
                points[i] = new Point((int)Math.Round(pts[i].X), (int)Math.Round(pts[i].Y));
            }
        }

        /// <summary>
        /// 把坐标点移动到坐标
        /// </summary>
        /// <param name="points">坐标点</param>
        /// <param name="x">目标坐标X</param>
        /// <param name="y">目标坐标Y</param>
        public static void MoveToXY(List<Point> points, double x, double y)
        {
            if (0 == points.Count)
            {
                return;
            }
            // The first point, not the bounding corner, is moved to (x, y), and every other point
            // keeps its offset from it: a first point of (3, 4) moved to (10, 10) shifts all
            // points by (7, 6).
            var point = points.First();
            var offsetX = (int)Math.Round(x - point.X);
            var offsetY = (int)Math.Round(y - point.Y);
            for (var i = 0; i < points.Count; i++)
            {
                points[i] = new Point(points[i].X + offsetX, points[i].Y + offsetY);
            }
        }

        /// <summary>
        /// 判断坐标点是否在图形中
        /// </summary>
        /// <param name="point">坐标点</param>
        /// <param name="graphs">图形</param>
        /// <returns>是否在图形中</returns>
        public static bool PointContains(Point point, List<Point> graphs)
        {
            // True only when the point equals one of the listed vertices exactly; points along a
            // segment or inside the outline give false.
            return graphs.Contains(point);
        }

        /// <summary>
        /// 截取代码中有效的部分
        /// </summary>
        /// <param name="content">辉光代码</param>
        /// <returns>有效的部分</returns>
        public static string Trim(string content)
        {
            // Carriage returns are removed first, so "TP;\n" is found in text with Windows line
            // endings too.
            content = Regex.Replace(content, "\r", "");
            var start = content.IndexOf("TP;\n");
            // The text is kept from after the "TP;" line up to the "[ {255 255 255}..." marker
            // section, which is cut away.
            var end = content.LastIndexOf("[ {255 255 255}{0 0 0}{98 98 98 }");
            if (0 <= end)
            {
                // When the marker occurs, its index as decimal text and a newline are inserted
                // just before its last occurrence. With a single marker that text stays in the
                // result ahead of the cut, and GetGraphs passes over it because it has no "[ {"
                // header.
                content = content.Insert(end, end.ToString() + "\n");
            }
            // Content without the leading "TP;" or the trailing marker, as GetContent gives, is
            // kept whole on that side.
            var result = 0 <= start ? content.Substring(start + 4, content.Length - 4 - start) : content;
            // The cut uses the first marker after the start, which may come before the last one
            // found above.
            var tail = result.IndexOf("[ {255 255 255}{0 0 0}{98 98 98 }");
            result = 0 <= tail ? result.Substring(0, tail) : result;
            return result;
        }
    }
}
