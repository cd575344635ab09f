/*
 * Turns raw text cells from data tables into typed values: ints, floats, strings, Vector3, flat
 * and jagged arrays, and lists of key=value pairs. Every converter takes the same three arguments,
 * and the result depends only on the text value. Array converters strip bracket characters and
 * split on commas, and the 2D converters split rows first and then hand each row to the matching
 * flat-array converter. Text that fails to parse becomes 0 rather than throwing, so a bad cell
 * yields a zero value, not an error.
 */
using UnityEngine;
using Database;
using System.Collections.Generic;
namespace Database
{
	public static class DataConvert
	{
		/// <summary>
		/// Row separators for 2D values, in both bracket styles. For example "[[1,2],[3,4]]" splits
		/// into "[[1,2" and "3,4]]", and leftover brackets are stripped per row.
		/// </summary>
		static string[] arr2DArraySplit = new string[]{"],[", "},{"}; //二维数组分隔符
		
		//转换成Int
		public static int Convert_int(string strValue,string strTable,int cloumnIndex)
		{
			// TryParse writes 0 to the out value on failure, so "abc" or an empty string both
			// return 0.
			int value = 0;
			if(int.TryParse(strValue,out value)){
				return value;
			}
			return 0;
		}
		
		//转换成Float
		public static float Convert_float(string strValue,string strTable, int cloumnIndex)
		{
			float value = 0;
			// Invariant culture means a dot is always the decimal separator whatever the device
			// locale, and AllowThousands accepts "1,000.5" as 1000.5.
			if(float.TryParse(strValue,System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,System.Globalization.CultureInfo.InvariantCulture,out value)){
				return value;
			}
			return 0;
				
		}
		
		//转换成字符串
		public static string Convert_string(string strValue,string strTable, int cloumnIndex)
		{
			return strValue;
		}
		
		//转换成本地化字符串
		public static string Convert_localize(string strValue,string strTable, int cloumnIndex)
		{
			return strValue;
		}
		
		//转换成Vector3
		public static Vector3 Convert_vector3(string strValue,string strTable, int cloumnIndex)
		{
			// Brackets are removed so that "[1,2,3]" and "1,2,3" parse the same way.
			strValue = strValue.Replace("[","");
			strValue = strValue.Replace("]","");
			if(string.IsNullOrEmpty(strValue)){
				return Vector3.zero;
			}
			string[] strVectors = strValue.Split(',');
			// Fewer than three parts, e.g. "1,2", gives zero; extra parts beyond the third are
			// ignored.
			if(strVectors.Length < 3){
				return Vector3.zero;
			}
			Vector3 result = new Vector3();
			bool isTrue = true;
			// A component that fails to parse is left at 0 while the others keep their values, so
			// "1,x,3" gives (1,0,3).
			isTrue &= float.TryParse(strVectors[0],System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,System.Globalization.CultureInfo.InvariantCulture,out result.x);
			isTrue &= float.TryParse(strVectors[1],System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,System.Globalization.CultureInfo.InvariantCulture,out result.y);
			isTrue &= float.TryParse(strVectors[2],System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,System.Globalization.CultureInfo.InvariantCulture,out result.z);
			return result;
		}
		
		//将字符串转换成Int数组
		public static int[] Convert_int_array(string strValue,string strTable,int cloumnIndex)
		{
			strValue = strValue.Replace("[","");
			strValue = strValue.Replace("]","");
			// Braces are stripped too, so "{1,2}" is accepted as well as "[1,2]".
			strValue = strValue.Replace("}","");
			strValue = strValue.Replace("{","");
			strValue = strValue.Trim(' ');
			if(string.IsNullOrEmpty(strValue)){
				return new int[0];
			}
			// Each comma gives one slot, so "1,,2" gives three entries with the middle one 0.
			string[] sarray = strValue.Split(',');
			int count = sarray.Length;
			int[] result = new int[count];
			bool isTrue = true;
			for(int i=0;i<count;i++){
				isTrue &= int.TryParse(sarray[i],out result[i]);
			}
			return result;
		}
		
