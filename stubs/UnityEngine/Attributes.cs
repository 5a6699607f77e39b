// Stand-in for the Unity engine: the attributes the scripts carry. Only RequireComponent does anything (AddComponent adds what it names).

using System;

namespace UnityEngine
{
	/// <summary>
	/// AddComponent of the script first adds a component of this type if the object has none.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// The script's place in the editor's menu; there is no editor.
	/// </summary>
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	/// <summary>
	/// Keeps a public field out of the inspector; there is no inspector.
	/// </summary>
	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>
	/// Marks a method that NetworkView.RPC may call.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}
}
