using System;
using System.IO;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class SqliteTests
    {
        [Fact]
        public void ConnectionOpensTheFileAndRunsCommandsWithParameters()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var connection = SqliteConnection.Create(file))
                {
                    connection.Open();
                    using (var create = SqliteConnection.Create("CREATE TABLE Message (Id TEXT, Body TEXT)", connection))
                    {
                        create.ExecuteNonQuery();
                    }

                    using (var insert = SqliteConnection.Create("INSERT INTO Message VALUES (@Id, @Body)", connection))
                    {
                        insert.Parameters.Add(SqliteConnection.Create("@Id", "m1"));
                        insert.Parameters.Add(SqliteConnection.Create("@Body", "hello"));
                        Assert.Equal(1, insert.ExecuteNonQuery());
                    }

                    using (var select = SqliteConnection.Create("SELECT Body FROM Message WHERE Id = @Id", connection))
                    {
                        select.Parameters.Add(SqliteConnection.Create("@Id", "m1"));
                        using (var reader = select.ExecuteReader())
                        {
                            Assert.True(reader.Read());
                            Assert.Equal("hello", reader.GetString(0));
                        }
                    }
                }

                Assert.True(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EmptyNamesAreRefused()
        {
            Assert.Throws<ArgumentException>(() => SqliteConnection.Create(""));
            Assert.Throws<ArgumentException>(() => SqliteConnection.Create("", (object)1));
        }
    }
}
