// Stand-in for the GS Group GameKit SDK (GSGroupSdk.GameKit): Init keeps a local account in the data
// folder it is given (made once, then reused) and Login signs that local player in.
using System;
using System.IO;

namespace GSGroupSdk
{
    public class Account
    {
        public string name;
        /// <summary>"&lt;user&gt;#&lt;device id&gt;".</summary>
        public string account_id;
    }

    public static class GameKit
    {
        static Account account;

        public static bool Init(string dataPath, string appId, string appSecret)
        {
            if (string.IsNullOrEmpty(dataPath) || string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(appSecret))
                return false;
            Directory.CreateDirectory(dataPath);
            var file = Path.Combine(dataPath, "gamekit_account.txt");
            if (!File.Exists(file))
                File.WriteAllText(file, Environment.UserName + "\n" + Guid.NewGuid().ToString("N"));
            var lines = File.ReadAllLines(file);
            account = new Account { name = lines[0], account_id = lines[0] + "#" + lines[1] };
            return true;
        }

        public static void Login()
        {
            if (account == null) throw new InvalidOperationException("GameKit is not initialized");
        }

        public static Account GetCurrentUser() => account ?? throw new InvalidOperationException("GameKit is not initialized");

        public static string GetDeviceType() =>
            account == null ? throw new InvalidOperationException("GameKit is not initialized") : Environment.OSVersion.Platform.ToString().ToLowerInvariant();

        public static void Shutdown() => account = null;
    }
}
