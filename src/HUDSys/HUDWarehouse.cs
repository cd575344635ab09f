/*
 * Pools HUD unit objects cloned from templates found under the panel's template node.
 * BorrowHUDUnit moves a wrapper from the unused list to the used list, cloning a new one when no
 * idle wrapper of that type exists. RepayHUDUnit moves it back, parks the object under the cache
 * node and starts its idle clock. Refrash ticks the idle clocks and destroys flagged wrappers, and
 * Uninitialize destroys all pooled objects and clears the templates so the next borrow reloads
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

using Common;

namespace HUDSys
{
	/// <summary>
	/// 图层管理
	/// </summary>
	class HUDWarehouse : Singleton<HUDWarehouse>
	{
		/// <summary>
		/// Holds the wrappers currently lent out; a wrapper is kept in only one of the two lists.
		/// </summary>
		private List<HUDObjWrap> mHUDObjWrapHeapUsed = new List<HUDObjWrap>();
		private List<HUDObjWrap> mHUDObjWrapHeapUnUsed = new List<HUDObjWrap>();
		private List<HUDTemplate> mHUDTemplateList = new List<HUDTemplate>();

		public override void Initialize ()
		{
		}
		
		public override void Uninitialize ()
		{
			if(mHUDObjWrapHeapUnUsed.Count != 0)
			{
				// Loops run backwards so RemoveAt does not skip entries. Release destroys the
				// object and the wrapper is removed.
				for(int i = mHUDObjWrapHeapUnUsed.Count - 1; i >= 0; i --)
				{
					if(mHUDObjWrapHeapUnUsed[i] != null)
					{
						mHUDObjWrapHeapUnUsed[i].Release();
						mHUDObjWrapHeapUnUsed.RemoveAt(i);
					}
				}
			}
			
			if(mHUDObjWrapHeapUsed.Count != 0)
			{
				for(int i = mHUDObjWrapHeapUsed.Count - 1; i >= 0; i --)
				{
					if(mHUDObjWrapHeapUsed[i] != null)
					{
						mHUDObjWrapHeapUsed[i].Release();
						mHUDObjWrapHeapUsed.RemoveAt(i);
					}
				}
			}

			mHUDTemplateList = new List<HUDTemplate>();
		}
		
		public void Refrash()
		{
			if(mHUDObjWrapHeapUnUsed.Count == 0) {return;}
			
			for(int i = mHUDObjWrapHeapUnUsed.Count - 1; i >= 0; i --)
			{
				if(mHUDObjWrapHeapUnUsed[i] != null)
				{
					if(mHUDObjWrapHeapUnUsed[i].Refrash())
					{
						mHUDObjWrapHeapUnUsed[i].Release();
						mHUDObjWrapHeapUnUsed.RemoveAt(i);
					}
				}
			}
		}

		public GameObject BorrowHUDUnit(eHUDUnit unitType)
		{
			GetTemplateLib();
			// Templates are loaded first, even when the type is None, which then returns null.
			if(unitType == eHUDUnit.None) return null;
			
			HUDObjWrap tempObjWrap = mHUDObjWrapHeapUnUsed.Find((HUDObjWrap item)=>
			                                                    {return item.mHUDUnitType == unitType;});
			
			// Loops until a wrapper with a live object is found: a pooled wrapper whose object was
			// destroyed elsewhere is dropped, and a fresh clone is made from the template instead.
			// If no template exists for the type, the method returns null.
			while(tempObjWrap == null || tempObjWrap.mHUDObj == null)
			{
				if(tempObjWrap == null)
				{
					HUDTemplate templateObj = mHUDTemplateList.Find((HUDTemplate item)=>{return item.hudUnitType == unitType;});
					
					if(templateObj != null) 
					{
						tempObjWrap = new HUDObjWrap(templateObj);
					}
				}
				if(tempObjWrap == null)
				{
					return null;
				}
				else if( tempObjWrap.mHUDObj == null)
				{
					mHUDObjWrapHeapUnUsed.Remove(tempObjWrap);
					tempObjWrap = null;
				}
			}
			
			tempObjWrap.Borrow();
			// For a freshly created wrapper this Remove does nothing, since that wrapper was never
			// in the unused list.
			mHUDObjWrapHeapUnUsed.Remove(tempObjWrap);
			mHUDObjWrapHeapUsed.Add(tempObjWrap);
			return tempObjWrap.mHUDObj;
		}
		
		public void RepayHUDUnit(GameObject hudObject)
		{
			if(hudObject == null) return;
			
			// Only clones of templates carry HUDTemplate; an object not found in the used list is
			// ignored.
			HUDTemplate hudUnit = hudObject.GetComponent<HUDTemplate>();
			if(hudUnit == null) return;
			
			HUDObjWrap tem = mHUDObjWrapHeapUsed.Find((HUDObjWrap item)=>{return item.mHUDObj == hudObject;});
			if(tem == null)
			{
				return;
			}
			
			tem.Repay();
			mHUDObjWrapHeapUsed.Remove(tem);
			mHUDObjWrapHeapUnUsed.Add(tem);
		}

		/// <summary>
		/// Returns the first matching template's element list, or null if none matches or if no
		/// template has been loaded yet, since loading happens only in BorrowHUDUnit.
		/// </summary>
		public List<eHUDElement> QueryElementType(eHUDUnit unit)
		{
			foreach(HUDTemplate hudTemplate in mHUDTemplateList)
			{
				if(hudTemplate.hudUnitType == unit)
				{
					return hudTemplate.hudElements;
				}
			}

			return null;
		}

		private void GetTemplateLib()
		{
			// Loads only once; if the first template has been destroyed, it compares equal to null
			// under Unity and the list is reloaded.
			if(mHUDTemplateList.Count > 0 && mHUDTemplateList[0] != null) return;

			Transform templateLib = HUDPanel.Instance().UINodeTemplateLib;
			if(templateLib == null) return;

			HUDTemplate[] templates = templateLib.GetComponentsInChildren<HUDTemplate>(true);
			mHUDTemplateList = new List<HUDTemplate>(templates);
		}
		
		private class HUDObjWrap
		{
			private bool mIsNeedDeleted = false;
			private CommonHelper.Clocks mClock;
			public eHUDUnit mHUDUnitType;
			public GameObject mHUDObj;
			
			public HUDObjWrap(HUDTemplate tem)
			{
				mHUDObj = GameObject.Instantiate(tem.gameObject) as GameObject;
				mHUDObj.transform.parent = HUDPanel.Instance().UINodeCache;
				mHUDObj.transform.localScale = Vector3.one;
				
				mIsNeedDeleted = false;
				mHUDUnitType = tem.hudUnitType;

				float temDelete = 10.0f;

				// The clock callback only sets the deletion flag, and Refrash later destroys the
				// object through Release. The clock is stopped until the first Repay.
				mClock = new CommonHelper.Clocks(temDelete, true, null, ()=>{mIsNeedDeleted = true;});
				mClock.StopAlarm();
			}
			
			public void Release()
			{
				// Destroys the object whether or not its idle timer has expired.
				mIsNeedDeleted = true;
				mClock = null;
				Object.Destroy(mHUDObj);
			}
			
			public bool Refrash()
			{
				// Advances the clock by the frame time, then reports whether the callback has
				// fired.
				mClock.TimesUp(Time.deltaTime);;
				return mIsNeedDeleted;
			}
			
			public GameObject Borrow()
			{
				if(mIsNeedDeleted)
				{
					return null;
				}
				mClock.StopAlarm();
				
				mHUDObj.SetActive(true);
				return mHUDObj;
			}
			
			public void Repay()
			{
				if(mIsNeedDeleted) return;

				mHUDObj.transform.parent = HUDPanel.Instance().UINodeCache;
				mHUDObj.gameObject.SetActive(false);

				mClock.SetAlarm();
			}
		}
	}
}
