/*
 * Writes developer trace entries to a numbered text log and reads them back for display.
 * CreateLogEvents queues each non-blank message with its caller name, line number and argument
 * types. Unless a drain is already running, it then writes every queued entry to
 * ConstantVariable.PathLogText when ConstantVariable.ISActiveLog is set, removing each entry
 * either way. Each written line wraps the message in _-_( and )-_- markers, which GetAllLogList
 * uses to select lines with a non-empty message. DeleteAllLogEvents removes that log and
 * EventLogDevelopTelegram.txt in the current directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	public static class LogsDeveloperManagmentClass
	{
		/// <summary>
		/// Pending entries. CreateLogEvents adds to this list and removes each entry once handled,
		/// whether or not it was written.
		/// </summary>
		private static List<DevLogModel> lstLog = new List<DevLogModel>();
        
		/// <summary>
		/// True while a drain loop runs; a call arriving then only queues its entry.
		/// </summary>
		private static bool IsActiveCreateLogMethod;

        /// <summary>
        /// Packs any argument list into an array, so callers can write Args(a, b) for the args
        /// parameter of CreateLogEvents.
        /// </summary>
        public static object[] Args(params object[] args)
		{
			return args;
		}

        

		public static void CreateLogEvents(string LogMessage, object[] args = null, string PathClass = null,
			[CallerLineNumber] int lineNumber = 0,
			[CallerMemberName] string caller = null)
		{
			// Blank or whitespace-only messages are dropped before queuing; for example, "  " logs
			// nothing.
			if (LogMessage.Trim() == "")
                return;
			
            lstLog.Add(new DevLogModel()
			{
				logMessage = LogMessage,
				args = args,
				pathClass = PathClass,
				lineNumber = lineNumber,
				caller = caller
			});
            if (!IsActiveCreateLogMethod)
            {
                IsActiveCreateLogMethod = true;
                // A copy is walked, so an entry queued meanwhile (a nested or parallel call) does
                // not break the loop; it stays queued for the next call.
                foreach (var item in lstLog.ToList())
                {
                    var ArgsType = "";
                    try
                    {
                        // When logging is off, the entry is still removed below, so disabled
                        // logging discards the queue rather than keeping it.
                        if (ConstantVariable.ISActiveLog)
                        {
                            // ArgsType collects the full type names of non-null arguments, each
                            // prefixed by a comma. For example, ("x", 5) gives
                            // ",System.String,System.Int32"; null arguments are skipped.
                            foreach (var item2 in item.args ?? new object[0])
                            {
                                if (item2 != null)
                                {
                                    var type = item2.GetType();
                                    ArgsType += "," + type.FullName;
                                }
                            }


                            string Path = ConstantVariable.PathLogText;
                            // A missing file is created by the StreamWriter in append mode, and
                            // its first line is numbered 1.
                            if (File.Exists(Path) == false)
                            {
                                using (var sw = new StreamWriter(Path, true))
                                {
                                    sw.WriteLine("1" + " - " + "Address:" + item.pathClass + "      Method Name:" +
                                                 item.caller + "      LineNumber:" +
                                                 item.lineNumber + "     Message: _-_(" + item.logMessage + ")-_-    All Arguments:(" + ArgsType +
                                                 ")   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                }
                            }
                            else
                            {
                                // Numbering continues from the existing line count, so a file of 7
                                // lines gets a new line numbered 8. The whole file is read on
                                // every write to get that count.
                                var countline = File.ReadAllLines(Path);
                                using (var sw = File.AppendText(Path))
                                {
                                    var Count = (countline.Count() + 1).ToString();

                                    sw.WriteLine(Count + " - " + "Address:" + item.pathClass + "      Method Name:" + item.caller + "       LineNumber:" + item.lineNumber + "    Message: _-_(" +
                                                 item.logMessage + ")-_-    All Arguments:(" + ArgsType + ")   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ClassExceptions.exception(exception);
                        // A failed write is reported, and the entry is still removed below, so it
                        // is not retried.
                        GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
                    }
                    lstLog.Remove(item);

                    if (!lstLog.Any())
                        break;
                }

                // Cleared after the walk, so the next call drains anything queued in the meantime
                // together with its own entry.
                IsActiveCreateLogMethod = false;
            }
		}

		/// <summary>
		/// Missing files are skipped. If the first delete throws, the error is reported and the
		/// second file is not tried.
		/// </summary>
		public static void DeleteAllLogEvents()
		{
			try
			{
				string Path2 = ConstantVariable.PathLogText;

				if (File.Exists(Path2))
					File.Delete(Path2);

				var path3 = Environment.CurrentDirectory + "\\EventLogDevelopTelegram.txt";

				if (File.Exists(path3))
					File.Delete(path3);
			}
			catch (Exception exception)
			{
				ClassExceptions.exception(exception);
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
            }
		}

		/// <summary>
		/// Item1 holds every line of the main log. Item2 holds the lines that pass the marker test,
		/// first from EventLogDevelopTelegram.txt and then from the main log. If the main log is
		/// missing, Item1 is empty but Item2 still has the Telegram lines.
		/// </summary>
		public static Tuple<List<string>, List<string>> GetAllLogList()
		{
			var listLog = new List<string>();
			var listErrorLog = new List<string>();
			try
			{
				string Path = ConstantVariable.PathLogText;

				
				{
					var path3 = Environment.CurrentDirectory + "\\EventLogDevelopTelegram.txt";

					if(File.Exists(path3))
						foreach (var item3 in File.ReadAllLines(path3))
						{
							// p1 is the index just after _-_(, or 3 when that marker is absent
							// (IndexOf gives -1), hence the p1 >= 4 test. If _-_( sits at 20 and
							// the message is "disk full", p1 is 24 and p2 is 9.
							int p1 = item3.IndexOf("_-_(") + 4;
							int p2 = item3.IndexOf(")-_-") - p1;
							// A line without the opening marker continues the message of the line
							// before; one without the closing marker starts a message that goes on.
							if (p1 >= 4 && (p2 < 0 || !string.IsNullOrEmpty(item3.Substring(p1, p2))))
							{
								listErrorLog.Add(item3);
							}
						}
				}

				if (File.Exists(Path))
				{
					var matches = File.ReadAllLines(Path);
					listLog.AddRange(matches);
					foreach (var item in matches)
					{
						int p1 = item.IndexOf("_-_(") + 4;
						int p2 = item.IndexOf(")-_-") - p1;
						if (p1 >= 4 && (p2 < 0 || !string.IsNullOrEmpty(item.Substring(p1, p2))))
						{
							listErrorLog.Add(item);
						}
					}
					return Tuple.Create(listLog, listErrorLog);
				}
			}
			catch (Exception exception)
			{
				ClassExceptions.exception(exception);
			}
			return Tuple.Create(listLog, listErrorLog);
		}
	}
}
