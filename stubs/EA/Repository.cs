// Stand-in for the EA modelling host's object model, written for this project (not the vendor's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace EA
{
    /// <summary>In-memory model loaded from an XML file (format: see SampleModel.xml).</summary>
    public class Repository
    {
        internal int nextElementId = 1, nextPackageId = 1;
        List<KeyValuePair<string, string>> types = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> kept = new Dictionary<string, string>();

        public Repository() { Models = NewModels(); }

        public Collection Models { get; private set; }
        public bool EnableCache { get; set; }
        public bool EnableUIUpdates { get; set; }
        public bool BatchAppend { get; set; }

        public bool OpenFile(string path)
        {
            int oldEl = nextElementId, oldPkg = nextPackageId;
            nextElementId = nextPackageId = 1;
            try
            {
                var root = XDocument.Load(path).Root;
                var newTypes = root.Elements("type").Select(t => new KeyValuePair<string, string>((string)t.Attribute("name"),
                    string.Join(",", ((string)t.Attribute("stereotypes") ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "")))).ToList();
                var models = NewModels();
                foreach (var x in root.Elements("package")) models.Add(LoadPackage(x, 0));
                types = newTypes; Models = models;
                return true;
            }
            catch (Exception) { nextElementId = oldEl; nextPackageId = oldPkg; return false; }
        }

        public Package GetPackageByID(int id) => AllPackages(Models).FirstOrDefault(p => p.PackageID == id);

        public Element GetElementByID(int id) => AllPackages(Models)
            .SelectMany(p => new[] { p.Element }.Concat(p.Elements.Cast<Element>())).FirstOrDefault(e => e.ElementID == id);

        public string CustomCommand(string className, string methodName, string args)
        {
            switch (className + "." + methodName)
            {
                case "Repository.GetAvailableMetatypes": return string.Join(",", types.Select(t => t.Key));
                case "Repository.GetMetatypesStereotypes":
                    string type = (args ?? "").StartsWith("type=") ? args.Substring(5) : null;
                    return types.FirstOrDefault(t => t.Key == type).Value ?? "";
                case "CTeamServer.GetTFSFieldMappings": return kept.TryGetValue("TFSFieldMappings", out var v) ? v : "";
                case "CTeamServer.SetTFSFieldMappings":
                case "CTeamServer.SetTeamServerConnection": kept[methodName.Substring(3)] = args ?? ""; return "";
                default: return "Error: unknown command";
            }
        }

        public void RefreshModelView(int packageId)
        {
            // Nothing to do: the stand-in has no model view to redraw.
        }

        Collection NewModels() => new Collection((n, t) => new Package(this, nextPackageId, nextElementId, 0, n));

        static IEnumerable<Package> AllPackages(Collection c) =>
            c.Cast<Package>().SelectMany(p => new[] { p }.Concat(AllPackages(p.Packages)));

        Package LoadPackage(XElement x, int parentId)
        {
            var p = new Package(this, (int)x.Attribute("id"), (int)x.Attribute("elementId"), parentId, (string)x.Attribute("name"));
            LoadTags(p.Element, x);
            foreach (var e in x.Elements("element"))
            {
                var el = new Element(this, (int)e.Attribute("id"), p.PackageID, null, null);
                foreach (var a in e.Attributes())
                {
                    var prop = typeof(Element).GetProperty(a.Name.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (prop != null && prop.PropertyType == typeof(string)) prop.SetValue(el, a.Value);
                }
                LoadTags(el, e);
                p.Elements.Add(el);
            }
            foreach (var c in x.Elements("package")) p.Packages.Add(LoadPackage(c, p.PackageID));
            return p;
        }

        static void LoadTags(Element el, XElement x)
        {
            foreach (var t in x.Elements("tagged"))
                ((TaggedValue)el.TaggedValues.AddNew((string)t.Attribute("name"), "")).Value = (string)t.Attribute("value") ?? "";
        }
    }
}
