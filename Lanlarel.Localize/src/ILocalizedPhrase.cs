/*
 * A translation pair that also records its source and target LCIDs.
 */
namespace Lanlarel.Localize
{
    public interface ILocalizedPhrase : ITranslation
    {
        short SourceLcid { get; set; }
        short TargetLcid { get; set; }
    }
}