		//转换float数组
		public static float[] Convert_float_array(string strValue,string strTable,int cloumnIndex)
		{
			strValue = strValue.Replace("[","");
			strValue = strValue.Replace("]","");
			// Only square brackets are removed here; the 2D converter strips braces before it
			// calls this method.
			if(string.IsNullOrEmpty(strValue)){
				return new float[0];
			}
			string[] sarray = strValue.Split(',');
			int count = sarray.Length;
			float[] result = new float[count];
			bool isTrue = true;
			for(int i=0;i<count;i++){
				// NumberStyles.Float allows surrounding whitespace, so "1, 2" parses both values.
				isTrue &= float.TryParse(sarray[i],System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,System.Globalization.CultureInfo.InvariantCulture,out result[i]);
			}
			return result;
		}
		
		//转换string数组
		public static string[] Convert_string_array(string strValue, string strTable, int cloumnIndex)
		{
			strValue = strValue.Replace("[","");
			strValue = strValue.Replace("]","");
			if(string.IsNullOrEmpty(strValue)){
				return new string[0];
			}
			// Elements are not trimmed, so "[a, b]" gives "a" and " b".
			string[] sarray = strValue.Split(',');
			return sarray;
		}
		

		//转换成脚本
		public static List<Dictionary<string,string>> Convert_script(string strValue,string strTable,int cloumnIndex)
		{
			// "{a=1,b=2}" becomes two single-entry dictionaries, [{a:1},{b:2}], in input order;
			// duplicate keys survive as separate entries.
			strValue = strValue.Replace("}","");
			strValue = strValue.Replace("{","");
			List<Dictionary<string,string>> result = new List<Dictionary<string, string>>();
			if(string.IsNullOrEmpty(strValue)){
				return result;
			}
			string[] sArr1 = strValue.Split(',');
			for(int i = 0,n = sArr1.Length; i < n;++i){
				string[] sArr2 = sArr1[i].Split('=');
				// Pairs without '=' are skipped; for "a=1=2" only "1" is kept as the value.
				if(sArr2.Length >= 2){					
					Dictionary<string,string> t = new Dictionary<string, string>();
					t[sArr2[0].Trim(' ')] = sArr2[1].Trim(' ');
					result.Add(t);
				}						
			}				
			
			return result;
		}
	
		//转换二维float数组
		public static float[][] Convert_float_array_2d(string strValue,string strTable,int cloumnIndex)
		{			
			if(string.IsNullOrEmpty(strValue)){
				return new float[0][];
			}
			
			// RemoveEmptyEntries drops empty pieces, but "[]" still yields one piece that strips
			// to "" and becomes an empty row, so the result has length 1.
			string[] arr1 = strValue.Split(arr2DArraySplit,System.StringSplitOptions.RemoveEmptyEntries);
			int count = arr1.Length;
			float[][] result = new float[count][];
			for(int i=0;i<count;i++){	
				string arr = arr1[i];
				arr = arr.Replace("[","");
				arr = arr.Replace("]","");
				arr = arr.Replace("}","");
				arr = arr.Replace("{","");
				// Each row has already lost all bracket characters, so the flat converter sees
				// plain "1,2".
				result[i] = Convert_float_array(arr,strTable,cloumnIndex);
			}
			return result;	
		}
		
		//转换二位int数组
		public static int[][] Convert_int_array_2d(string strValue,string strTable,int cloumnIndex)
		{			
			if(string.IsNullOrEmpty(strValue)){
				return new int[0][];
			}

			string[] arr1 = strValue.Split(arr2DArraySplit,System.StringSplitOptions.RemoveEmptyEntries);
			int count = arr1.Length;
			int[][] result = new int[count][];
			for(int i=0;i<count;i++){
				string arr = arr1[i];
				arr = arr.Replace("[","");
				arr = arr.Replace("]","");
				arr = arr.Replace("}","");
				arr = arr.Replace("{","");
				// Works the same way as the float version: "{{1,2},{3}}" gives rows {1,2} and {3}.
				result[i] = Convert_int_array(arr,strTable,cloumnIndex);
			}
			return result;	
		}
	}
}
