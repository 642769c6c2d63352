/*
 * Writes log data in the formats the program reads, then checks what it parses back from them. The
 * error log round-trips through SerializeToXml and DeserializeToObject, including the inner
 * exception. The developer log parser is given a message that spans two lines. Get20Log is fed 22
 * entries to check its selection, order and status labels.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using Xunit;

namespace JallaTia.Tests
{
    public class LogTests : InWorkingDirectory
    {
        [Fact]
        public void ErrorLogWrittenBySerializeToXmlReadsBackWithItsInnerException()
        {
            var exceptions = new ExceptionsListCollection();
            try
            {
                throw new InvalidOperationException("copy failed", new IOException("disk full"));
            }
            catch (Exception ex)
            {
                // The caught exception carries an inner one, so the round trip has to keep the
                // nested message.
                exceptions.Add(new ExceptionList.Error(ex));
            }

            Assert.True(Controller.SerializeToXml(exceptions, exceptions.GetType()));
            var read = (ExceptionList)Controller.DeserializeToObject(File.ReadAllText("C:\\BackupService\\Exception.xaml"));

            var error = Assert.Single(read.Exceptions);
            Assert.Equal("copy failed", error.Message);
            Assert.Equal("disk full", error.InnerException.Message);
            // Truncated XML must give null instead of throwing.
            Assert.Null(Controller.DeserializeToObject("<ExceptionList><Error>"));
        }

        [Fact]
        public void DeveloperLogCountsOnlyLinesWithAMessageAsErrors()
        {
            // The five lines hold four entries, because the third message continues on the next
            // line, and the second entry's message is empty.
            File.WriteAllLines(ConstantVariable.PathLogText, new[]
            {
                "1 - Address:      Method Name:IsValidServer       LineNumber:18    Message: _-_(login failed)-_-    All Arguments:(,System.String)   2026/12/13 09:00:00",
                "2 - Address:      Method Name:Load       LineNumber:3    Message: _-_()-_-    All Arguments:()   2026/12/13 09:00:01",
                "3 - Address:      Method Name:Create       LineNumber:9    Message: _-_(Timeout expired.",
                "The statement has been terminated.)-_-    All Arguments:()   2026/12/13 09:00:02",
                "4 - Address:      Method Name:Send       LineNumber:5    Message: _-_(no route)-_-    All Arguments:()   2026/12/13 09:00:03"
            });

            var logs = LogsDeveloperManagmentClass.GetAllLogList();

            // Item1 holds every raw line, 5, while Item2 holds only the 3 with a non-empty
            // message.
            Assert.Equal(5, logs.Item1.Count);
            Assert.Equal(3, logs.Item2.Count);
            Assert.Contains("_-_(login failed)-_-", logs.Item2[0]);
            // For the two-line message, only its first line is kept.
            Assert.EndsWith("_-_(Timeout expired.", logs.Item2[1]);
            Assert.Contains("_-_(no route)-_-", logs.Item2[2]);
        }

        [Fact]
        public void Get20LogGivesTheNewestTwentyWithTheirStatus()
        {
            var xml = new StringBuilder("<AllLog>");
            for (int id = 1; id <= 22; id++)
            {
                // Status is True for even IDs, and only ID 22 is not an SQL backup.
                xml.Append($"<Log ID=\"{id}\" DateTimeCteate=\"2026/12/{id:00} 10:00:00\" Status=\"{id % 2 == 0}\" TaskName=\"t\" IsBackupFromSql=\"{id != 22}\" />");
            }
            File.WriteAllText(ConstantVariable.PathDBLog, xml.Append("</AllLog>").ToString());
            // XmlDocument.Load reads the path as a URI, where the backslash is a separator.
            File.Copy(ConstantVariable.PathDBLog, Path.Combine(Environment.CurrentDirectory, "LogTask.xml"));

            var history = new DatabaseServices().Get20Log();

            // Of the 22 entries, IDs 22 down to 3 are kept, newest first.
            Assert.Equal(Enumerable.Range(3, 20).Reverse(), history.Select(h => h.HistoryID));
            // ID 22 has Status True and is not from SQL, so it is labelled Full App; ID 21 is a
            // failed SQL backup, and ID 20 a successful one, with its own date.
            Assert.Equal("Full App", history[0].Status);
            Assert.Equal("Error Sql", history[1].Status);
            Assert.Equal("Full Sql", history[2].Status);
            Assert.Equal(new DateTime(2026, 12, 20, 10, 0, 0), history[2].BackupDate);
        }
    }
}
