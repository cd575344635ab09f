namespace Database
{
	/// <summary>
	/// One property bonus of a table row: the property id, its value, whether the value is a
	/// rate (calcType true) or a flat amount, and a second value (value1) some tables add.
	/// </summary>
	public class TProperty
	{
		public int id;
		public float value;
		public bool calcType;
		public float value1;
	}
}
