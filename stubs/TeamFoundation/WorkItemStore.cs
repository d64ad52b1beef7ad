// Stand-in for the team server's client library, written for this project (not the vendor's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class WorkItemStore
    {
        internal readonly ServerData Data;
        // Every field a query may name, by reference name and by name.
        internal readonly Dictionary<string, FieldDefinition> KnownFields = new Dictionary<string, FieldDefinition>(StringComparer.OrdinalIgnoreCase);

        public WorkItemStore(TeamFoundationServer server) : this(Connect(server)) { }

        internal WorkItemStore(ServerData data)
        {
            Data = data;
            Projects = new ProjectCollection(data.Root.Elements("Project").Select(p => new Project(this, p)).ToList());
            var defs = WorkItemType.SystemFields.Concat(Projects.SelectMany(p => p.WorkItemTypes).SelectMany(t => t.FieldDefinitions)).ToList();
            foreach (FieldDefinition d in defs) if (!KnownFields.ContainsKey(d.ReferenceName)) KnownFields[d.ReferenceName] = d;
            foreach (FieldDefinition d in defs) if (!KnownFields.ContainsKey(d.Name)) KnownFields[d.Name] = d;
        }

        static ServerData Connect(TeamFoundationServer server)
        {
            server.EnsureAuthenticated();
            return server.Data;
        }

        public ProjectCollection Projects { get; }

        public WorkItem GetWorkItem(int id)
        {
            lock (Data)
            {
                Dictionary<string, object> row;
                // An id the data lacks gives null in this stub, unlike the real client, which
                // throws DeniedOrNotExistException.
                return Data.Items.TryGetValue(id, out row) ? Make(id, row, true) : null;
            }
        }

        public WorkItemCollection Query(string wiql) => Wiql.Run(this, wiql);

        public StoredQuery GetStoredQuery(Guid id) => Projects.SelectMany(p => p.StoredQueries).FirstOrDefault(q => q.QueryGuid == id);

        // A client copy of a stored item; call while holding the lock on Data.
        internal WorkItem Make(int id, Dictionary<string, object> row, bool open)
        {
            Project project = Projects[(string)row["System.TeamProject"]];
            WorkItemType type = project == null ? null : project.WorkItemTypes[(string)row["System.WorkItemType"]];
            if (type == null) throw new InvalidDataException("Work item " + id + " has an unknown project or type.");
            return new WorkItem(type, id, row, open);
        }
    }

    // The read-only list behind each collection of the client.
    public abstract class ItemCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> items;
        internal ItemCollection(List<T> items) { this.items = items; }
        public int Count => items.Count;
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ProjectCollection : ItemCollection<Project>
    {
        internal ProjectCollection(List<Project> items) : base(items) { }
        public Project this[string name] => items.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class Project
    {
        internal Project(WorkItemStore store, XElement xml)
        {
            Store = store;
            Name = (string)xml.Attribute("name");
            WorkItemTypes = new WorkItemTypeCollection(xml.Elements("WorkItemType").Select(t => new WorkItemType(this, t)).ToList());
            StoredQueries = new StoredQueryCollection(xml.Elements("StoredQuery").Select(q => new StoredQuery(q)).ToList());
        }

        public string Name { get; }
        public WorkItemTypeCollection WorkItemTypes { get; }
        public StoredQueryCollection StoredQueries { get; }
        public WorkItemStore Store { get; }
    }

    public sealed class WorkItemTypeCollection : ItemCollection<WorkItemType>
    {
        internal WorkItemTypeCollection(List<WorkItemType> items) : base(items) { }
        public WorkItemType this[string name] => items.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class WorkItemType
    {
        internal static readonly FieldDefinition[] SystemFields =
        {
            new FieldDefinition("ID", "System.Id", false, null),
            new FieldDefinition("Work Item Type", "System.WorkItemType", false, null),
            new FieldDefinition("Team Project", "System.TeamProject", false, null),
            new FieldDefinition("Created By", "System.CreatedBy", false, null),
            new FieldDefinition("Title", "System.Title", false, null),
            new FieldDefinition("State", "System.State", false, null),
            new FieldDefinition("Assigned To", "System.AssignedTo", false, null),
            new FieldDefinition("Description", "System.Description", false, null),
        };

        internal WorkItemType(Project project, XElement xml)
        {
            Project = project;
            Name = (string)xml.Attribute("name");
            var defs = SystemFields.ToList();
            foreach (XElement f in xml.Elements("Field"))
            {
                var def = new FieldDefinition((string)f.Attribute("name"), (string)f.Attribute("refname"), (bool?)f.Attribute("required") == true, (string)f.Attribute("default"));
                int core = defs.FindIndex(d => string.Equals(d.ReferenceName, def.ReferenceName, StringComparison.OrdinalIgnoreCase));
                if (core < 0) defs.Add(def);
                else defs[core] = def;   // a declared core field sets its own name, required and default
            }
            FieldDefinitions = new FieldDefinitionCollection(defs);
        }

        public string Name { get; }
        public FieldDefinitionCollection FieldDefinitions { get; }
        public Project Project { get; }
    }

    public sealed class FieldDefinitionCollection : ItemCollection<FieldDefinition>
    {
        internal FieldDefinitionCollection(List<FieldDefinition> items) : base(items) { }
    }

    public sealed class FieldDefinition
    {
        internal FieldDefinition(string name, string referenceName, bool required, string defaultValue)
        {
            if (name == null || referenceName == null) throw new InvalidDataException("A field needs a name and a refname.");
            Name = name;
            ReferenceName = referenceName;
            IsRequired = required;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public string ReferenceName { get; }
        internal bool IsRequired { get; }
        internal string DefaultValue { get; }
    }

    public sealed class StoredQueryCollection : ItemCollection<StoredQuery>
    {
        internal StoredQueryCollection(List<StoredQuery> items) : base(items) { }
    }

    public sealed class StoredQuery
    {
        internal StoredQuery(XElement xml)
        {
            QueryGuid = new Guid((string)xml.Attribute("guid"));
            Name = (string)xml.Attribute("name");
            QueryText = xml.Value.Trim();
        }

        public string Name { get; }
        public Guid QueryGuid { get; }
        public string QueryText { get; }
    }

    public sealed class WorkItemCollection : ItemCollection<WorkItem>
    {
        internal WorkItemCollection(List<WorkItem> items, FieldDefinitionCollection displayFields) : base(items)
        {
            DisplayFields = displayFields;
        }

        public WorkItem this[int index] => items[index];
        public FieldDefinitionCollection DisplayFields { get; }
    }
}
