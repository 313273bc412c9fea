namespace Skilful.QuotesManager
{
    /// <summary>
    /// One symbol that a quote source lists in QuotesManager.Symbols and loads in LoadSymbol.
    /// </summary>
    public class TSymbol
    {
    }
}
