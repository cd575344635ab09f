using System;
using System.Text;

namespace Database
{
	/// <summary>
	/// A byte buffer with a read cursor, holding config.bt (see ConfigManager) or one block of it.
	/// Every value is little-endian: int and float take 4 bytes, long 8; a string is an int byte
	/// length then its UTF-8 bytes (a negative length reads as ""); an array is an int count then
	/// its items; a 2d array is an int count then that many arrays. ReadByteArray copies an
	/// int-length-prefixed block into a buffer of its own, whose positions start at 0.
	/// </summary>
	public class ByteArray
	{
		/// <summary>
		/// Ids of the settings the server sends in GameSettingData's dictionary.
		/// </summary>
		public enum ET_ServerCmd : ushort
		{
			None = 0,
			TutorialFunction = 1,
		}

		private byte[] m_data;
		private int m_position;

		public ByteArray(byte[] data)
		{
			m_data = data ?? new byte[0];
			m_position = 0;
		}

		public ByteArray(byte[] data, int offset, int count)
		{
			m_data = new byte[count];
			Buffer.BlockCopy(data, offset, m_data, 0, count);
			m_position = 0;
		}

		public int position
		{
			get { return m_position; }
			set { m_position = value; }
		}

		public int length { get { return m_data.Length; } }

		public int bytesAvailable { get { return m_data.Length - m_position; } }

		public byte[] data { get { return m_data; } }

		private void Need(int count)
		{
			if (m_position < 0 || m_position + count > m_data.Length)
				throw new Database.Exception.ConfigException(string.Format("ByteArray: reading {0} bytes at {1} of {2}", count, m_position, m_data.Length));
		}

		public byte Read_byte()
		{
			Need(1);
			return m_data[m_position++];
		}

		public int Read_int()
		{
			Need(4);
			int v = m_data[m_position] | (m_data[m_position + 1] << 8) | (m_data[m_position + 2] << 16) | (m_data[m_position + 3] << 24);
			m_position += 4;
			return v;
		}

		public long Read_long()
		{
			Need(8);
			long v = BitConverter.ToInt64(m_data, m_position);
			if (!BitConverter.IsLittleEndian)
				v = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(v);
			m_position += 8;
			return v;
		}

		public float Read_float()
		{
			return BitConverter.Int32BitsToSingle(Read_int());
		}

		public string Read_string()
		{
			int len = Read_int();
			if (len <= 0)
				return "";
			Need(len);
			string s = Encoding.UTF8.GetString(m_data, m_position, len);
			m_position += len;
			return s;
		}

		/// <summary>
		/// A localized text column: stored inline, like a string.
		/// </summary>
		public string Read_localize()
		{
			return Read_string();
		}

		public int[] Read_int_array()
		{
			int count = Read_int();
			if (count <= 0)
				return new int[0];
			int[] arr = new int[count];
			for (int i = 0; i < count; i++)
				arr[i] = Read_int();
			return arr;
		}

		public int[][] Read_int_array_2d()
		{
			int count = Read_int();
			if (count <= 0)
				return new int[0][];
			int[][] arr = new int[count][];
			for (int i = 0; i < count; i++)
				arr[i] = Read_int_array();
			return arr;
		}

		public float[] Read_float_array()
		{
			int count = Read_int();
			if (count <= 0)
				return new float[0];
			float[] arr = new float[count];
			for (int i = 0; i < count; i++)
				arr[i] = Read_float();
			return arr;
		}

		public float[][] Read_float_array_2d()
		{
			int count = Read_int();
			if (count <= 0)
				return new float[0][];
			float[][] arr = new float[count][];
			for (int i = 0; i < count; i++)
				arr[i] = Read_float_array();
			return arr;
		}

		public string[] Read_string_array()
		{
			int count = Read_int();
			if (count <= 0)
				return new string[0];
			string[] arr = new string[count];
			for (int i = 0; i < count; i++)
				arr[i] = Read_string();
			return arr;
		}

		/// <summary>
		/// Reads an int length and copies that many bytes into a new ByteArray.
		/// </summary>
		public ByteArray ReadByteArray()
		{
			int len = Read_int();
			if (len < 0)
				len = 0;
			Need(len);
			ByteArray ba = new ByteArray(m_data, m_position, len);
			m_position += len;
			return ba;
		}
	}
}
