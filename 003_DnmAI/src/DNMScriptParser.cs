/*
 * Wraps one shared ScriptParser, built on the first Parse call with the HP, ATK and DEF keys
 * mapped to their ScriptData types. Every later call reuses that parser.
 */
using System.Collections.Generic;

public class DNMScriptParser
{
    private static ScriptParser parserImpl;

    private static ScriptParser ParserImpl
    {
        get
        {
            if (parserImpl == null)
            {
                parserImpl = new ScriptParser();
                parserImpl.RegisterType("HP", typeof(HPScript));
                parserImpl.RegisterType("ATK", typeof(ATKScript));
                parserImpl.RegisterType("DEF", typeof(DEFScript));
            }

            return parserImpl;
        }
    }

    public static List<ScriptData> Parse(string script)
    {
        return ParserImpl.Parse(script);
    }
}
