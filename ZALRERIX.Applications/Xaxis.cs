/*
 * Frequency axis drawn under a spectrum view. In Cpb mode it draws fixed octave labels; in Lin
 * mode it shows a window 400 lines wide on a linear spectrum between startFreq and endFreq, which
 * a drag pans and a new df re-centres. Every window change is sent to the listeners as the first
 * visible line and the window width in Hz, which SpectrumView takes as its offset. Init must run
 * before drawing; OnDraw does nothing until Init has created rect, and only Lin mode gets a touch
 * listener.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace ZALRERIX.Applications
{
    public class Xaxis : View
    {
        private XaxisType type;
        private int startFreq;
        private int endFreq;
        /// <summary>
        /// startFreqW and endFreqW hold the visible window in Hz, kept 400 * df wide.
        /// </summary>
        private int startFreqW;
        private int endFreqW;
        private int df;
        private Rect rect;
        private float height;
        private float width;
        private int size;
        private Paint penBlack;
        private List<IScalingListener> listeners = new List<IScalingListener>();
        /// <summary>
        /// Labels split the window into nTics steps; with five positions and nTics 4, the fifth
        /// position only gets a tick.
        /// </summary>
        public int nTics = 4;
        private string[] cpbFreqs = new string[] { "31.5", "63", "125", "250", "500", "1 k", "2 k", "4 k", "8 k" };
        private string[] linFreqs = new string[] { "0", "1 k", "2 k", "3 k", "4 k" };

        public Xaxis(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void addListener(IScalingListener listener)
        {
            listeners.Add(listener);
        }

        public void notifyNewScaling(int basis, int range)
        {
            foreach (IScalingListener listener in listeners)
            {
                listener.ScalingHappened(this, basis, range);
            }
        }

        public void Init(XaxisType type, int startFreq, int endFreq, int df)
        {
            this.type = type;
            this.startFreq = startFreq;
            this.endFreq = endFreq;
            this.df = df;
            startFreqW = startFreq;
            // The window starts at startFreq and spans 400 lines.
            endFreqW = startFreq + 400 * df;

            size = Context.Resources.GetDimensionPixelSize(Resource.Dimension.axis_text_size);

            penBlack = new Paint();
            penBlack.Color = Color.Black;
            penBlack.SetStyle(Paint.Style.Fill);
            penBlack.StrokeWidth = 1;
            penBlack.TextSize = size;

            rect = new Rect();

            if (type == XaxisType.Lin)
            {
                SetOnTouchListener(new onTouchListener());
            }
        }

        public void Setdf(int df)
        {
            this.df = df;
            // The centre is rounded down to a multiple of the new df; e.g. window 0–2000 and new
            // df 10 give centre 1000, start -1000, clamped to startFreq 0, so the window becomes
            // 0–4000.
            int center = (endFreqW + startFreqW) / 2 / df * df;
            startFreqW = center - 200 * df;
            if (startFreqW < startFreq)
            {
                startFreqW = startFreq;
            }
            if (startFreqW + 400 * df > endFreq)
            {
                startFreqW = endFreq - 400 * df;
            }
            endFreqW = startFreqW + 400 * df;
            // The first argument is the window start in lines; e.g. start 1000 Hz at df 10 gives
            // 100.
            notifyNewScaling(startFreqW / df, endFreqW - startFreqW);
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            // rect is null until Init runs, so drawing before Init is skipped.
            if (rect == null)
            {
                return;
            }

            base.OnDraw(canvas);

            GetDrawingRect(rect);
            height = rect.Height();
            width = rect.Width();

            if (type == XaxisType.Cpb)
            {
                for (int k = 0; k < cpbFreqs.Length; k++)
                {
                    // Ticks sit at the middle of each ninth of the width; e.g. width 540 gives x =
                    // 30, 90, ... 510.
                    float x = width / 54 * 3 + width / 9 * k;
                    canvas.DrawLine(x, height / 3, x, 0, penBlack);
                    canvas.DrawText(cpbFreqs[k], x, height, penBlack);
                }
            }
            else if (type == XaxisType.Lin)
            {
                for (int k = 0; k < linFreqs.Length; k++)
                {
                    // Positions are a quarter of the width apart; e.g. window 1000–3000 gives
                    // labels 1000, 1500, 2000, 2500, and the fifth position, at the right edge,
                    // gets a tick but no label.
                    float x = width / (linFreqs.Length - 1) * k;
                    if (k != linFreqs.Length - 1)
                    {
                        canvas.DrawLine(x, height / 3, x, 0, penBlack);
                        canvas.DrawText((startFreqW + (endFreqW - startFreqW) / nTics * k).ToString(), x, height, penBlack);
                    }
                    else
                    {
                        canvas.DrawLine(x, height / 3, x - 1, 0, penBlack);
                    }
                }
            }
        }

        private class onTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private float lastX;
            private int startFreq0;
            private int startFreqNew;
            private int endFreqNew;
            private int count;
            /// <summary>
            /// Pixels of drag are turned into Hz at 3 Hz per pixel.
            /// </summary>
            private float alpha = 3;

            public bool OnTouch(View view, MotionEvent e)
            {
                Xaxis axis = (Xaxis)view;
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        lastX = e.GetX();
                        startFreq0 = axis.startFreqW;
                        count = 0;
                        break;
                    case MotionEventActions.Move:
                        // Only every tenth Move event is applied; lastX is updated only then, so
                        // movement during skipped events still counts.
                        if (count % 10 == 0)
                        {
                            float x = e.GetX();
                            // e.g. a 50-pixel drag gives a 150 Hz shift; startFreq0 keeps the
                            // unrounded sum so small drags add up, and the shown start is rounded
                            // down to 100 Hz.
                            int shift = (int)(alpha * (x - lastX + 0.1));
                            startFreq0 += shift;
                            startFreqNew = startFreq0 / 100 * 100;
                            lastX = x;
                            if (startFreqNew < axis.startFreq)
                            {
                                startFreqNew = axis.startFreq;
                            }
                            // Clamps keep the window inside the axis range, with the end clamp
                            // applied last.
                            if (startFreqNew + 400 * axis.df > axis.endFreq)
                            {
                                startFreqNew = axis.endFreq - 400 * axis.df;
                            }
                            endFreqNew = startFreqNew + 400 * axis.df;
                            axis.startFreqW = startFreqNew;
                            axis.endFreqW = endFreqNew;
                            axis.notifyNewScaling(startFreqNew / axis.df, endFreqNew - startFreqNew);
                            axis.Invalidate();
                        }
                        count++;
                        break;
                }
                // Returning true consumes the events, so Move events keep arriving after Down.
                return true;
            }
        }

        /// <summary>
        /// Cpb draws fixed octave labels; Lin draws a linear window that can be panned.
        /// </summary>
        public enum XaxisType
        {
            Cpb = 0,
            Lin = 1,
        }
    }
}
