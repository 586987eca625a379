// Runs the stand-in SQL Server: dotnet run --project stubs -- PORT FOLDER
using System;
using System.Threading;

namespace Stubs
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			using (StandInSqlServer server = new StandInSqlServer(args[1], int.Parse(args[0])))
			{
				Console.WriteLine("Stand-in SQL Server serving " + args[1] + " at: Data Source=127.0.0.1," + server.Port + ";User ID=cyrezo;Password=cyrezo;Encrypt=False");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
