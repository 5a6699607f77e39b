// Stand-in for the Unity engine: assets loaded by name. There are no asset files; each name gives a blank placeholder of the asked type.

using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Loads named assets: a blank object of the requested type (a prefab GameObject for GameObject), named after
	/// the last part of the path, the same one each time.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!loaded.TryGetValue((path, type), out asset) || !asset)
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				asset = type == typeof(GameObject) ? Engine.Prefab(name) : (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				loaded[(path, type)] = asset;
			}
			return asset;
		}
	}
}
