/*
 * Drives an Android screen that shows levels and spectra measured from a sound card. MyClass sets
 * up the views, starts a Machine on its own thread over a sound card and a LANCom queue, and shows
 * the results. Connect drains that queue, copies each result into the shared Inputs and Outputs
 * objects and runs functionBlock.Compute under the monitor lock. MyTimerTask takes the same lock
 * and posts display refreshes to the handler every 200 ms. The calls must come in order: InitViews
 * first, then OnStart, which waits for the machine, loads Setup.dat and starts Connect and the
 * timer. Shutdown clears running, saves Setup.dat and joins the threads in the background, and
 * Store writes a numbered text report into the chosen document folder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using Android.Util;
using Android.App;
using Android.Graphics;
using Android.OS;
using AndroidX.DocumentFile.Provider;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Content;
using Android.Provider;
using System.IO;
using System.Text;
using Android.Net;

namespace ZALRERIX.Applications
{
    /// <summary>
    /// One shared controller for the screen, created once through Instance. As an IScalingListener
    /// it hears from xAxisFft through ScalingHappened, and that keeps offset current for Connect's
    /// FFT window.
    /// </summary>
    public class MyClass : MyBaseClass, IScalingListener
    {
        /// <summary>
        /// One instance is attached to each edit field. Both fields share this class, so the sender
        /// given at construction tells OnTextChanged which field changed. Only the text-changed
        /// callback does any work.
        /// </summary>
        public class KeyboardListener : Java.Lang.Object, MyEditText.MyEditTextListener, ITextWatcher
        {
            private MyClass myClass;
            private Object sender;
            public KeyboardListener(MyClass myClass, Object sender)
            {
                this.myClass = myClass;
                this.sender = sender;
            }
            // TextWatcher - interface
            public void AfterTextChanged(IEditable s)
            {

            }
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {

            }
            // TextWatcher - interface
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                // Edits made before OnStart has a machine are dropped here. LoadSetup runs after
                // the machine is up and sets these fields' Text, which arrives here and pushes the
                // loaded values to the machine.
                if (myClass.machine == null)
                    return;
                // This runs on every keystroke, so partial input is applied too: typing 20 sends 2
                // first, then 20. Text that does not parse, such as an empty field, throws. The
                // empty catch drops it, and the previous value stays in force.
                try
                {
                    if (sender == this.myClass.fftAveraging)
                    {
                        this.myClass.nFftAverages = Int32.Parse(s.ToString());
                        this.myClass.machine.SetFftAveraging(this.myClass.nFftAverages);
                    }
                    else if (sender == this.myClass.systemGain)
                    {
                        // The invariant culture means the decimal point is a period whatever the
                        // device locale. The machine gets the typed gain plus
                        // systemGainCorrection: 1.5 typed with a correction of 0.5 sends 2.0,
                        // while sysGain keeps 1.5 for Setup.dat.
                        this.myClass.sysGain = Double.Parse(s.ToString(), CultureInfo.InvariantCulture);
                        this.myClass.machine.SetSystemGain(this.myClass.sysGain + this.myClass.systemGainCorrection);
                        // onReset clears functionBlock as well as the machine, so a gain change
                        // starts the accumulated results over. The machine.Reset after this branch
                        // then runs once more for the same edit.
                        this.myClass.onReset();
                    }
                    // Both fields reach this reset after a successful parse; a parse failure jumps
                    // past it.
                    myClass.machine.Reset();
                }
                catch
                {
                }
            }
            public void onKey(MyEditText sender, String evt)
            {

            }
        }
        /// <summary>
        /// A single listener serves both spinners and tells them apart by the parent AdapterView.
        /// </summary>
        public class Dropdown : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            MyClass myClass;
            public Dropdown(MyClass myClass)
            {
                this.myClass = myClass;
            }
            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                // Selections made while there is no machine are ignored. LoadSetup later forces a
                // real selection change, so each spinner's setting still gets applied once the
                // machine is running.
                if (myClass.machine != null)
                {
                    if ((parent) == myClass.dropdownFs)
                    {
                        // Positions follow the Fast, Slow order of adapterFs in InitViews.
                        switch (position)
                        {
                            case 0: myClass.machine.SetRmsAveraging(RMSDetector.Averaging.Fast); break;
                            case 1: myClass.machine.SetRmsAveraging(RMSDetector.Averaging.Slow); break;
                        }
                    }
                    else if ((parent) == myClass.dropdownDf)
                    {
                        // Positions follow the 1, 2, 5, 10 Hz list of adapterDf. The x axis and
                        // the spectrum view get the same spacing so that the tick labels match the
                        // plotted lines.
                        switch (position)
                        {
                            case 0:
                                myClass.xAxisFft.Setdf(1);
                                myClass.fftSpectrumView.Setdf(1);
                                break;
                            case 1:
                                myClass.xAxisFft.Setdf(2);
                                myClass.fftSpectrumView.Setdf(2);
                                break;
                            case 2:
                                myClass.xAxisFft.Setdf(5);
                                myClass.fftSpectrumView.Setdf(5);
                                break;
                            case 3:
                                myClass.xAxisFft.Setdf(10);
                                myClass.fftSpectrumView.Setdf(10);
                                break;
                        }
                        // The FFT type index runs opposite to the list position: position 0 (1 Hz)
                        // gives 3 and position 3 (10 Hz) gives 0. The type change sits between two
                        // PC calls with a Reset among them, and PC and Reset do nothing while
                        // machine is null.
                        myClass.PC();
                        ResamplingFft.FftType(3 - position);
                        Fft.FftType(3 - position);
                        myClass.Reset();
                        myClass.PC();
                    }
                }
            }
            public void OnNothingSelected(AdapterView parent)
            {
            }
        }
        /// <summary>
        /// MachineGo creates this on the machine thread and GoingDown sets it to null.
        /// KeyboardListener, Dropdown, Reset and PC check it for null because they can run outside
        /// that span.
        /// </summary>
        public Machine machine;
        private DeviceHandler deviceHandler;
        /// <summary>
        /// Taken from the LANCom in MachineGo before the machine starts; Connect polls it for
        /// results.
        /// </summary>
        private Queue<IQueueType> queue;
        /** Saved values */
        private String PREFS_NAME = "MyPrefsFile";
        /// <summary>
        /// Stays at 20 until LoadSetup reads Setup.dat. On the very first start this default is
        /// what gets written to the file.
        /// </summary>
        private int nFftAverages = 20;
        /// <summary>
        /// The gain as the user typed it, without systemGainCorrection; the correction is added
        /// only when the value is handed to the machine.
        /// </summary>
        public double sysGain;
        Thread machineThread, connectThread;
        /// <summary>
        /// The first autospectrum index shown in the FFT view. ScalingHappened sets it from the x
        /// axis and Connect reads it.
        /// </summary>
        int offset;
        public bool started;
        /// <summary>
        /// OnStart sets this true before the machine thread starts, and MachineGo replaces it with
        /// the sound card's answer. OnStart's wait loop ends early when it turns false.
        /// </summary>
        bool deviceAvailable;
        public bool CheckingForiCloud, HasiCloud;
        public string monkeyDocFilename;

        static MyClass instance;
        /* -------------------------- Tablet and Phone - - - - - - - - - - */
        public new void onSelectView(View view)
        {
            // Records which of the four header slots was tapped, then swaps in the selection list
            // so onViewClick can store the chosen name for that slot. A view not listed here
            // leaves position as it was.
            switch (view.Id)
            {
                case Resource.Id.textViewSelect1: position = 0; break;
                case Resource.Id.textViewSelect2: position = 1; break;
                case Resource.Id.textViewSelect3: position = 2; break;
                case Resource.Id.textViewSelect4: position = 3; break;
            }
            layoutViewSelection.Visibility = ViewStates.Visible;
            layoutMain.Visibility = ViewStates.Invisible;
        }
        public new void onViewClick(View view)
        {
            // The tapped text becomes the parameter name for this slot, and MyTimerTask looks it
            // up through PositionData. The text must match one of PositionData's case labels; any
            // other text makes it return short.MinValue for this slot.
            positionViews[position] = ((TextView)view).Text;
            switch (position)
            {
                case 0: textView11.Text = positionViews[position]; break;
                case 1: textView21.Text = positionViews[position]; break;
                case 2: textView31.Text = positionViews[position]; break;
                case 3: textView41.Text = positionViews[position]; break;
            }
            layoutViewSelection.Visibility = ViewStates.Invisible;
            layoutMain.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Closes the list without changing positionViews or position.
        /// </summary>
        public new void OnCancelBB()
        {
            layoutViewSelection.Visibility = ViewStates.Invisible;
            layoutMain.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Must run before OnStart and LoadSetup, which use the fields set here without checking
        /// them for null.
        /// </summary>
        public void InitViews(MainActivity activity)
        {
            this.activity = activity;
            textView11 = activity.FindViewById<TextView>(Resource.Id.textViewSelect1);
            textView12 = activity.FindViewById<TextView>(Resource.Id.textView12);
            textView21 = activity.FindViewById<TextView>(Resource.Id.textViewSelect2);
            textView22 = activity.FindViewById<TextView>(Resource.Id.textView22);
            textView31 = activity.FindViewById<TextView>(Resource.Id.textViewSelect3);
            textView32 = activity.FindViewById<TextView>(Resource.Id.textView32);
            textView41 = activity.FindViewById<TextView>(Resource.Id.textViewSelect4);
            textView42 = activity.FindViewById<TextView>(Resource.Id.textView42);
            textViewFreq = activity.FindViewById<TextView>(Resource.Id.textViewFreq);
            textViewLevel = activity.FindViewById<TextView>(Resource.Id.textViewLevel);
            textViewDevicesHead = activity.FindViewById<TextView>(Resource.Id.textViewDevicesHead);
            textViewSwap = activity.FindViewById<TextView>(Resource.Id.textViewSwap);
            textViewStore = activity.FindViewById<TextView>(Resource.Id.textViewStore);
            overload = activity.FindViewById<Button>(Resource.Id.overload);
            latchedOvl = activity.FindViewById<Button>(Resource.Id.latchedOvl);
            buttonSwap = activity.FindViewById<TextView>(Resource.Id.buttonSwap);
            buttonStore = activity.FindViewById<TextView>(Resource.Id.buttonStore);
            buttonExit = activity.FindViewById<TextView>(Resource.Id.buttonExit);
            buttonList[0] = activity.FindViewById<TextView>(Resource.Id.button12);
            buttonList[1] = activity.FindViewById<TextView>(Resource.Id.button22);
            buttonList[2] = activity.FindViewById<TextView>(Resource.Id.button32);
            buttonList[3] = activity.FindViewById<TextView>(Resource.Id.button42);
            buttonList[4] = activity.FindViewById<TextView>(Resource.Id.buttonReset);
            buttonList[5] = activity.FindViewById<TextView>(Resource.Id.buttonCancel);
            buttonList[6] = activity.FindViewById<TextView>(Resource.Id.buttonRefresh);
            buttonList[7] = activity.FindViewById<TextView>(Resource.Id.buttonHelp);
            buttonList[8] = activity.FindViewById<TextView>(Resource.Id.buttonSetup);
            buttonList[9] = activity.FindViewById<TextView>(Resource.Id.buttonLevel);
            buttonList[10] = activity.FindViewById<TextView>(Resource.Id.buttonFrequency);
            buttonList[11] = activity.FindViewById<TextView>(Resource.Id.button1);
            buttonList[12] = activity.FindViewById<TextView>(Resource.Id.button1f);
            buttonList[13] = activity.FindViewById<TextView>(Resource.Id.button1s);
            buttonList[14] = activity.FindViewById<TextView>(Resource.Id.button1b);
            buttonList[15] = activity.FindViewById<TextView>(Resource.Id.button1sl);
            buttonList[16] = activity.FindViewById<TextView>(Resource.Id.button1i);
            buttonPC = activity.FindViewById<TextView>(Resource.Id.buttonPC);
            textViewTitle1 = activity.FindViewById<TextView>(Resource.Id.textViewTitle1);
            textViewTitle2 = activity.FindViewById<TextView>(Resource.Id.textViewTitle2);
            layoutMain = activity.FindViewById<RelativeLayout>(Resource.Id.layoutMain);
            layoutDevices = activity.FindViewById<RelativeLayout>(Resource.Id.layoutDevices);
            helpView = activity.FindViewById<ScrollView>(Resource.Id.helpview);
            listViewDevices = activity.FindViewById<ListView>(Resource.Id.listViewDevices);
            textViewDf = activity.FindViewById<TextView>(Resource.Id.textViewDf);
            dropdownDf = activity.FindViewById<Spinner>(Resource.Id.dropdownDf);
            dropdownFs = activity.FindViewById<Spinner>(Resource.Id.dropdownFs);
            layoutViewSelection = activity.FindViewById<RelativeLayout>(Resource.Id.layoutViewSelection);
            layoutExitYesNo = activity.FindViewById<RelativeLayout>(Resource.Id.layoutExitYesNo);
            textViewElapsedTime = activity.FindViewById<TextView>(Resource.Id.textViewElapsedTime);
            //---init views specific to either phone or tablet---
            layoutViewSelection.Visibility = ViewStates.Invisible;
            //---init views specific to either tablet or phone---
            yAxis1 = activity.FindViewById<Yaxis>(Resource.Id.yAxis1);
            yAxis3 = activity.FindViewById<Yaxis>(Resource.Id.yAxis3);
            yAxisFft = activity.FindViewById<Yaxis>(Resource.Id.yAxisFft);
            xAxis1 = activity.FindViewById<Xaxis>(Resource.Id.xAxis1);
            xAxis3 = activity.FindViewById<Xaxis>(Resource.Id.xAxis3);
            xAxisFft = activity.FindViewById<Xaxis>(Resource.Id.xAxisFft);
            spectrumView1 = activity.FindViewById<SpectrumView>(Resource.Id.spectrumView1);
            spectrumView3 = activity.FindViewById<SpectrumView>(Resource.Id.spectrumView3);
            fftSpectrumView = activity.FindViewById<SpectrumView>(Resource.Id.spectrumViewFft);
            textViewFft = activity.FindViewById<TextView>(Resource.Id.textViewFft);
            fftAveraging = activity.FindViewById<MyEditText>(Resource.Id.fftAveraging);
            textViewGain = activity.FindViewById<TextView>(Resource.Id.textViewGain);
            systemGain = activity.FindViewById<MyEditText>(Resource.Id.systemGain);
            // The FFT controls and the octave views start hidden, leaving the third-octave views
            // and the speed spinner shown. This matches selection starting at ThirdOctave in the
            // constructor.
            textViewFft.Visibility = ViewStates.Invisible;
            fftAveraging.Visibility = ViewStates.Invisible;
            textViewDf.Visibility = ViewStates.Invisible;
            dropdownDf.Visibility = ViewStates.Invisible;
            yAxis1.Visibility = ViewStates.Invisible;
            yAxisFft.Visibility = ViewStates.Invisible;
            yAxis1.Init(2000, 8000);
            yAxis3.Init(2000, 8000);
            yAxisFft.Init(1000, 8000);
            xAxis1.Visibility = ViewStates.Invisible;
            xAxisFft.Visibility = ViewStates.Invisible;
            xAxis1.Init(Xaxis.XaxisType.Cpb, 0,0,0); ;
            xAxis3.Init(Xaxis.XaxisType.Cpb, 0, 0, 0);
            xAxisFft.Init(Xaxis.XaxisType.Lin, 0, 4000, 10);
            spectrumView1.Visibility = ViewStates.Invisible;
            fftSpectrumView.Visibility = ViewStates.Invisible;
            // Each spectrum view reads straight from the shared Outputs arrays. The FFT view has
            // no RMS array, only the 401-line window that Connect fills, so nFftSpectralLines must
            // match that window.
            spectrumView1.Connect(this, Outputs.rmsSpectrum1, Outputs.leqSpectrum1, nSpectralLines1, 2000, 8000);
            spectrumView3.Connect(this, Outputs.rmsSpectrum3, Outputs.leqSpectrum3, nSpectralLines3, 2000, 8000);
            fftSpectrumView.Connect(this, null, Outputs.fftSpectrum, nFftSpectralLines, 1000, 8000);
            // Each y axis reports scaling changes to its spectrum view. xAxisFft also reports to
            // this object, so ScalingHappened can move offset for Connect.
            yAxis1.addListener(spectrumView1);
            yAxis3.addListener(spectrumView3);
            yAxisFft.addListener(fftSpectrumView);
            xAxisFft.addListener(this);
            xAxisFft.addListener(fftSpectrumView);
            overload.SetBackgroundColor(Color.Transparent);
            latchedOvl.SetBackgroundColor(Color.Transparent);
            // Each listener is told its own field so that OnTextChanged can branch on sender.
            KeyboardListener keyListener = new KeyboardListener(this, fftAveraging);
            KeyboardListener keyListener2 = new KeyboardListener(this, systemGain);
            fftAveraging.AddTextChangedListener(keyListener);
            systemGain.AddTextChangedListener(keyListener2);
            // Store parses the number out of the selected item's text, so these labels must stay a
            // number followed by Hz.
            string[] dropdownItems = new string[] { "1 Hz", "2 Hz", "5 Hz", "10 Hz" };
            ArrayAdapter<string> adapterDf = new ArrayAdapter<string>(activity, Resource.Layout.simple_list_item_minimal_text1, dropdownItems);
            dropdownDf.Adapter = adapterDf;
            // Store compares the selected text with Slow to choose the S or F tag in the report,
            // so this label feeds the file.
            dropdownItems = new string[] { "Fast", "Slow" };
            ArrayAdapter<string> adapterFs = new ArrayAdapter<string>(activity, Resource.Layout.simple_list_item_minimal_text1, dropdownItems);
            dropdownFs.Adapter = adapterFs;
            Dropdown listener = new Dropdown(this);
            dropdownFs.OnItemSelectedListener = listener;
            dropdownDf.OnItemSelectedListener = listener;
            // Both are zeroed here and replaced by LoadSetup from the spinners or from Setup.dat.
            Fs = 0;
            Df = 0;
            //--Init the device list used for selecting which recording device to use
            deviceHandler = new DeviceHandler(activity, listViewDevices, this);
            // Removing the handler before adding it keeps a single subscription even if InitViews
            // runs more than once.
            listViewDevices.ItemClick -= deviceHandler.DevicesClickHandler;
            listViewDevices.ItemClick += deviceHandler.DevicesClickHandler;
            // Default names for the four slots. LoadSetup overwrites them from Setup.dat, and on
            // the first run they are the values written there.
            positionViews[0] = "LAS";
            positionViews[1] = "LAeq";
            positionViews[2] = "LASmax";
            positionViews[3] = "LCpk";
            labelFolder = activity.FindViewById<TextView>(Resource.Id.labelFolder);

            // Store writes into documentFile, so the store button is shown only once a folder has
            // been chosen; otherwise the folder label appears in its place.
            if (MyBaseClass.documentFile == null)
            { 
                    labelFolder.Visibility = ViewStates.Visible;
                buttonStore.Visibility = ViewStates.Invisible;
            }

            else
            {
                labelFolder.Visibility = ViewStates.Invisible;
                buttonStore.Visibility = ViewStates.Visible;
            }
        }
        // - - From MainActivity
        public void onNewFolder()
        {
            // Opens the system folder picker. The choice comes back through the activity's result
            // callback with openTreeCode as the request code.
            Intent intent = new Intent(Intent.ActionOpenDocumentTree);
            activity.StartActivityForResult(intent, openTreeCode);

        }
        /** ------------------ Functions dealing with the Machine class - - -*/
        void MachineGo()
        {
            // 48000 Hz with 200 ms buffers gives 48000 * 200 / 1000 = 9600 samples per buffer.
            int sampleRate = 48000;
            int bufferLengthMilliSeconds = 200;
            int nSampleBuffer = sampleRate * bufferLengthMilliSeconds / 1000;
            ILANCom lanCom = new LANCom();
            queue = lanCom.GetQueue();
            ISoundCard soundCard = new SoundCardAAudio(sampleRate, nSampleBuffer);
            deviceId = deviceHandler.DeviceId;
            // If the sound card rejects the device, machine stays null and this thread ends.
            // OnStart then sees deviceAvailable false and reports the start as failed.
            deviceAvailable = soundCard.SetDeviceId(deviceId);
            if (!deviceAvailable)
                return;
            //---start machine, this function returns after Machine is shut down
            machine = new Machine(lanCom, soundCard, sampleRate, 
                                  bufferLengthMilliSeconds, nSampleBuffer, 
                                  nFftAverages, sysGain + systemGainCorrection);
            machine.run();
        }
        /// <summary>
        /// Runs on timerTaskThread until running is cleared. Every 200 ms pass posts a spectrum
        /// redraw. Every fifth pass, about once a second, it also posts the latched overload state,
        /// the four slot values, the cursor readout and the elapsed time.
        /// </summary>
        void MyTimerTask()
        {
            int countOverloadDisplayTime = 0;
            int timerCounter = 0;
            while (running)
            {
                // Holding the monitor keeps Connect from writing a new result while this pass
                // reads the flags and queues its updates.
                Monitor.Enter(monitor);
                handler.Post(() => spectrumrun());
                // countOverloadDisplayTime counts only the passes that find Outputs.overload set.
                // After 15 such passes, about 3 s at 200 ms, the flag and the indicator are
                // cleared and counting starts again from 0.
                if (Outputs.overload)
                {
                    handler.Post(() => ovlrun(overload, Outputs.overload));
                    countOverloadDisplayTime++;
                }
                if (countOverloadDisplayTime == 15)
                {
                    Outputs.overload = false;
                    handler.Post(() => ovlrun(overload, false));
                    countOverloadDisplayTime = 0;
                }
                if (timerCounter == 0)
                {
                    handler.Post(() => ovlrun(latchedOvl, Outputs.latchedOvl));
                    handler.Post(() => bbrun(textView12, DataToString(PositionData(positionViews[0]))));
                    handler.Post(() => bbrun(textView22, DataToString(PositionData(positionViews[1]))));
                    handler.Post(() => bbrun(textView32, DataToString(PositionData(positionViews[2]))));
                    handler.Post(() => bbrun(textView42, DataToString(PositionData(positionViews[3]))));
                    handler.Post(() => bbrun(textViewFreq, cursorFrequency));
                    handler.Post(() => bbrun(textViewLevel, DataToString(cursorLeqValue)));
                    handler.Post(() => textViewElapsedTime.Text = "Elapsed time: " + Outputs.elapsedTime);
                }
                timerCounter++;
                // The modulo keeps timerCounter cycling from 0 to 4, so passes 0, 5, 10 and so on
                // refresh the text.
                timerCounter %= 5;
                Monitor.Exit(monitor);
                Thread.Sleep(200);
            }
        }
        /* - - - - - - - - - - - - - - - - - - - - - - - - - -*/
        public void Startup()
        {
            // Fills the device list so a recording device can be picked before OnStart asks
            // deviceHandler for its id.
            deviceHandler.UpdateList();
        }
        void CheckIphone()
        {
        }

        /*----Setup specific functions-------------*/
        public void TextView11SetText(String text)
        {
            textView11.Text = text;
        }
        public void TextView31SetText(String setting)
        {
            textView31.Text = setting;
        }
        /// <summary>
        /// Toggles help. Hiding help brings back the device layout, the list and its heading;
        /// showing help leaves the list and heading hidden.
        /// </summary>
        public void ShowHelp()
        {
            listViewDevices.Visibility = ViewStates.Invisible;
            textViewDevicesHead.Visibility = ViewStates.Invisible;
            if (helpView.Visibility == ViewStates.Visible)
            {
                layoutDevices.Visibility = ViewStates.Visible;
                listViewDevices.Visibility = ViewStates.Visible;
                textViewDevicesHead.Visibility = ViewStates.Visible;
                helpView.Visibility = ViewStates.Invisible;
            }
            else
                helpView.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Rescans the devices and shows the list again, for example after a device has been
        /// plugged in.
        /// </summary>
        public void onRefresh()
        {
            deviceHandler.UpdateList();
            layoutDevices.Visibility = ViewStates.Visible;
            listViewDevices.Visibility = ViewStates.Visible;
            textViewDevicesHead.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Asks for confirmation; OnExitYes or OnExitNo then hides the question and restores a
        /// layout.
        /// </summary>
        public void onExit()
        {
            layoutExitYesNo.Visibility = ViewStates.Visible;
            layoutMain.Visibility = ViewStates.Invisible;
        }
        /// <summary>
        /// The button reads PAUSE because OnStart has just set functionBlock running, and onPC
        /// flips from that state.
        /// </summary>
        protected void ShowMainView()
        {
            helpView.Visibility = ViewStates.Invisible;
            layoutDevices.Visibility = ViewStates.Invisible;
            layoutMain.Visibility = ViewStates.Visible;
            layoutViewSelection.Visibility = ViewStates.Invisible;
            buttonPC.Text = "PAUSE";
        }
        /// <summary>
        /// Shows the device list again for a new start while Shutdown stops the threads in the
        /// background.
        /// </summary>
        public void OnExitYes()
        {
            layoutExitYesNo.Visibility = ViewStates.Invisible;
            layoutDevices.Visibility = ViewStates.Visible;
            Shutdown();
        }
        public void OnExitNo()
        {
            layoutExitYesNo.Visibility = ViewStates.Invisible;
            layoutMain.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Flips functionBlock's running state and labels the button with the action it now offers,
        /// so PAUSE while running and CONT. while paused. It then passes the change on through PC.
        /// </summary>
        public void onPC()
        {
            functionBlock.setRunning(!functionBlock.getRunning());
            if (functionBlock.getRunning())
                this.buttonPC.Text = "PAUSE";
            else
                this.buttonPC.Text = "CONT.";
            PC();
        }
        /// <summary>
        /// selection holds the view to show on this press. Each case shows that view and stores the
        /// next one, cycling third octave, octave, FFT and back. The FFT controls are visible only
        /// in the FFT view, and the speed spinner only in the two octave views.
        /// </summary>
        public void onSwap()
        {
            switch (selection)
            {
                case (Selection.ThirdOctave):
                    // open screens already existing
                    yAxis3.Visibility = ViewStates.Visible;
                    yAxis1.Visibility = ViewStates.Invisible;
                    yAxisFft.Visibility = ViewStates.Invisible;
                    xAxis3.Visibility = ViewStates.Visible;
                    xAxis1.Visibility = ViewStates.Invisible;
                    xAxisFft.Visibility = ViewStates.Invisible;
                    spectrumView3.Visibility = ViewStates.Visible;
                    spectrumView1.Visibility = ViewStates.Invisible;
                    fftSpectrumView.Visibility = ViewStates.Invisible;
                    textViewFft.Visibility = ViewStates.Invisible;
                    fftAveraging.Visibility = ViewStates.Invisible;
                    textViewDf.Visibility = ViewStates.Invisible;
                    dropdownDf.Visibility = ViewStates.Invisible;
                    dropdownFs.Visibility = ViewStates.Visible;
                    // only symbols changed
                    textViewSwap.Text = "CPB3";
                    selection = Selection.Octave;
                    break;
                case (Selection.Octave):
                    yAxis3.Visibility = ViewStates.Invisible;
                    yAxis1.Visibility = ViewStates.Visible;
                    yAxisFft.Visibility = ViewStates.Invisible;
                    xAxis3.Visibility = ViewStates.Invisible;
                    xAxis1.Visibility = ViewStates.Visible;
                    xAxisFft.Visibility = ViewStates.Invisible;
                    spectrumView3.Visibility = ViewStates.Invisible;
                    spectrumView1.Visibility = ViewStates.Visible;
                    fftSpectrumView.Visibility = ViewStates.Invisible;
                    textViewFft.Visibility = ViewStates.Invisible;
                    fftAveraging.Visibility = ViewStates.Invisible;
                    textViewDf.Visibility = ViewStates.Invisible;
                    dropdownDf.Visibility = ViewStates.Invisible;
                    dropdownFs.Visibility = ViewStates.Visible;
                    textViewSwap.Text = "CPB1";
                    selection = Selection.Fft;
                    break;
                case (Selection.Fft):
                    yAxis3.Visibility = ViewStates.Invisible;
                    yAxis1.Visibility = ViewStates.Invisible;
                    yAxisFft.Visibility = ViewStates.Visible;
                    xAxis3.Visibility = ViewStates.Invisible;
                    xAxis1.Visibility = ViewStates.Invisible;
                    xAxisFft.Visibility = ViewStates.Visible;
                    spectrumView3.Visibility = ViewStates.Invisible;
                    spectrumView1.Visibility = ViewStates.Invisible;
                    fftSpectrumView.Visibility = ViewStates.Visible;
                    textViewFft.Visibility = ViewStates.Visible;
                    fftAveraging.Visibility = ViewStates.Visible;
                    textViewDf.Visibility = ViewStates.Visible;
                    dropdownDf.Visibility = ViewStates.Visible;
                    dropdownFs.Visibility = ViewStates.Invisible;
                    textViewSwap.Text = "FFT";
                    selection = Selection.ThirdOctave;
                    break;
            }
        }
        /// <summary>
        /// xAxisFft calls this; the offset is kept as a truncated int. Connect copies
        /// qt.autospectrum[offset] through [offset + 400] into the 401-line FFT view.
        /// </summary>
        public void ScalingHappened(Object sender, float offset, float range)
        {
            this.offset = (int)offset;
        }
        /// <summary>
        /// Restores settings from Setup.dat in the user profile folder. On the first run, tracked
        /// by my_first_time in shared preferences, it first writes the current defaults to that
        /// file. The read block runs on every call, so the first run reads back what it has just
        /// written. OnStart calls this after the machine is running, so the values set into fields
        /// and spinners reach the machine through the listeners.
        /// </summary>
        public void LoadSetup()
        {
            ISharedPreferences settings = activity.GetSharedPreferences(PREFS_NAME, 0);
            // Read from the spinners before the first-run write, so their current positions are
            // the saved defaults.
            Fs = dropdownFs.SelectedItemPosition;
            Df = dropdownDf.SelectedItemPosition;
            string setupFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Setup.dat";
            FileStream setupFileStream = null;
            // first start check
            if (settings.GetBoolean("my_first_time", true))
            {
                try
                {
                    Log.Verbose("Cegis", "first try read setup\n");
                    // FileMode.Create truncates any existing file. The order must match the read
                    // below and SaveSetup: an int average count, a double gain, three lowLevel and
                    // range pairs read back as singles, four ASCII names each ending in a newline,
                    // then the two spinner positions as ints.
                    setupFileStream = new FileStream(setupFileName, FileMode.Create, FileAccess.Write);
                    BinaryWriter binWriter = new BinaryWriter(setupFileStream);
                    binWriter.Write(nFftAverages);
                    binWriter.Write(sysGain);
                    Log.Verbose("Cegis", "stream pos before singles write" + setupFileStream.Position.ToString());
                    binWriter.Write(yAxis3.lowLevel);
                    binWriter.Write(yAxis3.range);
                    binWriter.Write(yAxis1.lowLevel);
                    binWriter.Write(yAxis1.range);
                    binWriter.Write(yAxisFft.lowLevel);
                    binWriter.Write(yAxisFft.range);
                    Log.Verbose("Cegis", "stream pos before string write" + setupFileStream.Position.ToString());
                    for (int i = 0; i < 4; i++)
                    {
                        byte[] text = Encoding.ASCII.GetBytes(positionViews[i]);
                        binWriter.Write(text);
                        // BinaryWriter writes this char as the single byte 0x0A under its default
                        // UTF-8 encoding, and the reader below stops each name at that byte.
                        binWriter.Write('\n');
                    }
                    binWriter.Write(Fs);
                    binWriter.Write(Df);
                }
                catch (Exception e)
                {
                    Log.Verbose("Cegis", e.Message);
                }
                finally
                {
                    Log.Verbose("Cegis", "StremaLength Total write " + setupFileStream?.Length.ToString());
                    if (setupFileStream != null)
                        setupFileStream.Close();
                    Log.Verbose("Cegis", "Setupfile created and initialized");
                }
                // The flag is cleared whether or not the write above succeeded.
                settings.Edit().PutBoolean("my_first_time", false).Commit(); 
            }
            // not first start
            {
                // This block has no condition and runs on every call, right after the first-run
                // write when there is one.
                try
                {
                    Log.Verbose("Cegis", "Setupfile: Setup.dat exists");
                    Log.Verbose("Cegis", "Read Setup setup\n");
                    setupFileStream = new FileStream(setupFileName, FileMode.Open, FileAccess.Read);
                    BinaryReader binReader = new BinaryReader(setupFileStream);
                    Log.Verbose("Cegis", "StremaLength before read " + setupFileStream.Length.ToString());
                    nFftAverages = binReader.ReadInt32();
                    sysGain = binReader.ReadDouble();
                    // Setting Text fires the KeyboardListener, which parses the value again and
                    // sends it to the machine.
                    fftAveraging.Text = nFftAverages.ToString();
                    systemGain.Text = sysGain.ToString(CultureInfo.InvariantCulture);
                    Log.Verbose("Cegis", "stream pos before singles " + setupFileStream.Position.ToString());
                    // Each axis gets highLevel = lowLevel + range and nTics = round(range / 10 +
                    // 1). For example, lowLevel 20 and range 60 give highLevel 80 and 7 ticks.
                    Single lowLevel = binReader.ReadSingle();
                    Single range = binReader.ReadSingle();
                    Single highLevel = lowLevel + range;
                    int nTics = (int)System.Math.Round(range / 10.0f + 1.0f);
                    yAxis3.highLevel = highLevel;
                    yAxis3.nTics = nTics;
                    yAxis3.Invalidate();
                    // The cast applies before the multiplication, so lowLevel 20.7 becomes 20 and
                    // then 2000.
                    spectrumView3.ScalingHappened(this, (int)lowLevel * 100, (int)range * 100);
                    lowLevel = binReader.ReadSingle();
                    range = binReader.ReadSingle();
                    highLevel = lowLevel + range;
                    nTics = (int)System.Math.Round(range / 10.0f + 1.0f);
                    yAxis1.highLevel = highLevel;
                    yAxis1.nTics = nTics;
                    yAxis1.Invalidate();
                    spectrumView1.ScalingHappened(this, (int)lowLevel * 100, (int)range * 100);
                    lowLevel = binReader.ReadSingle();
                    range = binReader.ReadSingle();
                    highLevel = lowLevel + range;
                    nTics = (int)System.Math.Round(range / 10.0f + 1.0f);
                    yAxisFft.highLevel = highLevel;
                    yAxisFft.nTics = nTics;
                    yAxisFft.Invalidate();
                    fftSpectrumView.ScalingHappened(this, (int)lowLevel * 100, (int)range * 100);
                    Log.Verbose("Cegis", "stream pos before strings " + setupFileStream.Position.ToString());
                    for (int i = 0; i < 4; i++)
                    {
                        // Bytes are gathered up to the newline marker. If the marker is missing,
                        // ReadByte throws at the end of the stream and the catch logs it; the
                        // remaining names, Fs and Df then keep their earlier values.
                        List<byte> listByte = new List<byte>();
                        byte tempB = binReader.ReadByte();
                        while (tempB != (byte)'\n')
                        {
                            listByte.Add(tempB);
                            tempB = binReader.ReadByte();
                        }
                        // The names were written as ASCII, so plain ASCII names decode unchanged
                        // here.
                        positionViews[i] = Encoding.Default.GetString(listByte.ToArray());
                    }
                    textView11.Text = positionViews[0];
                    textView21.Text = positionViews[1];
                    textView31.Text = positionViews[2];
                    textView41.Text = positionViews[3];
                    Log.Verbose("Cegis", "stream pos after string " + setupFileStream.Position.ToString());
                    Log.Verbose("Cegis", "FS");
                    Fs = binReader.ReadInt32();
                    Log.Verbose("Cegis", "DF");
                    Df = binReader.ReadInt32();
                }
                catch (Exception e)
                {
                    Log.Verbose("Cegis", e.Message);
                    Log.Verbose("Cegis", e.StackTrace);
                }
                finally
                {
                    Log.Verbose("Cegis", "StremaLength Total read " + setupFileStream?.Position.ToString());
                    if (setupFileStream != null)
                        setupFileStream.Close();
                    Log.Verbose("Cegis", "Setup loaded");
                }
            }
            // always needed to refresh displays
            if (dropdownFs.SelectedItemPosition == Fs)
                dropdownFs.SetSelection(1 - Fs, true);
            // A spinner reports a selection only when it changes. When one already sits at the
            // stored position, it is first moved away, to 1 - Fs or 3 - Df, which differ from Fs
            // and Df for any integer. That forces the final SetSelection to reach Dropdown and
            // apply the setting.
            dropdownFs.SetSelection(Fs, true);
            if (dropdownDf.SelectedItemPosition == Df)
                dropdownDf.SetSelection(3 - Df, true);
            dropdownDf.SetSelection(Df, true);
        }
        /// <summary>
        /// Called from Shutdown. Writes Setup.dat in the layout LoadSetup reads. If a write fails,
        /// the failure is logged and the file keeps whatever Create had already truncated or partly
        /// written.
        /// </summary>
        public void SaveSetup()
        {
            // make sure dropdown changes are valid!
            Fs = dropdownFs.SelectedItemPosition;
            Df = dropdownDf.SelectedItemPosition;
            // All data except dataview instances -----
            // stored in a text file
            string setupFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Setup.dat";
            FileStream setupFileStream = null;
            try
            {
                Log.Verbose("Cegis", "SaveSetup setup\n");
                setupFileStream = new FileStream(setupFileName, FileMode.Create, FileAccess.Write);
                BinaryWriter binWriter = new BinaryWriter(setupFileStream);
                binWriter.Write(nFftAverages);
                binWriter.Write(sysGain);
                Log.Verbose("Cegis", "stream pos before singles write" + setupFileStream.Position.ToString());
                binWriter.Write(yAxis3.lowLevel);
                binWriter.Write(yAxis3.range);
                binWriter.Write(yAxis1.lowLevel);
                binWriter.Write(yAxis1.range);
                binWriter.Write(yAxisFft.lowLevel);
                binWriter.Write(yAxisFft.range);
                Log.Verbose("Cegis", "stream pos before string write" + setupFileStream.Position.ToString());
                for (int i = 0; i < 4; i++)
                {
                    byte[] text = Encoding.ASCII.GetBytes(positionViews[i]);
                    binWriter.Write(text);
                    binWriter.Write('\n');
                }
                Log.Verbose("Cegis", "stream pos after string write" + setupFileStream.Position.ToString());
                binWriter.Write(Fs);
                binWriter.Write(Df);
            }
            catch (Exception e)
            {
                Log.Verbose("Cegis", "Could not save setup");
                Log.Verbose("Cegis", e.Message);
            }
            finally
            {
                Log.Verbose("Cegis", "StremaLength total write " + setupFileStream?.Length.ToString());
                if (setupFileStream != null)
                    setupFileStream.Close();
                Log.Verbose("Cegis", "Setup saved");
            }
        }
        /// <summary>
        /// Runs on its own thread, started by OnStore. It finds the highest N among files named
        /// Measurement followed by N and .txt, writes the next number, and then posts the reset of
        /// the storing state whether or not the write succeeded.
        /// </summary>
        protected void Store()
        {
            string[] bandStrings = new string[]
            { "31.5 Hz", "63 Hz",  "125 Hz",  "250 Hz",  "500 Hz",  "1000 Hz",  "2000 Hz",  "4000 Hz",  "8000 Hz" };
            string[] thirdStrings = new string[]
            { "25 Hz", "31.5 Hz", "40 Hz",  "50 Hz",  "63 Hz", "80 Hz", "100 Hz", "125 Hz", "160 Hz", "200 Hz", "250 Hz", "315 Hz", "400 Hz", "500 Hz", "630 Hz", "800 Hz", "1000 Hz", "1250 Hz", "1600 Hz", "2000 Hz", "2500 Hz", "3150 Hz", "4000 Hz", "5000 Hz", "6300 Hz", "8000 Hz", "10000 Hz" };
            Thread.Sleep(1000);  // give app time to rewrite bar displays and canvases
            DocumentFile[] lstDocument = MyBaseClass.documentFile.ListFiles();
            string monkeyFilename = "Measurement";
            int nMeasurement = 0;
            if ((lstDocument != null) && (lstDocument.Length != 0))
            {
                foreach (DocumentFile docFile in lstDocument)
                {
                    if (docFile.Exists())  // a check in case of hardware problems
                    {
                        string name = docFile.Name;
                        int idx = name.IndexOf(".txt");
                        if (idx != -1)
                        {
                            if (name.StartsWith(monkeyFilename))
                            {
                                // A name with no plain number after the base name counts as 0.
                                Int32.TryParse(name.Substring(monkeyFilename.Length, idx - monkeyFilename.Length), out int val);
                                if (val > nMeasurement) nMeasurement = val;
                            }
                        }
                    }
                }
            }
            // With Measurement3.txt and Measurement12.txt present this gives Measurement13.txt; an
            // empty folder gives Measurement1.txt.
            monkeyFilename += (nMeasurement + 1) + ".txt";
            StreamWriter writer = null;
            // Only the item text Slow maps to S; anything else, Fast included, gives F.
            string speed = (dropdownFs.SelectedItem).ToString() == "Slow" ? "S" : "F";
            // The text 5 Hz becomes 5 followed by a space, which Int32.Parse accepts because
            // trailing white space is allowed by default.
            int df = Int32.Parse((dropdownDf.SelectedItem).ToString().Replace("Hz", ""));
            // Rows run from 0 Hz to 4000 Hz in steps of df. df 5 gives 4000 / 5 + 1 = 801 rows,
            // and df 1 gives 4001, the full length of fftSpectrumAll.
            int nData = 4000 / df + 1;
            try
            {
                // A document-tree file has a content Uri rather than a plain path, so the output
                // stream comes from the ContentResolver.
                Android.Net.Uri uri = MyBaseClass.documentFile.CreateFile("text/.txt", monkeyFilename).Uri;
                writer = new StreamWriter(activity.ContentResolver.OpenOutputStream(uri));
                string[] names = {"LZF", "LZS", "LZFmax", "LZSmax", "LAF", "LAS", "LAFmax", "LASmax", "LZeq", "LAeq", "LZF1", "LZF50", "LZF99", "LAF1", "LAF50", "LAF99", "LCpk" };
                writer.WriteLine("Broad band parameters");
                writer.WriteLine("{0,-10}{1,10}", names[0], ToDB(Outputs.rmsFZ));
                writer.WriteLine("{0,-10}{1,10}", names[1], ToDB(Outputs.rmsSZ));
                writer.WriteLine("{0,-10}{1,10}", names[2], ToDB(Outputs.maxFZ));
                writer.WriteLine("{0,-10}{1,10}", names[3], ToDB(Outputs.maxSZ));
                writer.WriteLine("{0,-10}{1,10}", names[4], ToDB(Outputs.rmsFA));
                writer.WriteLine("{0,-10}{1,10}", names[5], ToDB(Outputs.rmsSA));
                writer.WriteLine("{0,-10}{1,10}", names[6], ToDB(Outputs.maxFA));
                writer.WriteLine("{0,-10}{1,10}", names[7], ToDB(Outputs.maxSA));
                writer.WriteLine("{0,-10}{1,10}", names[8], ToDB(Outputs.leqZ));
                writer.WriteLine("{0,-10}{1,10}", names[9], ToDB(Outputs.leqA));
                writer.WriteLine("{0,-10}{1,10}", names[10], ToDB(Outputs.ln1Z));
                writer.WriteLine("{0,-10}{1,10}", names[11], ToDB(Outputs.ln50Z));
                writer.WriteLine("{0,-10}{1,10}", names[12], ToDB(Outputs.ln99Z));
                writer.WriteLine("{0,-10}{1,10}", names[13], ToDB(Outputs.ln1A));
                writer.WriteLine("{0,-10}{1,10}", names[14], ToDB(Outputs.ln50A));
                writer.WriteLine("{0,-10}{1,10}", names[15], ToDB(Outputs.ln99A));
                writer.WriteLine("{0,-10}{1,10}", names[16], ToDB(Outputs.peak));
                // A bool ignores the s format, so this writes True or False.
                writer.WriteLine("Latched overload {0:s}", Outputs.latchedOvl);
                writer.WriteLine();
                writer.WriteLine("LZ" + speed + " 1/1 octave spectrum");
                // The octave loops run over leqSpectrum1.Length, 9 entries, matching bandStrings.
                // The third-octave loops run over 27 entries, matching thirdStrings.
                for (int k = 0; k < Outputs.leqSpectrum1.Length; k++)
                {
                    writer.Write("{0,7}", bandStrings[k]);
                    writer.Write("{0,13}", ToDB(Outputs.rmsSpectrum1[k]));
                    writer.WriteLine();
                }
                writer.WriteLine();
                writer.WriteLine("LZeq 1/1 octave spectrum");
                {
                    for (int k = 0; k < Outputs.leqSpectrum1.Length; k++)
                    {
                        writer.Write("{0,7}", bandStrings[k]);
                        writer.Write("{0,13}", ToDB(Outputs.leqSpectrum1[k]));
                        writer.WriteLine();
                    }
                }
                writer.WriteLine();
                writer.WriteLine("LZ" + speed + " 1/3 octave spectrum");
                for (int k = 0; k < Outputs.leqSpectrum3.Length; k++)
                {
                    writer.Write("{0,8}", thirdStrings[k]);
                    writer.Write("{0,12}", ToDB(Outputs.rmsSpectrum3[k]));
                    writer.WriteLine();
                }
                writer.WriteLine();
                writer.WriteLine("LZeq 1/3 octave spectrum");
                for (int k = 0; k < Outputs.leqSpectrum3.Length; k++)
                {
                    writer.Write("{0,8}", thirdStrings[k]);
                    writer.Write("{0,12}", ToDB(Outputs.leqSpectrum3[k]));
                    writer.WriteLine();
                }
                writer.WriteLine();
                writer.WriteLine("FFT autospectrum, dF = {0}", df);
                for (int k = 0; k < nData; k++)
                    writer.WriteLine("{0,8} {1,20}", k * df, ToDB(Outputs.fftSpectrumAll[k]));
                writer.WriteLine();
                writer.Flush();
            }
            catch (Exception e)
            {
                Log.Verbose("Cegis", e.Message);
            }
            finally
            {
                writer?.Close();
            }
            // The view update and the storing flag are posted back to the handler instead of being
            // set from this worker thread.
            handler.Post(() =>
            {
                textViewStore.Text = "";
                storing = false;
            });
        }
        /// <summary>
        /// Values arrive in hundredths of a dB, so 6543 becomes 65.43 dB. Anything below -310 /
        /// 0.01 = -31000, for example -32768, prints as dashes.
        /// </summary>
        private String ToDB(double dB100)  // must be double for division and come as dB100
        {
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            string text;
            if (dB100 < -310 / 0.01)
                text = "- - -   ";
            else
                text = String.Format(cultureInfo, "{0:f2} dB", dB100 / 100);
            return text;
        }
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards.
        /// </summary>
        public static MyClass Instance()
        {
            if (instance == null)
            {
                instance = new MyClass();
                instance.Init();
            }
            return instance;
        }
        void Init()
        {
        }
        /// <summary>
        /// Sizes the shared display arrays: 9 octave bands, 27 third-octave bands, an FFT window of
        /// 201 * 2 - 1 = 401 lines, and 4001 full-spectrum entries covering 0 to 4000 Hz. Connect
        /// copies into these fixed sizes, so incoming results must fit them.
        /// </summary>
        public MyClass()
        {
            nSpectralLines1 = 9;
            nSpectralLines3 = 27;
            nFftSpectralLines = 201 * 2 - 1;
            // init output buffers
            Inputs = new DisplayData();
            Inputs.maxSpectrum1 = new int[nSpectralLines1];
            Inputs.maxSpectrum3 = new int[nSpectralLines3];
            Inputs.leqSpectrum1 = new int[nSpectralLines1];
            Inputs.leqSpectrum3 = new int[nSpectralLines3];
            Outputs = new DisplayData();
            Outputs.rmsSpectrum1 = new int[nSpectralLines1];
            Outputs.maxSpectrum1 = new int[nSpectralLines1];
            Outputs.leqSpectrum1 = new int[nSpectralLines1];
            Outputs.rmsSpectrum3 = new int[nSpectralLines3];
            Outputs.maxSpectrum3 = new int[nSpectralLines3];
            Outputs.leqSpectrum3 = new int[nSpectralLines3];
            Outputs.fftSpectrum = new int[nFftSpectralLines];
            Outputs.fftSpectrumAll = new int[4001];
            // functionBlock works on these same two objects, so it is built after both exist.
            functionBlock = new FunctionBlock(Inputs, Outputs);
            SetSystemGainCorrection();
            selection = Selection.ThirdOctave;
        }
        /// <summary>
        /// Starts the machine thread and waits for machine to exist and report running. If the
        /// device is rejected or the wait runs out, started is set false and nothing else starts.
        /// Otherwise it shows the main view, sets averaging, loads the setup and starts the connect
        /// thread.
        /// </summary>
        public void OnStart()
        {
            CheckIphone();
            functionBlock.Reset();
            functionBlock.setRunning(true);
            // Set before the thread starts so the wait loop cannot stop on a false left over from
            // an earlier run.
            deviceAvailable = true;
            machineThread = new Thread(MachineGo);
            machineThread.Name = "Machine";
            machineThread.Start();
            const int step_sleep = 10, total_sleep = 500;
            int nTotal = 0;
            // nTotal counts loop passes, not milliseconds, so the limit is 500 sleeps of 10 ms,
            // about 5 s.
            while ((deviceAvailable) && (nTotal < total_sleep) && ((machine == null) || !machine.running))
            {
                Thread.Sleep(step_sleep);  // wait for machine thread to come to life
                nTotal++;
            }
            if ((deviceAvailable == false) || (nTotal >= total_sleep))
            {
                started = false;
                return;
            }
            //--Proceed to start main view and co thread etc.
            UpdateView();
            ShowMainView();
            machine.SetRmsAveragingBB();
            machine.SetRmsAveraging(RMSDetector.Averaging.Fast);
            // Must follow machine creation, since the values LoadSetup sets into fields and
            // spinners reach the machine only through listeners that skip a null machine.
            LoadSetup();
            connectThread = new Thread(ConnectGo);
            connectThread.Name = "Connect";
            connectThread.Start();
        }
        public void onHelp()
        {
            ShowHelp();
        }
        public void onReset()
        {
            functionBlock.Reset();
            Reset();
        }
        /// <summary>
        /// storing stays true until Store posts its reset back from the worker thread.
        /// </summary>
        public void OnStore()
        {
            storing = true;
            textViewStore.Text = " Storing";
            new Thread(Store) { Name = "Store" }.Start();
        }
        /// <summary>
        /// Resets only the machine; onReset also clears functionBlock.
        /// </summary>
        protected void Reset()
        {
            if (machine == null)
                return;
            machine.Reset();
        }
        public void PC()
        {
            if (machine == null)
                return;
            machine.PC();
        }
        /// <summary>
        /// Runs briefly on the Connect thread: it sets running, starts the CO thread running
        /// Connect, starts the timer thread, and returns. connectThread is replaced by the CO
        /// thread, which is the one GoingDown later joins.
        /// </summary>
        void ConnectGo()
        {
            running = true;
            connectThread = new Thread(Connect);
            connectThread.Name = "CO";
            connectThread.Start();   // serial <-> monkey
            StartTimer();   // monkey <-> machine thread
        }
        /// <summary>
        /// Clearing running first ends the Connect and timer loops. The setup is saved on the
        /// calling thread, and the joins happen in GoingDown so the caller does not wait.
        /// </summary>
        protected void Shutdown()
        {
            running = false;
            SaveSetup();
            new Thread(GoingDown) { Name = "GoingDown" }.Start();
        }
        /// <summary>
        /// Joins Connect first, then clears machine.running so machine.run returns, joins the
        /// machine thread and drops the machine. Any exception, such as a null thread or machine
        /// after a failed start, is swallowed.
        /// </summary>
        void GoingDown()
        {
            try
            {
                connectThread.Join();
                machine.running = false;
                machineThread.Join();
                machine = null;
                started = false;
            }
            catch { }
        }
        /// <summary>
        /// Polls the queue until running is cleared, sleeping 1 ms whenever it is empty. Each
        /// result is copied under the monitor: current levels and spectra go straight to Outputs,
        /// and maxima, Leq, peak and overload go to Inputs. functionBlock.Compute runs before the
        /// lock is released, so a timer pass does not overlap an update.
        /// </summary>
        void Connect()
        {
            while (running)
            {
                IQueueType iQueueType = null;
                queue.TryDequeue(out iQueueType);
                if (iQueueType != null)
                {
                    // The cast expects every item taken from this queue to be a QueueType.
                    QueueType qt = (QueueType)iQueueType;
                    Monitor.Enter(monitor);
                    // update display object
                    for (int k = 0; k < nSpectralLines3; k++)
                    {
                        Outputs.rmsSpectrum3[k] = qt.rmsSpectrum3[k][0];
                        Inputs.maxSpectrum3[k] = qt.rmsSpectrum3[k][1];
                    }
                    for (int k = 0; k < nSpectralLines3; k++)
                        Inputs.leqSpectrum3[k] = qt.leqSpectrum3[k];
                    for (int k = 0; k < nSpectralLines1; k++)
                    {
                        Outputs.rmsSpectrum1[k] = qt.rmsSpectrum1[k][0];
                        Inputs.maxSpectrum1[k] = qt.rmsSpectrum1[k][1];
                    }
                    for (int k = 0; k < nSpectralLines1; k++)
                        Inputs.leqSpectrum1[k] = qt.leqSpectrum1[k];
                    Outputs.rmsSZ = qt.rmsZS[0];
                    Outputs.rmsFZ = qt.rmsZF[0];
                    Outputs.rmsSA = qt.rmsAS[0];
                    Outputs.rmsFA = qt.rmsAF[0];
                    Inputs.maxSZ = qt.rmsZS[1];
                    Inputs.maxFZ = qt.rmsZF[1];
                    Inputs.maxSA = qt.rmsAS[1];
                    Inputs.maxFA = qt.rmsAF[1];
                    Outputs.ln1Z = qt.statisticsZ[0];
                    Outputs.ln50Z = qt.statisticsZ[1];
                    Outputs.ln99Z = qt.statisticsZ[2];
                    Outputs.ln1A = qt.statisticsA[0];
                    Outputs.ln50A = qt.statisticsA[1];
                    Outputs.ln99A = qt.statisticsA[2];
                    Inputs.leqZ = qt.leqZ;
                    Inputs.leqA = qt.leqA;
                    Inputs.peak = qt.peak;
                    Inputs.overload = qt.overload;
                    for (int k = 0; k < nFftSpectralLines; k++)
                        Outputs.fftSpectrum[k] = qt.autospectrum[offset + k];
                    // fftSpectrumAll holds 4001 entries, so autospectrum must not be longer than
                    // that. Store reads this full copy.
                    for (int k = 0; k < qt.autospectrum.Length; k++)
                        Outputs.fftSpectrumAll[k] = qt.autospectrum[k];
                    //---compute new values for all output parameters to display
                    functionBlock.Compute();
                    Monitor.Exit(monitor);
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }
        /// <summary>
        /// The timer thread runs MyTimerTask until running is cleared by Shutdown.
        /// </summary>
        protected void StartTimer()
        {
            timerTaskThread = new Thread(MyTimerTask);
            timerTaskThread.Start();
        }
        /// <summary>
        /// Maps a slot name chosen in the view selection to its current output value. A name not
        /// listed returns short.MinValue, -32768.
        /// </summary>
        private int PositionData(string name)
        {
            switch (name)
            {
                case "LZS": return Outputs.rmsSZ;
                case "LAS": return Outputs.rmsSA;
                case "LZF": return Outputs.rmsFZ;
                case "LAF": return Outputs.rmsFA;
                case "LZSmax": return Outputs.maxSZ;
                case "LASmax": return Outputs.maxSA;
                case "LZFmax": return Outputs.maxFZ;
                case "LAFmax": return Outputs.maxFA;
                case "LZeq": return Outputs.leqZ;
                case "LAeq": return Outputs.leqA;
                case "LCpk": return Outputs.peak;
                case "LZF1": return Outputs.ln1Z;
                case "LZF50": return Outputs.ln50Z;
                case "LZF99": return Outputs.ln99Z;
                case "LAF1": return Outputs.ln1A;
                case "LAF50": return Outputs.ln50A;
                case "LAF99": return Outputs.ln99A;
                default: return short.MinValue;
            }
        }
    }
}
