using System;

namespace QUARENEX.Models
{
	/// <summary>
	/// Marks a UserService property whose getter loads its data while the game starts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PreloadAttribute : Attribute
	{
	}
}
