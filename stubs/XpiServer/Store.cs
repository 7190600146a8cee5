// Stand-in for the text-database server (not the real product): the in-memory store, filled
// from the seed file at start.
using System;
using System.Collections.Generic;
using System.Xml;

namespace XpiServer
{
    public class User
    {
        public string Name, Password, Queue;
        public bool UserManager, FileManager, SystemManager;
    }

    public partial class Store
    {
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);

        // Refresh token -> user name; access token -> user name.
        public readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();
        public readonly Dictionary<string, string> AccessTokens = new Dictionary<string, string>();

        public Store(string seedPath)
        {
            XmlDocument seed = new XmlDocument();
            seed.Load(seedPath);
            foreach (XmlElement e in seed.DocumentElement.SelectNodes("USER"))
            {
                User user = new User
                {
                    Name = e.GetAttribute("NAME"),
                    Password = e.GetAttribute("PASSWORD"),
                    Queue = e.GetAttribute("QUEUE"),
                    UserManager = Dispatcher.Flag(e, "UM"),
                    FileManager = Dispatcher.Flag(e, "FM"),
                    SystemManager = Dispatcher.Flag(e, "SM"),
                };
                Users[user.Name] = user;
            }
            LoadSeed(seed.DocumentElement);
        }

        // Each area reads its own part of the seed.
        partial void LoadSeed(XmlElement seed);
    }
}
