/*
 * Wraps one language's key-to-translation map. It marks misses with a visible placeholder and
 * exposes the entries as ITranslation objects or as a copied dictionary. The caller's dictionary
 * instance is kept, so outside changes to it show through.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanlarel.Localize
{
    internal class LocalizeDictionary
    {
        private readonly IDictionary<string, string> dict;

        internal LocalizeDictionary(IDictionary<string, string> dict)
        {
            this.dict = dict;
        }

        internal bool TryTranslate(string key, out string translation)
        {
            // A null key counts as a success with an empty string, so callers never fall back for
            // it.
            if (key == null)
            {
                translation = "";
                return true;
            }
            // A present key with a null value counts as missing. On a miss the key is wrapped,
            // e.g. "Save" gives "--Save--", and false is returned.
            var success = dict.TryGetValue(key, out translation) && translation != null;

            if (!success)
            {
                translation = "--" + key + "--";
            }

            return success;
        }

        internal void AddOrChangeTranslation(string key, string translation)
        {
            dict[key] = translation;
        }

        internal IEnumerable<ITranslation> GetTranslations()
        {
            // Select is deferred, so the sequence reflects the map when it is enumerated.
            return dict.Select(x => new Translation(x.Key, x.Value));
        }

        internal IDictionary<string, string> GetTranslationsAsDictionary()
        {
            return new Dictionary<string, string>(dict);
        }
    }
}
