// Stand-in for the Lua scripting libraries (UniLua, UniLuax, LuaTinker). There is no Lua VM
// here: running a script file answers that it could not be run (a missing file: FileNotFound),
// and the thread bank holds no threads.
using System.IO;
using UnityEngine;

namespace UniLua
{
	/// <summary>A Lua state, as hooks receive it.</summary>
	public interface ILuaState
	{
	}
}

namespace UniLuax.LuaTasker
{
	/// <summary>The running Lua threads of a scene, resumed as time passes.</summary>
	public class LuaThreadBank
	{
		bool mClosed = false;

		/// <summary>Resumes the waiting threads after elapsedMs; with no VM there are none.</summary>
		public void RunScript(int elapsedMs)
		{
			if (mClosed) return;
		}

		/// <summary>Ends the bank's threads; later runs do nothing.</summary>
		public void Close() { mClosed = true; }
	}
}

/// <summary>Runs Lua script files.</summary>
public static class LuaTasker
{
	public enum ResultCode
	{
		Completed = 0,
		Yielded = 1,
		FileNotFound = 2,
		Error = 3,
	}

	/// <summary>Runs the file in the bank; ret gets the script's result. The stand-in has no Lua VM.</summary>
	public static ResultCode RunFile(string filePath, ref int ret, object arg, object env, UniLuax.LuaTasker.LuaThreadBank bank)
	{
		ret = 0;
		if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
		{
			Debug.Log("LuaTasker (stand-in): script not found: " + filePath);
			return ResultCode.FileNotFound;
		}
		Debug.Log("LuaTasker (stand-in): no Lua VM, script not run: " + filePath);
		return ResultCode.Error;
	}
}

/// <summary>Helpers of the Lua binding.</summary>
public static class LuaTinker
{
	/// <summary>The script path with '\' as '/' and a ".lua" extension added when it has none; isFixed tells whether it changed.</summary>
	public static string FixSourceFileName(string fileName, ref bool isFixed)
	{
		isFixed = false;
		if (string.IsNullOrEmpty(fileName)) return fileName;
		string fixedName = fileName.Replace('\\', '/');
		if (!fixedName.EndsWith(".lua", System.StringComparison.OrdinalIgnoreCase)) fixedName += ".lua";
		isFixed = fixedName != fileName;
		return fixedName;
	}
}
