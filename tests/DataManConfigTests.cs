/*
 * Saves a DataSourceLibraries value to the shared DataManConfig.Default, checks that it is read
 * back after a reload, and then restores the earlier value.
 */
using Skilful.Data;
using Xunit;

namespace Tests
{
    public class DataManConfigTests
    {
        [Fact]
        public void SavedSourceLibrariesAreReadBackAfterReload()
        {
            string old = DataManConfig.Default.DataSourceLibraries;
            try
            {
                DataManConfig.Default.DataSourceLibraries = "quotes.dll;csv.dll";
                DataManConfig.Default.Save();
                // Blanking the value first means the assertion can pass only if Reload reads the
                // saved value back.
                DataManConfig.Default.DataSourceLibraries = "";
                DataManConfig.Default.Reload();

                Assert.Equal("quotes.dll;csv.dll", DataManConfig.Default.DataSourceLibraries);
            }
            finally
            {
                DataManConfig.Default.DataSourceLibraries = old;
                DataManConfig.Default.Save();
            }
        }
    }
}
