/*
 * Declares an empty class with only a parameterless constructor.
 */
using UnityEngine;

namespace Cynora.GUI.AlertView
{
	public class AlertViewAndroidImpl
	{
		public AlertViewAndroidImpl() 
		{
		
		}
	}
}
