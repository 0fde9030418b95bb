/*
 * Holds one shared static map from string keys to integer indexes, left uninitialized here.
 */
using System.Collections.Generic;
internal class SymbolCache
{
	internal static Dictionary<string, int> Indexes;
}
