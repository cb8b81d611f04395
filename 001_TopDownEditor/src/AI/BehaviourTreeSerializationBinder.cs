/*
 * Controls how behaviour data types are named in JSON. It writes only the short class name with no
 * assembly, and on reading it accepts a name only if it resolves to a direct subclass of
 * BaseBehaviourData, otherwise it throws.
 */
namespace TopDownEditor.AI
{
	using System;
	using Newtonsoft.Json.Serialization;

	public class BehaviourTreeSerializationBinder : ISerializationBinder
	{
		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = serializedType.Name;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			var type = Type.GetType(typeName);

			if (type == null || type.BaseType != typeof(BaseBehaviourData))
				throw new Exception("Tried to load invalid behaviour data type " + (type != null ? type.FullName : typeName));

			return type;
		}
	}
}
