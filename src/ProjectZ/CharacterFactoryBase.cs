/*
 * Base for character factories: it holds the region-keyed prefab mappings passed in at
 * construction, which subclasses read to find prefab names.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
	public abstract class CharacterFactoryBase
	{
		#region Fields and Properties

		// Property

		protected IDictionary<string, IDictionary<string, object>> PrefabsData { get; set; }

		#endregion
		
		#region Constructor

		protected CharacterFactoryBase(IDictionary<string, IDictionary<string, object>> prefabsData)
		{
			PrefabsData = prefabsData;
		}

		#endregion
	}
}
