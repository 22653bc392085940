using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Alvovio.Diag.Framework;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class NoteTbl : Table
	{
		private const String _tableName = "NoteTbl";

		public new static String ToString()
		{
			return _tableName;
		}

		public Fields Columns { get; private set; }
		public enum Fields
		{
			[FieldEnum(FieldType.fintegerPrimaryKey)]
				UID = 0,
			[FieldEnum(FieldType.fstring, FieldIndex.Index, 50)]
				Name,
			[FieldEnum(FieldType.fint32)]
				Count
		};

		public static Field UID { get { return new Field(_tableName, Fields.UID); } }
		public static Field Name { get { return new Field(_tableName, Fields.Name); } }
		public static Field Count { get { return new Field(_tableName, Fields.Count); } }
	}

	public class Note : TableRow<Note, NoteTbl>
	{
		[FieldPropertyAttribute(typeof(NoteTbl), NoteTbl.Fields.Name)]
		public string Name { get; set; }

		[FieldPropertyAttribute(typeof(NoteTbl), NoteTbl.Fields.Count)]
		public int Count { get; set; }
	}

	/// <summary>A database file in a temp folder with NoteTbl created through CreateDb.</summary>
	public sealed class TempDb : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "alvdiag-" + Guid.NewGuid().ToString("N"));
		public string File { get { return Path.Combine(Dir, "test.SdDb"); } }
		public Db Db;

		public TempDb()
		{
			Directory.CreateDirectory(Dir);
			Db = new Db();
			Db.IsFileCheckedOnOpen = false;
			Db.Open(File);
			new CreateDb(Db).TableCreate(new NoteTbl());
		}

		public void Dispose()
		{
			Db.Close();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}

	public class DatabaseTests
	{
		[Fact]
		public void DatabaseIsCreatedAndReopenedFromItsFile()
		{
			using (TempDb t = new TempDb())
			{
				Assert.True(Sql.IsValidTable(t.Db, "NoteTbl"));
				t.Db.Close();
				// The same instance opens again after Close.
				t.Db.Open();
				Assert.True(Sql.IsValidTable(t.Db, "NoteTbl"));
				t.Db.Close();

				using (Db reopened = new Db(t.File, new ObjectName(this)))
				{
					Assert.True(Sql.IsValidTable(reopened, "NoteTbl"));
					Assert.False(Sql.IsValidTable(reopened, "NoSuchTbl"));
				}
			}
		}

		[Fact]
		public void SqlInsertsWithParametersAndSelectsWithWhere()
		{
			using (TempDb t = new TempDb())
			{
				foreach (string name in new[] { "O'Brien", "Smith" })
				{
					Sql insert = new Sql(t.Db, "NoteTbl");
					insert.AddField("Name", name);
					insert.AddField(NoteTbl.Count, name.Length);
					Assert.True(insert.Insert() > 0);
				}

				Sql select = new Sql(t.Db, "NoteTbl");
				select.AddFields("NoteTbl.Name", "NoteTbl.Count");
				select.Where.And("NoteTbl.Name", SqlWhere.Operator.Equal, "O'Brien");
				DataTable rows = select.ExecuteRows();

				Assert.Single(rows.Rows);
				Assert.Equal("O'Brien", rows.Rows[0]["Name"].ToString());
				Assert.Equal(7L, Convert.ToInt64(rows.Rows[0]["Count"]));
				Assert.Equal(2L, Sql.ExecuteScalar<long>(t.Db, "SELECT COUNT(*) FROM NoteTbl"));
			}
		}

		[Fact]
		public void TableRowIsWrittenAndLookedUp()
		{
			using (TempDb t = new TempDb())
			{
				long uid = new Note { Name = "first", Count = 3 }.Write(t.Db);
				new Note { Name = "second", Count = 5 }.Write(t.Db);

				Note found = Note.Lookup(t.Db, new SqlWhere().And(NoteTbl.Name, SqlWhere.Operator.Equal, "second"));
				ICollection<Note> all = Note.LookupList(t.Db);

				Assert.Equal(5, found.Count);
				Assert.Equal(2, all.Count);
				Assert.True(uid > 0);

				// A row that cannot be written (its table is gone) throws rather than returning 0.
				Sql.ExecuteNonScalar(t.Db, "DROP TABLE NoteTbl");
				Assert.Throws<DbException>(() => new Note { Name = "third", Count = 1 }.Write(t.Db));
			}
		}

		[Fact]
		public void ATableCheckLeavesTheFileWritableForOtherConnections()
		{
			using (TempDb t = new TempDb())
			{
				Assert.True(Sql.IsValidTable(t.Db, "NoteTbl"));
				using (Db other = new Db(t.File, new ObjectName(this)))
				{
					Sql.ExecuteNonScalar(other, "INSERT INTO NoteTbl (Name) VALUES ('written')");
				}
				Assert.Equal(1L, Sql.ExecuteScalar<long>(t.Db, "SELECT COUNT(*) FROM NoteTbl"));
			}
		}

		[Fact]
		public void DatabaseErrorsAreReportedAsDbException()
		{
			using (TempDb t = new TempDb())
			{
				Assert.Throws<DbException>(() => Sql.ExecuteNonScalar(t.Db, "INSERT INTO NoSuchTbl VALUES (1)"));
				Assert.Throws<DbException>(() => new Db(Path.Combine(t.Dir, "missing.SdDb"), new ObjectName(this)));
				Assert.Throws<DbException>(() => new Sql(t.Db, "NoteTbl").Insert());
			}
		}
	}
}
