using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Web;

namespace TVLister
{
    class Program
    {
        public struct WTV
        {
            public string Path;
            public string Extension;
            public string Title;
            public string SubTitle;
            public string Episode;
            public string Station;
            public string Desc;
            public DateTime? RecTime;
            public DateTime? OriginalDate;
            public Boolean? HD;
            public Boolean? DRM;
        }

        public static WTV WTVFromFolderItem2(Shell32.FolderItem2 itm)
        {
            WTV tmp = new WTV();
            tmp.Path = itm.Path;
            tmp.Extension = itm.ExtendedProperty("System.FileExtension");
            tmp.Title = itm.ExtendedProperty("System.Title");
            tmp.SubTitle = itm.ExtendedProperty("System.Media.SubTitle");
            tmp.Episode = itm.ExtendedProperty("System.RecordedTV.EpisodeName");
            tmp.Station = itm.ExtendedProperty("System.RecordedTV.StationName");
            tmp.Desc = itm.ExtendedProperty("System.RecordedTV.ProgramDescription");
            tmp.RecTime = itm.ExtendedProperty("System.RecordedTV.RecordingTime");
            tmp.OriginalDate = itm.ExtendedProperty("System.RecordedTV.OriginalBroadcastDate");
            tmp.HD = itm.ExtendedProperty("System.RecordedTV.IsHDContent");
            tmp.DRM = itm.ExtendedProperty("System.DRM.IsProtected");

            return tmp;
        }

        private static SortedDictionary<string,List<WTV>> shows = new SortedDictionary<string,List<WTV>>();

        static void Main(string[] args)
        {
            Shell32.Shell sh;

            Shell32.Folder dir;
            Type shellType = null;

            shellType = Type.GetType("Shell32.ShellClass") ?? Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"));
            sh = (Shell32.Shell)Activator.CreateInstance(shellType);

            string fPath = null;

            if (args.Length > 0 && Directory.Exists(args[0]))
            {
                fPath = args[0];
            }
            else
            {
                fPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            dir = sh.NameSpace(fPath);

            foreach (Shell32.FolderItem2 itm in dir.Items())
            {
                if (!itm.IsFolder)
                {
                    WTV w = WTVFromFolderItem2(itm);
                    if (w.Extension == ".dvr-ms" ||
                        w.Extension == ".wtv")
                    {

                        if (w.Title != null)
                        {
                            string key = w.Title;
                            if (!shows.ContainsKey(key))
                            {
                                shows.Add(key, new List<WTV>());
                            }
                            shows[key].Add(w);
                        }
                    }
                }
            }

            StringBuilder bui = new StringBuilder();
            bui.Append(@"
<html>
<head>
    <title>Recorded TV</title>
    <style type='text/css'>
        .eps {
            margin-left: 15px;
        }
        .desc {
            margin-left: 15px;
        }
        h2 {
            font-size: 1.2em;
            margin: .83em 0 0 0;
        }
        em {
            font-size: 85%;
        }
        h2 a, strong a {
            color: #000;
        }
        h2 a:hover, strong a:hover {
            color: #006;
        }
    </style>
</head>
<body>
    <h1>Recorded TV</h1>
    <p>
        In Folder: " + fPath + @"<br />
        Last Updated: " + DateTime.Now.ToString() + @"
    </p>");
            foreach (KeyValuePair<string, List<WTV>> kp in shows)
            {
                List<WTV> eps = kp.Value;
                bui.AppendLine("<h2><a href='http://www.imdb.com/find?s=tt&q=" + HttpUtility.UrlEncode(kp.Key) + "'>" + HttpUtility.HtmlEncode(kp.Key) + "</a></h2>");
                bui.AppendLine("<div class='eps'>");
                foreach (WTV e in eps)
                {
                    bui.AppendLine("<div class='one'>");
                    if (!string.IsNullOrEmpty(e.Episode))
                    {
                        bui.AppendLine(ImdbEpSearch(e.Episode));
                    }
                    else if (!string.IsNullOrEmpty(e.SubTitle))
                    {
                        bui.AppendLine(ImdbEpSearch(e.SubTitle));
                    }
                    bui.AppendLine("<em>" + e.Path + "</em>");
                    bui.AppendLine("<div class='desc'>" + HttpUtility.HtmlEncode(e.Desc) + "</div>");
                    bui.AppendLine("</div>");
                }
                bui.AppendLine("</div>");
            }
            bui.Append(@"
<br />
<hr />
<address>Generated by TVLister " + DateTime.Now.ToString() + @" // TVLister &copy;2010 Northwind Studio</address>
</body>
</html>");

            File.WriteAllText(Path.Combine(fPath,"listing.html"), bui.ToString());

        }
        private static string ImdbEpSearch(string title)
        {
            return 
            "<strong><a href='http://www.imdb.com/find?s=ep&q=" + HttpUtility.UrlEncode(title) + "'>" + HttpUtility.HtmlEncode(title) + "</a></strong><br />";
        }
    }
}
