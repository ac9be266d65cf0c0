namespace Helpers
{
	/// <summary>
	/// Any object paired with a weight, for a weighted pick with Functions.Choose.
	/// </summary>
	public class WeightedObject : IWeighted
	{
		public object obj;
		private int _weight;

		public int Weight
		{
			get { return _weight; }
			set { _weight = value; }
		}

		public WeightedObject(object obj, int weight)
		{
			this.obj = obj;
			_weight = weight;
		}
	}
}
