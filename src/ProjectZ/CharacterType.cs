/*
 * Defines a fixed set of character kinds as shared instances, each identified by a string Id that
 * is also a key in the character mapping files. Each static instance registers itself from the
 * private constructor into a lookup by Id and an ordered list, so Get resolves an Id and GetAll
 * returns the kinds in declaration order. Equality and hashing use only Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynora.ProjectZ 
{
	public class CharacterType
	{
		#region Fields and Properties

		// Single instance

		public static readonly CharacterType SupplyCollector = new CharacterType("supply-collector");
		public static readonly CharacterType Scientist = new CharacterType("scientist");
		public static readonly CharacterType Bait = new CharacterType("bait");
		public static readonly CharacterType Survivor = new CharacterType("survivor");
		public static readonly CharacterType Safehouse = new CharacterType("safehouse");
		public static readonly CharacterType Refugee = new CharacterType("refugee");

		// Backing containers

		private static Dictionary<string, CharacterType> characterTypes;
		/// <summary>
		/// No initializers: static fields initialize in textual order, so an initializer here would
		/// run after the instances above and discard their registrations.
		/// </summary>
		private static List<CharacterType> characterTypesListCache;
		
		// Properties

		public readonly string Id;

		#endregion
		
		#region Constructor

		private CharacterType(string id)
		{
			Id = id;
			Register(this);
		}
		
		#endregion

		#region Registration
		
		public static CharacterType Get(string id)
		{
			// An unknown Id throws KeyNotFoundException.
			return characterTypes[id];
		}
		
		public static ReadOnlyCollection<CharacterType> GetAll() 
		{
			return characterTypesListCache.AsReadOnly();
		}
		
		private static void Register(CharacterType characterType) 
		{
			if (characterTypes == null) 
			{
				characterTypes = new Dictionary<string, CharacterType>();
			}
			if (characterTypesListCache == null) 
			{
				characterTypesListCache = new List<CharacterType>();
			}

			// Add throws on a duplicate Id, so each Id must be unique.
			characterTypes.Add(characterType.Id, characterType);
			characterTypesListCache.Add(characterType);
		}
		
		#endregion
		
		#region Equatable
		
		public override bool Equals(object other)
		{
			// Any object that is not a CharacterType becomes null here and compares unequal.
			return Equals(other as CharacterType);
		}
		
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
		
		public bool Equals(CharacterType other) 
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
