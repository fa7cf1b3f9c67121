/*
 * Settable ITranslation pair, used to expose dictionary entries as translation objects.
 */
namespace Lanlarel.Localize
{
    internal class Translation : ITranslation
    {
        public Translation(string sourcePhrase, string targetPhrase)
        {
            SourcePhrase = sourcePhrase;
            TargetPhrase = targetPhrase;
        }

        public string SourcePhrase { get; set; }
        public string TargetPhrase { get; set; }
    }
}
