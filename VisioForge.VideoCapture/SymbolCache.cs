using System.Collections.Generic;
using VisioForge.Types;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using Placeholders;
using MetadataResolution;
internal class SymbolCache
{
	/// <summary>
	/// A single table shared by the whole process, mapping string keys to integer indexes.
	/// </summary>
	internal static Dictionary<string, int> Indexes;
}
