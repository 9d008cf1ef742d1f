/*
 * Checks the strings CLanguageMgr returns for the current thread culture, reading the
 * Languages.xml in the working directory. The constructor points the working directory at the test
 * output folder. Dispose restores both that directory and the culture captured when the instance
 * was created.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace DoodleBoard.Tests
{
    /// <summary>
    /// CLanguageMgr against the shipped Languages.xml. The tests change the current directory and
    /// culture, so they stay in one class and run one at a time.
    /// </summary>
    public class CLanguageMgrTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so this holds the culture in force before each
        /// test.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public CLanguageMgrTests()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = this._culture;
            Environment.CurrentDirectory = AppContext.BaseDirectory;
        }

        [Fact]
        public void OnlyZhCnGetsItsOwnSectionOtherCulturesGetEn()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Assert.Equal("黑笔", new CLanguageMgr().GetString("PenBlack"));

            // A culture with no section of its own falls back to the English text.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            Assert.Equal("Black pen", new CLanguageMgr().GetString("PenBlack"));
        }

        [Fact]
        public void FindsKeysOfTheFirstAndTheLastGroup()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            CLanguageMgr languageMgr = new CLanguageMgr();

            Assert.Equal("Zoom in", languageMgr.GetString("ZoomIn"));
            Assert.Equal("Delete this note?", languageMgr.GetString("DeleteConfirm"));
        }

        [Fact]
        public void AbsentKeyOrFileGivesEmptyString()
        {
            // Runs in the output folder, so the file exists and only the key is missing.
            Assert.Equal("", new CLanguageMgr().GetString("NoSuchKey"));

            // A new empty folder leaves no Languages.xml to read, and being empty it can be
            // removed by the non-recursive Delete.
            string strEmptyFolder = Directory.CreateTempSubdirectory().FullName;
            Environment.CurrentDirectory = strEmptyFolder;
            Assert.Equal("", new CLanguageMgr().GetString("ZoomIn"));
            Directory.Delete(strEmptyFolder);
        }
    }
}
