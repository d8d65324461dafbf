// Stand-in for Android's contexts, intents, shared preferences, content resolver and resources
// (Mono.Android: Android.Content, Android.Content.Res). Shared preferences are kept in
// $HOME/.shared_prefs/<name>, one key=value a line; dimensions are read from
// Resources/values/dimens.xml beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _Microsoft.Android.Resource.Designer;

namespace Android.Content
{
    public class Context
    {
        public Res.Resources Resources { get; } = new Res.Resources();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// The mode argument is ignored here, and each call builds a new object that reads the file
        /// again; Android instead returns the same SharedPreferences instance for every caller of
        /// one name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, int mode)
        {
            return new SharedPreferences(name);
        }
    }

    public class Intent
    {
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Net.Uri Data { get; set; }
    }

    public class ContentResolver
    {
        public Stream OpenOutputStream(Net.Uri uri)
        {
            return new FileStream(uri.Path, FileMode.Create, FileAccess.Write);
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string file;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            file = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".shared_prefs", name);
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return values.TryGetValue(key, out string value) ? bool.Parse(value) : defValue;
        }

        /// <summary>
        /// The editor is this same object, so PutBoolean changes what GetBoolean returns at once,
        /// unlike Android, where edits are seen only after commit or apply.
        /// </summary>
        public ISharedPreferencesEditor Edit()
        {
            return this;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value)
        {
            values[key] = value.ToString();
            return this;
        }

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value));
            return true;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>"12sp", "12dp" and "12px" all give 12 pixels (density 1).</summary>
        public int GetDimensionPixelSize(int id)
        {
            string name = typeof(ResourceConstant.Dimension).GetFields().First(f => (int)f.GetRawConstantValue() == id).Name;
            XDocument values = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "dimens.xml"));
            string value = values.Root.Elements("dimen").First(e => (string)e.Attribute("name") == name).Value.Trim();
            return (int)Math.Round(float.Parse(value.Substring(0, value.Length - 2), CultureInfo.InvariantCulture));
        }
    }
}
