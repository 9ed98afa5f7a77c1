// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// The objects of one kind under a parent, in catalog order. Name indexers give null for a
    /// name that is not there. Enumeration is untyped, as callers cast each item.
    /// </summary>
    public class SmoCollectionBase<T> : IEnumerable
    {
        internal List<T> Items;

        internal SmoCollectionBase(IEnumerable<T> items)
        {
            this.Items = items.ToList();
        }

        public int Count
        {
            get { return this.Items.Count; }
        }

        public T this[int index]
        {
            get { return this.Items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }
    }

    public class DatabaseCollection : SmoCollectionBase<Database>
    {
        internal DatabaseCollection(IEnumerable<Database> items) : base(items)
        {
        }

        public Database this[string name]
        {
            // Names are matched here with case-sensitive ordinal equality, and the same holds for
            // the other name indexers in this file. Microsoft's SMO compares names by the
            // collation of the server or database instead, so under a case-insensitive collation
            // it finds a name whatever its case.
            get { return this.Items.FirstOrDefault(d => d.Name == name); }
        }
    }

    public class TableCollection : SmoCollectionBase<Table>
    {
        private readonly Database parent;

        internal TableCollection(Database parent) : base(parent.FindElement().Elements("Table").Select(e => new Table(parent, e)))
        {
            this.parent = parent;
        }

        public Table this[string name, string schema]
        {
            get { return this.Items.FirstOrDefault(t => t.Name == name && t.Schema == schema); }
        }

        /// <summary>
        /// Reads the catalog file again and builds the tables anew.
        /// </summary>
        public void Refresh()
        {
            this.parent.Server.Load();
            this.Items = this.parent.FindElement().Elements("Table").Select(e => new Table(this.parent, e)).ToList();
        }
    }

    public class ColumnCollection : SmoCollectionBase<Column>
    {
        private readonly Table parent;

        internal ColumnCollection(Table parent) : base(parent.FindElement().Elements("Column").Select(e => new Column(parent, e)))
        {
            this.parent = parent;
        }

        public Column this[string name]
        {
            get { return this.Items.FirstOrDefault(c => c.Name == name); }
        }

        /// <summary>
        /// Reads the catalog file again and builds the columns anew.
        /// </summary>
        public void Refresh()
        {
            this.parent.Server.Load();
            this.Items = this.parent.FindElement().Elements("Column").Select(e => new Column(this.parent, e)).ToList();
        }
    }

    public class ExtendedPropertyCollection : SmoCollectionBase<ExtendedProperty>
    {
        internal ExtendedPropertyCollection(IEnumerable<ExtendedProperty> items) : base(items)
        {
            this.Items.ForEach(p => p.Collection = this);
        }

        public ExtendedProperty this[string name]
        {
            get { return this.Items.FirstOrDefault(p => p.Name == name); }
        }

        /// <summary>
        /// Kept in memory until the parent's Alter. A name that is already there throws.
        /// </summary>
        public void Add(ExtendedProperty extendedProperty)
        {
            if (this[extendedProperty.Name] != null)
            {
                throw new ArgumentException(String.Format("The extended property '{0}' already exists.", extendedProperty.Name));
            }

            extendedProperty.Collection = this;
            this.Items.Add(extendedProperty);
        }

        internal void Remove(ExtendedProperty extendedProperty)
        {
            this.Items.Remove(extendedProperty);
        }
    }

    public class ForeignKeyCollection : SmoCollectionBase<ForeignKey>
    {
        internal ForeignKeyCollection(IEnumerable<ForeignKey> items) : base(items)
        {
        }
    }

    public class ForeignKeyColumnCollection : SmoCollectionBase<ForeignKeyColumn>
    {
        internal ForeignKeyColumnCollection(IEnumerable<ForeignKeyColumn> items) : base(items)
        {
        }
    }

    public class StoredProcedureCollection : SmoCollectionBase<StoredProcedure>
    {
        internal StoredProcedureCollection(IEnumerable<StoredProcedure> items) : base(items)
        {
        }
    }

    public class StoredProcedureParameterCollection : SmoCollectionBase<Parameter>
    {
        internal StoredProcedureParameterCollection(IEnumerable<Parameter> items) : base(items)
        {
        }
    }
}
