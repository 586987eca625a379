using System;
using System.IO;
using System.Threading;

namespace CyreZo
{
	/// <summary>
	/// Logs the exceptions that the data layer catches and carries on from.
	/// </summary>
	public class BugsHandler
	{
		private static readonly BugsHandler instance = new BugsHandler();

		private BugsHandler() { }

		public static BugsHandler Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Appends the exception to 'BugsLog.txt' in the current directory.
		/// </summary>
		public void Log(Exception exception, string source)
		{
			StreamWriter writer = null;
			try
			{
				Monitor.Enter(this);
				writer = new StreamWriter(Path.Combine(System.Environment.CurrentDirectory, "BugsLog.txt"), true);
				writer.WriteLine("Error From " + source);
				writer.WriteLine(exception.Message);
				writer.WriteLine(exception.StackTrace);
			}
			catch (Exception) { }
			finally
			{
				if (writer != null)
					writer.Close();
				Monitor.Exit(this);
			}
		}
	}
}
