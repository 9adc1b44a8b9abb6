/*
 * Resolves each type named in a job stream and throws SerializationException for anything other
 * than the listed ints, doubles, bearings and their lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiscloseApp
{
	// a lotcheck file may hold only the types that SaveFile writes
	public class LotFileBinder : SerializationBinder
	{
		static readonly Type[] savedTypes = { typeof(int), typeof(double), typeof(Bearing), typeof(List<Bearing>), typeof(List<double>), typeof(List<bool>) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			// An unresolvable name gives null, which is not in the list, so it throws too.
			if (Array.IndexOf(savedTypes, type) < 0)
			{
				throw new SerializationException("Unexpected type in lotcheck file: " + typeName);
			}
			return type;
		}
	}
}
