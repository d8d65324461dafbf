// Stand-in for Android's widgets and text watching (Mono.Android: Android.Widget, Android.Text,
// Android.Text.Method). Setting a TextView's Text calls its watchers; a ListView's
// PerformItemClick raises ItemClick; a Spinner's SetSelection to another position calls its
// OnItemSelectedListener.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public class SpannableStringBuilder : IEditable
    {
        private readonly string text;

        public SpannableStringBuilder(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Text.Method
{
    public class LinkMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        private string text;
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            text = attrs?.GetAttributeValue(Ns, "text") ?? "";
        }

        public string Text
        {
            get { return text; }
            set
            {
                string before = text;
                text = value ?? "";
                SpannableStringBuilder s = new SpannableStringBuilder(text);
                foreach (ITextWatcher watcher in watchers)
                {
                    // Android calls BeforeTextChanged while the old text is still in place; here
                    // the new text is already set, although the old text is passed in.
                    watcher.BeforeTextChanged(new SpannableStringBuilder(before), 0, before.Length, text.Length);
                    watcher.OnTextChanged(s, 0, before.Length, text.Length);
                    watcher.AfterTextChanged(s);
                }
            }
        }

        public LinkMovementMethod MovementMethod { get; set; }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        /// <summary>
        /// Android's OnEditorAction runs the editor-action listener or the default action; this
        /// stub ignores the action.
        /// </summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        object GetItem(int position);
    }

    /// <summary>The rows' layout is not inflated: a row shows its item's text.</summary>
    public class ArrayAdapter<T> : IListAdapter
    {
        private readonly T[] objects;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Length; }
        }

        public object GetItem(int position)
        {
            return objects[position];
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter { get; set; }

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Spinner : AdapterView
    {
        private int position;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int SelectedItemPosition
        {
            get { return Adapter != null && Adapter.Count > 0 ? position : -1; }
        }

        public object SelectedItem
        {
            get { return SelectedItemPosition < 0 ? null : Adapter.GetItem(position); }
        }

        public void SetSelection(int position)
        {
            if (position != this.position)
            {
                this.position = position;
                // Android delivers this callback only after a later layout pass; this stub calls
                // it at once.
                OnItemSelectedListener?.OnItemSelected(this, null, position, position);
            }
        }

        public void SetSelection(int position, bool animate)
        {
            SetSelection(position);
        }
    }
}
