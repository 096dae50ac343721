/*
 * Queues log messages from any thread and writes them on a one-second timer, either to rolling
 * per-process files or to debug output. The static Write overloads capture the calling method
 * through a stack walk, wrap the text in a Message stamped with UTC time and the process id and
 * name, and append it to a shared locked list. QueueDump drains that list while holding the
 * timer's monitor. When SelfHost has created the static instance, each batch is filtered, written
 * to a LogFile chosen by process name and handed to OnWrite subscribers; otherwise each message
 * goes to debug output. Flush drains the queue synchronously, as the timer does not run once the
 * process ends.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;
using System.Net.Sockets;

namespace AlriTra.Common
{
	/// <summary>
	/// Records where a log call came from: the assembly file name, namespace, class, method and
	/// parameter names of the first stack frame outside Log and LogDemographics. It is serializable
	/// so a copy can travel by value inside a Message.
	/// </summary>
	[Serializable]
	public class LogDemographics
	{
		private string mFileName = null;
		private string mNamespace = null;
		private string mClass = null;
		private string mMethod = null;
		private string[] mParameters = null;

		internal LogDemographics()
		{
			MethodBase method = null;

			// Get the stack trace and find the first meaninful call
			StackTrace stackTrace = new StackTrace();
			// Frame 0 is this constructor, so the walk starts at 1 and stops at the first frame
			// declared outside Log and LogDemographics. For example, Program.Main calling
			// Log.Write(string) gives frames Write(string), Write(Type, string) and then Main, so
			// Class is "Program", Method is "Main" and Parameters is ["args"].
			for (int i = 1; i < stackTrace.FrameCount; i++)
			{
				StackFrame stackFrame = stackTrace.GetFrame(i);
				method = stackFrame.GetMethod();
				if ( method.DeclaringType != typeof(Log) && method.DeclaringType != typeof(LogDemographics) )
				{
					break;
				}
			}

			// Get the parameters
			ParameterInfo[] parameters = method.GetParameters();
			// Only parameter names are kept, not the values passed.
			string[] parameterNames = new string[parameters.Length];
			int j=0; 
			foreach ( ParameterInfo parameter in parameters )
				parameterNames[j++] = parameter.Name;

			// FileName is the file name of the assembly that declares the calling method, not a
			// source file.
			FileInfo info = new FileInfo(method.DeclaringType.Assembly.Location);
			FileName  = info.Name;
			Namespace = method.DeclaringType.Namespace;
			Class     = method.DeclaringType.Name;
			Method    = method.Name;
			Parameters = parameterNames;
		}

		public string FileName
        {
            get
            {
                return mFileName;
            }
            private set
            {
                mFileName = value;
            }
        }
        public string Namespace
        {
            get
            {
                return mNamespace;
            }
            private set
            {
                mNamespace = value;
            }
        }
        public string Class
        {
            get
            {
                return mClass;
            }
            private set
            {
                mClass = value;
            }
        }
        public string Method
        {
            get
            {
                return mMethod;
            }
            private set
            {
                mMethod = value;
            }
        }
        public string[] Parameters
        {
            get
            {
                return mParameters;
            }
            private set
            {
                mParameters = value;
            }
        }

	}

	/// <summary>
	/// Derives from MarshalByRefObject, so remote callers use this instance by reference; the
	/// per-instance state is the open-file table, the filters and the rollover limits.
	/// </summary>
	public class Log : MarshalByRefObject
	{

		#region Types and Delegates

		/// <summary>
		/// The member name, through ToString, is what GetInformationString prints and what TypeEx
		/// is matched against in Filter.
		/// </summary>
		public enum Type
		{
			Information,
			Error,
			Warning,
			// Every spelling callers across the system use is its own member, so each message
			// keeps the level name its caller wrote.
			Alert, CONSOLE_ONLY, Crash, Critical, DEBUG, DataError, DbError, Debug, Diagnostic,
			ENTRY, ERR, ERROR, ERROR_LOG, EXP, Exception, ExceptionToLog, FATAL, FILE, FINE,
			FULL_DEBUG, FULL_LOG, Full, HEALTH, INFO, INFORMATION, Info, Inform, Initialize,
			MESSAGE, RELEASE, SYSTEM, Verbose, WARN, WARNING, WARNING_LOG, warn, warning
		}

		private class File
		{
			public string Path;
			public string Name;

			public File(string fileName)
			{
				// With no separator, index is -1, so Path becomes empty and Name holds the whole
				// string.
				int index      = fileName.LastIndexOfAny(new char[] { '\\', '/' });
				// For example, "C:\App\Tool.exe" gives Path "C:\App\" and Name "Tool.exe".
				this.Path = fileName.Substring(0, index + 1);
				this.Name = fileName.Substring(index + 1);
			}
		}
		
		/// <summary>
		/// Fixed after construction because every setter is private; FileName, Namespace, Class,
		/// Method and Parameters read through to Demographics.
		/// </summary>
		[Serializable]
		public class Message
		{
        	private DateTime mTime = DateTime.MinValue;
			private Type mType = Type.Information;
			private int mProcessId = 0;
			private string mProcessPath = null;
			private string mProcessName = null;
			private string mFilePath = null;
			private string mText = null;
			private LogDemographics mDemographics = null;

            public Message(DateTime time, Type type, int processId, string processPath, string processName, string filePath, LogDemographics demographics, string text)
			{
				this.Time          = time;
				this.Type          = type;
				this.ProcessId     = processId;
				this.ProcessPath   = processPath;
                this.ProcessName = processName;
				this.FilePath      = filePath;
				this.Demographics  = demographics;
				this.Text          = text;
			}

        	public DateTime Time
			{
                get
                {
                    return mTime;
                }
                private set
                {
                    mTime = value;
                }
			}
        	public Type Type
			{
                get
                {
                    return mType;
                }
                private set
                {
                    mType = value;
                }
			}
        	public int ProcessId
			{
                get
                {
                    return mProcessId;
                }
                private set
                {
                    mProcessId = value;
                }
			}
        	public string ProcessPath
			{
                get
                {
                    return mProcessPath;
                }
                private set
                {
                    mProcessPath = value;
                }
			}
        	public string ProcessName
			{
                get
                {
                    return mProcessName;
                }
                private set
                {
                    mProcessName = value;
                }
			}
        	public string FilePath
			{
				get
				{
					return mFilePath;
				}
                private set
                {
                    mFilePath = value;
                }
			}
			public LogDemographics Demographics
			{
                get
                {
                    return mDemographics;
                }
                private set
                {
                    mDemographics = value;
                }
			}

			public string FileName
			{
				get
				{
					return Demographics.FileName;
				}
			}
			public string Namespace
			{
				get
				{
					return Demographics.Namespace;
				}
			}
			public string Class
			{
				get
				{
					return Demographics.Class;
				}
			}
			public string Method
			{
				get
				{
					return Demographics.Method;
				}
			}
			public string[] Parameters
			{
				get
				{
					return Demographics.Parameters;
				}
			}
        	public string Text
			{
                get
                {
                    return mText;
                }
                private set
                {
                    mText = value;
                }
			}
		}

		/// <summary>
		/// Receives each batch after it has been filtered and written to file.
		/// </summary>
		public delegate void WriteHandler(Message[] messages);
		#endregion

		#region Instance Methods and Variables

		/// <summary>
		/// A subscriber whose handler throws is removed in Write and gets no later batches.
		/// </summary>
		public event WriteHandler OnWrite;
			
		/// <summary>
		/// Maps the lower-cased process name to its open LogFile, so each name keeps one writer for
		/// the life of this instance.
		/// </summary>
		private Hashtable LogTable = new Hashtable();
		private string Location;

		// Match any string
		Regex TypeEx      = new Regex("");
		Regex ProcessEx   = new Regex("");
		Regex FileEx      = new Regex("");
		Regex NamespaceEx = new Regex("");
		Regex ClassEx     = new Regex("");
		Regex MethodEx    = new Regex("");

		/// <summary>
		/// MaxSize is in bytes and is compared with the stream length. RolloverCount is the highest
		/// backup index kept. MinLogFiles and DaysToKeepLogFiles stay 0 unless SelfHost(LogParms)
		/// sets them, which leaves expiry off.
		/// </summary>
		long MaxSize;
		int RolloverCount;
		int MinLogFiles;
		int DaysToKeepLogFiles;

		public Log ()
		{
			// The path is relative to the working directory, not to the executable. It is created
			// if missing, and a failure here makes SelfHost return false.
			Location      = ".\\Log";
			DirectoryInfo info = new DirectoryInfo(Location);
			if ( !info.Exists )
				info.Create();
			// The defaults are 10,000,000 bytes per file and 30 numbered backups.
			MaxSize       = 10000000;
			RolloverCount = 30;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion

		#region Static Methods and Variables

		/// <summary>
		/// Stays null until SelfHost succeeds; QueueDump reads it on each dump to choose between
		/// file and debug output.
		/// </summary>
		static Log log = null;

		/// <summary>
		/// Each call builds a new instance and replaces the previous one, along with its table of
		/// open files.
		/// </summary>
		public static bool SelfHost()
		{
			try
			{
				log = new Log();
			}
			catch
			{
				log = null;
			}

			return log != null;
		}

		/// <summary>
		/// As SelfHost, with the file size, the number of numbered backups and the age after which
		/// backups beyond MinLogFiles are deleted taken from parms.
		/// </summary>
		public static bool SelfHost( LogParms parms )
		{
			if ( !SelfHost() )
				return false;

			// LogFiles are created lazily on the first write for a name, so files opened after
			// this point use these limits.
			log.MaxSize            = parms.MaxLogFileSize;
			log.RolloverCount      = parms.MaxLogFiles;
			log.MinLogFiles        = parms.MinLogFiles;
			log.DaysToKeepLogFiles = parms.DaysToKeepLogFiles;
			return true;
		}

		/// <summary>
		/// The live log file of this process, or null when the log is not self-hosted or nothing
		/// has been written yet.
		/// </summary>
		public static FileInfo GetCurrentLog()
		{
			if ( log == null )
				return null;

			// Matches the path WriteToFile builds: Location, the process name and ".log".
			FileInfo info = new FileInfo( log.Location + "\\" + FullyQualifiedCurrentProcessName + ".log" );
			return info.Exists ? info : null;
		}

		/// <summary>
		/// The log files of this process (live file and numbered backups) holding entries written
		/// between start and end. A file holds the entries written after the next older file's
		/// last write (the oldest file: after its creation) up to its own last write.
		/// </summary>
		public static List<FileInfo> GetRangeOfLogs( DateTime start, DateTime end )
		{
			List<FileInfo> result = new List<FileInfo>();
			if ( log == null )
				return result;

			DirectoryInfo folder = new DirectoryInfo( log.Location );
			if ( !folder.Exists )
				return result;

			// Entries carry UTC times, so the bounds are compared in UTC.
			DateTime startUtc = start.Kind == DateTimeKind.Local ? start.ToUniversalTime() : start;
			DateTime endUtc   = end.Kind == DateTimeKind.Local ? end.ToUniversalTime() : end;

			DateTime? previousLastWrite = null;
			// The pattern matches the live file and its numbered backups, ordered oldest write
			// first. For example, with backup .2 last written 09:00, .1 at 10:00 and the live file
			// at 11:00, the range 09:30–09:45 selects only .1, which covers 09:00–10:00.
			foreach ( FileInfo file in folder.GetFiles( FullyQualifiedCurrentProcessName + "*.log" ).OrderBy( f => f.LastWriteTimeUtc ) )
			{
				DateTime firstEntry = previousLastWrite ?? file.CreationTimeUtc;
				if ( file.LastWriteTimeUtc >= startUtc && firstEntry <= endUtc )
					result.Add( file );
				previousLastWrite = file.LastWriteTimeUtc;
			}
			return result;
		}

		public static void Write( object arg )
		{
			Write( Type.Information, arg );
		}

		public static void Write( Type logType, object arg )
		{
			Write( logType, arg.ToString() );
		}

		public static void Write( string format, params object[] args )
		{
			Write( Type.Information, format, args );
		}

		public static void Write( Type logType, string format, params object[] args )
		{
			StringBuilder builder = new StringBuilder();
			// If the format has more placeholders than args, this throws FormatException and
			// nothing is queued.
			builder.AppendFormat( format, args );
			Write( logType, builder.ToString() );
		}

		public static void Write( string message )
		{
			Write( Type.Information, message );
		}

		/// <summary>
		/// These static fields are initialised once per process, so every message carries the same
		/// process id and name.
		/// The program's own file names the log; under a runtime host (Mono) the main module is the
		/// host, so the entry assembly is taken where there is one.
		/// </summary>
		private static File currentProcessFile = new File(Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().Location : Process.GetCurrentProcess().MainModule.FileName);
		private static int currentProcessId = Process.GetCurrentProcess().Id;
		private static string mFullyQualifiedCurrentProcessName = null;
		/// <summary>
		/// Built lazily from the program file's name, such as "App.exe". It serves both as each
		/// message's ProcessName and as the log file base, so the live file becomes
		/// .\Log\App.exe.log.
		/// </summary>
		private static string FullyQualifiedCurrentProcessName
        {
			get
            {
				if ( string.IsNullOrEmpty(mFullyQualifiedCurrentProcessName) )
                {
					mFullyQualifiedCurrentProcessName = string.Format(@"{0}",
						currentProcessFile.Name);
                }
				return mFullyQualifiedCurrentProcessName;
            }
        }

		/// <summary>
		/// When demographics is null, it is captured from the stack and returned through the ref,
		/// so a caller reusing the variable walks the stack only once.
		/// </summary>
		public static void Write( ref LogDemographics demographics, Type logType, string text )
		{
            if (demographics == null)
                demographics = new LogDemographics();

            // Create a message and add it to the queue
			Message message = new Log.Message(DateTime.UtcNow,
                logType, currentProcessId, @"\Bin\",
                FullyQualifiedCurrentProcessName, @"\Bin\", demographics, text);

            // The list is locked because callers on any thread add to it while the timer thread
            // copies and clears it.
            lock (messageList.SyncRoot)
            {
				messageList.Add(message);
            }
		}

		public static void Write( Type logType, string text )
		{
			LogDemographics demographics = new LogDemographics();

            // Create a message and add it to the queue
			Message message = new Log.Message(DateTime.UtcNow,
                logType, currentProcessId, @"\Bin\",
                FullyQualifiedCurrentProcessName, @"\Bin\", demographics, text);

            lock (messageList.SyncRoot)
            {
				messageList.Add(message);
            }
		}

		/// <summary>
		/// Fires every 1000 ms on a pool thread with state false, so a timer dump never waits
		/// behind a dump that is already running.
		/// </summary>
		private static Timer timer = new Timer(new TimerCallback(QueueDump), false, 1000, 1000);
		private static ArrayList messageList = new ArrayList();

		private static void QueueDump(object block)
		{
			// With block true (Flush), the caller waits for the monitor. With false (timer), the
			// thread is lowered in priority and TryEnter skips this tick if another dump holds the
			// monitor. Holding one monitor keeps batches in order.
			if ( (bool)block )
				Monitor.Enter(timer);
			else
				Thread.CurrentThread.Priority = ThreadPriority.Lowest;

			// When block is true, the monitor was already entered above, so the condition
			// short-circuits before TryEnter. Either way, exactly one enter is matched by the Exit
			// in finally.
			if ( (bool)block || Monitor.TryEnter(timer) )
			{
				try
				{
					Message[] messages = null;
					lock (messageList.SyncRoot)
					{
						// Copy contents of the queue elements into an array
						if ( messageList.Count > 0 )
						{
							// Copying and clearing under the list lock means writers wait only for
							// the copy, not for file output.
							messages = (Message[])messageList.ToArray(typeof(Message));
							messageList.Clear();
						}
					}
				
					// Write out to the log files or write to the debug console
					if ( messages != null )
					{						
						if ( log != null )
						{
							try
							{
								log.Write( messages );
							}
							catch ( Exception e )
							{
								System.Diagnostics.Debug.WriteLine(e);
							}
						}

						// This is a separate check, not an else, so messages reach debug output
						// only when no instance exists.
						if ( log == null )
						{
							foreach ( Message message in messages )
							{
								System.Diagnostics.Debug.WriteLine( GetInformationString(message) );
								System.Diagnostics.Debug.WriteLine( "\t" + message.Text );
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(timer);
				}
			}
		}

		/// <summary>
		/// Dumps on the caller's thread after any running timer dump finishes; messages queued
		/// after the copy wait for the next dump.
		/// </summary>
		public static void Flush()
		{
			QueueDump(true);
		}

		/// <summary>
		/// Joins the parameter names with ", ", so ["a", "b"] gives "a, b" and no parameters give
		/// an empty string.
		/// </summary>
		public static string GetParameterString( Message message )
		{
			// Display the parameters
			StringBuilder builder = new StringBuilder();
			for ( int i=0; i<message.Parameters.Length; i++ )
			{
				if ( i != 0 )
					builder.Append(", ");
				builder.Append( message.Parameters[i] );
			}
			return builder.ToString();
		}

		public void Write( Message[] messages )
		{
			// Locking the instance serializes batches from the timer and from remote callers.
			// GetInvocationList takes a snapshot, so removing a failing handler does not disturb
			// the loop.
			lock ( this )
			{
				Message[] filtered = Filter( messages );
				if ( filtered.Length > 0 )
				{
					WriteToFile( filtered );
					if ( OnWrite != null )
					{
						foreach ( WriteHandler handler in OnWrite.GetInvocationList() )
						{
							try
							{
								handler.Invoke(filtered);
							}
							catch ( Exception e )
							{
								System.Diagnostics.Debug.WriteLine(e);
								OnWrite -= handler;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A message is kept only when all six patterns match its fields; with the initial empty
		/// patterns, every message passes.
		/// </summary>
		private Message[] Filter( Message[] messages )
		{
			ArrayList filtered = new ArrayList();
			foreach ( Message message in messages )
			{
				if ( TypeEx.IsMatch(message.Type.ToString()) && ProcessEx.IsMatch(message.ProcessName) && FileEx.IsMatch(message.FileName) && NamespaceEx.IsMatch(message.Namespace) && ClassEx.IsMatch(message.Class) && MethodEx.IsMatch(message.Method) )
				{
					filtered.Add( message );
				}
			}
			return (Message[])filtered.ToArray(typeof(Message));
		}

		private void WriteToFile( Message[] messages )
		{
			foreach ( Message message in messages )
			{
				// One log file per process
				string key = message.ProcessName.ToLower();
				if ( LogTable.ContainsKey(key) )
					((LogFile)LogTable[key]).Write( message );
				else
				{
					LogFile logFile = new LogFile( Location + "\\" + message.ProcessName, MaxSize, RolloverCount, MinLogFiles, DaysToKeepLogFiles );
					logFile.Write( message );
					LogTable.Add( key, logFile );
				}
			}
		}

		/// <summary>
		/// Owns one StreamWriter on Name.log; backups are Name.1.log up to Name.N.log, where N is
		/// RolloverCount.
		/// </summary>
		private class LogFile
		{
			public readonly string Name;
			private readonly long MaxSize;
			private readonly int RolloverCount;
			private readonly int MinLogFiles;
			private readonly int DaysToKeepLogFiles;

			private StreamWriter stream;
			private string Current
			{
				get
				{
					return Combine( Name, Extension );
				}
			}

			private const string Extension = "log";

			public LogFile(string name, long maxSize, int rolloverCount, int minLogFiles, int daysToKeepLogFiles)
			{
				Name          = name;
				MaxSize       = maxSize;
				RolloverCount = rolloverCount;
				MinLogFiles   = minLogFiles;
				DaysToKeepLogFiles = daysToKeepLogFiles;
				// Expiry runs before the stream is opened.
				DeleteExpired();

				FileInfo info;

				// This is just a work around since the XmlEditor running from a network drive
				// causes has issues with a second stream being opened on the log file that
				// results in the entire program exiting. For that reason, the Xml Editor is
				// going to an alternate directory.
				if (StringContains(name, "XmlEdit"))
                {
					info = new FileInfo("..\\" + Current);
                }
                else
                {
					info = new FileInfo(Current);
                }

				// An existing file is appended to, so a restarted process continues the same file.
				if ( info.Exists )
					stream = info.AppendText();
				else
					stream = info.CreateText();
			}
			public bool StringContains(string testString, string subString)
            {
				Regex x = new Regex(subString);
				Match match = x.Match(testString);
				if (match.Success)
					return true;
				else
					return false;
            }

			public void Write( Message message )
			{
				stream.WriteLine( Log.GetInformationString(message) );
                // Carriage returns are dropped and each line feed becomes CRLF plus a tab, so
                // "a\r\nb" is written as "\ta", CRLF, "\tb", indenting every line under its
                // header.
                stream.WriteLine("\t" + message.Text.Replace("\r", string.Empty).Replace("\n","\r\n\t"));
				// Flushing first makes the base stream length include this message. Rollover
				// happens after the message that crosses MaxSize, so a file can exceed MaxSize by
				// one message.
				stream.Flush();
				if ( stream.BaseStream.Length > MaxSize )
					DoRollover();
			}

			private string Combine( string name, string extension )
			{
				return name + '.' + extension;
			}

			private string GetName(int index)
			{
				// Index 0 is the live file; index 3 gives Name.3.log.
				if ( index == 0 )
					return Current;
				else
					return Combine( Name, Combine(index.ToString(), Extension) );
			}

			private void Rollover()
			{
				Rollover(0);
			}

			/// <summary>
			/// Shifts from the top down by clearing index+1 first, then moving index into it. With
			/// RolloverCount 2, .2 is deleted, .1 moves to .2 and the live file moves to .1. The
			/// shift stops at the first missing index, and a RolloverCount of 0 deletes the live
			/// file.
			/// </summary>
			private void Rollover(int index)
			{
				FileInfo oldFile = new FileInfo( GetName(index) );
				if ( oldFile.Exists )
				{
					if ( index == RolloverCount )
						oldFile.Delete();
					else
					{
						Rollover( index+1 );
						oldFile.MoveTo( GetName(index+1) );
					}
				}
			}

			/// <summary>
			/// With DaysToKeepLogFiles set, numbered backups from MinLogFiles on (the live file
			/// counts as one) are deleted once older than that many days.
			/// </summary>
			private void DeleteExpired()
			{
				if ( DaysToKeepLogFiles <= 0 )
					return;

				DateTime limit = DateTime.Now.AddDays( -DaysToKeepLogFiles );
				// Starting at max(MinLogFiles, 1) keeps the live file. With MinLogFiles 3, .1 and
				// .2 are kept at any age, and .3 up to RolloverCount are checked against the
				// limit.
				for ( int index = Math.Max( MinLogFiles, 1 ); index <= RolloverCount; index++ )
				{
					FileInfo oldFile = new FileInfo( GetName(index) );
					if ( oldFile.Exists && oldFile.LastWriteTime < limit )
						oldFile.Delete();
				}
			}

			private void DoRollover()
			{
				// The stream is closed first so the live file can be moved; the file reopened
				// below is new and empty when the move succeeded.
				stream.Close();
				try
				{
					Rollover();
					DeleteExpired();
				}
				catch ( Exception e )
				{
					// A file that cannot be moved or deleted stops the rollover; the live file,
					// moved or not, is reopened for append below and rolls over on a later write.
					System.Diagnostics.Debug.WriteLine(e);
				}
				stream = new FileInfo(Current).AppendText();
			}
		}

		public static string GetInformationString( Message message )
		{
			// Create the string
			StringBuilder builder = new StringBuilder();
			// Produces a header such as "<UTC time>, Error, 1234, \Bin\App.exe, \Bin\App.exe,
			// Ns.Program.Main(args)". The time has seven fractional-second digits, and the second
			// file name is the caller's assembly file.
			builder.AppendFormat
			(
				"{0}, {1}, {2}, {3}{4}, {5}{6}, {7}.{8}.{9}({10})",
				message.Time.ToString("M/d/yyyy H:mm:ss.fffffff"), message.Type, message.ProcessId, message.ProcessPath, message.ProcessName, message.FilePath, message.FileName, message.Namespace, message.Class, message.Method, GetParameterString(message)
			);

			return builder.ToString();
		}

		#endregion
	}	
}
