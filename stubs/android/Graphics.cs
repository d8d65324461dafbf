// Stand-in for Android's drawing (Mono.Android: Android.Graphics). A Canvas draws nothing on a
// screen; it keeps the rectangles and texts of one drawing so the host can tell what a view
// shows.
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        private Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Transparent => new Color(0);
        public static Color Black => Argb(255, 0, 0, 0);
        public static Color White => Argb(255, 255, 255, 255);
        public static Color Red => Argb(255, 255, 0, 0);

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color(alpha << 24 | red << 16 | green << 8 | blue);
        }

        public int ToArgb()
        {
            return argb;
        }
    }

    public class Paint
    {
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; }
        private Style style = Style.Fill;

        public Style GetStyle()
        {
            return style;
        }

        public void SetStyle(Style style)
        {
            this.style = style;
        }

        public sealed class Style
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
        }
    }

    public class Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width()
        {
            return Right - Left;
        }

        public int Height()
        {
            return Bottom - Top;
        }
    }

    public class Canvas
    {
        /// <summary>Rectangles as left, top, right, bottom; Filled for a Fill paint (a bar).</summary>
        public readonly List<(float Left, float Top, float Right, float Bottom, bool Filled)> Rects = new List<(float, float, float, float, bool)>();
        public readonly List<string> Texts = new List<string>();

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            Rects.Add((left, top, right, bottom, paint.GetStyle() == Paint.Style.Fill));
        }

        public void DrawRect(Rect r, Paint paint)
        {
            DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);
        }

        /// <summary>Lines (grids, ticks, the cursor) are not kept.</summary>
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            Texts.Add(text);
        }
    }
}
