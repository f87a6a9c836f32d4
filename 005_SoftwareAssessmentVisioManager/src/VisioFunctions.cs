using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using Microsoft.Office.Interop.Visio;
using Debug=System.Diagnostics.Debug;
using Application=Microsoft.Office.Interop.Visio.Application;

namespace SoftwareAssessment.VisioManager
{
	/// <summary>
	/// Common set of Visio functions used by multiple classes in the Visio Manager Module
	/// </summary>
	public static class VisioFunctions
	{
		// Constants
		public const string ApplicationContextString = "/app=";
		public const string ApplicationIndexContextString = "/appIndex=";
		public const string DocumentContextString = "/doc=";
		public const string PageContextString = "/page=";
		public const string ShapeContextString = "/shape=";
		public const string ShapeUContextString = "/shapeU=";
		public const string CommandContextString = "/cmd=";

		private static ResourceManager resourceMgr = new ResourceManager("SoftwareAssessment.VisioManager.VisioResource", Assembly.GetExecutingAssembly());
		public static string GetResourceString(string resKey)
		{
			try
			{
				return resourceMgr.GetString(resKey);
			}
			catch (Exception ex)
			{
				throw new VisioException("Error in getting Resource String", ex);
			}
		}

		// commandString has key=value pattern
		private static string ParseCommandValue(string commandStr)
		{
			if (String.IsNullOrEmpty(commandStr))
			{
				return commandStr;
			}
			// Everything after the first '=' is returned. A token with no '=' gives IndexOf -1, so
			// the whole token comes back unchanged.
			return commandStr.Substring(commandStr.IndexOf("=") + 1);
		}

        public static void GetVisioObjects(string contextStr, Microsoft.Office.Interop.Visio.Application visioApplication, ref Microsoft.Office.Interop.Visio.Document visioDocument, ref Microsoft.Office.Interop.Visio.Page visioPage, ref Microsoft.Office.Interop.Visio.Shape visioShape, ref String appid, ref String cmd)
		{
			try
			{
				// defaults
				bool appIndex;
				String appidValue;
				String appindex;

				String docid;
				String pageid;
				String shapeId;
				String shapeUId;
				String cmdValue;


				appidValue = null;
				appindex = null;
				docid = null;
				pageid = null;
				shapeId = null;
				shapeUId = null;
				cmdValue = null;

				List<String> clist;
				clist = new List<String>();
				// Tokens are split on single spaces, so a value that itself contains a space is
				// cut short. If a key appears more than once, its last occurrence wins.
				clist.AddRange(contextStr.Split(' '));

				clist.ForEach(item =>
				{
					// Contains is a substring match, so "/shapeU=" also matches "/shape=", and
					// "/appIndex=" also matches "/app=". Both fields are then set to the same
					// value; shapeUId is later preferred, and appindex is checked before
					// appidValue, which keeps the overlap harmless.
					if (item.Contains(ApplicationContextString))
					{
						appidValue = ParseCommandValue(item);
					}
					if (item.Contains(ApplicationIndexContextString))
					{
						appindex = ParseCommandValue(item);
					}
					if (item.Contains(DocumentContextString))
					{
						docid = ParseCommandValue(item);
					}
					if (item.Contains(PageContextString))
					{
						pageid = ParseCommandValue(item);
					}
					if (item.Contains(ShapeContextString))
					{
						shapeId = ParseCommandValue(item);
					}
					if (item.Contains(ShapeUContextString))
					{
						shapeUId = ParseCommandValue(item);
					}
					if (item.Contains(CommandContextString))
					{
						cmdValue = ParseCommandValue(item);
					}
				});

				// "/appIndex=" takes precedence over "/app=". With neither present the method
				// returns before cmd or any ref object is assigned, and the callers' values stay
				// as they were.
				appIndex = false;
				if (!String.IsNullOrEmpty(appindex))
				{
					appIndex = true;
					appid = appindex;
				}
				else if (!String.IsNullOrEmpty(appidValue))
				{
					appIndex = false;
					appid = appidValue;
				}
				else
				{
					return;
				}

				cmd = cmdValue;

				if (shapeUId != null)
				{
					shapeId = shapeUId;
				}

				// With "/app=" the document number is a document ID looked up by get_ItemFromID.
				// With "/appIndex=" it is used as a collection index instead. For example,
				// "/appIndex=x /doc=1" selects Documents[1].
				if ((docid != null) && (visioApplication.Documents.Count > 0))
				{
					if (!appIndex)
					{
						visioDocument =
							visioApplication.Documents.get_ItemFromID(
								int.Parse(docid, CultureInfo.InvariantCulture));
					} else
					{
						visioDocument =
							visioApplication.Documents[int.Parse(docid, CultureInfo.InvariantCulture)];
					}
				}
				// Each step depends on the one before. If no document was resolved here or by the
				// caller, the page and shape lookups are skipped, and the ref values they hold are
				// left untouched.
				if ((pageid != null) && (visioDocument != null) && (visioDocument.Pages.Count > 0))
				{
					visioPage = visioDocument.Pages[int.Parse(pageid, CultureInfo.InvariantCulture)];
				}
				if ((shapeId != null) && (visioPage != null) && (visioPage.Shapes.Count > 0))
				{
					// When both "/shape=" and "/shapeU=" are present, the universal name from
					// "/shapeU=" is the one looked up.
					visioShape = visioPage.Shapes.get_ItemU(shapeId);
				}
			}
			catch (Exception ex)
			{
				throw new VisioException("Get Visio Objects", ex);
			}
			
		}

