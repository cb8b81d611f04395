/*
 * Declares attribute types that carry no data of their own, so code can only test for their
 * presence on a member. NPCAttribute is the exception and holds one AllowNone flag.
 */
using System;
using System.Xml.Serialization;
using MonoProtoFramework;
using Newtonsoft.Json;

namespace TopDownEditor
{
	public class AilmentAttribute : Attribute
	{

	}
	public class ItemAttribute : Attribute
	{

	}
	public class LootTableAttribute : Attribute
	{

	}
	public class NPCAttribute : Attribute
	{
		/// <summary>
		/// True when -1, no sim, is a valid value.
		/// </summary>
		public readonly bool AllowNone;

		/// <summary>
		/// Defaults to false, so a bare [NPC] does not accept -1.
		/// </summary>
		public NPCAttribute(bool allowNone = false)
		{
			AllowNone = allowNone;
		}
	}
	public class BookAttribute : Attribute
	{

	}
	public class AllSimsAttribute : Attribute
	{

	}
	public class HomeAttribute : Attribute
	{

	}
	public class LevelAttribute : Attribute
	{

	}
	public class LetterAttribute : Attribute
	{

	}
	public class ExcludeAttribute : Attribute
    {

    }
	public class TextAttribute : Attribute
	{

	}
}
