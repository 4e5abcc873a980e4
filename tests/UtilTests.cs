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
}
