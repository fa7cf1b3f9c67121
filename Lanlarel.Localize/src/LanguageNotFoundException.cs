/*
 * Thrown by the CSV reader when no header column matches the requested target language.
 */
using System;

namespace Lanlarel.Localize
{
    public class LanguageNotFoundException : Exception
    {
        public LanguageNotFoundException()
        {
            
        }

        public LanguageNotFoundException(string message) : base(message)
        {
        }
    }
}
