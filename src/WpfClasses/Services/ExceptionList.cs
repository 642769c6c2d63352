/*
 * Defines the XML shape of the exception log. Error captures one exception as plain strings plus
 * the time, machine name and Windows user, and nests inner exceptions recursively. The log is read
 * into ExceptionList and written from ExceptionsListCollection. Both use a root named
 * ExceptionList with one Error element per entry, which is what lets a written file be read back.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Principal;
using System.Xml.Serialization;

namespace JallaTia.WpfClasses.Services
{
    [Serializable()]
    public class ExceptionList
    {

        /// <summary>
        /// Entries appear as repeated Error elements directly under the root, with no wrapping
        /// array element.
        /// </summary>
        [XmlElement("Error")]
        public Error[] Exceptions;

        #region " Error "

        [Serializable()]
        public class Error
        {

            private string _Message;
            private string _HelpLink;
            private string _Source;
            private string _StackTrace;
            private DateTime _DateTime;
            private string _ExceptionType;
            private string _TargetSite;
            private string _HResult;
            private string _MachineName;
            private string _UserName;

            /// <summary>
            /// Holds the same data for the inner exception, so a chain of wrapped exceptions
            /// becomes nested InnerException elements.
            /// </summary>
            private Error _InnerException;

            [XmlElement("Message")]
            public string Message
            {
                get { return _Message; }
                set { _Message = value; }
            }

            [XmlElement("HelpLink")]
            public string HelpLink
            {
                get { return _HelpLink; }
                set { _HelpLink = value; }
            }

            [XmlElement("Source")]
            public string Source
            {
                get { return _Source; }
                set { _Source = value; }
            }

            [XmlElement("StackTrace")]
            public string StackTrace
            {
                get { return _StackTrace; }
                set { _StackTrace = value; }
            }

            [XmlElement("DateTime")]
            public DateTime DateTime
            {
                get { return _DateTime; }
                set { _DateTime = value; }
            }

            [XmlElement("ExceptionType")]
            public string ExceptionType
            {
                get { return _ExceptionType; }
                set { _ExceptionType = value; }
            }

            [XmlElement("TargetSite")]
            public string TargetSite
            {
                get { return _TargetSite; }
                set { _TargetSite = value; }
            }

            [XmlElement("HResult")]
            public string HResult
            {
                get { return _HResult; }
                set { _HResult = value; }
            }

            [XmlElement("MachineName")]
            public string MachineName
            {
                get { return _MachineName; }
                set { _MachineName = value; }
            }

            [XmlElement("UserName")]
            public string UserName
            {
                get { return _UserName; }
                set { _UserName = value; }
            }

            [XmlElement("InnerException")]
            public Error InnerException
            {
                get { return _InnerException; }
                set { _InnerException = value; }
            }
            #endregion

            /// <summary>
            /// XmlSerializer needs this parameterless constructor to create instances while
            /// reading.
            /// </summary>
            public Error()
            {
            }
            #region "Assign Exception Properties to a error List"

            /// <summary>
            /// Copies an exception into serializable fields at the moment of logging. Example: an
            /// exception that wraps one inner exception yields an Error whose InnerException holds
            /// a second Error, which has no InnerException of its own.
            /// </summary>
            public Error(Exception ex)
            {
                _Message = ex.Message;
                _HelpLink = ex.HelpLink;
                _Source = ex.Source;
                _StackTrace = ex.StackTrace;
                _DateTime = DateTime.Now;
                // The assembly-qualified name includes the assembly and its version, so types with
                // the same short name can still be told apart.
                _ExceptionType = ex.GetType().AssemblyQualifiedName;
                // TargetSite is null for an exception that was created but never thrown.
                _TargetSite = ex.TargetSite == null ? null : ex.TargetSite.Name;
                // HResult is written as the constant "0"; it is not read from the exception.
                _HResult = "0";
                _MachineName = GetMachineName();
                _UserName = GetWindowsIdentity();
                if (ex.InnerException != null)
                {
                    _InnerException = new Error(ex.InnerException);
                }
            }

            /// <summary>
            /// Returns the machine name. If access is denied, the SecurityException's message is
            /// stored in its place, so this field never stops an entry from being built.
            /// </summary>
            private static string GetMachineName()
            {
                string machineName = string.Empty;
                try
                {
                    machineName = Environment.MachineName;
                }
                catch (SecurityException ex)
                {
                    machineName = ex.Message;
                }

                return machineName;
            }

            private static string GetWindowsIdentity()
            {
                string username = string.Empty;
                try
                {
                    username = WindowsIdentity.GetCurrent().Name;
                }
                catch (SecurityException ex)
                {
                    username = ex.Message;
                }

                return username;
            }
            #endregion
        }
    }

    #region "Create Collection Class"

    /// <summary>
    /// This is the written form of the log. XmlRoot names the root ExceptionList so it matches the
    /// type used for reading. Because of the typed Add method and int indexer, XmlSerializer treats
    /// the class as a collection and writes each item as an Error element.
    /// </summary>
    [Serializable()]
    [XmlRoot("ExceptionList")]
    public class ExceptionsListCollection : CollectionBase
    {
        public void Add(ExceptionList.Error inst)
        {
            InnerList.Add(inst);
        }

        /// <summary>
        /// Read-only typed indexer. An index outside 0 to Count-1 throws from the inner list.
        /// </summary>
        public ExceptionList.Error this[int index]
        {
            get { return (ExceptionList.Error)InnerList[index]; }
        }
    }
    #endregion
}
