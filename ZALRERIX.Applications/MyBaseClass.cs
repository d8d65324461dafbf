/*
 * Base state for the analyser screen: references to its text views, spectrum views, axes and
 * layouts, the activity request codes, the static picked folder, and the cursor readout values
 * that SpectrumView writes while drawing. A Handler on the main looper lets UpdateView run its
 * layout change on the UI thread, and the small run methods redraw the spectra, colour overload
 * buttons or set a text. Levels are held as integers in hundredths of a dB, with Int16.MinValue
 * meaning no value.
 */
using Android.Widget;
using Android.Graphics;
using System;
using Android.Views;
using Android.OS;
using static Java.Util.Jar.Attributes;
using Android.App;
using Java.Nio;
using AndroidX.DocumentFile.Provider;
using Java.Net;
using Java.IO;
using System.Threading;
using Android.Util;

namespace ZALRERIX.Applications
{
    public class MyBaseClass
    {
        protected Activity activity;
        protected TextView textView11, textView12;
        protected TextView textView21, textView22;
        protected TextView textView31, textView32;
        protected TextView textView41, textView42;
        protected TextView textViewFreq, textViewLevel;
        protected TextView textViewDevicesHead;
        protected TextView textViewStore;
        protected TextView textViewTitle1;
        protected TextView textViewTitle2;
        protected ScrollView helpView;
        protected TextView textViewSwap;
        public TextView labelFolder;
        protected Button overload;
        protected Button latchedOvl;
        public TextView buttonStore;
        protected TextView buttonPC;
        protected TextView buttonSwap;
        protected TextView buttonExit;
        protected TextView textViewElapsedTime;
        protected SpectrumView spectrumView3;
        protected SpectrumView spectrumView1;
        protected SpectrumView fftSpectrumView;
        protected Yaxis yAxis3;
        protected Yaxis yAxis1;
        protected Yaxis yAxisFft;
        protected Xaxis xAxis3;
        protected Xaxis xAxis1;
        protected Xaxis xAxisFft;
        protected TextView textViewFft;
        protected MyEditText fftAveraging;
        protected TextView textViewGain;
        protected MyEditText systemGain;
        protected TextView textViewDf;
        protected Spinner dropdownDf;
        protected Spinner dropdownFs;
        public RelativeLayout layoutMain;
        public RelativeLayout layoutDevices;
        public RelativeLayout layout6;
        public RelativeLayout layoutExitYesNo;
        protected ListView listViewDevices;
        protected RelativeLayout layoutViewSelection;
        protected int position;
        protected TextView[] buttonList = new TextView[17];
        protected string[] positionViews = new string[4];
        
        
        /// <summary>
        /// Request codes sent with activity requests; MainActivity checks openTreeCode when a
        /// folder tree is returned.
        /// </summary>
        public const int openTreeCode = 256;
        public const int openCode = 257;
        public const int saveCode = 258;

        /// <summary>
        /// Static so MainActivity can set it from OnActivityResult.
        /// </summary>
        public static DocumentFile documentFile;

        /// <summary>
        /// Bound to the main looper, so work posted from any thread runs on the UI thread.
        /// </summary>
        protected Handler handler = new Handler(Looper.MainLooper);

        protected string cursorFrequency = "- - -";
        /// <summary>
        /// Int16.MinValue marks no value; DataToString turns it into "- - -".
        /// </summary>
        public int cursorLeqValue = Int16.MinValue;

        protected int deviceId;
        public bool deviceIsIphone;
        protected DisplayData Inputs;
        protected DisplayData Outputs;

        protected int nSpectralLines1;
        protected int nSpectralLines3;
        protected int nFftSpectralLines;

        protected FunctionBlock functionBlock;
        
        protected MLN mlnSelector;
        
        public int Fs;
        public int Df;

        public Selection selection = Selection.Octave;

        protected double systemGainCorrection;

        protected Thread timerTaskThread;
        protected bool running;
        protected bool storing;
        protected object monitor = new object();

        /// <summary>
        /// Invalidate asks each of the three spectrum views to redraw with the current contents of
        /// their arrays.
        /// </summary>
        public void spectrumrun()
        {
            spectrumView3.Invalidate();
            spectrumView1.Invalidate();
            fftSpectrumView.Invalidate();
        }

        public void ovlrun(Button button, bool data)
        {
            if(!data)
            {
                button.SetBackgroundColor(Color.Transparent);
            }
            else
            {
                button.SetBackgroundColor(Color.Red);
            }
        }

        public void bbrun(TextView textView, string data)
        {
            textView.Text = data;
        }

        protected void UpdateView()
        {
            // Posted to the UI thread, where the views' positions and sizes can be read and their
            // layout parameters changed.
            handler.Post(() =>
            {
                float buttom = dropdownDf.GetY();
                // range is the vertical gap between the Df dropdown and the exit button, less a
                // 400-pixel margin; e.g. a gap of 1000 gives range 600, and with yAxis1 600 high
                // the scale is 2 and the bottom moves down by 600.
                int range = (int)((buttonExit.GetY() - buttom));
                range -= 400;
                float scale = (float)(yAxis1.Height + range) / yAxis1.Height;
                float bottom = yAxis1.GetY() + (yAxis1.Height) + range;
                // Views are only enlarged when there is spare room; a range of zero or less leaves
                // the layout untouched.
                if (range > 0)
                {
                    // All six views get the same bottom and scale, both taken from yAxis1, so the
                    // plots and their y axes stay aligned.
                    SetView(spectrumView1, bottom, scale);
                    SetView(spectrumView3, bottom, scale);
                    SetView(fftSpectrumView, bottom, scale);

                    SetView(yAxis1, bottom, scale);
                    SetView(yAxis3, bottom, scale);
                    SetView(yAxisFft, bottom, scale);
                }
            });
        }

        private void SetView(View view, float bottom, float scale)
        {
            // The new parameters keep the width and left edge, scale the height and set the top
            // margin so the bottom edge lands on bottom; e.g. height 300, scale 2, bottom 1200
            // gives height 600 and top margin 600.
            int left = (int)view.GetX();
            int height0 = view.Height;
            RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(view.Width, (int)(height0 * scale));
            p.SetMargins(left, (int)(bottom - height0 * scale), 0, 0);
            view.LayoutParameters = p;
        }

        protected void SetSystemGainCorrection()
        {
            systemGainCorrection = 22.8;
        }

        protected string DataToString(int data)
        {
            // data is in hundredths of a dB; e.g. 1234 gives 12.34 and formats as "12.3 dB".
            if (data != Int16.MinValue)
            {
                return string.Format("{0:0.0}", data / 100.0) + " dB";
            }
            else
            {
                return "- - -";
            }
        }

        public void SetCursorLeqValue(int cursorLeqValue)
        {
            this.cursorLeqValue = cursorLeqValue;
        }

        public void SetCursorFrequency(string cursorFrequency)
        {
            this.cursorFrequency = cursorFrequency;
        }
    }
}
