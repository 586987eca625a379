/*
 * Runs BinaryDataTable against a StandInSqlServer on a free loopback port, which serves two CSV
 * files from a temporary folder. DBConString is pointed at that server for each test, and Dispose
 * stops the server and deletes the folder. The tests cover fetching the WiFi and cloud sources,
 * saving and loading tables with and without encryption, and reducing a table to distinct
 * key-value pairs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Stubs;
using Xunit;

namespace CyreZo.Tests
{
	public class BinaryDataTableTests : IDisposable
	{
		private readonly string folder = Directory.CreateTempSubdirectory("cyrezo").FullName;
		private readonly StandInSqlServer server;

		public BinaryDataTableTests()
		{
			// The last two rows are identical: the saved and loaded table must keep all four rows,
			// and getDistinctValues must fold the duplicate into one.
			File.WriteAllLines(Path.Combine(folder, "dbo.getAllWiFiLocs.csv"), new[] {
				"Country,State,City,Location,Address,Provider",
				"US,CA,San Jose,Airport,,Boingo",
				"US,CA,San Jose,,1 Market St,Boingo",
				"US,NY,New York,Central Park,,Wayport",
				"US,NY,New York,Central Park,,Wayport" });
			File.WriteAllLines(Path.Combine(folder, "dbo.getAllCloudLocs.csv"), new[] { "Location,Region", "Frankfurt,eu-central", "Oregon,us-west" });
			server = new StandInSqlServer(folder, 0);
			BinaryDataTable.DBConString = "Data Source=127.0.0.1," + server.Port + ";User ID=cyrezo;Password=cyrezo;Encrypt=False";
		}

		public void Dispose()
		{
			server.Dispose();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void TheWiFiDatabaseIsSavedLoadedAndReducedToDistinctValues()
		{
			string file = Path.Combine(folder, "WiFi.bdt");
			BinaryDataTable.Save(BinaryDataTable.getBinaryDataTable(BinaryDataTable.getLatestWiFiDB()), file, false);
			BinaryDataTable table = BinaryDataTable.Load(file, false);
			WiFiUniqueValuesType unique = new WiFiUniqueValuesType();
			// Keys join the first two columns with '-', so US and NY give US-NY; CA and NY make
			// the two states.
			unique.States = BinaryDataTable.getDistinctValues(table, "Country", "State", "", out string strKey, out string strValue1, out string strValue2);
			// With a third column the three locations are distinct, and the value is the Address
			// where one is given, as San Jose-1 Market St shows.
			unique.Locations = BinaryDataTable.getDistinctValues(table, "City", "Location", "Address", out strKey, out strValue1, out strValue2);

			Assert.Equal(4, table.Rows.Count);
			Assert.Equal("Boingo", table.Rows[1]["Provider"]);
			Assert.Equal(2, unique.States.Count);
			Assert.Equal("NY", unique.States["US-NY"]);
			Assert.Equal(3, unique.Locations.Count);
			Assert.Equal("1 Market St", unique.Locations["San Jose-1 Market St"]);
			Assert.Equal("Address", strValue2);
		}

		[Fact]
		public void KeysNeedAnInitVectorOfSixteenCharactersAndEncryptSavedTables()
		{
			// The init vector must be 16 characters; a 10-character one is refused.
			BinaryDataTable.initSecurity("0123456789abcdef", "salt", "secret");
			Assert.Throws<ApplicationException>(() => BinaryDataTable.initSecurity("0123456789", "salt", "secret"));

			string file = Path.Combine(folder, "Secret.bdt");
			BinaryDataTable table = new BinaryDataTable();
			table.Columns.Add("Location");
			table.Rows.Add("Frankfurt Lobby");
			// An encrypted file must not hold the text in the clear, and reading it as unencrypted
			// must fail.
			BinaryDataTable.Save(table, file, true);
			Assert.DoesNotContain("Frankfurt Lobby", File.ReadAllText(file));
			Assert.Equal("Frankfurt Lobby", BinaryDataTable.Load(file, true).Rows[0]["Location"]);
			Assert.Throws<ApplicationException>(() => BinaryDataTable.Load(file, false));
			// An object column holding a Version, a type the binder does not list, saves but can't
			// be loaded back.
			table.Columns.Add("Since", typeof(object));
			table.Rows.Add("Oregon Lobby", new Version(1, 0));
			BinaryDataTable.Save(table, file, false);
			Assert.Throws<ApplicationException>(() => BinaryDataTable.Load(file, false));
		}

		[Fact]
		public void TheCloudDatabaseComesFromTheSourceThatCloudSPNames()
		{
			BinaryDataTable.CloudSP = "dbo.getAllCloudLocs()";
			DataTable table = BinaryDataTable.getLatestCloudDB();
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("us-west", table.Rows[1]["Region"]);

			// A name that isn't a plain object name fails with an ArgumentException, while an
			// unknown but well-formed name reaches the server and comes back as a SqlException.
			BinaryDataTable.CloudSP = "x; drop table y";
			Assert.IsType<ArgumentException>(Assert.Throws<ApplicationException>(() => BinaryDataTable.getLatestCloudDB()).InnerException);
			BinaryDataTable.CloudSP = "dbo.getNoCloudLocs()";
			Assert.IsType<SqlException>(Assert.Throws<ApplicationException>(() => BinaryDataTable.getLatestCloudDB()).InnerException);
			// CloudSP is static and outlives this test, so it is put back.
			BinaryDataTable.CloudSP = "dbo.getAllCloudLocs()";
		}
	}
}
