/*
 * Validates an XML file against one supplied schema by reading it to the end. Problems go to a
 * callback that clears the result flag and adds to an error text. Both values live in instance
 * fields, so ValidationErrors must be read after ValidateXml and holds only the latest call's
 * messages.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace Norberio.Common
{
    public class XmlSchemaValidator
    {
        private string _errors;
        private bool _validationResult;

        public XmlSchemaValidator()
        {
        }

        public bool ValidateXml(string infile, XmlSchema xmlSchema)
        {
            // Reset so each call reports only its own file; before the first call ValidationErrors
            // returns null.
            _errors = "";
            _validationResult = true;

            // With no resolver, external entities and DTDs the file refers to are not fetched; the
            // schema comes from the settings, which an XmlValidatingReader without a resolver ignores.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(xmlSchema);

            settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
            XmlReader reader = XmlReader.Create(infile, settings);

            try
            {
                // Reading drives validation; with a handler attached, schema problems reach
                // ValidationCallBack instead of throwing, while malformed XML still throws.
                while (reader.Read()) { }
            }
            catch (System.SystemException e)               // catch unexpected exceptions 
            {
                throw e;
            }
            finally
            { reader.Close(); }
            return _validationResult;
        }

        //validating callback
        void ValidationCallBack(Object sender, ValidationEventArgs e) 
        {
            // Warnings also make the result false.
            _validationResult = false;
            // Messages are separated by a blank line, e.g. two errors give "Errore: a\n\nErrore:
            // b".
            if (_errors != "")
            {
                _errors += "\n\n";
            }

            switch (e.Severity)
            {
                case XmlSeverityType.Error:
                    _errors += String.Format("Errore: {0}", e.Message);
                    break;
                case XmlSeverityType.Warning:
                    _errors += String.Format("Warning: {0}", e.Message);
                    break;
                default:
                    _errors += e.Message;
                    break;
            }
        }

        public string ValidationErrors
        {
            get { return _errors; }
        }
    }
}
