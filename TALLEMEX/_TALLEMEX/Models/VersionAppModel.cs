/*
 * Carries one app version record, an integer version code with its name, description and release
 * notes, and derives from ModelBackup.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class VersionAppModel : ModelBackup
    {
        public int id { get; set; }
        public Int32 versioncode { get; set; }
        public string versionname { get; set; }
        public string description { get; set; }
        public string releasenotes { get; set; }
    }
}
