/*
 * Provides static helpers: formatting of SqlDateTime values, conversions between bytes, hex and
 * characters, random password generation, resource string lookup, hex dumps, Unix-time counters, a
 * list of display colors and wrappers around the Windows data protection API. The string Protect
 * and Unprotect overloads encode the text, call the byte overloads and pass the cipher bytes
 * through ByteToHex and HexToByte, so hex from Protect is what Unprotect expects. All four
 * protection methods fall back to one shared default entropy. The resource and protection helpers
 * report failures through an out or ref message instead of throwing.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Security.Cryptography;
using System.Text;

namespace MelbeTor
{
    /// <summary>
    /// Class of utility and helper routines
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Used by all four Protect and Unprotect overloads whenever the caller passes null or
        /// empty entropy. Unprotect only succeeds with the same entropy that Protect used, so
        /// changing this value leaves data protected without caller entropy unreadable.
        /// </summary>
        private static readonly string defaultEntropy = "ENTROPY_PLACEHOLDER";

        /// <summary>
        /// Member values are set explicitly, so reordering the members does not change the numbers
        /// they stand for.
        /// </summary>
        public enum SystemFieldIdentifiers
        {
            IdCol = 0
        }

        public enum SystemActionIdentifiers
        {
            AddUser = 0,

            UpdateUser = 1,

            DeleteUser = 2,
        }


        /// <summary>
        /// Returns "" for a null SqlDateTime. A null dtFormat falls back to the short date pattern
        /// of oCi; any other value, including "", is used as given.
        /// </summary>
        public static string FormatDate(CultureInfo oCi, System.Data.SqlTypes.SqlDateTime sdt, string dtFormat)
        {
            string sDate = string.Empty;
            string sRequiredDateFormat = string.Empty;

            sRequiredDateFormat = dtFormat != null ? dtFormat : oCi.DateTimeFormat.ShortDatePattern;

            if (sdt.IsNull == false)
            {
                sDate = sdt.Value.ToString(sRequiredDateFormat);
            }

            return sDate;
        }

        /// <summary>
        /// Same rules as FormatDate, but the fallback is the short time pattern of oCi.
        /// </summary>
        public static string FormatTime(CultureInfo oCi, System.Data.SqlTypes.SqlDateTime sdt, string dtFormat)
        {
            string sTime = string.Empty;
            string sRequiredTimeFormat = string.Empty;

            sRequiredTimeFormat = dtFormat != null ? dtFormat : oCi.DateTimeFormat.ShortTimePattern;

            if (sdt.IsNull != true)
            {
                sTime = sdt.Value.ToString(sRequiredTimeFormat);
            }

            return sTime;
        }

        /// <summary>
        /// With a format, the value is formatted once. Without one, the results of FormatDate and
        /// FormatTime are joined by a space, so on that path a null sdt gives " " rather than "".
        /// </summary>
        public static string FormatDateTime(CultureInfo oCi, System.Data.SqlTypes.SqlDateTime sdt, string dtFormat)
        {
            string sDateTime = string.Empty;
            string sDate = string.Empty;
            string sTime = string.Empty;

            if (dtFormat != null)
            {
                if (sdt.IsNull == false)
                {
                    sDateTime = sdt.Value.ToString(dtFormat);
                }
            }
            else
            {
                sDate = FormatDate(oCi, sdt, null);
                sTime = FormatTime(oCi, sdt, null);

                sDateTime = sDate + " " + sTime;
            }

            return sDateTime;
        }

        /// <summary>
        /// Pads on the left with '0' up to length. For example, "42" with length 5 gives "00042". A
        /// string that is already at least length long comes back unchanged.
        /// </summary>
        public static string CreateZeroPaddedString(string arg, Int16 length)
        {
            string holder = arg;

            if (holder.Length < length)
            {
                holder = holder.PadLeft(length, '0');
            }

            return holder;
        }

        /// <summary>
        /// Each character comes from one cryptographic random byte taken modulo the size of the
        /// allowed set. The set leaves out lowercase l and uppercase I, and it has 81 entries: 25
        /// lowercase letters, 25 uppercase letters, 10 digits and 21 symbols.
        /// </summary>
        public static string GenerateStrongPassword(int PasswordLength)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            Byte[] allowedChars = ascii.GetBytes("abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*(){}[]|\\~`<>?");
            Byte[] rndNmbr = new Byte[PasswordLength];

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(rndNmbr);


            Int32 allowedCharsCount = allowedChars.Length;

            Byte[] returnArray = new byte[PasswordLength];

            for (Int32 i = 0; i < PasswordLength; i++)
            {
                // Worked example: a random byte of 200 gives 200 % 81 = 38. Indexes 0 to 24 are
                // lowercase, so 38 falls at position 13 of the uppercase run, which is 'O'.
                returnArray[i] = allowedChars[rndNmbr[i] % allowedCharsCount];
            }

            return ascii.GetString(returnArray, 0, returnArray.Length);
        }


        /// <summary>
        /// Looks up searchValue in the named resource of this assembly for the culture oCi. It
        /// always returns a string, never null, and leaves sErrorMsg empty only when the lookup
        /// succeeds.
        /// </summary>
        public static string GetSystemMessage(string resourceName,
                                              string searchValue,
                                              CultureInfo oCi,
                                              out string sErrorMsg)
        {
            // Pull message from resource

            string sMsg = string.Empty;

            sErrorMsg = string.Empty;

            try
            {
                ResourceManager rm;

                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

                rm = new ResourceManager(resourceName, asm);

                // ResourceManager.GetString returns null when the name is not found, which the
                // null check below turns into "" plus an error message.
                sMsg = rm.GetString(searchValue, oCi);
            }
            catch (Exception ex)
            {
                // On an exception sMsg is still "", not null, so the branch below is skipped and
                // the caller gets "" along with the full exception text.
                sErrorMsg = ex.ToString();
            }

            if (sMsg == null)
            {
                if (sErrorMsg.Length == 0)
                {
                    sErrorMsg = "Internal Error! resource id " + searchValue + " in resource name " + resourceName + " could not be found";
                }

                sMsg = "";
            }

            return sMsg;
        }


        /// <summary>
        /// Reads two hex characters per byte, so "0aFF" gives {0x0A, 0xFF}. An odd trailing
        /// character is ignored, a null input returns null, and a non-hex pair makes Convert.ToByte
        /// throw.
        /// </summary>
        public static byte[] HexToByte(string data)
        {
            if (data != null)
            {
                byte[] buff = new byte[data.Length / 2];

                for (int i = 0; i < data.Length / 2; i++)
                {
                    buff[i] = Convert.ToByte(data.Substring(2 * i, 2), 16);
                }

                return buff;
            }

            return null;
        }

        /// <summary>
        /// Builds a new array in reverse order and leaves the input untouched; for example, {1, 2,
        /// 3} becomes {3, 2, 1}.
        /// </summary>
        public static byte[] Reverse(byte[] data)
        {
            int nLen = data.Length;
            byte[] ret = new byte[nLen];

            for (int nIdx = 0; nIdx < nLen; nIdx++)
            {
                ret[(nLen - 1) - nIdx] = data[nIdx];
            }

            return ret;
        }

        /// <summary>
        /// Emits two lowercase hex digits per byte, padding single digits with '0', so {0x0A, 0xFF}
        /// gives "0aff". An empty array gives "".
        /// </summary>
        public static string ByteToHex(byte[] data)
        {
            string str = string.Empty;

            if (data.Length != 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    str += Convert.ToString(data[i], 16).PadLeft(2, '0');
                }
            }
            return str;
        }

        /// <summary>
        /// Maps each byte to the char with the same code, so 0x41 becomes 'A' and bytes above 127
        /// land in the U+0080 to U+00FF range.
        /// </summary>
        public static string ByteToChar(byte[] data)
        {
            char[] chr = new char[data.Length];

            if (data.Length != 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    chr[i] = Convert.ToChar(data[i]);
                }
            }

            return new string(chr);
        }

        /// <summary>
        /// Converts a 64-bit unsigned integer in decimal to 16-wide hex string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string DecToHex(string data)
        {
            string str = string.Empty;

            if (data.Length != 0)
            {
                // Worked example: "255" parses to 255. GetBytes then yields eight bytes, least
                // significant first on a little-endian host, and Reverse puts them most
                // significant first. ByteToHex gives "00000000000000ff", and ToUpper turns it into
                // "00000000000000FF". The result is always 16 characters, because a ulong is
                // always eight bytes.
                str = ByteToHex(Reverse(BitConverter.GetBytes(Convert.ToUInt64(data, 10)))).
                    PadLeft(16, '0').ToUpper();
            }
            return str;
        }

        /// <summary>
        /// Formats each row as an eight-digit hex offset, the hex byte values and then a character
        /// column; a null input returns "&lt;null&gt;". With the default 16 bytes per row, the hex
        /// starts at column 11 and the characters at 11 + 48 + 1 + 2 = 62. Each line is then 78
        /// characters plus the newline.
        /// </summary>
        public static string HexDump(byte[] bytes, int bytesPerLine = 16)
        {

            if (bytes == null)
            {
                return "<null>";
            }

            int bytesLength = bytes.Length;

            char[] HexChars = "0123456789ABCDEF".ToCharArray();

            int firstHexColumn =
            8                   // 8 characters for the address
            + 3;                  // 3 spaces

            int firstCharColumn = firstHexColumn
            + bytesPerLine * 3       // - 2 digit for the hexadecimal value and 1 space
            + (bytesPerLine - 1) / 8 // - 1 extra space every 8 characters from the 9th
            + 2;                  // 2 spaces 

            int lineLength = firstCharColumn
            + bytesPerLine           // - characters to show the ascii value
            + Environment.NewLine.Length; // Carriage return and line feed (should normally be 2)

            // One buffer is reused for every row, so every position a row does not fill must be
            // overwritten. Otherwise values from the previous row would show through.
            char[] line = (new String(' ', lineLength - Environment.NewLine.Length) + Environment.NewLine).ToCharArray();

            // Ceiling division: 17 bytes at 16 per row gives 2 lines, and this only sizes the
            // StringBuilder.
            int expectedLines = (bytesLength + bytesPerLine - 1) / bytesPerLine;

            StringBuilder result = new StringBuilder(expectedLines * lineLength);

            for (int i = 0; i < bytesLength; i += bytesPerLine)
            {
                // Writes the row offset i as eight hex digits, most significant nibble first; for
                // example, i = 32 gives "00000020".
                line[0] = HexChars[(i >> 28) & 0xF];
                line[1] = HexChars[(i >> 24) & 0xF];
                line[2] = HexChars[(i >> 20) & 0xF];
                line[3] = HexChars[(i >> 16) & 0xF];
                line[4] = HexChars[(i >> 12) & 0xF];
                line[5] = HexChars[(i >> 8) & 0xF];
                line[6] = HexChars[(i >> 4) & 0xF];
                line[7] = HexChars[(i >> 0) & 0xF];

                int hexColumn = firstHexColumn;
                int charColumn = firstCharColumn;

                for (int j = 0; j < bytesPerLine; j++)
                {
                    // Adds one extra space before every eighth byte after the first, splitting a
                    // 16-byte row into two groups of eight.
                    if (j > 0 && (j & 7) == 0) hexColumn++;
                    // Past the end of the data, the last row is blanked with spaces so that its
                    // columns stay aligned.
                    if (i + j >= bytesLength)
                    {
                        line[hexColumn] = ' ';
                        line[hexColumn + 1] = ' ';
                        line[charColumn] = ' ';
                    }
                    else
                    {
                        byte b = bytes[i + j];
                        line[hexColumn] = HexChars[(b >> 4) & 0xF];
                        line[hexColumn + 1] = HexChars[b & 0xF];
                        // Bytes below 32 are shown as '·'. Every other byte is cast straight to
                        // char.
                        line[charColumn] = (b < 32 ? '·' : (char)b);
                    }
                    hexColumn += 3;
                    charColumn++;
                }
                result.Append(line);
            }
            return result.ToString();
        }


        /// <summary>
        /// Utility method to provide the OATH counter.
        /// </summary>
        /// <param name="t0">start time (T0) in seconds since Unix base time (epoch) for counter (defacto standard is to use unix time)</param>
        /// <param name="nTimeWindow">time window (x) in seconds for calcuting offset from T0</param>
        /// <returns>eg: 20, which indicates the start of the OATH counter is 20 time windows after T0 for this client. This is based on RFC6238 OATH specification.</returns>
        public static long GetCurrentTimeCounter(long t0, int nTimeWindow)
        {
            // Counts whole time windows since t0 by integer division. For example, t0 = 0 and a
            // 30-second window at Unix time 59 give 1, and at time 60 they give 2.
            return ((int)GetCurrentUnixTime() - t0) / nTimeWindow;
        }

        public static long GetCurrentUnixTime()
        {
            DateTime utcTime = DateTime.UtcNow;
            DateTime epoch = new DateTime(1970, 01, 01, 0, 0, 0);

            // Seconds since 1970-01-01, with the fraction dropped by the cast.
            long unixTime = (int)(utcTime - epoch).TotalSeconds;

            return unixTime;
        }

        /// <summary>
        /// Utility function and helper - gets displayable text colors in earlier Reflection API's
        /// </summary>
        /// <returns>A non-duplicated collection of available foreground colors to display</returns>
        public static System.Collections.ArrayList GetDisplayableTextColors()
        {
            // Keeps the KnownColor names, in enum order, that are not also property names on
            // SystemColors and are not "Transparent".
            string[] knowns = Enum.GetNames(typeof(System.Drawing.KnownColor));

            string[] systems = new string[typeof(System.Drawing.SystemColors).GetProperties().Length];
            int i = 0;

            foreach (System.Reflection.PropertyInfo piSysColor in typeof(System.Drawing.SystemColors).GetProperties())
            {
                systems[i++] = piSysColor.Name;
            }

            System.Collections.ArrayList textColors = new System.Collections.ArrayList();

            foreach (string colorItem in knowns)
            {
                if (Array.IndexOf(systems, colorItem) >= 0)
                {
                    continue;
                }

                if (colorItem.Equals("Transparent"))
                {
                    continue;
                }

                textColors.Add(colorItem);
            }

            return textColors;
        }


        /// <summary>
        /// Null or empty entropy becomes the default entropy. The text is encoded as UTF-8 and the
        /// entropy as ASCII, and the protected bytes come back as lowercase hex. Any failure
        /// returns null and puts the exception message in errorMessage, which is left as it was on
        /// success.
        /// </summary>
        public static string Protect(string data, string aditionalEntropy, ref string errorMessage)
        {
            try
            {
                byte[] additionalEntropyBytes = null;

                if (string.IsNullOrEmpty(aditionalEntropy))
                {
                    aditionalEntropy = defaultEntropy;
                }

                additionalEntropyBytes = System.Text.Encoding.ASCII.GetBytes(aditionalEntropy);

                byte[] protectedData = Protect(System.Text.Encoding.UTF8.GetBytes(data), additionalEntropyBytes, ref errorMessage);

                return (protectedData == null) ? null : ByteToHex(protectedData);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Null and empty entropy are both replaced by the default, so callers may use either one
        /// interchangeably, provided Unprotect gets the same input.
        /// </summary>
        public static Byte[] Protect(byte[] data, byte[] aditionalEntropy, ref string errorMessage)
        {
            try
            {
                if (aditionalEntropy == null)
                {
                    aditionalEntropy = System.Text.Encoding.ASCII.GetBytes(defaultEntropy);
                }
                else
                {
                    if (aditionalEntropy.Length == 0)
                    {
                        aditionalEntropy = System.Text.Encoding.ASCII.GetBytes(defaultEntropy);
                    }
                }

                // CurrentUser scope means only the same Windows user account can unprotect the
                // result.
                return System.Security.Cryptography.ProtectedData.Protect(data, aditionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Reverses the string Protect: it decodes the hex with HexToByte, unprotects the bytes and
        /// decodes them as UTF-8. It applies the same entropy fallback, so the entropy given here
        /// must match the one given to Protect.
        /// </summary>
        public static string Unprotect(string data, string aditionalEntropy, ref string errorMessage)
        {
            try
            {
                byte[] additionalEntropyBytes = null;

                if (string.IsNullOrEmpty(aditionalEntropy))
                {
                    aditionalEntropy = defaultEntropy;
                }

                additionalEntropyBytes = System.Text.Encoding.ASCII.GetBytes(aditionalEntropy);

                byte[] unprotectedData = Unprotect(HexToByte(data), additionalEntropyBytes, ref errorMessage);

                return (unprotectedData == null) ? null : System.Text.Encoding.UTF8.GetString(unprotectedData);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Uses the same entropy fallback and the same CurrentUser scope as the byte Protect. A
        /// wrong key, wrong entropy or another user account makes ProtectedData throw, which comes
        /// back as null with the exception message in errorMessage.
        /// </summary>
        public static Byte[] Unprotect(byte[] data, byte[] aditionalEntropy, ref string errorMessage)
        {
            try
            {
                if (aditionalEntropy == null)
                {
                    aditionalEntropy = System.Text.Encoding.ASCII.GetBytes(defaultEntropy);
                }
                else
                {
                    if (aditionalEntropy.Length == 0)
                    {
                        aditionalEntropy = System.Text.Encoding.ASCII.GetBytes(defaultEntropy);
                    }
                }

                return System.Security.Cryptography.ProtectedData.Unprotect(data, aditionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }


    }
}
