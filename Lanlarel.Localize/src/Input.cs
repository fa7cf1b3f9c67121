/*
 * Process-wide hooks stored by LocalizedString.Init: a phrase factory and a callback taking
 * phrases and two LCIDs.
 */
using System;
using System.Collections.Generic;

namespace Lanlarel.Localize
{
    internal static class Input
    {
        internal static Func<ILocalizedPhrase> ResolveLocalizedPhrase { get; set; }
        internal static Func<IList<ILocalizedPhrase>, short, short, IList<ILocalizedPhrase>> OverwritePhrases { get; set; }
    }
}
