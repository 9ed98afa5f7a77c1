// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// An object of the catalog that carries extended properties. It finds its element again by
    /// its names, so it keeps working after the catalog is read anew.
    /// </summary>
    public abstract class SqlSmoObject
    {
        internal readonly Server Server;

        internal SqlSmoObject(Server server)
        {
            this.Server = server;
        }

        public ExtendedPropertyCollection ExtendedProperties { get; private set; }

        /// <summary>
        /// Writes the extended properties as they stand in memory to the catalog file.
        /// </summary>
        public void Alter()
        {
            XElement element = this.FindElement();
            element.Elements("ExtendedProperty").Remove();
            element.AddFirst(this.ExtendedProperties.Items.Select(p => new XElement("ExtendedProperty",
                new XAttribute("Name", p.Name), new XAttribute("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
            this.Server.Save();
        }

        /// <summary>
        /// Reads the catalog file again and takes this object's attributes and extended properties
        /// from it; changes not yet altered are lost.
        /// </summary>
        public void Refresh()
        {
            this.Server.Load();
            this.ReadState(this.FindElement());
        }

        internal abstract XElement FindElement();

        internal virtual void ReadState(XElement element)
        {
            this.ExtendedProperties = new ExtendedPropertyCollection(element.Elements("ExtendedProperty")
                .Select(e => new ExtendedProperty(this, (string)e.Attribute("Name"), (string)e.Attribute("Value"))));
        }

        internal static bool Flag(XElement element, string name)
        {
            return (bool?)element.Attribute(name) ?? false;
        }
    }

    public abstract class NamedSmoObject : SqlSmoObject
    {
        internal NamedSmoObject(Server server, XElement element) : base(server)
        {
            this.Name = (string)element.Attribute("Name");
        }

        public string Name { get; private set; }

        internal XElement FindChild(XElement parent, string elementName)
        {
            return parent.Elements(elementName).FirstOrDefault(e => (string)e.Attribute("Name") == this.Name);
        }
    }
}
