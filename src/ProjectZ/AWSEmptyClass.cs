/*
 * Records a per-region "downloaded" flag in the persistent store under the key
 * "AWSEmptyClass.<regionId>" and raises RegionDownloaded whenever a region is marked;
 * IsRegionDownloaded checks only that the key exists.
 */
using Cynora.Persistence;
using System;

namespace Cynora.ProjectZ
{
	public class AWSEmptyClass
	{
		private const string AWS_EMPTY_CLASS_KEY = "AWSEmptyClass";

		private static AWSEmptyClass instance;

		public static AWSEmptyClass Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new AWSEmptyClass();	
					// This runs inside the first Instance access, before any caller can hold the
					// instance, so this first RegionDownloaded raise cannot reach a subscriber.
					instance.DownloadRegion("region-1");
				}
				return instance;
			}
		}

		public event Action<string> RegionDownloaded;

		public bool IsRegionDownloaded(string regionId)
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			if(store.HasKey(BuildKey(regionId)))
			{
				return true;
			}
			return false;
		}

		public void DownloadRegion(string regionId)
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetBool(BuildKey(regionId), true);
			Utils.DelegateUtils.SafeInvokeHandlers(RegionDownloaded, regionId);
		}

		private string BuildKey(string regionId)
		{
			return AWS_EMPTY_CLASS_KEY + "." + regionId;
		}
	}
}
