// Stand-in for the team server's client library, written for this project (not the vendor's code).
// The "server" is an XML data file; see SampleServer.xml for its format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation
{
    public class TeamFoundationServiceUnavailableException : Exception
    {
        public TeamFoundationServiceUnavailableException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Microsoft.TeamFoundation.Client
{
    public class TeamFoundationServer
    {
        public TeamFoundationServer(string url) { Name = url; }

        public string Name { get; }
        public Uri Uri => new Uri(FullPath);
        internal ServerData Data { get; private set; }

        string FullPath => Path.GetFullPath(Name.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(Name).LocalPath : Name);

        public void EnsureAuthenticated()
        {
            try { Data = ServerData.Get(FullPath); }
            catch (Exception ex)
            {
                throw new TeamFoundationServiceUnavailableException("The team server '" + Name + "' is unavailable: " + ex.Message, ex);
            }
        }
    }

    // The server's data, loaded once per full path and kept in memory; lock on it while using Items.
    internal sealed class ServerData
    {
        static readonly Dictionary<string, ServerData> Cache = new Dictionary<string, ServerData>();

        internal XElement Root;   // projects, work item types and stored queries (read-only)
        internal readonly SortedDictionary<int, Dictionary<string, object>> Items = new SortedDictionary<int, Dictionary<string, object>>();

        internal static ServerData Get(string path)
        {
            lock (Cache)
            {
                ServerData data;
                if (!Cache.TryGetValue(path, out data)) Cache[path] = data = Load(path);
                return data;
            }
        }

        static ServerData Load(string path)
        {
            var data = new ServerData { Root = XDocument.Load(path).Root };
            if (data.Root.Name != "Server") throw new InvalidDataException("The root element is not <Server>.");
            foreach (XElement project in data.Root.Elements("Project"))
                foreach (XElement item in project.Elements("WorkItem"))
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (XAttribute a in item.Attributes()) row[a.Name.LocalName] = a.Value;
                    row.Remove("id");
                    row.Remove("type");
                    row["System.Id"] = (int)item.Attribute("id");
                    row["System.WorkItemType"] = (string)item.Attribute("type");
                    row["System.TeamProject"] = (string)project.Attribute("name");
                    data.Items.Add((int)row["System.Id"], row);
                }
            // Building a store once checks the definitions and that every item has a known type.
            var store = new WorkItemStore(data);
            foreach (var row in data.Items) store.Make(row.Key, row.Value, false);
            return data;
        }
    }
}
