/*
 * Draws a vertical level scale with ticks ten units apart and lets the user drag it to change the
 * displayed range. Init converts the incoming low level and range by integer division by 100 and
 * sets up the paint; until Init runs, OnDraw draws nothing. The touch handler changes highLevel,
 * lowLevel and range on the view, then calls notifyNewScaling with the values multiplied back by
 * 100 and redraws. Registered IScalingListener objects receive each new scaling in the order they
 * were added.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Util;
using System;
using System.Collections.Generic;

namespace ZALRERIX.Applications
{
    public class Yaxis : View
    {
        public float lowLevel;
        public float highLevel;
        public float range;
        public int nTics = 2;
        Rect rect;
        float height;
        float width;
        Paint penBlack;
        private List<IScalingListener> listeners = new List<IScalingListener>();

        public Yaxis(Context context, IAttributeSet attrs)
        : base(context, attrs)
        {
        }

        /// <summary>
        /// Listeners are not checked for duplicates, so one added twice is called twice.
        /// </summary>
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

        /// <summary>
        /// Integer division truncates toward zero, so a lowLevel of -2050 gives -20. A range of
        /// 12000 gives 120, so highLevel is -20 + 120 = 100 and nTics is round(120/10 + 1) = 13.
        /// </summary>
        public void Init(int lowLevel, int range)
        {
            this.lowLevel = lowLevel / 100;
            this.range = range / 100;
            highLevel = this.lowLevel + this.range;
            nTics = (int)Math.Round(this.range / 10 + 1);

            int textsize = Context.Resources.GetDimensionPixelSize(Resource.Dimension.axistextsize);
            penBlack = new Paint();
            penBlack.Color = Color.Black;
            penBlack.SetStyle(Paint.Style.Fill);
            penBlack.StrokeWidth = 1;
            penBlack.TextSize = textsize;

            rect = new Rect();
            this.SetOnTouchListener(new onTouchListener());
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (rect == null) return;
            base.OnDraw(canvas);
            GetDrawingRect(rect);
            height = rect.Height();
            width = rect.Width();
            for (int i = 0; i < nTics; i++)
            {
                // Ticks span the lower ten elevenths of the height, leaving one eleventh free at
                // the top. With a height of 1100 and 13 ticks, the step is 1000/12 ≈ 83.3 and the
                // ticks run from 100 to 1100.
                var yvalue = 0.9090909f * height / (nTics - 1) * i + 0.09090909f * height;
                canvas.DrawLine(width * 2 / 3, yvalue, width, yvalue, penBlack);
                // Labels count down from highLevel in steps of 10, which matches nTics = range /
                // 10 + 1.
                canvas.DrawText(((int)(highLevel - 10 * i)).ToString(), 0, yvalue, penBlack);

            }
        }

        private class onTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            float y;
            float hl;

            int count = 0;
            public bool OnTouch(View view, MotionEvent e)
            {
                Yaxis that = ((Yaxis)view);
                switch (e.ActionMasked)
                {
                    // The start position and highLevel are kept so that each move is measured from
                    // the touch-down point rather than from the previous move.
                    case MotionEventActions.Down:
                        y = e.GetY();
                        hl = that.highLevel;
                        count = 0;
                        break;
                    case MotionEventActions.Move:
                        if (count % 10 == 0)
                        {
                            var new_y = e.GetY();
                            // The half is chosen by where the touch started. The upper half
                            // changes only highLevel, stretching or shrinking the range, while the
                            // lower half shifts both ends by the same amount.
                            if (y < view.Height / 2)
                            {
                                // Each pixel dragged upward adds 0.1 to highLevel, and the sum is
                                // rounded and then cut to a multiple of 10 by integer division.
                                // Starting from 100, a 73 px drag gives 107, which stays 100,
                                // while a 150 px drag gives 115, which becomes 110.
                                that.highLevel = (int)Math.Round(hl + (-new_y + y) * 0.1) / 10 * 10;
                                that.highLevel = that.highLevel > 200 ? 200 : that.highLevel;
                                // highLevel is kept at or below 200 and at least 10 above
                                // lowLevel, so the range never drops below one tick step.
                                that.highLevel = that.highLevel < that.lowLevel + 10 ? that.lowLevel + 10 : that.highLevel;
                                that.range = that.highLevel - that.lowLevel;
                                that.nTics = (int)Math.Round((that.highLevel - that.lowLevel) / 10f + 1);
                                that.notifyNewScaling((int)Math.Round(that.lowLevel * 100f), (int)Math.Round((that.highLevel - that.lowLevel) * 100f));
                            }
                            else
                            {
                                that.highLevel = (int)Math.Round(hl + (-new_y + y) * 0.1) / 10 * 10;
                                that.highLevel = that.highLevel > 200 ? 200 : that.highLevel;
                                // This clamp keeps lowLevel at or above -200 while the range stays
                                // fixed.
                                that.highLevel = that.highLevel < -200 + that.range ? -200 + that.range : that.highLevel;
                                that.lowLevel = that.highLevel - that.range;
                                that.notifyNewScaling((int)Math.Round(that.lowLevel * 100f), (int)Math.Round(that.range) * 100);
                            }
                            that.Invalidate();
                        }
                        break;
                    default:
                        break;
                }
                // Returning true consumes the event, which keeps the later move events of the
                // gesture coming to this listener.
                return true;
            }
        }
    }
}
