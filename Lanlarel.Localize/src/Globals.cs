/*
 * Default LCIDs: the source language, and the source used for translation-file keys.
 */
namespace Lanlarel.Localize
{
    public static class Globals
    {
        public const short CONSTDEFAULTSOURCELCID = 1033;
        public const short CONSTDEFAULTKEYSOURCELCID = 0;
    }
}
