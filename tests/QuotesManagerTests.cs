/*
 * Sets Symbols through an instance of a QuotesManager subclass and reads it back through the type,
 * which shows the list is static and shared by every source. It also checks that the base
 * ShowSettings returns No.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using Skilful.QuotesManager;
using Manager = Skilful.QuotesManager.QuotesManager;

namespace Tests
{
    public class QuotesManagerTests
    {
        class ListingSource : Manager
        {
            public override void LoadSymbol(ref TSymbol Symbol)
            {
                Symbol = new TSymbol();
                Symbols = new List<TSymbol> { Symbol };
            }
        }

        [Fact]
        public void SymbolsLoadedByOneSourceAreSeenByAnother()
        {
            TSymbol symbol = null;
            new ListingSource().LoadSymbol(ref symbol);

            Assert.Same(symbol, Assert.Single(Manager.Symbols));
            Assert.Equal(DialogResult.No, new Manager().ShowSettings());
        }
    }
}
