// A stand-in for the Windows shell (Shell.Application) on machines without COM: it lists a folder and reads each recording's properties with ffprobe.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Shell32
{
    public class ShellClass : Shell
    {
        /// <summary>
        /// NameSpace here casts its argument to string, so a numeric special-folder id throws
        /// InvalidCastException, and a path that does not exist still yields a FolderClass whose
        /// Items then throws, whereas the Windows shell accepts such ids and returns null for a
        /// folder it cannot open.
        /// </summary>
        public Folder NameSpace(object vDir)
        {
            return new FolderClass(System.IO.Path.GetFullPath((string)vDir));
        }
    }

    class FolderClass : Folder
    {
        private string dir;

        public FolderClass(string dir)
        {
            this.dir = dir;
        }

        public FolderItems Items()
        {
            string[] paths = Directory.GetFileSystemEntries(dir);
            Array.Sort(paths, StringComparer.OrdinalIgnoreCase);
            return new FolderItemsClass(paths);
        }
    }

    class FolderItemsClass : FolderItems
    {
        private List<FolderItem2> items = new List<FolderItem2>();

        public FolderItemsClass(string[] paths)
        {
            foreach (string path in paths)
            {
                items.Add(new FolderItemClass(path));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    class FolderItemClass : FolderItem2
    {
        private static Dictionary<string, string> tagNames = new Dictionary<string, string>
        {
            { "System.Title", "title" },
            { "System.Media.SubTitle", "WM/SubTitle" },
            { "System.RecordedTV.EpisodeName", "WM/SubTitle" },
            { "System.RecordedTV.ProgramDescription", "WM/SubTitleDescription" },
            { "System.RecordedTV.StationName", "service_name" },
            { "System.RecordedTV.RecordingTime", "WM/WMRVEncodeTime" },
            { "System.RecordedTV.OriginalBroadcastDate", "WM/MediaOriginalBroadcastDateTime" },
            { "System.RecordedTV.IsHDContent", "WM/WMRVHDContent" },
            { "System.DRM.IsProtected", "WM/WMRVContentProtected" }
        };

        private static Dictionary<string, Type> tagTypes = new Dictionary<string, Type>
        {
            { "WM/WMRVEncodeTime", typeof(DateTime) },
            { "WM/MediaOriginalBroadcastDateTime", typeof(DateTime) },
            { "WM/WMRVHDContent", typeof(bool) },
            { "WM/WMRVContentProtected", typeof(bool) }
        };

        private string path;
        private Dictionary<string, string> tags;

        public FolderItemClass(string path)
        {
            this.path = path;
        }

        public string Path
        {
            get { return path; }
        }

        public bool IsFolder
        {
            get { return Directory.Exists(path); }
        }

        public dynamic ExtendedProperty(string bstrPropName)
        {
            if (bstrPropName == "System.FileExtension")
            {
                return System.IO.Path.GetExtension(path);
            }
            if (tags == null)
            {
                tags = ReadTags();
            }
            string tag = tagNames[bstrPropName];
            string value;
            Type type;
            if (!tags.TryGetValue(tag, out value))
            {
                return null;
            }
            if (!tagTypes.TryGetValue(tag, out type))
            {
                type = typeof(string);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private Dictionary<string, string> ReadTags()
        {
            Dictionary<string, string> read = new Dictionary<string, string>();
            ProcessStartInfo info = new ProcessStartInfo("ffprobe", "-v quiet -show_entries format_tags -of default=nw=1 \"" + path + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process ffprobe = Process.Start(info))
            {
                string line;
                while ((line = ffprobe.StandardOutput.ReadLine()) != null)
                {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("TAG:") && eq > 0)
                    {
                        read[line.Substring(4, eq - 4)] = line.Substring(eq + 1);
                    }
                }
                ffprobe.WaitForExit();
            }
            return read;
        }
    }
}
