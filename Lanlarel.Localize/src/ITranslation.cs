/*
 * A source phrase and its translated target phrase, both settable strings.
 */
namespace Lanlarel.Localize
{
    public interface ITranslation
    {
        string SourcePhrase { get; set; }
        string TargetPhrase { get; set; }
    }
}
