/*
 * Keeps a running log of exceptions in one XML file on disk. Adding an entry reads the whole file
 * and deserializes it into ExceptionList. It then copies every existing Error plus the new one
 * into an ExceptionsListCollection and writes that collection back over the file. Both types must
 * read and write the same XML shape, a root ExceptionList with Error children, or earlier entries
 * are lost between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace JallaTia.WpfClasses.Services
{
    public class Controller
    {
        public bool _Success;

        /// <summary>
        /// Reads and writes share this path, so every Controller instance works on the same file.
        /// </summary>
        private static string _fileName = "C:\\BackupService\\Exception.xaml";

        #region " Properties "

        public static object DeserializeToObject(string xmlBuffer)
        {
            ExceptionList objClass = null;
            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlBuffer)))
                {
                    var xs = new XmlSerializer(typeof(ExceptionList));
                    var reader = new XmlTextReader(stream);
                    // With no resolver, DTDs and external references in the log are not fetched
                    // while parsing.
                    reader.XmlResolver = null;
                    objClass = xs.Deserialize(reader) as ExceptionList;
                }
            }
            catch
            {
                // Malformed XML, or XML that does not match, returns null instead of throwing.
                return null;
            }

            return objClass;
        }

        public static bool SerializeToXml(object value, Type node)
        {
            try
            {
                // This StreamWriter constructor truncates the file, so each call replaces the
                // whole file with the serialized value.
                TextWriter textWriter = new StreamWriter(_fileName);
                var serializer = new XmlSerializer(node);
                serializer.Serialize(textWriter, value);
                textWriter.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the raw file text, or an empty string when the file is missing or cannot be
        /// read.
        /// </summary>
        public string GetExceptionsInformation()
        {
            string documentContents = string.Empty;
            try
            {
                // No file yet means no entries yet.
                if (!File.Exists(_fileName))
                {
                    return documentContents;
                }
                StreamReader streamReader = new StreamReader(_fileName);
                documentContents = streamReader.ReadToEnd();
                streamReader.Close();
            }
            catch (Exception ex)
            {
                // A read error is reported and then treated as an empty log. The next add
                // therefore writes a new file holding only the new entry.
                MessageBox.Show(ex.Message);
                documentContents = string.Empty;
            }
            return documentContents;
        }

        public bool AddNewExceptionInformation(Exception e)
        {
            ExceptionList objList = null;
            bool _Success = false;
            string xmlBuffer = string.Empty;

            xmlBuffer = GetExceptionsInformation();
            var exceptions = new ExceptionsListCollection();
            // The entry is built before the file is parsed, so its DateTime is the moment of
            // logging.
            var newError = new ExceptionList.Error(e);
            if (xmlBuffer != null && xmlBuffer != string.Empty)
            {
                try
                {
                    objList = (ExceptionList)DeserializeToObject(xmlBuffer);
                    // If the existing file cannot be parsed, a new log is started with this
                    // error, so this and later errors are still written.
                    if (objList != null)
                    {
                        foreach (ExceptionList.Error error in objList.Exceptions)
                        {
                            exceptions.Add(error);
                        }
                        // Example: a log holding 3 entries is rewritten with 4, with the new one
                        // last.
                        exceptions.Add(newError);
                        _Success = SerializeToXml(exceptions, exceptions.GetType());
                    }
                    else
                    {
                        exceptions.Add(newError);
                        _Success = SerializeToXml(exceptions, exceptions.GetType());
                    }
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    _Success = false;
                }
            }
            else
            {
                exceptions.Add(newError);
                _Success = SerializeToXml(exceptions, exceptions.GetType());
            }
            return _Success;
        }
        #endregion
    }
}
