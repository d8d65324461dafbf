// Stand-in for AndroidX.DocumentFile and Android.Net.Uri: a document tree is a folder of this
// machine, and a Uri is a file: URI of a path.
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.Net
{
    public class Uri
    {
        private readonly string uriString;

        private Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Path
        {
            get { return new System.Uri(uriString).LocalPath; }
        }

        public override string ToString()
        {
            return uriString;
        }
    }
}

namespace AndroidX.DocumentFile.Provider
{
    public class DocumentFile
    {
        private readonly string path;

        private DocumentFile(string path)
        {
            this.path = path;
        }

        public static DocumentFile FromTreeUri(Context context, Android.Net.Uri treeUri)
        {
            return new DocumentFile(treeUri.Path);
        }

        public string Name
        {
            get { return Path.GetFileName(path); }
        }

        public Android.Net.Uri Uri
        {
            get { return Android.Net.Uri.Parse(new System.Uri(path).AbsoluteUri); }
        }

        public bool Exists()
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public DocumentFile[] ListFiles()
        {
            return Directory.GetFileSystemEntries(path).Select(p => new DocumentFile(p)).ToArray();
        }

        /// <summary>
        /// The MIME type is ignored here, whereas Android's document providers use it for the new
        /// document; a file of that name already present is emptied.
        /// </summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            string file = Path.Combine(path, displayName);
            File.Create(file).Dispose();
            return new DocumentFile(file);
        }
    }
}
