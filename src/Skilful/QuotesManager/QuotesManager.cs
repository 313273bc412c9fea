/*
 * Virtual hooks that do nothing by default; the settings dialog answers No unless a subclass
 * overrides it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Skilful.QuotesManager
{
    public class QuotesManager
    {
        /// <summary>
        /// Static, so every instance and subclass shares one list.
        /// </summary>
        public static List<TSymbol> Symbols;

        public virtual DialogResult ShowSettings() {
            return DialogResult.No;
        }

        public virtual void SelectSymbol() {}

        public virtual void LoadSymbol(ref TSymbol Symbol) {}
    }
}
