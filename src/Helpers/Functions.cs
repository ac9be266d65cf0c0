using System.Collections.Generic;

namespace Helpers
{
	public static class Functions
	{
		/// <summary>
		/// Picks one entry with a chance proportional to its weight; an entry of weight 0 is never
		/// picked.
		/// </summary>
		public static WeightedObject Choose(List<WeightedObject> list)
		{
			int total = 0;
			for (int i = 0; i < list.Count; ++i)
			{
				total += list[i].Weight;
			}

			// 0 .. total-1; each entry owns a run of values as long as its weight.
			int roll = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < list.Count; ++i)
			{
				if (roll < list[i].Weight)
				{
					return list[i];
				}
				roll -= list[i].Weight;
			}

			return null;
		}
	}
}
