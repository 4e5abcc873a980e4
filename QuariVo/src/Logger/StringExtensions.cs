using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SoltaVex.Logger
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces invalid path characters with an underscore.
        /// </summary>
        /// <returns>A string which represent a valid path.</returns>
        public static string ReplaceInvalidPathChars(this string path, char replacementChar = '_', IEnumerable<char> additionalInvalidChars = null)
        {
            // ToList gives a fresh list each call, so added characters never leak into later
            // calls; duplicates are harmless.
            var invalidChars = Path.GetInvalidPathChars().ToList();
            if (additionalInvalidChars != null)
            {
                invalidChars.AddRange(additionalInvalidChars);
            }
            // When no character matches, the original instance is returned unchanged, so the
            // common case allocates no new string.
            if (path.IndexOfAny(invalidChars.ToArray()) >= 0)
            {
                return ReplaceInvalidChars(path, invalidChars, replacementChar);
            }
            return path;
        }

        /// <summary>
        /// Replaces invalid filename characters with an underscore.
        /// </summary>
        /// <returns>A string which represent a valid filename.</returns>
        public static string ReplaceInvalidFilenameChars(this string filename, char replacementChar = '_', IEnumerable<char> additionalInvalidChars = null)
        {
            var invalidChars = Path.GetInvalidFileNameChars().ToList();
            if (additionalInvalidChars != null)
            {
                invalidChars.AddRange(additionalInvalidChars);
            }
            if (filename.IndexOfAny(invalidChars.ToArray()) >= 0)
            {
                return ReplaceInvalidChars(filename, invalidChars, replacementChar);
            }
            return filename;
        }

        /// <summary>
        /// Replaces invalid characters with an underscore.
        /// </summary>
        /// <returns>A valid string.</returns>
        public static string ReplaceInvalidChars(this string str, IEnumerable<char> invalidChars, char replacementChar = '_')
        {
            // An empty string yields an empty string.
            var cArray = str.ToCharArray();
            for (int i = 0; i < cArray.Length; i++)
            {
                // Each character is swapped one for one, so the result always has the same length
                // as the input.
                if (invalidChars.Contains(cArray[i]))
                {
                    cArray[i] = replacementChar;
                }
            }
            return new string(cArray);
        }
    }
}
