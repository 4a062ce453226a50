// Stand-in for Odin's Sirenix.Utilities: the two extensions this module calls.
namespace Sirenix.Utilities
{
	public static class StandInExtensions
	{
		// True for null and for a destroyed Unity object.
		public static bool SafeIsUnityNull(this object obj) => obj == null || obj is UnityEngine.Object unityObject && unityObject == null;

		public static void Clear<T>(this T[] array) => System.Array.Clear(array, 0, array.Length);
	}
}
