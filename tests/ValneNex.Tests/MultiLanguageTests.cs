using System;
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

        /// <summary>
        /// The KDC finds each string by its 16-byte slot: a translated table holds its strings in the English slots.
        /// </summary>
        [Fact]
        public void TheTranslatedStringTablesKeepTheSlotsOfTheEnglishOne()
        {
            // Counts 16-byte slots up to the last non-zero byte, so trailing zero padding is
            // ignored: a last non-zero byte at index 40 gives 40 / 16 + 1 = 3 slots.
            Func<byte[], int> slots = table => Array.FindLastIndex(table, b => b != 0) / 16 + 1;
            MultiLanguage strings = MultiLanguage.Instance;

            Assert.Equal(slots(strings.English), slots(strings.Spanish));
            Assert.Equal(slots(strings.English), slots(strings.Italian));
        }
    }
}
