using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace SoftwareAssessment.UtilityManager
{
	/// <summary>
	/// Validates an XML document against an XSD file
	/// </summary>
	public class XmlSchemaValidator
	{
		private bool isValidXml = true;
		private string validationError = string.Empty;

		/// <summary>
		/// Result of the last validation
		/// </summary>
		public bool IsValidXml
		{
			get { return isValidXml; }
		}

		/// <summary>
		/// Errors of the last validation, one a line
		/// </summary>
		public string ValidationError
		{
			get { return validationError; }
		}

		/// <summary>
		/// Validates the document against the schema in the XSD file
		/// </summary>
		/// <param name="xmlDocument">document to validate</param>
		/// <param name="schemaNamespace">target namespace of the schema; empty for the schema's own</param>
		/// <param name="xsdPath">path of the XSD file</param>
		public void ValidXmlDoc(XmlDocument xmlDocument, string schemaNamespace, string xsdPath)
		{
			isValidXml = true;
			validationError = string.Empty;
			try
			{
				XmlSchemaSet schemas = new XmlSchemaSet();
				using (FileStream stream = File.OpenRead(xsdPath))
				using (XmlReader reader = XmlReader.Create(stream))
				{
					schemas.Add(string.IsNullOrEmpty(schemaNamespace) ? null : schemaNamespace, reader);
				}
				xmlDocument.Schemas = schemas;
				xmlDocument.Validate(OnValidationError);
			}
			catch (Exception ex)
			{
				AddError(ex.Message);
			}
		}

		private void OnValidationError(object sender, ValidationEventArgs e)
		{
			AddError(e.Message);
		}

		private void AddError(string message)
		{
			isValidXml = false;
			validationError = validationError + message + Environment.NewLine;
		}
	}
}
