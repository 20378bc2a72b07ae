using System;
using System.IO;
using Stubs;

/// <summary>
/// The servers the program talks to, started once on this machine: the model server stand-in on
/// the sample models, and the licence server stand-in.
/// </summary>
public static class Servers
{
    private static readonly Lazy<ModelServer> _modelServer = new Lazy<ModelServer>(() => new ModelServer(Path.Combine(AppContext.BaseDirectory, "models")));
    private static readonly Lazy<LicenceServer> _licenceServer = new Lazy<LicenceServer>(() => new LicenceServer());

    public static string ModelServerUrl => _modelServer.Value.Url;

    public static string LicenceServerUrl => _licenceServer.Value.Url;
}
