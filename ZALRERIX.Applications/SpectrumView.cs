/*
 * Draws one bar chart of spectrum levels with a cursor line that follows touch, and writes the
 * level and frequency at the cursor back to MyBaseClass while drawing. Connect must run before the
 * first draw, since OnDraw uses the arrays, line count, range and MyBaseClass it sets. The Leq and
 * RMS arrays are held by reference, so their owner only needs to fill them and call Invalidate.
 * The vertical scale follows bottom and range reported by a Yaxis, and the first visible line
 * follows the offset reported by an Xaxis.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace ZALRERIX.Applications
{
    public class SpectrumView : View, IScalingListener
    {
        private Paint penBlackNoFill;
        private Paint penBlack;
        private Paint penGray;
        private Paint penWhite;
        private Rect rect;
        private MyBaseClass myClass;
        private int[] rmsSpectrum;
        private int[] leqSpectrum;
        /// <summary>
        /// Index of the bar under the cursor, set by touch and clamped to the arrays while drawing.
        /// </summary>
        public int cursor;
        public float cursorRef;
        private int noSpectralLines;
        private int height;
        private int width;
        public double xScale;
        private int buttom;
        private int range;
        private int offset;
        private int df;
        private double yScale;
        private double yTop;
        private int lineWidth1;
        private int lineWidth2;
        private string[] octFreq;
        private string[] octaves = new string[] { "31.5 Hz", "63 Hz", "125 Hz", "250 Hz", "500 Hz", "1000 Hz", "2000 Hz", "4000 Hz", "8000 Hz" };
        private string[] thirdOctaves = new string[] { "25 Hz", "31.5 Hz", "40 Hz", "50 Hz", "63 Hz", "80 Hz", "100 Hz", "125 Hz", "160 Hz", "200 Hz", "250 Hz", "315 Hz", "400 Hz", "500 Hz", "630 Hz", "800 Hz", "1000 Hz", "1250 Hz", "1600 Hz", "2000 Hz", "2500 Hz", "3150 Hz", "4000 Hz", "5000 Hz", "6300 Hz", "8000 Hz", "10000 Hz" };

        public SpectrumView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            penBlackNoFill = new Paint();
            penBlackNoFill.Color = Color.Black;
            penBlackNoFill.SetStyle(Paint.Style.Stroke);
            penBlackNoFill.StrokeWidth = 0;

            penBlack = new Paint();
            penBlack.Color = Color.Black;
            penBlack.SetStyle(Paint.Style.Fill);
            penBlack.StrokeWidth = 0;

            penGray = new Paint();
            penGray.Color = Color.Argb(175, 100, 100, 100);
            penGray.SetStyle(Paint.Style.Fill);
            penGray.StrokeWidth = 0;

            penWhite = new Paint();
            penWhite.Color = Color.White;
            penWhite.SetStyle(Paint.Style.Fill);
            penWhite.StrokeWidth = 0;

            rect = new Rect();
        }

        public void Connect(MyBaseClass myClass, int[] rmsSpectrum, int[] leqSpectrum, int noSpectralLines, int buttom, int range)
        {
            this.buttom = buttom;
            this.range = range;
            this.myClass = myClass;
            this.noSpectralLines = noSpectralLines;
            this.rmsSpectrum = rmsSpectrum;
            this.leqSpectrum = leqSpectrum;
            // Nine lines select the octave labels; any other count selects third-octave labels.
            octFreq = noSpectralLines == 9 ? octaves : thirdOctaves;
            SetOnTouchListener(new onTouchListener());
        }

        public void Setdf(int df)
        {
            this.df = df;
        }

        public void ScalingHappened(object sender, float buttom, float range)
        {
            // A Yaxis reports the bottom and range of the visible levels; an Xaxis reports the
            // first visible line as its first value, and its range is not used.
            if (sender is Yaxis)
            {
                this.buttom = (int)buttom;
                this.range = (int)range;
            }
            else if (sender is Xaxis)
            {
                offset = (int)buttom;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            GetDrawingRect(rect);
            height = rect.Height();
            width = rect.Width();

            // e.g. width 540 with 27 lines gives xScale 20, so each bar is 19 pixels wide with a
            // 1-pixel gap.
            xScale = (double)width / noSpectralLines;
            yScale = (double)height / range;
            // A bar's top is yTop minus its value times yScale; e.g. height 400, range 8000,
            // buttom -2000 gives yScale 0.05 and yTop 300, so 6000 reaches the top edge and -2000
            // the bottom.
            yTop = (buttom + range) * yScale;

            lineWidth1 = (int)xScale - 1;
            lineWidth2 = (int)xScale - 2;
            // With 50 or more lines, bars are widened to xScale rounded up, leaving no gap.
            lineWidth1 = noSpectralLines < 50 ? lineWidth1 : (int)Math.Ceiling(xScale);
            lineWidth2 = noSpectralLines < 50 ? lineWidth2 : (int)Math.Ceiling(xScale);

            for (int line = 0; line < noSpectralLines; line++)
            {
                int left = (int)(line * xScale) + 1;

                // Leq bars are drawn in black first, then RMS bars in a semi-transparent gray over
                // them.
                if (leqSpectrum != null)
                {
                    int top = (int)(yTop - leqSpectrum[line] * yScale);
                    canvas.DrawRect(left, top, left + lineWidth1, height, penBlack);
                    cursor = cursor < 0 ? 0 : cursor;
                    cursor = cursor > leqSpectrum.Length - 1 ? leqSpectrum.Length - 1 : cursor;
                    myClass.SetCursorLeqValue(leqSpectrum[cursor]);
                }
                else
                {
                    // Without Leq data the level readout is Int16.MinValue, shown as "- - -".
                    myClass.SetCursorLeqValue(Int16.MinValue);
                }

                if (rmsSpectrum != null)
                {
                    int top = (int)(yTop - rmsSpectrum[line] * yScale);
                    canvas.DrawRect(left, top, left + lineWidth1, height, penGray);
                    cursor = cursor < 0 ? 0 : cursor;
                    // For band spectra the label is the band name at the cursor; otherwise it is
                    // (offset + cursor) * df, e.g. offset 100, cursor 20, df 5 gives "2400 Hz".
                    cursor = cursor > octFreq.Length - 1 ? octFreq.Length - 1 : cursor;
                    myClass.SetCursorFrequency(octFreq[cursor]);
                }
                else
                {
                    myClass.SetCursorFrequency(((offset + cursor) * df).ToString() + " Hz");
                }

                // Centres the cursor line on its bar; e.g. cursor 3, xScale 20, bar width 19 gives
                // x = 60 + 1 + 9 = 70.
                float cursorX = (float)(cursor * xScale + 1 + lineWidth1 / 2);
                canvas.DrawLine(cursorX, rect.Bottom, cursorX, rect.Top, penBlack);
            }

            // The border rectangle is inset by one pixel so its stroke stays inside the view.
            rect.Top += 1;
            rect.Left += 1;
            rect.Right -= 1;
            rect.Bottom -= 1;
            canvas.DrawRect(rect, penBlackNoFill);
        }

        private class onTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View view, MotionEvent e)
            {
                SpectrumView s = (SpectrumView)view;
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        s.cursorRef = e.GetX();
                        // Down jumps the cursor to the bar under the finger; e.g. x 201 with
                        // xScale 20 gives bar 10.
                        s.cursor = (int)((s.cursorRef - 1) / s.xScale);
                        break;
                    case MotionEventActions.Move:
                        float x = e.GetX();
                        // Move shifts the cursor by half the finger's travel from the down point,
                        // for finer placement; e.g. down at 201, move to 241, xScale 20 gives (20
                        // + 200) / 20 = bar 11.
                        s.cursor = (int)(((x - s.cursorRef) * 0.5 + s.cursorRef - 1) / s.xScale);
                        break;
                }
                // Returning true consumes the events, so Move events keep arriving after Down.
                return true;
            }
        }
    }
}
