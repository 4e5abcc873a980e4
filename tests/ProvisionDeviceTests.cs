/*
 * Checks that asking for provision data from a port with nothing listening gives back a filled
 * error response, code 9999 with a message and no data, rather than throwing.
 */
using System.Net;
using System.Net.Sockets;
using MelbeTor;
using Xunit;

namespace Security.Tests;

public class ProvisionDeviceTests
{
    [Fact]
    public void NoServerListeningGives9999AndNoData()
    {
        // Port 0 lets the OS pick a free port, and stopping the listener leaves it closed, so the
        // request is refused.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        SyleLioClientResponseGetDeviceProvisionData response =
            new SyleLioClient().GetDeviceProvisionData("http://127.0.0.1:" + port + "/AuthServer", null, null, "TOKEN1");

        Assert.Equal(9999, response.ErrorCode);
        Assert.NotEmpty(response.ErrorMsg);
        Assert.Null(response.ProvisionDeviceData);
    }
}