		/// <summary>
		/// Show External Data Window
		/// </summary>
		/// <param name="visioWindow"></param>
		public static void ShowExternalDataWindow(Microsoft.Office.Interop.Visio.Window visioWindow)
		{
			if (visioWindow != null)
			{
				visioWindow.Windows.get_ItemFromID((int)Microsoft.Office.Interop.Visio.VisWinTypes.visWinIDExternalData).Visible = true;
			}
		}

		#region Visio Shape/Page/Document Property functions

		/// <summary>
		/// Update the recordset. Set the given values in the row with the given row id
		/// </summary>
		/// <param name="serverDataRecordSet"></param>
		/// <param name="serverRowId"></param>
		/// <param name="dataTable"></param>
		public static void UpdateDataSetUsingXml(Microsoft.Office.Interop.Visio.DataRecordset serverDataRecordSet, string serverRowId, Hashtable dataTable)
		{
			try
			{
				XmlDocument visioXmlDoc = new XmlDocument();

				// Exit if ther is nothing to update.
				if (serverDataRecordSet == null)
				{
					return;
				}

				if (dataTable == null)
				{
					return;
				}

				// Get the XML string from visio document and load it in an XML doc
				visioXmlDoc.LoadXml(serverDataRecordSet.DataAsXML);

				// Create Namespace Manager to traverse the xml document.
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(visioXmlDoc.NameTable);

				// Get the namespace URI for the "rs" prefix from the current Data using XML document.
				XmlNode rootNode = visioXmlDoc.DocumentElement;

				// Prefixes must be taken from the document's own root, because XPath queries fail
				// on any prefix the namespace manager has not been given.
				string rs = "rs";
				string rsNamespaceURI = rootNode.GetNamespaceOfPrefix(rs);
				nsmgr.AddNamespace(rs, rsNamespaceURI);

				string z = "z";
				string zNamespaceURI = rootNode.GetNamespaceOfPrefix(z);
				nsmgr.AddNamespace(z, zNamespaceURI);

				string s = "s";
				string sNamespaceURI = rootNode.GetNamespaceOfPrefix(s);
				nsmgr.AddNamespace(s, sNamespaceURI);

				

				// Pattern of Xpath to traverse the template XML Doc.
				string schemaXpath;
				string columnName;
				XmlNodeList columnNodeList;
				XmlNode columnNode;
				
				string dataXpath;
				XmlNodeList dataNodeList;

				// Read the schema Xpath of the Visio doc for the column of each key.
				foreach (String key in dataTable.Keys)
				{
					// The key is quoted into the XPath text as it stands, so a key containing an
					// apostrophe produces an invalid expression.
					schemaXpath = string.Format(CultureInfo.CurrentCulture, "//s:Schema/s:ElementType/s:AttributeType[@rs:name={0}]",
						"'" + key + "'");
					columnName = string.Empty;

					// Get the Xpath list of all columns
					columnNodeList = visioXmlDoc.SelectNodes(schemaXpath, nsmgr);
					// If several attribute types match, the last one's "name" is used. If none
					// match, the key itself is used as the column attribute name.
					foreach (var item in columnNodeList)
					{
						columnNode = (XmlNode) item;
						columnName = columnNode.Attributes["name"].Value;
					}

					if (string.IsNullOrEmpty(columnName))
					{
						columnName = key;
					}

					// Get a list of all the rows whose first column match the given row id.
					dataXpath = string.Format(CultureInfo.CurrentCulture, "//rs:data/z:row[@c0={0}]",
					    "'" + serverRowId + "'");
					dataNodeList = visioXmlDoc.SelectNodes(dataXpath, nsmgr);

					// Set the new value in each matching row.
					foreach (var item in dataNodeList)
					{
						columnNode = (XmlNode) item;
						// If a matching row lacks the column attribute, Attributes[...] returns
						// null and the call throws. The throw is wrapped in VisioException below.
						columnNode.Attributes[columnName].Value = dataTable[key].ToString();
					}
				}

				// Update visio object with new xml.
				serverDataRecordSet.RefreshUsingXML(visioXmlDoc.InnerXml);
			}
			catch (ThreadAbortException )
			{
				// DO NOTHING
			}
			catch (VisioException ex)
			{
				// The nested VisioException is unwrapped so that only the original cause is kept.
				throw new VisioException("Update DataSet Using XML", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Update DataSet Using XML", ex);
			}
			
		}

		/// <summary>
		/// Update the recordset. Add a new row to the given recordset
		/// </summary>
		/// <param name="serverDataRecordSet"></param>
		public static void AddDataSetUsingXml(Microsoft.Office.Interop.Visio.DataRecordset serverDataRecordSet)
		{
			try
			{
				// Exit if ther is nothing to add.
				if (serverDataRecordSet == null)
				{
					return;
				}

				// Get the XML string from visio document and load it in an XML doc
				XmlDocument visioXmlDoc = new XmlDocument();
				visioXmlDoc.LoadXml(serverDataRecordSet.DataAsXML);

				// Create Namespace Manager to traverse the xml document.
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(visioXmlDoc.NameTable);

				// Get the namespace URI for the "rs" prefix from the current Data using XML document.
				XmlNode rootNode = visioXmlDoc.DocumentElement;

				string rs = "rs";
				string rsNamespaceURI = rootNode.GetNamespaceOfPrefix(rs);
				nsmgr.AddNamespace(rs, rsNamespaceURI);

				string z = "z";
				string zNamespaceURI = rootNode.GetNamespaceOfPrefix(z);
				nsmgr.AddNamespace(z, zNamespaceURI);

				string s = "s";
				string sNamespaceURI = rootNode.GetNamespaceOfPrefix(s);
				nsmgr.AddNamespace(s, sNamespaceURI);

				// Pattern of Xpath to traverse the template XML Doc.
				string dataXpath = "//rs:data";

				XmlNodeList dataNodeList;
				dataNodeList = visioXmlDoc.SelectNodes(dataXpath, nsmgr);

				// Traverse the nodelist and create new nodes by cloning existing nodes.
				foreach (XmlNode item in dataNodeList)
				{
					// The new row is a deep copy of the first row, so all its other column values
					// are copies of that row's. Its c0 is the last row's c0 plus one; for example,
					// last c0 "7" gives "8". A non-numeric c0, or an empty rs:data element,
					// throws.
					XmlNode newNode = item.FirstChild.CloneNode(true);
					newNode.Attributes["c0"].Value = Convert.ToString(Convert.ToInt32(item.LastChild.Attributes["c0"].Value,
					   CultureInfo.InvariantCulture) + 1, CultureInfo.InvariantCulture);

					item.AppendChild(newNode);
				}

				// Update visio object with new xml.
				serverDataRecordSet.RefreshUsingXML(visioXmlDoc.InnerXml);
			}
			catch (ThreadAbortException )
			{
				// DO NOTHING
			}
			catch (VisioException ex)
			{
				throw new VisioException("Update DataSet Using XML", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Update DataSet Using XML", ex);
			}
			
		}

		/// <summary>
		/// Add Page Property
		/// </summary>
		/// <param name="visioPage"></param>
		/// <param name="propName"></param>
		/// <param name="propValue"></param>
		public static void AddPageProperty(Microsoft.Office.Interop.Visio.Page visioPage, string propName, string propValue)
		{
			if (visioPage == null)
			{
				return;
			}

			// The section check runs before the try block, so Visio errors raised here are not
			// wrapped in VisioException.
			bool sectionExists = Convert.ToBoolean(visioPage.PageSheet.get_SectionExists((short) VisSectionIndices.visSectionUser, 0));

			var setName = "User." + propName;
			try
			{
				if (!sectionExists)
				{
					visioPage.PageSheet.AddSection((short) VisSectionIndices.visSectionUser);
				}

				// Add if Cell already doesn't exist.
				if (!Convert.ToBoolean(visioPage.PageSheet.get_CellExistsU(setName, 0)))
				{
					visioPage.PageSheet.AddNamedRow((short) VisSectionIndices.visSectionUser, propName, 0);
				}

				// The value is wrapped in quotes so the formula stores a string literal. A quote
				// inside propValue is not escaped.
				visioPage.PageSheet.get_CellsU(setName).FormulaU = "\"" + propValue + "\"";
			}
			catch (VisioException ex)
			{
				throw new VisioException("Add Page Property", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Add Page Property", ex);
			}
		}

		/// <summary>
		/// Update Document Property
		/// </summary>
		/// <param name="vsoDocument"></param>
		/// <param name="propSection"></param>
		/// <param name="propName"></param>
		/// <param name="propValue"></param>
		public static void UpdateDocumentProperty(Microsoft.Office.Interop.Visio.Document vsoDocument, short propSection, string propName, string propValue)
		{
			if (vsoDocument == null)
			{
				return;
			}

			bool sectionExists = Convert.ToBoolean(vsoDocument.DocumentSheet.get_SectionExists(propSection, 0));

			try
			{
				var setName = string.Empty;
				// Only the User and Prop sections get a prefix. With any other section index,
				// setName stays empty and the cell name is just propName.
				switch (propSection)
				{
					case (short) VisSectionIndices.visSectionUser:
						setName = "User.";
						break;
					case (short) VisSectionIndices.visSectionProp:
						setName = "Prop.";
						break;
				}

				var setFullName =  setName + propName;

				var cellPath = setFullName + ".Value";

				if (!sectionExists)
				{
					vsoDocument.DocumentSheet.AddSection(propSection);
				}

				// Add if Cell already doesn't exist.
				if (!Convert.ToBoolean(vsoDocument.DocumentSheet.get_CellExistsU(setFullName, 0)))
				{
					vsoDocument.DocumentSheet.AddNamedRow(propSection, propName, 0);
				}

				// propValue is written as a raw formula with no quotes added, so text values must
				// already be quoted by the caller.
				vsoDocument.DocumentSheet.get_CellsU(cellPath).FormulaU = propValue;
			}
			catch (VisioException ex)
			{
				throw new VisioException("Update User Shape Property", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Update User Shape Property", ex);
			}
		}

		/// <summary>
		/// Update Shape Property
		/// </summary>
		/// <param name="vsoShape"></param>
		/// <param name="propSection"></param>
		/// <param name="propName"></param>
		/// <param name="propValue"></param>
		public static void UpdateShapeProperty(Microsoft.Office.Interop.Visio.Shape vsoShape, short propSection, string propName, string propValue)
		{
			if (vsoShape == null)
				return;

			bool sectionExists = Convert.ToBoolean(vsoShape.get_SectionExists(propSection, 0));
			try
			{
				var setName = string.Empty;
				switch (propSection)
				{
					case (short) VisSectionIndices.visSectionUser:
						setName = "User.";
						break;
					case (short) VisSectionIndices.visSectionProp:
						setName = "Prop.";
						break;
				}

				var setFullName = setName + propName;

                var cellPath = setFullName + ".Value";

				if (!sectionExists)
				{
					vsoShape.AddSection(propSection);
				}

				// Add if Cell already doesn't exist.
				if (!Convert.ToBoolean(vsoShape.get_CellExistsU(setFullName, 0)))
				{
					vsoShape.AddNamedRow(propSection, propName, 0);
				}

				// As with documents, the caller supplies the formula text; nothing is quoted here.
				vsoShape.get_CellsU(cellPath).FormulaU = propValue;
			}
			catch (VisioException ex)
			{
				throw new VisioException("Update User Shape Property", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Update User Shape Property", ex);
			}
		}

		/// <summary>
		/// Get Shape Property
		/// </summary>
		/// <param name="vsoShape"></param>
		/// <param name="sectionProp"></param>
		public static string GetShapeProperty(Microsoft.Office.Interop.Visio.Shape vsoShape, string sectionProp)
		{
			var result = string.Empty;

			if (vsoShape == null)
				return result;

			try
			{
				var cellPath = sectionProp + ".Value";

				// The existence check uses the row name alone, while the read uses "<row>.Value".
				// sectionProp is expected in a form like "Prop.Name".
				if (Convert.ToBoolean(vsoShape.get_CellExistsU(sectionProp, 0)))
				{
					// This returns the formula with its outer quotes trimmed, not the evaluated
					// result. Formulas that are expressions come back as they are written.
					result = vsoShape.get_CellsU(cellPath).FormulaU.Trim(new char[] { '"' });
				}
				return result;
			}
			catch (VisioException ex)
			{
				throw new VisioException("Get Shape Property", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Get Shape Property", ex);
			}
		}

		/// <summary>
		/// Get Shape Property Result
		/// </summary>
		/// <param name="vsoShape"></param>
		/// <param name="sectionProp"></param>
		public static string GetShapePropertyResult(Microsoft.Office.Interop.Visio.Shape vsoShape, string sectionProp)
		{
			var result = string.Empty;

			if (vsoShape == null)
				return result;

			try
			{
				var cellPath = sectionProp + ".Value";

				if (Convert.ToBoolean(vsoShape.get_CellExistsU(sectionProp, 0)))
				{
					// This returns the evaluated result as a string with no unit conversion,
					// unlike GetShapeProperty, which returns the formula text.
					result = vsoShape.get_CellsU(cellPath).get_ResultStrU((short)VisUnitCodes.visNoCast);
				}
				return result;
			}
			catch (VisioException ex)
			{
				throw new VisioException("Get Shape Property Result", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Get Shape Property Result", ex);
			}
		}

		/// <summary>
		/// Get Document Property
		/// </summary>
		/// <param name="vsoDocument"></param>
		/// <param name="sectionProp"></param>
		public static string GetDocumentProperty(Microsoft.Office.Interop.Visio.Document vsoDocument, string sectionProp)
		{
			var result = string.Empty;

			if (vsoDocument == null)
				return result;

			try
			{
				var cellPath = sectionProp + ".Value";

				if (Convert.ToBoolean(vsoDocument.DocumentSheet.get_CellExistsU(sectionProp, 0)))
				{
					result = vsoDocument.DocumentSheet.get_CellsU(cellPath).FormulaU.Trim(new char[] { '"' });
				}
				return result;
			}
			catch (VisioException ex)
			{
				throw new VisioException("Get Document Property", ex.InnerException);
			}
			catch (Exception ex)
			{
				throw new VisioException("Get Document Property", ex);
			}
		}

		/// <summary>
		/// Get Data Recordset
		/// </summary>
		/// <param name="dataRecordsets"></param>
		/// <param name="dataRecordSetName"></param>
		public static DataRecordset GetDataRecordset(DataRecordsets dataRecordsets, string dataRecordSetName)
		{
			// Search the recordsets for the given name.
			if (dataRecordsets != null)
			{
				foreach (DataRecordset visioRecordSet in dataRecordsets)
				{
					// The name comparison is ordinal and case-sensitive, and the first match is
					// returned.
					if (string.Compare(visioRecordSet.Name, dataRecordSetName) == 0)
					{
						return visioRecordSet;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// ShapePropertyExist
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public static bool ShapePropertyExist(Microsoft.Office.Interop.Visio.Shape shape, string propertyName)
		{
			if (shape == null)
			{
				return false;
			}

			// This uses the local-name get_CellExists, while the other helpers use the
			// universal-name ...U variants.
			return Convert.ToBoolean(shape.get_CellExists(propertyName, 0));
		}

		#endregion

		/// <summary>
		/// Data conversions from the Data in an "ADODB.Recordset" to serializable Data in XML.  This
		/// function uses the XML "Recordset serialization format" described at the following URI.
		/// http://msdn2.microsoft.com/en-us/library/Aa365830.aspx
		/// </summary>
		/// <param name="sourceDataTable">Table to convert to an XML string</param>
		/// <returns>String containing a serializable XML representation of the source table</returns>
		/// <remarks>Method uses the XML "Recordset serialization format" described at the following URI.
		/// http://msdn2.microsoft.com/en-us/library/Aa365830.aspx
		/// </remarks>
		public static string ConvertToAdoRecordsetXml(DataTable sourceDataTable)
		{
			string xmlStr = string.Empty;
			try
			{
				ADODB.Recordset recordSet = new ADODB.RecordsetClass();
				ADODB.Stream xmlStream = new ADODB.StreamClass();
				
				if (sourceDataTable == null)
				{
					return null;
				}

				// The recordset created above is replaced by this result. A failure is written to
				// debug output and thrown to the caller.
				recordSet = VisioFunctions.ConvertToAdoRecordset(sourceDataTable);

				recordSet.Save(xmlStream, ADODB.PersistFormatEnum.adPersistXML);
				xmlStr = xmlStream.ReadText(xmlStream.Size);
			}
			catch (VisioException ex)
			{
				throw new VisioException("Convert To Ado Recordset Xml", ex.InnerException);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
				throw new VisioException("Convert To Ado Recordset Xml", ex);
			}

			return xmlStr;
		}

		/// <summary>
		/// Data conversions from the Data in the "DataTable" into a "ADODB.Recordset".  Will allow 
		/// insertion of the DataTable in an effecient manner into the ADODB.Recordset.
		/// </summary>
		/// <param name="sourceDataTable">Source table to convert</param>
		/// <returns>An ADODB.Recordset containing the contents of the sourceDataTable</returns>
		/// <remarks>Uses ADO to perform the data conversions.</remarks>
		public static ADODB.Recordset ConvertToAdoRecordset(DataTable sourceDataTable)
		{
			ADODB.Recordset conversionRecordset = new ADODB.RecordsetClass();
			try
			{
				// Set the cursor location to the client this is required to create a static recordset via code, only
				// client side static recordsets are supported by the ADODB object library.
				conversionRecordset.CursorLocation = ADODB.CursorLocationEnum.adUseClient;

				// Nothing to convert for a null source table
				if (sourceDataTable == null) 
				{
					return null;
				}

				// Create the fields in the recordset by traversing the columns in the source object
				foreach(System.Data.DataColumn aColumn in sourceDataTable.Columns) 
				{
					ADODB.FieldAttributeEnum attributesValue;

					if(aColumn.AllowDBNull)
					{
						attributesValue = ADODB.FieldAttributeEnum.adFldIsNullable;
					} 
					else 
					{
						// All bits set
						attributesValue = unchecked((ADODB.FieldAttributeEnum)(-1));
					}

					conversionRecordset.Fields.Append(aColumn.ColumnName, 
						translateType(aColumn.DataType),
						aColumn.MaxLength, 
						attributesValue, 
						null);
				}

				// Open the empty recordset
				conversionRecordset.Open(Type.Missing, Type.Missing,
					ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, 0);

				// Load recordset with Data from the source table
				foreach(DataRow conversionRow in sourceDataTable.Rows) 
				{
					// add a new record to the recordset
					conversionRecordset.AddNew(Type.Missing, Type.Missing);

					for(int colCount = 0; colCount < sourceDataTable.Columns.Count; colCount++)
					{
						// Identify each field by its ordinal in the collection, faster than by name.
						if (!String.IsNullOrEmpty(conversionRow[colCount].ToString()))
						{
							conversionRecordset.Fields[colCount].Value = conversionRow[colCount];
						}
						else
							conversionRecordset.Fields[colCount].Value = string.Empty;
					}
				}
			} 
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
				throw new VisioException("Convert To Ado Recordset", ex);
			}

			return conversionRecordset;
		}

		/// <summary>
		/// Map a .NET type to the equivalent ADODB data type.
		/// </summary>
		/// <param name="sourceColumnType">a source type for use in mapping to an equivalent ADODB type</param>
		/// <returns>ADODB type as equivalent to the source type</returns>
		private static ADODB.DataTypeEnum translateType(Type sourceColumnType) 
		{
			ADODB.DataTypeEnum translatedType = ADODB.DataTypeEnum.adIUnknown;
			try
			{
				// The match is by full type name. Decimal maps to adCurrency, which is narrower
				// than decimal, and unlisted types fall back to adVarChar.
				switch(sourceColumnType.UnderlyingSystemType.ToString()) 
				{
					case "System.Boolean":
						return ADODB.DataTypeEnum.adBoolean;
					case "System.Byte":
						return ADODB.DataTypeEnum.adUnsignedTinyInt;
					case "System.Char":
						return ADODB.DataTypeEnum.adChar;
					case "System.DateTime":
						return ADODB.DataTypeEnum.adDate;
					case "System.Decimal":
						return ADODB.DataTypeEnum.adCurrency;
					case "System.Double":
						return ADODB.DataTypeEnum.adDouble;
					case "System.Int16":
						return ADODB.DataTypeEnum.adSmallInt;
					case "System.Int32":
						return ADODB.DataTypeEnum.adInteger;
					case "System.Int64":
						return ADODB.DataTypeEnum.adBigInt;
					case "System.SByte":
						return ADODB.DataTypeEnum.adTinyInt;
					case "System.Single":
						return ADODB.DataTypeEnum.adSingle;
					case "System.UInt16":
						return ADODB.DataTypeEnum.adUnsignedSmallInt;
					case "System.UInt32":
						return ADODB.DataTypeEnum.adUnsignedInt;
					case "System.UInt64":
						return ADODB.DataTypeEnum.adUnsignedBigInt;
					case "System.String":
						return ADODB.DataTypeEnum.adVarChar;
					default:
						// Default is adVarChar
						return ADODB.DataTypeEnum.adVarChar;
				                              
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
			}

			return translatedType;
		}
		///<summary>
		/// Toggle Window State
		/// </summary>
		/// <param name="currWindow"></param>
		public static void ToggleWindowState(AddonWindowWrapper currWindow)
		{
			if (currWindow == null)
				return;

			if (currWindow.Visible)
			{
				// Hide the current Window
				currWindow.Visible = false;
			}
			else
			{
				currWindow.Visible = true;
			}
		}
	}
}
