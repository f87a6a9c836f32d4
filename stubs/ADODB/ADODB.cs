// Stand-in for the ADODB interop assembly (Microsoft ActiveX Data Objects), which is a Windows COM
// library. Only the members the add-in calls: an in-memory client recordset whose Save writes the
// ADO XML persist format, and a text stream to read that XML back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ADODB
{
    public enum CursorLocationEnum { adUseServer = 2, adUseClient = 3 }
    public enum CursorTypeEnum { adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3, adLockBatchOptimistic = 4 }
    public enum PersistFormatEnum { adPersistADTG = 0, adPersistXML = 1 }
    [Flags]
    public enum FieldAttributeEnum { adFldUnspecified = -1, adFldIsNullable = 0x20 }
    public enum DataTypeEnum
    {
        adTinyInt = 16, adSmallInt = 2, adInteger = 3, adBigInt = 20, adUnsignedTinyInt = 17, adUnsignedSmallInt = 18,
        adUnsignedInt = 19, adUnsignedBigInt = 21, adSingle = 4, adDouble = 5, adCurrency = 6, adBoolean = 11,
        adIUnknown = 13, adChar = 129, adVarChar = 200, adDate = 7
    }

    public interface Recordset
    {
        CursorLocationEnum CursorLocation { get; set; }
        Fields Fields { get; }
        void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
        void AddNew(object FieldList, object Values);
        void Save(object Destination, PersistFormatEnum PersistFormat);
    }

    public class RecordsetClass : Recordset
    {
        internal readonly List<object[]> rows = new List<object[]>();
        internal int current = -1;
        private readonly Fields fields;

        public RecordsetClass() { fields = new Fields(this); }

        public CursorLocationEnum CursorLocation { get; set; }
        public Fields Fields { get { return fields; } }

        /// <summary>
        /// Source, connection, cursor type, lock type and options are all ignored: this stub only
        /// empties its rows, where ADO opens the given source.
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            rows.Clear();
            current = -1;
        }

        /// <summary>
        /// FieldList and Values are ignored and the new row starts with every field null, whereas
        /// ADO's AddNew sets the listed fields to the given values.
        /// </summary>
        public void AddNew(object FieldList, object Values)
        {
            rows.Add(new object[fields.Count]);
            current = rows.Count - 1;
        }

        /// <summary>
        /// Only an XML save into a StreamClass works here; ADO can also save to a file name or in
        /// ADTG format, which this stub rejects with NotSupportedException.
        /// </summary>
        public void Save(object Destination, PersistFormatEnum PersistFormat)
        {
            StreamClass stream = Destination as StreamClass;
            if (stream == null || PersistFormat != PersistFormatEnum.adPersistXML)
                throw new NotSupportedException("Only saving as XML into a Stream is supported.");
            stream.WriteText(ToXml());
        }

        private string ToXml()
        {
            const string s = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882", dt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882",
                rs = "urn:schemas-microsoft-com:rowset", z = "#RowsetSchema";
            StringBuilder text = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                w.WriteStartElement("xml");
                w.WriteAttributeString("xmlns", "s", null, s);
                w.WriteAttributeString("xmlns", "dt", null, dt);
                w.WriteAttributeString("xmlns", "rs", null, rs);
                w.WriteAttributeString("xmlns", "z", null, z);
                w.WriteStartElement("Schema", s);
                w.WriteAttributeString("id", "RowsetSchema");
                w.WriteStartElement("ElementType", s);
                w.WriteAttributeString("name", "row");
                w.WriteAttributeString("content", "eltOnly");
                w.WriteAttributeString("updatable", rs, "true");
                for (int i = 0; i < fields.Count; i++)
                {
                    Field f = fields[i];
                    w.WriteStartElement("AttributeType", s);
                    w.WriteAttributeString("name", "c" + i.ToString(CultureInfo.InvariantCulture));
                    w.WriteAttributeString("name", rs, f.Name);
                    w.WriteAttributeString("number", rs, (i + 1).ToString(CultureInfo.InvariantCulture));
                    if ((f.Attributes & FieldAttributeEnum.adFldIsNullable) != 0)
                        w.WriteAttributeString("nullable", rs, "true");
                    w.WriteAttributeString("write", rs, "true");
                    w.WriteStartElement("datatype", s);
                    w.WriteAttributeString("type", dt, XmlType(f.Type));
                    if (f.DefinedSize > 0)
                        w.WriteAttributeString("maxLength", dt, f.DefinedSize.ToString(CultureInfo.InvariantCulture));
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteStartElement("extends", s);
                w.WriteAttributeString("type", "rs:rowbase");
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteStartElement("data", rs);
                foreach (object[] row in rows)
                {
                    w.WriteStartElement("row", z);
                    for (int i = 0; i < row.Length; i++)
                    {
                        if (row[i] == null || row[i] is DBNull)
                            continue;
                        w.WriteAttributeString("c" + i.ToString(CultureInfo.InvariantCulture), Convert.ToString(row[i], CultureInfo.InvariantCulture));
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return text.ToString();
        }

        private static string XmlType(DataTypeEnum type)
        {
            switch (type)
            {
                case DataTypeEnum.adBoolean: return "boolean";
                case DataTypeEnum.adDate: return "dateTime";
                case DataTypeEnum.adDouble: case DataTypeEnum.adSingle: case DataTypeEnum.adCurrency: return "float";
                case DataTypeEnum.adTinyInt: case DataTypeEnum.adSmallInt: case DataTypeEnum.adInteger:
                case DataTypeEnum.adUnsignedTinyInt: case DataTypeEnum.adUnsignedSmallInt: return "int";
                case DataTypeEnum.adBigInt: case DataTypeEnum.adUnsignedInt: case DataTypeEnum.adUnsignedBigInt: return "i8";
                default: return "string";
            }
        }
    }

    public class Fields
    {
        private readonly RecordsetClass owner;
        private readonly List<Field> list = new List<Field>();

        internal Fields(RecordsetClass owner) { this.owner = owner; }

        public int Count { get { return list.Count; } }
        public Field this[object Index]
        {
            get { return list[Convert.ToInt32(Index, CultureInfo.InvariantCulture)]; }
        }

        public void Append(string Name, DataTypeEnum Type, int DefinedSize, FieldAttributeEnum Attrib, object FieldValue)
        {
            list.Add(new Field(owner, list.Count, Name, Type, DefinedSize, Attrib));
        }
    }

    public class Field
    {
        private readonly RecordsetClass owner;
        private readonly int ordinal;

        internal Field(RecordsetClass owner, int ordinal, string name, DataTypeEnum type, int definedSize, FieldAttributeEnum attributes)
        {
            this.owner = owner; this.ordinal = ordinal; Name = name; Type = type; DefinedSize = definedSize; Attributes = attributes;
        }

        public string Name { get; private set; }
        public DataTypeEnum Type { get; private set; }
        public int DefinedSize { get; private set; }
        public FieldAttributeEnum Attributes { get; private set; }
        public object Value
        {
            get { return owner.rows[owner.current][ordinal]; }
            set { owner.rows[owner.current][ordinal] = value; }
        }
    }

    public interface Stream
    {
        int Size { get; }
        string ReadText(int NumChars);
    }

    public class StreamClass : Stream
    {
        private string text = string.Empty;
        private int position;

        public int Size { get { return Encoding.UTF8.GetByteCount(text); } }

        /// <summary>
        /// A negative count such as ADO's adReadAll (-1) makes Substring throw here, whereas ADO
        /// then reads the rest of the stream.
        /// </summary>
        public string ReadText(int NumChars)
        {
            int count = Math.Min(NumChars, text.Length - position);
            string result = text.Substring(position, count);
            position += count;
            return result;
        }

        internal void WriteText(string value)
        {
            text += value;
        }
    }
}
