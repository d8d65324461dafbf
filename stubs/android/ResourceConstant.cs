// Stand-in for the resource designer that the Android build generates from
// ZALRERIX.Applications/Resources: one constant per resource, Android-style numbers.
// The stand-in's inflater maps "@+id/NAME" to Id.NAME and SetContentView maps a Layout
// constant back to its file name, both by reflection.
namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>
    /// The numbers are fixed in this stub, whereas in an Android build aapt2 assigns them from the
    /// resources, so they can differ between builds and only the names are stable.
    /// </summary>
    public class ResourceConstant
    {
        public static class Id
        {
            public const int button1 = 0x7f080000;
            public const int button12 = 0x7f080001;
            public const int button1b = 0x7f080002;
            public const int button1f = 0x7f080003;
            public const int button1i = 0x7f080004;
            public const int button1s = 0x7f080005;
            public const int button1sl = 0x7f080006;
            public const int button22 = 0x7f080007;
            public const int button32 = 0x7f080008;
            public const int button42 = 0x7f080009;
            public const int buttonCancel = 0x7f08000a;
            public const int buttonExit = 0x7f08000b;
            public const int buttonExitNo = 0x7f08000c;
            public const int buttonExitYes = 0x7f08000d;
            public const int buttonFrequency = 0x7f08000e;
            public const int buttonHelp = 0x7f08000f;
            public const int buttonLevel = 0x7f080010;
            public const int buttonPC = 0x7f080011;
            public const int buttonRefresh = 0x7f080012;
            public const int buttonReset = 0x7f080013;
            public const int buttonSetup = 0x7f080014;
            public const int buttonStore = 0x7f080015;
            public const int buttonSwap = 0x7f080016;
            public const int dropdownDf = 0x7f080017;
            public const int dropdownFs = 0x7f080018;
            public const int fftAveraging = 0x7f080019;
            public const int helpview = 0x7f08001a;
            public const int labelFolder = 0x7f08001b;
            public const int latchedOvl = 0x7f08001c;
            public const int layoutDevices = 0x7f08001d;
            public const int layoutExitYesNo = 0x7f08001e;
            public const int layoutMain = 0x7f08001f;
            public const int layoutReadouts = 0x7f080020;
            public const int layoutRoot = 0x7f080021;
            public const int layoutSpectrum = 0x7f080022;
            public const int layoutViewSelection = 0x7f080023;
            public const int listViewDevices = 0x7f080024;
            public const int overload = 0x7f080025;
            public const int spectrumView1 = 0x7f080026;
            public const int spectrumView3 = 0x7f080027;
            public const int spectrumViewFft = 0x7f080028;
            public const int systemGain = 0x7f080029;
            public const int textView12 = 0x7f08002a;
            public const int textView22 = 0x7f08002b;
            public const int textView32 = 0x7f08002c;
            public const int textView42 = 0x7f08002d;
            public const int textViewDevicesHead = 0x7f08002e;
            public const int textViewDf = 0x7f08002f;
            public const int textViewElapsedTime = 0x7f080030;
            public const int textViewExit = 0x7f080031;
            public const int textViewFft = 0x7f080032;
            public const int textViewFreq = 0x7f080033;
            public const int textViewGain = 0x7f080034;
            public const int textViewHelp = 0x7f080035;
            public const int textViewLevel = 0x7f080036;
            public const int textViewLink = 0x7f080037;
            public const int textViewSelect1 = 0x7f080038;
            public const int textViewSelect2 = 0x7f080039;
            public const int textViewSelect3 = 0x7f08003a;
            public const int textViewSelect4 = 0x7f08003b;
            public const int textViewStore = 0x7f08003c;
            public const int textViewSwap = 0x7f08003d;
            public const int textViewTitle1 = 0x7f08003e;
            public const int textViewTitle2 = 0x7f08003f;
            public const int viewLAF = 0x7f080040;
            public const int viewLAF1 = 0x7f080041;
            public const int viewLAF50 = 0x7f080042;
            public const int viewLAF99 = 0x7f080043;
            public const int viewLAFmax = 0x7f080044;
            public const int viewLAS = 0x7f080045;
            public const int viewLASmax = 0x7f080046;
            public const int viewLAeq = 0x7f080047;
            public const int viewLCpk = 0x7f080048;
            public const int viewLZF = 0x7f080049;
            public const int viewLZF1 = 0x7f08004a;
            public const int viewLZF50 = 0x7f08004b;
            public const int viewLZF99 = 0x7f08004c;
            public const int viewLZFmax = 0x7f08004d;
            public const int viewLZS = 0x7f08004e;
            public const int viewLZSmax = 0x7f08004f;
            public const int viewLZeq = 0x7f080050;
            public const int xAxis1 = 0x7f080051;
            public const int xAxis3 = 0x7f080052;
            public const int xAxisFft = 0x7f080053;
            public const int yAxis1 = 0x7f080054;
            public const int yAxis3 = 0x7f080055;
            public const int yAxisFft = 0x7f080056;
        }

        public static class Layout
        {
            public const int activity_main = 0x7f0b001c;
            public const int simple_list_item_minimal_text1 = 0x7f0b001e; // 2131427358, the layout of MyClass's dropdowns
        }

        public static class String
        {
            public const int app_name = 0x7f100000;
        }

        public static class Dimension
        {
            public const int axis_text_size = 0x7f060000;
            public const int axistextsize = 0x7f060001;
        }
    }
}
