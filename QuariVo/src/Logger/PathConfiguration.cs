/*
 * Holds the settings that GalleTix uses to build log pathnames. The defaults give "<app
 * root>Trace\<subpath>\<prefix>_<yyyyMMdd>.log", with invalid characters replaced by '_'.
 */
using System.Collections.Generic;

namespace SoltaVex.Logger
{
    public class PathConfiguration
    {
        public bool UseAppPath { get; set; } = true;
        public string BaseLogPath { get; set; } = @"Trace\";
        public string FilenamePrefixSeparator { get; set; } = "_";
        public string FilenameDateStampFormat { get; set; } = "yyyyMMdd";
        public string FilenameExtension { get; set; } = ".log";
        public char ReplacementFilenameChar { get; set; } = '_';
        public IList<char> InvalidFilenameChars { get; } = new List<char>();
    }
}
