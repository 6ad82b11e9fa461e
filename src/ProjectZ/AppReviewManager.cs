/*
 * Persistent singleton with no members beyond those of its base class.
 */
using Cynora.ProjectZ;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.GUI.AlertView;

namespace Cynora.ProjectZ {
	public class AppReviewManager : UnityPersistentSingleton<AppReviewManager> {	
		
	}
}
