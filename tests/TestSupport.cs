using System;
using System.IO;
using System.Reflection;
using AuthServer;
using Xunit;

// The settings file and the forms are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests;

public static class TestSupport
{
    public const string Schema = "DesktopAuthenticator.ApplicationData.xsd";

    /// <summary>
    /// Points the application data folder at a new temporary one, never at the user's own settings
    /// </summary>
    public static void UseNewAppData()
    {
        // A fresh Guid folder per call keeps one test's settings from reaching the next.
        string folder = Path.Combine(Path.GetTempPath(), "SecurityTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Both are set so the settings lookup lands here whichever one it reads.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        Environment.SetEnvironmentVariable("APPDATA", folder);
    }

    public static T Field<T>(object target, string name)
    {
        // Base-class private fields aren't found; a wrong name throws NullReferenceException.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static object Call(object target, string name, params object[] args)
    {
        // Overloaded names throw AmbiguousMatchException; the method's own exceptions come wrapped
        // in TargetInvocationException.
        return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }
}

/// <summary>
/// The auth server stand-in, started in process on a free port of 127.0.0.1
/// </summary>
public class AuthServerFixture : IDisposable
{
    public AuthServerHost Host { get; } = AuthServerHost.StartOnFreePort();

    /// <summary>
    /// Base URL of the .aspx calls
    /// </summary>
    public string Url => Host.Prefix + "AuthServer/";

    /// <summary>
    /// Endpoint of the JSON calls
    /// </summary>
    public string JsonEndPoint => Url + "REST/OathServer.aspx";

    public void Dispose()
    {
        Host.Stop();
    }
}
