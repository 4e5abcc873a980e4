using System;
using System.Text;
using MelbeTor;
using Xunit;

namespace Security.Tests;

public class UtilTests
{
    [Fact]
    public void ProtectedSecretIsUnprotectedOnlyWithItsEntropy()
    {
        string error = string.Empty;
        string blob = Util.Protect("3132333435363738393031323334353637383930", null, ref error);

        Assert.NotEqual("3132333435363738393031323334353637383930", blob);
        Assert.Equal("3132333435363738393031323334353637383930", Util.Unprotect(blob, null, ref error));
        Assert.Null(Util.Unprotect(blob, "other entropy", ref error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void HexDumpEndsEachLineWithTheNewLine()
    {
        string[] lines = Util.HexDump(Encoding.ASCII.GetBytes("abcdefghijklmnopqrstuvwx")).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

        Assert.Equal(3, lines.Length);
        Assert.EndsWith("abcdefghijklmnop", lines[0]);
        Assert.StartsWith("00000010   71 72 73", lines[1]);
        Assert.Equal(string.Empty, lines[2]);
    }
}
