// Stand-in for the team server's client library, written for this project (not the vendor's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public delegate void WorkItemFieldChangeEventHandler(object sender, WorkItemEventArgs e);

    public class WorkItemEventArgs : EventArgs
    {
        public WorkItemEventArgs(Field field) { Field = field; }
        public Field Field { get; }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }

    public sealed class WorkItem
    {
        bool dirty;

        public WorkItem(WorkItemType type) : this(type, 0, null, true)
        {
            dirty = true;
            Fields["System.Id"].value = 0;
            Fields["System.WorkItemType"].value = type.Name;
            Fields["System.TeamProject"].value = type.Project.Name;
            Fields["System.CreatedBy"].value = Environment.UserName;
        }

        // A copy of the stored values (or of the type's defaults when values is null).
        internal WorkItem(WorkItemType type, int id, IDictionary<string, object> values, bool open)
        {
            Type = type;
            Id = id;
            IsOpen = open;
            var fields = new List<Field>();
            foreach (FieldDefinition d in type.FieldDefinitions)
            {
                object value = d.DefaultValue;
                if (values != null) values.TryGetValue(d.ReferenceName, out value);
                fields.Add(new Field(this, d, value));
            }
            Fields = new FieldCollection(fields);
        }

        public event WorkItemFieldChangeEventHandler FieldChanged;

        public int Id { get; private set; }
        public WorkItemType Type { get; }
        public FieldCollection Fields { get; }
        public bool IsDirty => dirty;
        public bool IsOpen { get; private set; }

        public string Title
        {
            get { return Convert.ToString(this["System.Title"], CultureInfo.InvariantCulture); }
            set { this["System.Title"] = value; }
        }

        public object this[string name]
        {
            get { return Fields[name].Value; }
            set { Fields[name].Value = value; }
        }

        public void Open() { IsOpen = true; }

        public void Save()
        {
            // Only a required field left blank fails here; the real client also refuses a value
            // outside a field's allowed list.
            Field invalid = Fields.FirstOrDefault(f => !f.IsValid);
            if (invalid != null) throw new ValidationException("The field '" + invalid.Name + "' is required and has no value.");
            var data = Type.Project.Store.Data;
            bool isNew = Id == 0;
            lock (data)
            {
                if (Id == 0)
                {
                    Id = data.Items.Keys.DefaultIfEmpty().Max() + 1;
                    Fields["System.Id"].value = Id;
                }
                Dictionary<string, object> row;
                if (!data.Items.TryGetValue(Id, out row)) data.Items[Id] = row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (Field f in Fields) row[f.ReferenceName] = f.Value;
            }
            if (isNew) OnFieldChanged(Fields["System.Id"]);   // the id the save gave
            dirty = false;
        }

        internal void OnFieldChanged(Field field)
        {
            dirty = true;
            FieldChanged?.Invoke(this, new WorkItemEventArgs(field));
        }
    }

    public sealed class FieldCollection : ItemCollection<Field>
    {
        internal FieldCollection(List<Field> items) : base(items) { }
        public bool Contains(string name) => Find(name) != null;
        public Field this[int index] => items[index];
        public Field this[string name] => Find(name) ?? throw new KeyNotFoundException("The work item has no field '" + name + "'.");

        Field Find(string name) => items.Find(f => string.Equals(f.ReferenceName, name, StringComparison.OrdinalIgnoreCase))
            ?? items.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class Field
    {
        readonly FieldDefinition definition;
        internal object value;

        internal Field(WorkItem item, FieldDefinition definition, object value)
        {
            WorkItem = item;
            this.definition = definition;
            this.value = value;
        }

        public string Name => definition.Name;
        public string ReferenceName => definition.ReferenceName;
        public bool IsRequired => definition.IsRequired;
        public bool IsValid => !IsRequired || !string.IsNullOrWhiteSpace(Convert.ToString(value, CultureInfo.InvariantCulture));
        public WorkItem WorkItem { get; }

        public object Value
        {
            get { return value; }
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                WorkItem.OnFieldChanged(this);
            }
        }
    }
}
