// Stand-in for the EA modelling host's object model, written for this project (not the vendor's code).
namespace EA
{
    public class Package
    {
        internal Package(Repository r, int id, int elementId, int parentId, string name)
        {
            PackageID = id;
            Element = new Element(r, elementId, parentId, name, "Package");
            Elements = new Collection((n, t) => new Element(r, r.nextElementId, PackageID, n, t));
            Packages = new Collection((n, t) => new Package(r, r.nextPackageId, r.nextElementId, PackageID, n));
            if (id >= r.nextPackageId) r.nextPackageId = id + 1;
        }
        public int PackageID { get; set; }
        public string Name { get => Element.Name; set => Element.Name = value; }
        public Element Element { get; }
        public Collection Elements { get; }
        public Collection Packages { get; }
    }

    public class Element
    {
        internal Element(Repository r, int id, int packageId, string name, string type)
        {
            ElementID = id; PackageID = packageId; Name = name ?? ""; Type = type ?? "";
            TaggedValues = new Collection((n, t) => new TaggedValue { Name = n, Value = "" });
            if (id >= r.nextElementId) r.nextElementId = id + 1;
        }
        public int ElementID { get; set; }
        public int PackageID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Alias { get; set; } = "";
        public string Status { get; set; } = "";
        public string Difficulty { get; set; } = "";
        public string Priority { get; set; } = "";
        public string Author { get; set; } = "";
        public string Tag { get; set; } = "";
        public string Phase { get; set; } = "";
        public string Version { get; set; } = "";
        public string Notes { get; set; } = "";
        public string Stereotype { get; set; } = "";
        public Collection TaggedValues { get; }
        /// <summary>Changes already live in memory; nothing to write.</summary>
        public bool Update() => true;
    }

    public class TaggedValue
    {
        internal TaggedValue() { }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Update() => true;
    }
}
