/*
 * Tests the storage layer against real files: the SQLite database through SqlHelper, finger images
 * through ImageHelper and settings through ConfigHelper. Every test begins from an empty
 * application folder, because the constructor and Dispose both remove the database folder, the
 * finger image folder and the configuration file. Database tests call CheckDatabase first so that
 * the Person and Finger tables exist. The encryption test also depends on the email and token that
 * ConfigHelper writes to that same configuration file.
 */
using FingerprintReader.DataAccess;
using FingerprintReader.Helpers;
using FingerprintReader.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace FingerprintReader.Tests
{
    /// <summary>
    /// Each test starts and ends with no database, finger images or configuration in the
    /// application's folder.
    /// </summary>
    public class StorageTests : IDisposable
    {
        public StorageTests()
        {
            // Clears whatever an earlier run or an aborted test left behind, so each test starts
            // from nothing.
            Dispose();
        }

        public void Dispose()
        {
            // Deletes recursively, and only when the folder exists, because Directory.Delete
            // throws for a missing folder; File.Delete below needs no check, since it does nothing
            // when the file is missing.
            foreach (var folder in new[] { Path.GetDirectoryName(SettingsHelper.ApplicationDatabasePath), SettingsHelper.ApplicationFingerImagesPath })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            File.Delete(Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.config.json"));
        }

        /// <summary>
        /// Builds a Person row whose Address is null, so the tests can see how nulls are stored and
        /// read back.
        /// </summary>
        private static Dictionary<string, object> Person(string id, string name)
        {
            return new Dictionary<string, object>
            {
                { "_id", id }, { "DateRegistered", new DateTime(2026, 12, 1, 10, 30, 0) }, { "Name", name }, { "Address", null },
                { "IsMale", true }, { "DateBirth", new DateTime(1950, 1, 2) }, { "DateDeceased", new DateTime(2020, 3, 4) },
            };
        }

        /// <summary>
        /// An unencrypted SQLite file starts with the text "SQLite format 3" followed by a zero
        /// byte, so the first 15 bytes show whether the file is plain.
        /// </summary>
        private static string Header()
        {
            return Encoding.ASCII.GetString(File.ReadAllBytes(SettingsHelper.ApplicationDatabasePath).Take(15).ToArray());
        }

        [Fact]
        public void CheckDatabaseCreatesTheTablesAndKeepsRowsWhenRunAgain()
        {
            SqlHelper.CheckDatabase();
            SqlHelper.InsertRecord("Person", false, Person("p1", "Jan"));
            // A second CheckDatabase must neither drop nor recreate the tables, or the row
            // inserted before it would be gone.
            SqlHelper.CheckDatabase();

            Assert.Equal("Jan", SqlHelper.GetTableRecord("Person", "p1")["Name"]);
            Assert.Equal(new[] { "Finger", "Person" }, SqlHelper.GetTableRecords("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(r => r["name"]));
        }

        [Fact]
        public void RecordsAreInsertedReadUpdatedAndDeleted()
        {
            SqlHelper.CheckDatabase();
            Assert.Equal(1, SqlHelper.InsertRecord("Person", false, Person("p1", "Jan")));
            SqlHelper.InsertRecord("Person", false, Person("p2", "Piet"));
            foreach (var finger in new[] { "f1", "f2" })
            {
                SqlHelper.InsertRecord("Finger", false, new Dictionary<string, object> { { "_id", finger }, { "PersonId", "p1" }, { "Name", "Duim" } });
            }

            var jan = SqlHelper.GetTableRecord("Person", "p1");
            // A null value is stored as NULL and read back as DBNull.Value, not as null.
            Assert.Equal(DBNull.Value, jan["Address"]);
            Assert.Equal(new DateTime(1950, 1, 2), jan["DateBirth"]);
            Assert.Equal("p2", SqlHelper.GetTableRecord("Person", "Name", "Piet")["_id"]);
            Assert.Null(SqlHelper.GetTableRecord("Person", "nobody"));
            // Parameters are bound by position: @0 takes the first list item and @1 the second.
            Assert.Equal(2, SqlHelper.GetTableRecords("SELECT * FROM Finger WHERE PersonId = @0 AND Name = @1", new List<object> { "p1", "Duim" }).Count());
            // A null parameter makes the comparison Address = NULL, which SQL never counts as
            // true, so no row matches even though Address is null.
            Assert.Empty(SqlHelper.GetTableRecords("SELECT * FROM Person WHERE Address = @0", new List<object> { null }));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetTableRecords("SELECT @0", new List<object> { 'c' }));

            // Updates return the number of rows changed: 1 here, and 0 below for a key that does
            // not exist.
            Assert.Equal(1, SqlHelper.UpdateRecord("Person", "p1", new Dictionary<string, object> { { "_id", "p1" }, { "Name", "Jan Jansen" }, { "DateSent", new DateTime(2026, 12, 13) } }));
            Assert.Equal(0, SqlHelper.UpdateRecord("Person", "nobody", new Dictionary<string, object> { { "Name", "X" } }));
            jan = SqlHelper.GetTableRecord("Person", "p1");
            Assert.Equal("Jan Jansen", jan["Name"]);
            Assert.Equal(new DateTime(2026, 12, 13), jan["DateSent"]);

            // Deleting by another column removes both fingers of p1 at once.
            Assert.Equal(2, SqlHelper.DeleteRecord("Finger", "PersonId", "p1"));
            Assert.Equal(1, SqlHelper.DeleteRecord("Person", "p2"));
            Assert.Equal(0, SqlHelper.DeleteRecord("Person", "p2"));
            // With true the scalar result comes back, and SQLite returns COUNT as a 64-bit
            // integer, hence 1L. Without the flag the affected row count comes back: 1, because
            // only p1 remains.
            Assert.Equal(1L, SqlHelper.ExecuteSQL("SELECT COUNT(*) FROM Person WHERE Name = @0", true, new object[] { "Jan Jansen" }));
            Assert.Equal(1, SqlHelper.ExecuteSQL("DELETE FROM Person"));

            // With primaryKeyIsIdentity the given _id is left out and the new key comes back.
            SqlHelper.ExecuteSQL("CREATE TABLE Numbered (_id INTEGER PRIMARY KEY, Name TEXT)");
            // Because _id is INTEGER PRIMARY KEY, SQLite gives a row inserted without a key the
            // largest existing key plus one, so after 41 the identity insert gets 42.
            SqlHelper.InsertRecord("Numbered", false, new Dictionary<string, object> { { "_id", 41 }, { "Name", "Jan" } });
            Assert.Equal(42, SqlHelper.InsertRecord("Numbered", true, new Dictionary<string, object> { { "_id", 1 }, { "Name", "Piet" } }));
        }

        [Fact]
        public void TheDatabaseIsEncryptedWithEmailAndTokenAndOpensOnlyWithThem()
        {
            SqlHelper.CheckDatabase();
            Assert.Equal("SQLite format 3", Header());
            Dispose();

            // Once an email is set, the database is created encrypted, so after a write the header
            // no longer reads as plain text.
            ConfigHelper.SetValue(ConfigurationKey.Email, "jan@example.nl");
            SqlHelper.CheckDatabase();
            SqlHelper.InsertRecord("Person", false, Person("p1", "Jan"));
            Assert.NotEqual("SQLite format 3", Header());

            ConfigHelper.SetValue(ConfigurationKey.Token, "token");
            // Changing the token changes the key, so the same file can no longer be read.
            Assert.Throws<SQLiteException>(() => SqlHelper.GetTableRecord("Person", "p1"));
            // Restoring the token to the value it had when the rows were written makes the file
            // readable again.
            ConfigHelper.SetValue(ConfigurationKey.Token, string.Empty);
            Assert.Equal("Jan", SqlHelper.GetTableRecord("Person", "p1")["Name"]);
        }

        [Fact]
        public void TypeMapsAnswerForTheNamesTheyListAndThrowForOthers()
        {
            // Lookups are by exact, case-sensitive name: listed lowercase names such as
            // varbinary(max) map, while INT and varchar(50) throw below.
            Assert.Equal(DbType.String, SqlHelper.GetDbTypeFromColumn("nvarchar"));
            Assert.Equal(DbType.Binary, SqlHelper.GetDbTypeFromColumn("varbinary(max)"));
            // Boxing an int? that has a value yields a plain int, which maps to Int32; asking with
            // typeof(int?) itself throws below.
            Assert.Equal(DbType.Int32, SqlHelper.GetDbType((object)(int?)5));
            Assert.Equal(DbType.Guid, SqlHelper.GetDbType(typeof(Guid)));
            Assert.Equal(typeof(int?), SqlHelper.GetFrameworkType("int", true));
            // The column name xml maps to string, while DbType.Xml maps to XmlDocument.
            Assert.Equal(typeof(string), SqlHelper.GetFrameworkType("xml", true));
            Assert.Equal("System.Int32?", SqlHelper.GetFrameworkTypeString("int", true));
            Assert.Equal("System.Byte[]", SqlHelper.GetFrameworkTypeString("image", true));
            Assert.Equal(typeof(XmlDocument), SqlHelper.GetFrameworkType(DbType.Xml));

            Assert.Throws<ArgumentException>(() => SqlHelper.GetDbTypeFromColumn("INT"));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetDbTypeFromColumn("varchar(50)"));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetDbType(typeof(int?)));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetDbType((object)null));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetFrameworkType(" ", false));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetFrameworkTypeString("INT", false));
            Assert.Throws<ArgumentException>(() => SqlHelper.GetFrameworkType(DbType.AnsiString));
        }

        [Fact]
        public void ChangedFingersAreSavedEncryptedAndLoadedBackUnchanged()
        {
            var person = new PersonModel { Id = Guid.NewGuid() };
            var image = new Bitmap(FormDriver.WriteImage(40, 30));
            var saved = new FingerModel { Id = Guid.NewGuid(), Image = image };
            var unchanged = new FingerModel { Id = Guid.NewGuid(), Image = image };
            // Reset marks this finger as unchanged, so SaveFingers writes only the other finger,
            // as the Single check shows.
            unchanged.Reset();
            person.Fingers.AddRange(new[] { saved, unchanged });

            ImageHelper.SaveFingers(person);
            var path = Path.Combine(SettingsHelper.ApplicationFingerImagesPath, person.Id.ToString(), saved.Id + ".png");
            // 0x89 is the first byte of every PNG file, so a different first byte shows the image
            // was encrypted on disk.
            Assert.NotEqual(0x89, File.ReadAllBytes(path)[0]);
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(path)));

            File.Delete(path);
            // Writes the deleted file again, this time through the single-finger call.
            ImageHelper.SaveFinger(person, saved);
            var loaded = new PersonModel { Id = person.Id, Fingers = { new FingerModel { Id = saved.Id } } };
            ImageHelper.LoadFingers(loaded);

            var finger = loaded.Fingers[0];
            Assert.False(finger.IsImageChanged);
            Assert.Equal(image.Size, finger.Image.Size);
            // The far corner has the grey value (39 + 29) % 256 = 68, so a matching pixel and size
            // show that the image was decrypted and decoded unchanged.
            Assert.Equal(image.GetPixel(39, 29), finger.Image.GetPixel(39, 29));
        }

        [Fact]
        public void AnEmptyIdThrows()
        {
            var person = new PersonModel { Id = Guid.NewGuid() };
            var finger = new FingerModel { Id = Guid.NewGuid() };

            // A person or finger whose Id was never set makes each load and save throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => ImageHelper.LoadFinger(new PersonModel(), finger));
            Assert.Throws<ArgumentException>(() => ImageHelper.SaveFinger(person, new FingerModel()));
            Assert.Throws<ArgumentException>(() => ImageHelper.SaveFingers(new PersonModel { Id = person.Id, Fingers = { new FingerModel() } }));
            Assert.Throws<ArgumentException>(() => ImageHelper.LoadFingers(new PersonModel { Fingers = { finger } }));
        }

        [Fact]
        public void ImagesAreSavedResizedLoadedFadedAndConverted()
        {
            var image = new Bitmap(FormDriver.WriteImage(40, 30));
            var path = Path.Combine(SettingsHelper.ApplicationFingerImagesPath, "export", "print.png");

            ImageHelper.SaveImage(image, ImageFormat.Png, path, new Size(20, 15));
            // The export folder does not exist before the first save, and saving twice checks that
            // an existing file is overwritten.
            ImageHelper.SaveImage(image, ImageFormat.Png, path, new Size(20, 15));

            Assert.Equal(new Size(20, 15), ImageHelper.LoadImage(path).Size);
            // A missing file gives null rather than an exception.
            Assert.Null(ImageHelper.LoadImage(path + ".missing"));
            Assert.Equal(new Size(8, 6), ImageHelper.ResizeImage(image, new Size(8, 6)).Size);
            // Opacity 0.3 scales alpha to about 0.3 times 255 = 76.5, so the range 75 to 78 allows
            // for rounding.
            Assert.InRange(ImageHelper.ChangeOpacity(image, 0.3f).GetPixel(39, 29).A, 75, 78);
            // The first four bytes are the PNG signature, which shows the returned bytes are
            // PNG-encoded.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ImageHelper.ConvertImage(image, ImageFormat.Png).Take(4));
        }

        [Fact]
        public void ConfigurationValuesAreKeptInTheApplicationsFolder()
        {
            Assert.Equal(string.Empty, ConfigHelper.GetValue(ConfigurationKey.MainFormTop));

            ConfigHelper.SetValue(ConfigurationKey.MainFormTop, "120");
            ConfigHelper.SetValue(ConfigurationKey.Email, "jan@example.nl");

            Assert.Equal("120", ConfigHelper.GetValue(ConfigurationKey.MainFormTop));
            // Values are written as text into the configuration file in the current directory.
            Assert.Contains("jan@example.nl", File.ReadAllText(Path.Combine(IOHelper.GetCurrentDirectory(), "FingerprintReader.config.json")));
        }
    }
}
