/*
 * The start command: `dotnet run --project stubs/Device [-- --data FILE] [--server URL] [--home DIR]`.
 * Prints the screen after each typed command read from standard input.
 */
namespace SOLDETRO.Device;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, server = null, home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".soldetro-device");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--server": server = args[++i]; break;
                case "--home": home = args[++i]; break;
            }
        }
        using var device = new DeviceHost(home, server, data);
        Console.Write(device.Start());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            if (line.Trim() == "quit") break;
            try { Console.Write(device.Command(line)); }
            catch (Exception e) { Console.WriteLine($"[error] {e.GetBaseException().Message}"); }
        }
        return 0;
    }
}
