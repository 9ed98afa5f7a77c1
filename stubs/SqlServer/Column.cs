// Stand-in for SQL Server at SMO's surface (see README.md): not Microsoft's SMO.
using System;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Column : NamedSmoObject
    {
        private readonly Table table;

        internal Column(Table table, XElement element) : base(table.Server, element)
        {
            this.table = table;
            this.ReadState(element);
        }

        public DataType DataType { get; private set; }

        public bool Nullable { get; private set; }

        public bool Identity { get; private set; }

        public bool RowGuidCol { get; private set; }

        public bool InPrimaryKey { get; private set; }

        internal override XElement FindElement()
        {
            return this.FindChild(this.table.FindElement(), "Column");
        }

        internal override void ReadState(XElement element)
        {
            base.ReadState(element);
            this.DataType = new DataType(
                (SqlDataType)Enum.Parse(typeof(SqlDataType), (string)element.Attribute("DataType")),
                (int?)element.Attribute("MaximumLength") ?? 0);
            this.Nullable = (bool?)element.Attribute("Nullable") ?? true;
            this.Identity = Flag(element, "Identity");
            this.RowGuidCol = Flag(element, "RowGuidCol");
            this.InPrimaryKey = Flag(element, "InPrimaryKey");
        }
    }

    /// <summary>
    /// SMO's DataType also has public constructors and carries a Name, a numeric precision and a
    /// scale; this stub keeps only SqlDataType and MaximumLength, set internally from the catalog.
    /// </summary>
    public class DataType
    {
        internal DataType(SqlDataType sqlDataType, int maximumLength)
        {
            this.SqlDataType = sqlDataType;
            this.MaximumLength = maximumLength;
        }

        public SqlDataType SqlDataType { get; private set; }

        /// <summary>
        /// -1 stands for MAX.
        /// </summary>
        public int MaximumLength { get; private set; }

        /// <summary>
        /// The SQL type name: "nvarchar" for NVarChar and NVarCharMax, "int" for Int.
        /// </summary>
        public override string ToString()
        {
            string name = this.SqlDataType.ToString().ToLowerInvariant();
            return name.EndsWith("max") ? name.Substring(0, name.Length - 3) : name;
        }
    }

    public enum SqlDataType
    {
        BigInt,
        Binary,
        Bit,
        Char,
        Date,
        DateTime,
        DateTimeOffset,
        Decimal,
        Float,
        Image,
        Int,
        Money,
        NChar,
        NText,
        Numeric,
        NVarChar,
        NVarCharMax,
        Real,
        SmallDateTime,
        SmallInt,
        SmallMoney,
        Text,
        Time,
        Timestamp,
        TinyInt,
        UniqueIdentifier,
        VarBinary,
        VarBinaryMax,
        VarChar,
        VarCharMax,
        Xml
    }
}
