using ValneNex.Menu.Language;
using Xunit;

namespace ValneNex.Tests
{
    public class MultiLanguageTests
    {
        /// <summary>
        /// The font download sends the two font tables page by page: they must be there, of the sizes it sends.
        /// </summary>
        [Fact]
        public void TheFontTablesAreThereForTheFontDownload()
        {
            Assert.Equal(70500, MultiLanguage.Instance.KsFont.Length);
            Assert.Equal(224864, MultiLanguage.Instance.KanjiFont.Length);
        }
    }
}
