// The host's part of the Android stand-in: creates the app's [Activity(MainLauncher = true)]
// activity, answers its permission request (granted; --deny refuses), runs the main looper on
// this thread and plays the user from commands, one a line (see Execute). It ends when the
// activity finishes, at "quit" or at the end of the commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Run(Console.In, Console.Out, args.Contains("--deny"));
            // The app's own threads would keep the process alive after its activity is gone.
            Environment.Exit(0);
        }

        /// <summary>One session: reads commands until the activity finishes, "quit" or their end.</summary>
        private static void Run(TextReader commands, TextWriter output, bool deny)
        {
            Activity.PermissionAnswer = deny ? Permission.Denied : Permission.Granted;
            Looper.PrepareMainLooper();
            Type type = Assembly.Load("ZALRERIX.Applications").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity activity = (Activity)Activator.CreateInstance(type);
            Handler handler = new Handler(Looper.MainLooper);
            bool ended = false;
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = commands.ReadLine()) != null && !ended && line.Trim() != "quit")
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 2 && words[0] == "wait")
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    }
                    else if (words.Length > 0 && !ended)
                    {
                        string command = line;
                        handler.Post(() => Execute(activity, command, output));
                    }
                }
                if (!ended)
                {
                    handler.Post(() => Looper.MainLooper.Quit());
                }
            }) { IsBackground = true, Name = "Commands" };
            // Commands queue up behind OnCreate and what it posts (the permission answer).
            handler.Post(() =>
            {
                activity.PerformCreate(null);
                reader.Start();
            });
            Looper.Loop();
            ended = true;
            if (activity.IsFinishing)
            {
                output.WriteLine("finished");
            }
            output.Flush();
        }

        /// <summary>
        /// tap ID | item ID N | type ID TEXT | touch ID X Y X2 Y2 | folder PATH | screen, where ID
        /// is the view's android:id name. Only a shown view takes taps, rows, text and touches.
        /// </summary>
        private static void Execute(Activity activity, string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "screen")
            {
                Show(activity.ContentView, output);
                output.Flush();
                return;
            }
            if (words[0] == "folder" && words.Length > 1)
            {
                string folder = Path.GetFullPath(line.Trim().Substring(6).Trim());
                // The picker answers with a folder that exists; the user may make a new one there.
                Directory.CreateDirectory(folder);
                Intent data = new Intent { Data = Android.Net.Uri.Parse(new System.Uri(folder).AbsoluteUri) };
                if (!activity.DispatchActivityResult(Result.Ok, data))
                {
                    output.WriteLine("no folder request");
                }
                return;
            }
            FieldInfo id = words.Length > 1 ? typeof(ResourceConstant.Id).GetField(words[1]) : null;
            View view = id == null ? null : activity.FindViewById((int)id.GetRawConstantValue());
            string[] args = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (view == null)
            {
                output.WriteLine("no view: " + line);
            }
            else if (!view.IsShown)
            {
                output.WriteLine("not shown: " + line);
            }
            else if (words[0] == "tap")
            {
                view.PerformClick();
            }
            else if (words[0] == "item" && args.Length == 1 && view is AdapterView list && int.Parse(args[0]) < (list.Adapter?.Count ?? 0))
            {
                int n = int.Parse(args[0]);
                if (list is Spinner spinner)
                {
                    spinner.SetSelection(n);
                }
                else
                {
                    list.PerformItemClick(null, n, n);
                }
            }
            else if (words[0] == "type" && view is TextView text)
            {
                text.Text = words.Length > 2 ? words[2] : "";
                text.OnEditorAction(ImeAction.Done);
            }
            else if (words[0] == "touch" && args.Length == 4)
            {
                float[] p = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, p[0], p[1]));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, p[2], p[3]));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, p[2], p[3]));
            }
            else
            {
                output.WriteLine("bad command: " + line);
            }
        }

        /// <summary>
        /// One line per shown view: id name (- for none), class, then its text, rows or chosen item
        /// in quotes, background=#AARRGGBB when it has a colour, and for a view of the app that drew,
        /// bars=N (filled rectangles) and the texts it drew.
        /// </summary>
        private static void Show(View view, TextWriter output)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string line = (typeof(ResourceConstant.Id).GetFields().FirstOrDefault(f => (int)f.GetRawConstantValue() == view.Id)?.Name ?? "-")
                + " " + view.GetType().Name;
            if (view is TextView text)
            {
                line += " \"" + text.Text.Replace("\n", "\\n") + "\"";
            }
            else if (view is Spinner spinner)
            {
                line += " \"" + spinner.SelectedItem + "\"";
            }
            else if (view is ListView list && list.Adapter != null)
            {
                line += string.Concat(Enumerable.Range(0, list.Adapter.Count).Select(k => " \"" + list.Adapter.GetItem(k) + "\""));
            }
            if (view.BackgroundColor.ToArgb() != 0)
            {
                line += " background=#" + view.BackgroundColor.ToArgb().ToString("X8");
            }
            if (view.Drawing != null && view.GetType().Assembly != typeof(View).Assembly)
            {
                line += " bars=" + view.Drawing.Rects.Count(r => r.Filled);
                if (view.Drawing.Texts.Count > 0)
                {
                    line += " texts=" + string.Join(",", view.Drawing.Texts);
                }
            }
            output.WriteLine(line);
            if (view is ViewGroup group)
            {
                for (int k = 0; k < group.ChildCount; k++)
                {
                    Show(group.GetChildAt(k), output);
                }
            }
        }
    }
}
