using System;
using System.IO;
using CalveRio.Utils;
using Xunit;

namespace BrabeRen.Tests
{
    public class IniTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
        private readonly Ini ini;

        public IniTests()
        {
            ini = new Ini(path);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SetValue_StringReadsBackTheSame()
        {
            ini.SetValue("Database", "Nota", "prima");
            ini.SetValue("Database", "Nota", "linia 1\nlinia 2\tcoloana");

            Assert.Equal("linia 1\nlinia 2\tcoloana", ini.GetValue("Database", "Nota", "implicit"));
            ini.SetValue("Database", "Folder", @"C:\noi\tva\");
            Assert.Equal(@"C:\noi\tva\", ini.GetValue("Database", "Folder", "implicit"));
            Assert.Equal("implicit", ini.GetValue("Database", "Lipsa", "implicit"));
        }

        [Fact]
        public void GetValue_TypedReturnsValueOrDefault()
        {
            ini.SetValue("Casa", "Numar", 42);
            ini.SetValue("Casa", "Activ", true);
            ini.SetValue("Casa", "Text", "abc");

            Assert.Equal(42, ini.GetValue("Casa", "Numar", 0));
            Assert.True(ini.GetValue("Casa", "Activ", false));
            Assert.Equal(7, ini.GetValue("Casa", "Text", 7));
            Assert.Equal(7, ini.GetValue("Casa", "Lipsa", 7));
        }

        [Fact]
        public void KeyExists_FindsOnlyWrittenKeys()
        {
            ini.SetValue("Database", "ConnectionString", "Data Source=localhost");

            Assert.True(ini.KeyExists("database", "connectionstring"));
            Assert.False(ini.KeyExists("Database", "Lipsa"));
            Assert.False(ini.KeyExists("Alta", "ConnectionString"));
        }

        [Fact]
        public void RemoveSection_RemovesOnlyThatSection()
        {
            ini.SetValue("A", "x", 1);
            ini.SetValue("B", "y", 2);

            ini.RemoveSection("A");

            Assert.False(ini.KeyExists("A", "x"));
            Assert.True(ini.KeyExists("B", "y"));
        }
    }
}
