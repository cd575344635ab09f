/*
 * Tracks open UI scenes per scene type, each type holding an indexed list of slots in which null
 * marks an empty slot. Add grows the list with null slots so any non-negative index can be filled.
 * Remove closes one slot through UIManager and then trims trailing empty slots. CloseAll and
 * DestroyAll hand every non-null scene to UIManager and then forget all entries. The two Get
 * overloads only read slots.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using UniScene;

namespace Game 
{
	internal class UIGroup 
	{
        Dictionary<System.Type, List<UIScene>> m_dict = new Dictionary<System.Type, List<UIScene>>();

		/// <summary>
		/// Closes each stored scene with the given animation flag, then clears the whole map,
		/// including types whose slots were all null.
		/// </summary>
		public void CloseAll(bool playAnime = true) 
		{
			foreach(var keyValue in m_dict)
			{
				for (int i=0;i<keyValue.Value.Count;i++)
				{
					UIScene scene = keyValue.Value[i];
				    if(scene != null)
				    {
						UIManager.Instance.CloseScene(scene, playAnime);
				    }
                }
			}
			
			m_dict.Clear();
		}

		/// <summary>
		/// Unlike CloseAll, this always passes false to DestroyScene, whatever was stored.
		/// </summary>
		public void DestroyAll()
		{
			foreach(var keyValue in m_dict)
			{
				for (int i=0;i<keyValue.Value.Count;i++)
				{
					UIScene scene = keyValue.Value[i];
					if(scene != null)
					{
						UIManager.Instance.DestroyScene(scene, false);
					}
				}
			}
			
			m_dict.Clear();
		}

		
		/// <summary>
		/// Returns false only when the type was never added; an out-of-range index still returns
		/// true after trimming.
		/// </summary>
		public bool Remove(System.Type type, int index=0)
		{
			List<UIScene> scenes = null;
			if(!m_dict.TryGetValue(type, out scenes)) 
				return false;
			
			if(index >= 0 && index < scenes.Count) 
			{
				if(scenes[index] != null) 
				{
					UIManager.Instance.CloseScene(scenes[index], true);
					scenes[index] = null;
				}
			}
			
			// remove from tail
			int removeCount = 0;
			for(int i=scenes.Count-1; i>=0; --i) 
			{
				if(scenes[i] != null)
				    break;
				
				removeCount++;
			}
			
			if(removeCount>0)
			    scenes.RemoveRange(scenes.Count-removeCount, removeCount);
			
			return true;
		}
		
		public bool Add(System.Type type, UIScene scene, int index=0)
		{
			List<UIScene> scenes = null;
			
			if(!m_dict.TryGetValue(type, out scenes)) 
			{
			    scenes = new List<UIScene>();
			    m_dict.Add(type, scenes);
			}
			
			// Pads with nulls up to the index, e.g. index 2 on an empty list gives [null, null,
			// null] before slot 2 is set.
			if(index + 1 > scenes.Count)
			{
			    for(int i=scenes.Count; i<(index+1); i++) 
			    {
					scenes.Add(null);
				}
			}
			
			// An occupied slot blocks the add unless its GameObject is gone or sits on the
			// LayerUtils.Destroyed layer, so a scene being torn down can be replaced.
			if (scenes[index] != null && scenes[index].gameObject != null && scenes[index].gameObject.layer != LayerUtils.Destroyed) 
			{
				return false;
			}

			scenes[index] = scene;
			
			return true;
		}
		
		public T Get<T>(int index=0) where T: UIScene
		{
			List<UIScene> scenes = null;
			
			if(m_dict.TryGetValue(typeof(T), out scenes) && scenes != null) 
			{
			    if(index >= 0 && index < scenes.Count) 
			    {
			 		return scenes[index] as T;
			    }			    				
			}
			
			return null;
			
		}
		
		public UIScene Get(string fullTypeName, int index=0)
		{
            System.Type type = null;
            // Resolves the type from its full name; when that fails, type stays null and the
            // method returns null.
            Common.TypeHelper.TryFindType(fullTypeName, ref type);

			if(type != null) 
			{
			    List<UIScene> scenes = null;
			
			    if(m_dict.TryGetValue(type, out scenes) && scenes != null) 
			    {
				    if(index >= 0 && index < scenes.Count) 
				    {
				 	    return scenes[index];
				    }
                }				    				
			}
			
			return null;
			
		}
	}
    
}
