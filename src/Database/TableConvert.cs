namespace Database
{
	/// <summary>
	/// Turns the raw array columns of the tables into the structures their users read.
	/// </summary>
	internal static class TableConvert
	{
		/// <summary>[[property id, value, calc type, value1], ...] to properties; missing values are 0.</summary>
		public static TProperty[] ToProperties(float[][] raw)
		{
			if (raw == null)
				return new TProperty[0];
			TProperty[] props = new TProperty[raw.Length];
			for (int i = 0; i < raw.Length; i++)
			{
				float[] e = raw[i];
				props[i] = new TProperty();
				props[i].id = e.Length > 0 ? (int)e[0] : 0;
				props[i].value = e.Length > 1 ? e[1] : 0f;
				props[i].calcType = e.Length > 2 && e[2] != 0f;
				props[i].value1 = e.Length > 3 ? e[3] : 0f;
			}
			return props;
		}

		/// <summary>[item id, count] to a material; null when the column is empty.</summary>
		public static Materialcost ToMaterialcost(int[] raw)
		{
			if (raw == null || raw.Length == 0)
				return null;
			Materialcost m = new Materialcost();
			m.id = raw[0];
			m.needNum = raw.Length > 1 ? raw[1] : 1;
			return m;
		}

		/// <summary>[[item id, count], ...] to materials.</summary>
		public static Materialcost[] ToMaterialcosts(int[][] raw)
		{
			if (raw == null)
				return new Materialcost[0];
			Materialcost[] arr = new Materialcost[raw.Length];
			for (int i = 0; i < raw.Length; i++)
				arr[i] = ToMaterialcost(raw[i]);
			return arr;
		}

		/// <summary>[[id, param, carrer, effect], ...] to rewards; missing values are 0.</summary>
		public static Reward[] ToRewards(int[][] raw)
		{
			if (raw == null)
				return new Reward[0];
			Reward[] arr = new Reward[raw.Length];
			for (int i = 0; i < raw.Length; i++)
			{
				int[] r = raw[i];
				arr[i] = new Reward();
				arr[i].id = r.Length > 0 ? r[0] : 0;
				arr[i].param = r.Length > 1 ? r[1] : 0;
				arr[i].carrer = r.Length > 2 ? r[2] : 0;
				arr[i].effect = r.Length > 3 && r[3] != 0;
			}
			return arr;
		}

		/// <summary>[x, y, z] to a vector; missing parts are 0.</summary>
		public static UnityEngine.Vector3 ToVector3(float[] raw)
		{
			UnityEngine.Vector3 v = new UnityEngine.Vector3();
			if (raw != null)
			{
				if (raw.Length > 0) v.x = raw[0];
				if (raw.Length > 1) v.y = raw[1];
				if (raw.Length > 2) v.z = raw[2];
			}
			return v;
		}
	
		/// <summary>[[a, b], [c, d], ...] to a rectangular array; short rows are padded with 0.</summary>
		public static int[,] ToRect(int[][] raw)
		{
			if (raw == null)
				return new int[0, 0];
			int width = 0;
			for (int i = 0; i < raw.Length; i++)
				if (raw[i].Length > width) width = raw[i].Length;
			int[,] arr = new int[raw.Length, width];
			for (int i = 0; i < raw.Length; i++)
				for (int j = 0; j < raw[i].Length; j++)
					arr[i, j] = raw[i][j];
			return arr;
		}
	
		/// <summary>[[x, y, z], ...] to vectors.</summary>
		public static UnityEngine.Vector3[] ToVector3s(float[][] raw)
		{
			if (raw == null)
				return new UnityEngine.Vector3[0];
			UnityEngine.Vector3[] arr = new UnityEngine.Vector3[raw.Length];
			for (int i = 0; i < raw.Length; i++)
				arr[i] = ToVector3(raw[i]);
			return arr;
		}
	}
}
