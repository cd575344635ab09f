/*
 * Looks up localized text by numeric id or by a TextDef key cast to int, always through
 * Dataset.LocalizeString. The static _S methods forward to the singleton instance. Other methods
 * return texts for fixed keys, and the weapon lookup maps a type number to its label.
 */
using UnityEngine;
using Database;
/// <summary>
/// 提示管理器
///  
/// </summary>
namespace Locale {
public	class TextManager : Singleton<TextManager>
	{
		public static string GetText_S(int id){
			return Instance.GetText(id);
		}
		public static string GetText_S(TextDef key){
			return Instance.GetText(key);
		}

		public  string GetText(TextDef key)
		{
			return GetText((int)key);
		}
		
		public  string GetText(int id)
		{
			 return Dataset.LocalizeString(id);
		}

		public string GetTextConfirm()
		{
			return GetText(TextDef.C_4);
		}
		public string GetTextCancel()
		{
			return GetText(TextDef.D_4);
		}


		public string GetWeaponTextByType(int type){
			// Types 1 through 7 each map to a specific weapon label; any other value, including 0
			// or negatives, falls back to the generic weapon text.
			switch(type){
				case 1: 
					return GetText(TextDef.bussy_weapon_heavy_sword);
				case 2:
					return GetText(TextDef.bussy_weapon_light_sword);
				case 3:
					return GetText(TextDef.bussy_weapon_sowrd_shield);
				case 4:
					return GetText(TextDef.dagger);
				case 5:
					return GetText(TextDef.bow);
				case 6:
					return GetText(TextDef.bussy_weapon_wand);
				case 7:
					return GetText(TextDef.bussy_weapon_truncheon);
				default:
				return GetText(TextDef.goods_weapon);
			}
		}
	}

	

}
