/*
 * Three plain data shapes for version details: VersionModel for one release record, and
 * IOSResultModel, which wraps a list of IOSVersionModel entries.
 */
using System;
using System.Collections.Generic;

namespace ZendeTix.Shared.Model
{
    public class VersionModel
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string ChangeLog { get; set; }
        public string Updated_at { get; set; }

        public string VersionShort { get; set; }

        public string Build { get; set; }

        public string Install_Url { get; set; }

        public string Update_Url { get; set; }

        public object Binary { get; set; }
    }


    public class IOSResultModel
    {
        /// <summary>
        /// Kept as a string, so nothing here ties it to results.Count.
        /// </summary>
        public string resultCount { get; set; }

        public List<IOSVersionModel> results { get; set; }
    }

    public class IOSVersionModel
    {
        public string releaseNotes { get; set; }
        public string version { get; set; }
        public string trackViewUrl { get; set; }
    }
}
