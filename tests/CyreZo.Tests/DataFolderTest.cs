using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

// AppDataHandler, ProfilesManager and ZMContactsHandler are singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreZo.Tests
{
	/// <summary>
	/// Lays a temporary data folder out from data/ and opens it for each test; closes it after.
	/// </summary>
	public abstract class DataFolderTest : IDisposable
	{
		protected readonly AppDataHandler Data = AppDataHandler.Instance;
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty temporary
		/// folder.
		/// </summary>
		protected readonly string Folder = Directory.CreateTempSubdirectory("cyrezo").FullName;

		protected DataFolderTest()
		{
			// Only top-level files are copied; subfolders of data/ are not.
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
				File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
			// Set after the copy, so the handler finds every data file already in place.
			Data.PathOfData = Folder;
		}

		public void Dispose()
		{
			// Closed before the folder is deleted.
			Data.CloseApplicationData();
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// The program's next start on the same folder: a new AppDataHandler that has loaded nothing yet.
		/// </summary>
		protected dynamic NextStart()
		{
			// A fresh copy of CyreZo in its own context has its own static Instance. It is dynamic
			// because its type is not the test's AppDataHandler.
			dynamic data = new NextStartContext().LoadFromAssemblyName(new AssemblyName("CyreZo"))
				.GetType("CyreZo.AppDataHandler").GetProperty("Instance").GetValue(null);
			data.PathOfData = Folder;
			return data;
		}

		private class NextStartContext : AssemblyLoadContext
		{
			// The formatter loads the types that it reads from its own context.
			protected override Assembly Load(AssemblyName name)
			{
				// Returning null leaves every other assembly to the default context, so framework
				// types stay shared.
				if (name.Name != "CyreZo" && name.Name != "System.Runtime.Serialization.Formatters")
					return null;
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}
	}
}
