using System;
using System.Xml.Schema;
using System.Xml;

namespace DataLogger
{
    /// <summary>
    /// Base for schema-checked XML readers; a subclass sets DocFileName and Schema before calling
    /// Validate.
    /// </summary>
    public abstract class XmlFileIO
    {
        protected String DocFileName;
        protected XmlSchema Schema;
        protected XmlDocument Doc;

        // validates the xml file
        protected void Validate()
        {
            // set the XmlReaderSettings object to use for validation
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;

            // add the schema and compile
            settings.Schemas.Add(Schema);
            // Compile throws if the schema itself is not valid, so a broken schema stops the load
            // before the document is opened.
            settings.Schemas.Compile();

            // modify the validation settings to also report information regarding schema assessment
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

            // add the event handler for validation
            settings.ValidationEventHandler += new ValidationEventHandler(OnValidationEvent);

            // create the reader and load a new document
            using (XmlReader vr = XmlReader.Create(DocFileName, settings))
            {
                Doc = new XmlDocument();
                // Doc is only replaced when the whole file loads; a validation throw from the
                // handler ends the Load.
                Doc.Load(vr);
            }
        }

        // *** override these methods to read and write data from / to xml file ***
        public virtual void ReadXml(String xmlFileName)
        {
        }

        // validation event handling - override for special treatment
        protected virtual void OnValidationEvent(object sender, ValidationEventArgs args)
        {
            string message = args.Message;

            // Warnings are treated as errors too, so any schema issue aborts the load and reports
            // the line number.
            if (args.Severity == XmlSeverityType.Warning || 
                args.Severity == XmlSeverityType.Error)
            {
                throw new InvalidOperationException("Line number: " + args.Exception.LineNumber.ToString() + System.Environment.NewLine + message);
            }
        }
    }
}
