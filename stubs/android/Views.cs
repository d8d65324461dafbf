// Stand-in for Android's views and layout inflation (Mono.Android: Android.Views,
// Android.Views.InputMethods, Android.Util). A view keeps what the layout gives it (id, text,
// visibility, onClick, numeric layout_width/height as pixels) and draws on Invalidate into a
// Canvas that keeps the drawing, while it and its parents are visible. As on Android, a view that
// turns visible is drawn with its shown children.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Java.Interop;
using _Microsoft.Android.Resource.Designer;

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    public static class Log
    {
        public static void Verbose(string tag, string msg)
        {
            // Android's Log writes to logcat and returns an int; this stub writes the line to
            // standard error and returns nothing.
            Console.Error.WriteLine("V/" + tag + ": " + msg);
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class MotionEvent
    {
        private readonly float x, y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            ActionMasked = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions ActionMasked { get; }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }
    }

    public class View
    {
        public const int NoId = -1;
        internal const string Ns = "http://schemas.android.com/apk/res/android";

        private readonly string onClick;
        private IOnTouchListener touchListener;
        private ViewGroup.LayoutParams layoutParameters;
        private float x, y;
        private ViewStates visibility;

        public View(Context context, IAttributeSet attrs)
        {
            Context = context;
            if (attrs == null)
            {
                return;
            }
            string id = attrs.GetAttributeValue(Ns, "id");
            if (id != null)
            {
                string name = id.Substring(id.IndexOf('/') + 1);
                FieldInfo field = typeof(ResourceConstant.Id).GetField(name) ?? throw new InvalidOperationException("no resource id " + name);
                Id = (int)field.GetRawConstantValue();
            }
            switch (attrs.GetAttributeValue(Ns, "visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            onClick = attrs.GetAttributeValue(Ns, "onClick");
            Width = Pixels(attrs.GetAttributeValue(Ns, "layout_width"));
            Height = Pixels(attrs.GetAttributeValue(Ns, "layout_height"));
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        public ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                bool appears = value == ViewStates.Visible && visibility != ViewStates.Visible;
                visibility = value;
                if (appears)
                {
                    DrawShown();
                }
            }
        }

        public ViewGroup Parent { get; internal set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>The colour last given to SetBackgroundColor.</summary>
        public Color BackgroundColor { get; private set; }

        /// <summary>What the last OnDraw drew; null until the view has drawn.</summary>
        public Canvas Drawing { get; private set; }

        public bool IsShown
        {
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); }
        }

        /// <summary>Takes the size, and from margins the place, as the parent lays it out.</summary>
        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParameters; }
            set
            {
                layoutParameters = value;
                Width = value.Width;
                Height = value.Height;
                if (value is ViewGroup.MarginLayoutParams margins)
                {
                    x = margins.LeftMargin;
                    y = margins.TopMargin;
                }
            }
        }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        public void GetDrawingRect(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = Width;
            outRect.Bottom = Height;
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void Invalidate()
        {
            // Android only schedules a later draw on the UI thread; this stub draws at once, on
            // the calling thread, into a new Canvas.
            if (IsShown)
            {
                Canvas canvas = new Canvas();
                OnDraw(canvas);
                Drawing = canvas;
            }
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>Draws this view and the shown views inside it.</summary>
        internal virtual void DrawShown()
        {
            Invalidate();
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>Runs the activity method whose [Export] name is the view's android:onClick.</summary>
        public bool PerformClick()
        {
            if (onClick == null)
            {
                return false;
            }
            MethodInfo method = Context.GetType().GetMethods().First(m => m.GetCustomAttribute<ExportAttribute>()?.Name == onClick);
            method.Invoke(Context, BindingFlags.DoNotWrapExceptions, null, new object[] { this }, null);
            return true;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public bool DispatchTouchEvent(MotionEvent e)
        {
            // Android falls back to OnTouchEvent when no listener takes the event; this stub
            // returns false instead.
            return touchListener != null && touchListener.OnTouch(this, e);
        }

        /// <summary>"300dp" or "300px" give 300; match_parent, wrap_content and none give 0.</summary>
        private static int Pixels(string size)
        {
            // Unlike Android, dp is not scaled by screen density here, and match_parent or
            // wrap_content are never measured.
            return size != null && (size.EndsWith("dp") || size.EndsWith("px"))
                ? (int)float.Parse(size.Substring(0, size.Length - 2), CultureInfo.InvariantCulture) : 0;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            // Android throws if the child already has a parent; this stub adds it anyway, and the
            // child stays in the old parent's list too.
            children.Add(child);
            child.Parent = this;
        }

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }

        internal override void DrawShown()
        {
            base.DrawShown();
            foreach (View child in children)
            {
                child.DrawShown();
            }
        }

        public class LayoutParams
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }

            /// <summary>Only the left and top margins place a view here.</summary>
            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
            }
        }
    }

    /// <summary>
    /// Reads Resources/layout/NAME.xml beside the program. An element names a widget of the
    /// stand-in by simple name or a view of the app by full class name; each is made with its
    /// (Context, IAttributeSet) constructor.
    /// </summary>
    public class LayoutInflater
    {
        private readonly Context context;

        private LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            string name = typeof(ResourceConstant.Layout).GetFields().First(f => (int)f.GetRawConstantValue() == resource).Name;
            View view = Create(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")).Root);
            // With a root given, Android's Inflate returns the root; this stub returns the
            // inflated view in both cases.
            root?.AddView(view);
            return view;
        }

        private View Create(XElement element)
        {
            string name = element.Name.LocalName;
            Type type = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null)
                : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            View view = (View)Activator.CreateInstance(type, context, new Attributes(element));
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        private class Attributes : IAttributeSet
        {
            private readonly XElement element;

            public Attributes(XElement element)
            {
                this.element = element;
            }

            public string GetAttributeValue(string namespaceURI, string name)
            {
                return (string)element.Attribute(XName.Get(name, namespaceURI));
            }
        }
    }
}
