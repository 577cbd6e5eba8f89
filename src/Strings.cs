/*
 * Thin wrappers that pass this module's type to StringManager lookups, along with the numeric id
 * and the text supplied at each call site.
 */
using System;
using TELTATRO.CoreKit;


namespace TELTATRO.EchoFlareIntegrationKit {
/// <summary>
/// String manager for this module.
/// </summary>
internal abstract class Strings : StringManager
	{
    public static string Get(int id, string s)
		{ return Get (typeof (Strings), id, s); }
    public static string Get(StringList langs, int id, string s)
		{ return Get (langs, typeof (Strings), id, s); }
	public static string GetSL(int id, string s)
		{ return GetSL (typeof (Strings), id, s); }
		}
	}
