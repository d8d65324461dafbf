/*
 * Lists the device's audio inputs of a few chosen types in a ListView and, when a row is tapped,
 * records that input's id and starts MyClass. UpdateList must run before any tap is handled,
 * because the click handler maps the row position through deviceIndices back into the deviceInfo
 * array that UpdateList filled. The started flag on MyClass blocks a second start while one is
 * under way, and it is cleared again if starting throws.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace ZALRERIX.Applications
{
    public class DeviceHandler
    {
        private Activity activity;
        private ListView devices;
        private MyClass myClass;
        private AudioDeviceInfo[] deviceInfo;
        /// <summary>
        /// Maps each ListView row to its index in deviceInfo; e.g. if only inputs 0 and 2 pass the
        /// type filter, row 1 maps to deviceInfo[2].
        /// </summary>
        private List<int> deviceIndices;
        private int deviceId;

        public DeviceHandler(Activity activity, ListView devices, MyClass myClass)
        {
            this.activity = activity;
            this.devices = devices;
            this.myClass = myClass;
        }
       
        public void UpdateList()
        {
            AudioManager am = AudioManager.FromContext(activity);
            deviceInfo = am.GetDevices(GetDevicesTargets.Inputs);
            deviceIndices = new List<int>();
            List<string> inputDevices = new List<string>();

            for(int i = 0; i<deviceInfo.Length; i++)
            {
                AudioDeviceInfo device = deviceInfo[i];
                // Only built-in microphones and the three USB types get a row; every other input
                // type is skipped.
                if(device.Type == AudioDeviceType.BuiltinMic || device.Type == AudioDeviceType.UsbDevice || device.Type == AudioDeviceType.UsbHeadset || device.Type == AudioDeviceType.UsbAccessory)
                {
                    deviceIndices.Add(i);
                    inputDevices.Add(device.ProductNameFormatted + " " + device.Address);
                }
            }

            string[] array = inputDevices.ToArray();

            // Set the ListView's adapter
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(activity, Resource.Layout.simple_list_item_minimal_text1, array);
            devices.Adapter = adapter;
        }

        public void DevicesClickHandler(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps are ignored while started is set, so OnStart is not entered twice.
            if(myClass.started)
            {
                return;
            }

            try
            {
                // The flag is set before OnStart and reset in the catch, so a failed start (bad
                // row index or OnStart throwing) lets the user pick again.
                myClass.started = true;
                int index = e.Position;
                // Stored before OnStart runs, so DeviceId already holds the chosen input if
                // OnStart reads it.
                deviceId = deviceInfo[deviceIndices[index]].Id;
                myClass.OnStart();
            }
            catch (Exception exc)
            {
                Log.Verbose("spectrum", exc.Message);
                myClass.started = false;
                return;
            }
            Log.Verbose("spectrum", "exit devicehandler");
        }

        public int DeviceId
        {
            get { return deviceId; }
        }

    }

}
