/*
 * Wraps GDI+ drawing for a caller-supplied Graphics. Each method creates and disposes its own pen,
 * brush, font or path, does nothing for a null Graphics and swallows exceptions, so a failed draw
 * never breaks painting. Pen widths are raised to at least 0.25 and font sizes to at least 6, so
 * zero or negative sizes still draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace avitest04.Utilities
{
    internal static class MyDraw
    {
        /// <summary>
        /// 線を引く
        /// </summary>
        internal static void DrawLine(Graphics g, Color color, float penSize, int x1, int y1, int x2, int y2)
        {
            if (g == null)
                return;
            try
            {
                using Pen pen = new Pen(color, Math.Max(0.25f, penSize));
                g.DrawLine(pen, x1, y1, x2, y2);
            }
            catch { }
        }

        /// <summary>
        /// A null or empty list draws nothing. Graphics.DrawLines needs two or more points, so a
        /// lone point becomes a filled square with its top-left at the point; penSize 2.3 gives a 3
        /// by 3 square.
        /// </summary>
        internal static void DrawLines(Graphics g, Color color, float penSize, List<Point> points)
        {
            if (g == null)
                return;
            if (points == null || points.Count == 0)
                return;

            try
            {
                // 1 点の場合は、点を四角で描画
                if (points.Count == 1)
                {
                    Point p = points[0];
                    using SolidBrush brush = new SolidBrush(color);
                    int size = Math.Max(1, (int)Math.Ceiling(penSize));
                    g.FillRectangle(brush, p.X, p.Y, size, size);
                    return;
                }

                // 通常の折れ線描画
                using Pen pen = new Pen(color, Math.Max(0.25f, penSize));
                g.DrawLines(pen, points.ToArray());
            }
            catch { }
        }

        /// <summary>
        /// 点線を引く
        /// </summary>
        internal static void DrawLineDot(Graphics g, Color color, float penSize, int x1, int y1, int x2, int y2)
        {
            if (g == null)
                return;
            try
            {
                using Pen pen = new Pen(color, Math.Max(0.25f, penSize));
                pen.DashStyle = DashStyle.Dot;
                g.DrawLine(pen, x1, y1, x2, y2);
            }
            catch { }
        }

        /// <summary>
        /// 四角を塗りつぶして描画する
        /// </summary>
        internal static void FillRectangle(Graphics g, Color color, int x, int y, int width, int height)
        {
            if (g == null)
                return;
            try
            {
                using SolidBrush bBrush = new SolidBrush(color);
                g.FillRectangle(bBrush, x, y, width, height);
            }
            catch { }
        }

        /// <summary>
        /// 四角を描画する
        /// </summary>
        internal static void DrawRectangle(Graphics g, Color color, float penSize, int x, int y, int width, int height)
        {
            if (g == null)
                return;
            try
            {
                using Pen pen = new Pen(color, Math.Max(0.25f, penSize));
                g.DrawRectangle(pen, x, y, width, height);
            }
            catch { }
        }

        /// <summary>
        /// 楕円を塗りつぶして描画する
        /// </summary>
        internal static void FillEllipse(Graphics g, Color color, int x, int y, int width, int height)
        {
            if (g == null)
                return;
            try
            {
                using SolidBrush bBrush = new SolidBrush(color);
                g.FillEllipse(bBrush, x, y, width, height);
            }
            catch { }
        }

        /// <summary>
        /// 楕円を塗りつぶして描画する
        /// </summary>
        internal static void FillEllipseCenter(Graphics g, Color color, int x, int y, int width, int height)
        {
            if (g == null)
                return;
            try
            {
                using SolidBrush bBrush = new SolidBrush(color);
                // Here x and y are the centre, and the halves truncate: width 5 at x 100 gives
                // left edge 98.
                g.FillEllipse(bBrush, x - width / 2, y - height / 2, width, height);
            }
            catch { }
        }

        /// <summary>
        /// 指定された座標が楕円内かどうかを判定する
        /// </summary>
        internal static bool IsEllipse(int x, int y, int width, int height, int mouseX, int mouseY)
        {
            // Returns true when (mouseX, mouseY) falls inside the ellipse bounded by the given
            // rectangle; any failure answers false.
            try
            {
                using GraphicsPath path = new GraphicsPath();
                path.AddEllipse(x, y, width, height);
                return path.IsVisible(mouseX, mouseY);
            }
            catch { return false; }
        }

        /// <summary>
        /// x 座標を文字の中央にして文字を書く。y 座標は上端。
        /// </summary>
        internal static void DrawStringCenter(Graphics g, string s, FontFamily fontFamily, float fontSize, Color color, float x, float y)
        {
            if (g == null || s == null)
                return;
            try
            {
                using SolidBrush brush = new SolidBrush(color);
                using Font font = new Font(fontFamily, Math.Max(6f, fontSize)); // float 値をそのまま使用
                // The text box is shifted left by half its measured width, so its centre lands on
                // x.
                SizeF size = g.MeasureString(s, font);
                g.DrawString(s, font, brush, x - size.Width / 2, y);
            }
            catch { }
        }

        /// <summary>
        /// 指定の座標から文字を書く。y 座標は上端。
        /// </summary>
        internal static void DrawString(Graphics g, string s, FontFamily fontFamily, float fontSize, Color color, float x, float y)
        {
            if (g == null || s == null)
                return;
            try
            {
                using SolidBrush brush = new SolidBrush(color);
                using Font font = new Font(fontFamily, Math.Max(6f, fontSize)); // float 値をそのまま使用
                g.DrawString(s, font, brush, x, y);
            }
            catch { }
        }

        /// <summary>
        /// 文字の右端の位置に書く。
        /// </summary>
        internal static void DrawStringMiddleRight(Graphics g, string s, FontFamily fontFamily, float fontSize, Color color, float x, float y)
        {
            if (g == null || s == null)
                return;
            try
            {
                using SolidBrush brush = new SolidBrush(color);
                using Font font = new Font(fontFamily, Math.Max(6f, fontSize)); // float 値をそのまま使用
                // Right edge at x and vertical middle at y; e.g. a string measuring 40 by 12 drawn
                // at (100, 50) starts at (60, 44).
                SizeF size = g.MeasureString(s, font);
                g.DrawString(s, font, brush, x - size.Width, y - size.Height / 2);
            }
            catch { }
        }
    }
}
