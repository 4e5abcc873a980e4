/*
 * Tests Util's secret protection, date formatting and hex dump. A protected value comes back only
 * with the entropy used to protect it, and non-ASCII text survives the round trip. A null
 * SqlDateTime formats as empty even when a format is given. The hex dump ends every line with a
 * newline.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using MelbeTor;
using Xunit;

namespace Security.Tests;

public class UtilTests
{
    [Fact]
    public void ProtectedSecretIsUnprotectedOnlyWithItsEntropy()
    {
        // Unprotect reports failure by returning null and putting its message in the ref error
        // argument.
        string error = string.Empty;
        string blob = Util.Protect("3132333435363738393031323334353637383930", null, ref error);

        Assert.NotEqual("3132333435363738393031323334353637383930", blob);
        Assert.Equal("3132333435363738393031323334353637383930", Util.Unprotect(blob, null, ref error));
        Assert.Null(Util.Unprotect(blob, "other entropy", ref error));
        Assert.NotEmpty(error);
        string innerError = string.Empty;
        // The string overload with the wrong entropy gives the same error text as the byte
        // overload called with the hex-decoded blob and the ASCII bytes of that entropy.
        Util.Unprotect(Util.HexToByte(blob), Encoding.ASCII.GetBytes("other entropy"), ref innerError);
        Assert.Equal(innerError, error);

        Assert.Equal("Café Øre", Util.Unprotect(Util.Protect("Café Øre", null, ref error), null, ref error));
    }

    [Fact]
    public void FormatDateTimeOfANullDateIsEmptyWithAFormatToo()
    {
        Assert.Equal(string.Empty, Util.FormatDateTime(CultureInfo.InvariantCulture, SqlDateTime.Null, "yyyy-MM-dd HH:mm"));
        Assert.Equal("2026-12-12 08:30", Util.FormatDateTime(CultureInfo.InvariantCulture, new SqlDateTime(2026, 12, 12, 8, 30, 0), "yyyy-MM-dd HH:mm"));
    }

    [Fact]
    public void HexDumpEndsEachLineWithTheNewLine()
    {
        // 24 bytes make one line of 16 and one of 8. Each line ends with a newline, so the split
        // gives a third, empty element. The second line's offset 00000010 is hex for 16, and its
        // first byte is q, 0x71.
        string[] lines = Util.HexDump(Encoding.ASCII.GetBytes("abcdefghijklmnopqrstuvwx")).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

        Assert.Equal(3, lines.Length);
        Assert.EndsWith("abcdefghijklmnop", lines[0]);
        Assert.StartsWith("00000010   71 72 73", lines[1]);
        Assert.Equal(string.Empty, lines[2]);
    }
}
