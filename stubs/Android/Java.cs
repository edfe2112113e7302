// Stand-in for Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Sql): the Java types the app touches.
namespace Java.Lang
{
    /// <summary>Base of the bound Java objects; holds nothing native, so Dispose has nothing to free.</summary>
    public class Object : System.IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>A Java string handed back through a Java.Lang.Object slot (a task result).</summary>
    public sealed class String : Object
    {
        private readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static string Separator => System.IO.Path.DirectorySeparatorChar.ToString();

        internal string PathName { get; }

        public File(string pathname) { PathName = pathname; }

        /// <summary>The absolute path with "." and ".." resolved and no trailing separator.</summary>
        public string CanonicalPath
        {
            get
            {
                string full = System.IO.Path.GetFullPath(PathName);
                string root = System.IO.Path.GetPathRoot(full);
                return full.Length > root.Length ? full.TrimEnd(System.IO.Path.DirectorySeparatorChar) : full;
            }
        }

        /// <summary>Makes the file readable; fails (false) when there is no such file.</summary>
        public bool SetReadable(bool readable)
        {
            if (!System.IO.File.Exists(PathName) && !System.IO.Directory.Exists(PathName))
                return false;
            if (!OperatingSystem.IsWindows())
            {
                var mode = System.IO.File.GetUnixFileMode(PathName);
                mode = readable ? mode | UnixFileMode.UserRead : mode & ~UnixFileMode.UserRead;
                System.IO.File.SetUnixFileMode(PathName, mode);
            }
            return true;
        }
    }

    /// <summary>An open file as the media and asset APIs pass it: here, the file's path.</summary>
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal string PathName { get; }
        internal FileDescriptor(string pathName) { PathName = pathName; }
    }

    public class FileNotFoundException : Java.Lang.Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long milliseconds) { Time = milliseconds; }
        /// <summary>Milliseconds since 1970-01-01T00:00Z.</summary>
        public long Time { get; set; }
    }
}

namespace Java.Sql
{
    public class Timestamp : Java.Util.Date
    {
        public Timestamp(long milliseconds) : base(milliseconds) { }
    }
}
