/*
 * Checks OathAuthenticationApi's code generation and its look-ahead search. HOTP codes are
 * compared for counters 0 to 9 and an eight-digit code at time step 1; Authenticate must find a
 * matching counter within its window and write it back through ref; OCRA must give the same code
 * for a counter with an extra leading zero byte.
 */
using System.Text;
using MelbeTor.Crypto;
using Xunit;

namespace Security.Tests;

public class OathAuthenticationApiTests
{
    private static readonly byte[] Rfc4226Secret = Encoding.ASCII.GetBytes("12345678901234567890");

    [Fact]
    public void HotpGivesTheValuesOfRfc4226()
    {
        string[] expected = { "755224", "287082", "359152", "969429", "338314", "254676", "287922", "162583", "399871", "520489" };
        var api = new OathAuthenticationApi();

        for (int counter = 0; counter < expected.Length; counter++)
        {
            // Counter i must give expected[i].
            Assert.Equal(expected[counter], api.Hotp(Rfc4226Secret, counter, false, 6));
        }
    }

    [Fact]
    public void TimeCounterCodeGivesTheValueOfRfc6238()
    {
        // Integer division makes 59 / 30 equal 1, so this is the step-1 code in eight digits.
        Assert.Equal("94287082", new OathAuthenticationApi().Hotp(Rfc4226Secret, 59 / 30, false, 8));
    }

    [Fact]
    public void AuthenticateLooksAheadOverEventsAndTimeStepsAndGivesTheCountersThatMatched()
    {
        var api = new OathAuthenticationApi();
        string key = "3132333435363738393031323334353637383930";
        string eventCounter = "0000000000000000", timeCounter = string.Empty;

        Assert.True(api.Authenticate("HmacSHA1", key, null, null, "", "", "", "", "", "", 6, "969429", null, ref eventCounter, ref timeCounter, 5, 1));
        // The match is at counter 3, written back as 16 hex digits, while the empty time counter
        // stays empty.
        Assert.Equal("0000000000000003", eventCounter);
        Assert.Equal(string.Empty, timeCounter);

        eventCounter = string.Empty;
        timeCounter = "0000000000000000";
        Assert.True(api.Authenticate("HmacSHA1", key, null, null, "", "", "", "", "", "", 6, "969429", null, ref eventCounter, ref timeCounter, 2, 5));
        // With the event counter empty and the time counter set, the search runs over time steps
        // and finds step 3.
        Assert.Equal("0000000000000003", timeCounter);

        eventCounter = "0000000000000000";
        timeCounter = string.Empty;
        // From 0 with a window of 3, counter 3 is not reached, so the same code is refused.
        Assert.False(api.Authenticate("HmacSHA1", key, null, null, "", "", "", "", "", "", 6, "969429", null, ref eventCounter, ref timeCounter, 3, 1));
    }

    [Fact]
    public void OcraCounterWithALeadingZeroByteGivesTheCodeOfItsEightBytes()
    {
        var api = new OathAuthenticationApi();
        string key = "3132333435363738393031323334353637383930";

        // 18 hex digits, one leading zero byte more than the 16, must give the same code as the
        // eight-byte form.
        Assert.Equal(api.GenerateOcra("OCRA-1:HOTP-SHA1-6:C-QN08", key, "0000000000000001", "00000000", "", "", ""),
            api.GenerateOcra("OCRA-1:HOTP-SHA1-6:C-QN08", key, "000000000000000001", "00000000", "", "", ""));
    }
}
