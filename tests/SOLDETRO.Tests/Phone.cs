using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SOLDETRO.Device;
using SOLDETRO.Server;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SOLDETRO.Tests;

/// <summary>Starts the headless phone with a new home folder and the server's data, changed as a test needs.</summary>
static class Phone
{
    public static DeviceHost Start(out string screen, Action<JObject> changeData = null, string home = null)
    {
        string data = null;
        if (changeData != null)
        {
            var json = JObject.Parse(System.IO.File.ReadAllText(ServerHost.DefaultData));
            changeData(json);
            data = Path.Combine(Directory.CreateTempSubdirectory("soldetro-data").FullName, "data.json");
            System.IO.File.WriteAllText(data, json.ToString());
        }
        var device = new DeviceHost(home, dataFile: data);
        screen = device.Start();
        return device;
    }

    /// <summary>The data of the device's in-process server, with what the app stored there.</summary>
    public static Store Store(DeviceHost device) => device.Server.Services.GetRequiredService<Store>();

    /// <summary>Starts and signs in; returns the home page.</summary>
    public static DeviceHost SignIn(string user, string password, out string screen, Action<JObject> changeData = null, string home = null)
    {
        var device = Start(out _, changeData, home);
        device.Type("UserNameEntry", user);
        device.Type("PasswordEntry", password);
        screen = device.Tap("btn_login");
        return device;
    }
}
