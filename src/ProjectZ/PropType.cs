/*
 * Defines the fixed prop kinds as shared instances whose Id strings are the keys used in the prop
 * mapping files. Each instance registers itself from the private constructor, so Get finds a kind
 * by Id and GetAll lists them in declaration order; equality and hashing use Id alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynora.ProjectZ 
{
	public class PropType
	{
		#region Fields and Properties

		// Single instances

		public static readonly PropType SupplyStack = new PropType("supply-stack");
		public static readonly PropType DeadZombie = new PropType("dead-zombie");
		public static readonly PropType Safehouse = new PropType("safehouse");


		// Backing containers

		private static Dictionary<string, PropType> propTypes;
		/// <summary>
		/// No initializers: static fields initialize in textual order, so an initializer here would
		/// run after the instances above and discard their registrations.
		/// </summary>
		private static List<PropType> propTypesListCache;
		
		// Properties

		public readonly string Id;

		#endregion
		
		#region Constructor

		private PropType(string id)
		{
			Id = id;
			Register(this);
		}
		
		#endregion

		#region Registration
		
		public static PropType Get(string id)
		{
			return propTypes[id];
		}
		
		public static ReadOnlyCollection<PropType> GetAll() 
		{
			return propTypesListCache.AsReadOnly();
		}
		
		private static void Register(PropType propType) 
		{
			if (propTypes == null) 
			{
				propTypes = new Dictionary<string, PropType>();
			}
			if (propTypesListCache == null) 
			{
				propTypesListCache = new List<PropType>();
			}
			
			// Add throws on a duplicate Id.
			propTypes.Add(propType.Id, propType);
			propTypesListCache.Add(propType);
		}
		
		#endregion
		
		#region Equatable
		
		public override bool Equals(object other)
		{
			return Equals(other as PropType);
		}
		
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
		
		public bool Equals(PropType other) 
		{
			if (other == null) 
			{
				return false;
			}
			
			return Id.Equals(other.Id);
		}
		
		#endregion
	}
}
