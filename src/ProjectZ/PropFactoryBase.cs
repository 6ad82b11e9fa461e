/*
 * Base for prop factories: it keeps the region-keyed prop mappings given at construction for
 * subclasses to look up prefab names.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ 
{
	public abstract class PropFactoryBase
	{
		#region Fields and Properties

		// Property

		protected IDictionary<string, IDictionary<string, object>> PrefabsData { get; set; }

		#endregion
		
		#region Constructor

		protected PropFactoryBase(IDictionary<string, IDictionary<string, object>> prefabsData)
		{
			PrefabsData = prefabsData;
		}

		#endregion
	}
}
