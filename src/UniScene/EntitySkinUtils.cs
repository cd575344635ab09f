/*
 * Builds resource paths for a character's model parts from its equipment record. GetSkinPath looks
 * each part up in the equipment, head, fashion, wing and pet tables, and falls back to the
 * career's base model when the matching entry is missing. GetFashionPath builds fashion overrides
 * from the fashion table, and reuses the skin weapon path to derive fashion weapon names. The two
 * dictionary overloads run the per-part lookups and keep only non-empty paths, so a caller gets
 * one entry for each part that resolved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;

namespace UniScene
{
    public static class EntitySkinUtils
    {
        private const string RoleSkinPath = "Prefab/role/";
        private const string TextureFacePath = "Textures/Face/";
        private const string WingString = "wing/wing";

        /// <summary>
        /// Collects Body, Head, Face, RightHand, LeftHand and Wing paths in that order. Mount is
        /// not requested here, and a part with an empty path gets no key, so the result holds from
        /// zero to six entries.
        /// </summary>
        public static Dictionary<SkinComponentsType,string> GetSkinPath(PelnoTra.EquipDataForEntity equipData)
        {
            Dictionary<SkinComponentsType,string> ret = new Dictionary<SkinComponentsType,string>();
            var path	= "";
			path= GetSkinPath(SkinComponentsType.Body,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.Body,path);
			}
			path = null;
			path= GetSkinPath(SkinComponentsType.Head,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.Head,path);
			}
			path = null;
			path= GetSkinPath(SkinComponentsType.Face,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.Face,path);
			}
			path = null;
			path= GetSkinPath(SkinComponentsType.RightHand,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.RightHand,path);
			}
			path = null;
			path= GetSkinPath(SkinComponentsType.LeftHand,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.LeftHand,path);
			}
			path = null;
			path= GetSkinPath(SkinComponentsType.Wing,equipData);
			if(!string.IsNullOrEmpty(path)){
                ret.Add(SkinComponentsType.Wing,path);
			}
            return ret;
        }
        /// <summary>
        /// Works in two passes. The first switch returns a path from the equipped item's config,
        /// and each case that breaks out because its entry was not found falls into the second
        /// switch, which builds a default from the career description. Wing and Mount never reach
        /// that fallback and return empty instead. A weapon config that is found but has no name
        /// for that hand also returns empty rather than the career weapon.
        /// </summary>
        public static string GetSkinPath(SkinComponentsType type,PelnoTra.EquipDataForEntity equipData)
        {
			switch (type)
			{
				case SkinComponentsType.Body:
				{
					Cfgequipment cfg = Cfgequipment.GetFromDict(equipData._body);
					if(cfg != null)
                    return RoleSkinPath + cfg.GetBodyName((int)equipData._sex);
				}
					break;
				case SkinComponentsType.RightHand:
				{
					Cfgequipment cfg=Cfgequipment.GetFromDict(equipData._weapon);
					if(cfg != null){
						string body  = cfg.GetWeaponName(true);
						if(!string.IsNullOrEmpty(body)){
							return RoleSkinPath + body;
						}
                        return "";
					}
				}
					break;
				case  SkinComponentsType.LeftHand:
				{
					Cfgequipment cfg=Cfgequipment.GetFromDict(equipData._weapon);
					if(cfg != null){
						string body= cfg.GetWeaponName(false);
						if(!string.IsNullOrEmpty(body)){
							return RoleSkinPath + body;
						}
                        return "";
					}
				}
					break;
				case SkinComponentsType.Head:
				{
					Cfgbasic_head cfg=Cfgbasic_head.Get(equipData._head);
					if(cfg != null)
                    return  RoleSkinPath + cfg.GetHeadModelName((int)equipData._race,(int)equipData._sex);
				}
					break;
				case SkinComponentsType.Face:
				{
					Cfgfashion head=Cfgfashion.Get(equipData._fashionExpression);       
            		string texturePath = "";
					Cfgbasic_head _headPath=Cfgbasic_head.Get(equipData._head);
					if(_headPath!=null)
					{
						texturePath	=	_headPath.GetHeadModelName((int)equipData._race,(int)equipData._sex);
						// The face texture path is the head model path with fashion/head replaced
						// by face, placed under Textures/Face/. When an expression fashion exists,
						// an underscore and its model name are appended.
						texturePath	=	texturePath.Replace("fashion/head","face");
                        return TextureFacePath + texturePath +(head == null ? "" : "_" +head.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false));
					}
				}
					break;
				case SkinComponentsType.Wing:
				{
					Cfgwing _wing=Cfgwing.GetByStage(equipData._wing);    
					if(_wing==null)
					{
						return "";
					}
					// Joins the race number and the wing's model ID for that race: race 2 with
					// model ID 5 gives Prefab/role/wing/wing_2_5.
					return RoleSkinPath + WingString + "_" + (int)equipData._race
										+ "_" + _wing.GetWingModelIDByRace((int)equipData._race);
				}
				case SkinComponentsType.Mount:
					{
						Cfgpet petdata = Cfgpet.Get(equipData._mount);
						if (petdata == null)
							return "";
						return RoleSkinPath+"monster/m_"  + petdata.MountModelID;
					}
				
			}

            // These are the career defaults. Head and face use the career's base head, and the
            // face is mapped to a texture the same way but with no expression suffix. Body and
            // weapons use the career's base model and weapon names.
            string weaponName = "";
            switch (type)
            {
                case SkinComponentsType.Head:
			    {             
					Cfgplayer_desc  career_desc  = Cfgplayer_desc.Get((int)equipData._career);
					Cfgbasic_head _headPath=Cfgbasic_head.Get(career_desc.base_head);
					return RoleSkinPath + _headPath.GetHeadModelName((int)equipData._race,(int)equipData._sex);
			    }
                case SkinComponentsType.Face:
			    {            
					Cfgplayer_desc  career_desc  = Cfgplayer_desc.Get((int)equipData._career);
					Cfgbasic_head _headPath=Cfgbasic_head.Get(career_desc.base_head);
                    string texturePath = _headPath.GetHeadModelName((int)equipData._race,(int)equipData._sex);
                    texturePath = texturePath.Replace("fashion/head","face");
                    return TextureFacePath + texturePath;
			    }
                case SkinComponentsType.Body:
                    return RoleSkinPath + Cfgplayer_desc.GetBaseModelName((int)equipData._career,(int)equipData._sex);
                case SkinComponentsType.RightHand:
                    weaponName = Cfgplayer_desc.GetBaseWeaponName((int)equipData._career,true);
                    if(!string.IsNullOrEmpty(weaponName))
			        {
				        return RoleSkinPath + weaponName;
			        }
                        return "";
                case SkinComponentsType.LeftHand:
                    weaponName = Cfgplayer_desc.GetBaseWeaponName((int)equipData._career,false);
                    if(!string.IsNullOrEmpty(weaponName))
			        {
                        return RoleSkinPath + weaponName;
			        }
                        return "";
                default:
                    return "";
			}
        }

        /// <summary>
        /// Fills the parts in the order shown. The helper action skips empty paths and overwrites
        /// an existing key, so a later call for the same part would win.
        /// </summary>
        public static Dictionary<SkinComponentsType,string> GetFashionPath(PelnoTra.EquipDataForEntity equipData)
        {
            Dictionary<SkinComponentsType,string> dict = new Dictionary<SkinComponentsType,string>();
            Action<SkinComponentsType,string> action = delegate(SkinComponentsType type, string _path)
            {
                if(!string.IsNullOrEmpty(_path))
                {
                    if(dict.ContainsKey(type))
                    {
                        dict[type] = _path;
                    }
                    else
                    {
                        dict.Add(type,_path);
                    }
                }
            };

            string path = "";
            path = GetFashionPath(SkinComponentsType.Body,equipData);
            action(SkinComponentsType.Body,path);

            path = GetFashionPath(SkinComponentsType.Head,equipData);
            action(SkinComponentsType.Head,path);

            path = GetFashionPath(SkinComponentsType.LeftHand,equipData);
            action(SkinComponentsType.LeftHand,path);

            path = "";
            path = GetFashionPath(SkinComponentsType.RightHand,equipData);
            action(SkinComponentsType.RightHand,path);

            path = GetFashionPath(SkinComponentsType.Wing,equipData);
            action(SkinComponentsType.Wing,path);

            path = GetFashionPath(SkinComponentsType.GoddessShape,equipData);
            action(SkinComponentsType.GoddessShape,path);

            // The face depends on whether a fashion head is worn. With one, the fashion head's
            // model supplies the face texture; without one, the ordinary skin face path is used,
            // so the face can still be set when no fashion head is worn.
            if (equipData._fashionHead != 0)
            {
                path = GetFashionPath(SkinComponentsType.Face,equipData);
                action(SkinComponentsType.Face,path);
            }
            else
            {
                path = GetSkinPath(SkinComponentsType.Face,equipData);
                action(SkinComponentsType.Face,path);
            }


            return dict;
        }

        /// <summary>
        /// Body, Wing, GoddessShape and Head each read one fashion slot and return empty when that
        /// slot has no fashion entry. Parts not listed, Mount included, return empty.
        /// </summary>
        public static string GetFashionPath(SkinComponentsType type,PelnoTra.EquipDataForEntity equipData)
        {
			switch (type)
			{
				case SkinComponentsType.Body:
				{
					Cfgfashion _chest=Cfgfashion.Get(equipData._fashionBody);
					if(_chest==null)
					{
						return "";
					}
					return RoleSkinPath+_chest.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);   
				}
				case SkinComponentsType.Wing:
				{
					Cfgfashion _chest=Cfgfashion.Get(equipData._fashionWing);
					if(_chest==null)
					{
						return "";
					}
					return RoleSkinPath+_chest.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);   
				}
				case SkinComponentsType.GoddessShape:
				{
					Cfgfashion _chest=Cfgfashion.Get(equipData._fashionSprite);
					if(_chest==null)
					{
						return "";
					}
					return RoleSkinPath+_chest.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);   
				}
				case SkinComponentsType.Head:
				{
					Cfgfashion _head=Cfgfashion.Get(equipData._fashionHead);
					if(_head==null)
					{
						return "";
					}
					return RoleSkinPath+_head.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);
				}
				case SkinComponentsType.Face:
				{
					Cfgfashion _head=Cfgfashion.Get(equipData._fashionExpression);
					Cfgfashion _face=Cfgfashion.Get(equipData._fashionHead);
					if (_face==null)
					{
						return "";
					}
					string headDataPath=_face.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);
					// An empty head model name gives an empty result rather than a bare
					// Textures/Face/ path.
					if (headDataPath=="")
					{
						return "";
					}
					string texturePath	=	headDataPath.Replace("fashion/head","face");
                    return TextureFacePath + texturePath +(_head==null ? "" : "_" +_head.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false));
				}
				case SkinComponentsType.LeftHand:
				case SkinComponentsType.RightHand:
				{
					// The fashion weapon name is derived from the ordinary weapon path for the
					// same hand, so that path is built before the fashion lookup.
					string normalWeaponPath=GetSkinPath (type, equipData);
					Cfgfashion _chest=Cfgfashion.Get(equipData._fashionWeapon);
					if(_chest==null)
					{
						return "";
					}
					// Strips the folders and keeps the text after the last slash when that text is
					// all word characters: Prefab/role/weapon/w_sword_3 becomes w_sword_3.
					normalWeaponPath=System.Text.RegularExpressions.Regex.Replace(normalWeaponPath,"^(?!/)\\S+/(?=\\w+$)","");
					string modelName=_chest.GetModelName((int)equipData._race,(int)equipData._sex, (int)equipData._career,false);
					// Replaces the trailing number with the fashion model name: with model name 7,
					// w_sword_3 becomes w_sword_7. That already matches w_<name>_<digits>, so no
					// extra w_ prefix is added before it goes under Prefab/role/fashion/weapon/.
					normalWeaponPath=System.Text.RegularExpressions.Regex.Replace(normalWeaponPath,"_\\d+$",string.Format("_{0}",modelName));
					if(!System.Text.RegularExpressions.Regex.IsMatch(normalWeaponPath,@"w_\S+_\d+$"))
					{
						normalWeaponPath=string.Format("w_{0}",normalWeaponPath);
					}
					return string.Format("Prefab/role/fashion/weapon/{0}",normalWeaponPath);
				}
				default :
                    return "";
			}
        }
    }
}
