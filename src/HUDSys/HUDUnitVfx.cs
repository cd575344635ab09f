/*
 * Keeps one particle effect attached under a HUD root at the root's top offset. SetString loads
 * the effect named by the string through the VFX manager, unloads it when the string is empty, and
 * Release unloads whatever is held. Loads finish in callbacks, which receive the root transform
 * and the offset as arguments and discard the effect if the parent transform is null.
 */
using UnityEngine;
using HUDSys.NGUIExtern;

namespace HUDSys
{
	/// <summary>  
    /// 粒子单元 
    /// </summary>  
	class HUDUnitVfx : HUDUnit 
	{
		VFXffect mEffect;
		HUDUnitRoot mRoot;
		string mEffectStr = "";
		/// <summary>
		/// Read once from the root's NGUIComposing.Top in the constructor, so later changes to Top
		/// are not picked up.
		/// </summary>
		Vector3 mVec = Vector3.zero;

		public HUDUnitVfx(HUDUnitRoot root):
			base(eHUDUnit.Vfx)
		{
			mRoot = root;
			mVec = mRoot.GetTransform().gameObject.GetComponent<NGUIComposing>().Top;

			Singleton<UniScene.VFXManager>.
				Instance.LoadVFX<VFXffect>("", false,
				                             delegate(VFXffect vfx, object[] arrObj)
				{
					if(vfx == null) return;
					
					// arrObj[0] is the root transform passed with the load; if it is null there is
					// no parent, so the loaded effect is unloaded.
					if(arrObj[0] == null)
					{
						Singleton<UniScene.VFXManager>.Instance.Unload(vfx);
						return;
					}
					
					mEffect = vfx;
					Common.UnityUtils.SetLayerRecursively(vfx.transform, 
					                                      (int)(UniScene.LayerUtils.UI), true);
					vfx.transform.parent = arrObj[0] as Transform;
					vfx.transform.localScale = new Vector3(40, 40, 40);
					vfx.transform.localPosition = (Vector3)arrObj[1];
				},
				new object[]{mRoot.GetTransform(), mVec});
		}

		public override void Release ()
		{
			base.Release ();

			if(mEffect != null)
			{
				Singleton<UniScene.VFXManager>.Instance.Unload(mEffect);
				mEffect = null;
			}
		}

		public override bool SetString (string var)
		{
			// Repeating the current string does nothing and returns false; any change returns
			// true.
			if(mEffectStr == var) return false;
			mEffectStr = var;

			if(string.IsNullOrEmpty(var)) //不显示了
			{
				//销毁 mEffect
				if(mEffect != null)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(mEffect);
					mEffect = null;
				}
			}
			else 
			{
				//重新设置显示: 先销毁, 再加载
				RefrashEffect();
			}

			return true;
		}

		/// <summary>
		/// Only the String element applies to this unit.
		/// </summary>
		public override bool ContainElement (eHUDElement element)
		{
			if(element == eHUDElement.String) return true;

			return false;
		}

		/// <summary>
		/// Loads the effect named mEffectStr and attaches it at the root's top offset. When a load
		/// finishes, the effect already held in mEffect is unloaded before mEffect is replaced.
		/// </summary>
		void RefrashEffect()
		{
			Singleton<UniScene.VFXManager>.
				Instance.LoadVFX<VFXffect>(mEffectStr, false,
				                           delegate(VFXffect vfx, object[] arrObj)
			{
				if(vfx == null) return;

				if(arrObj[0] == null)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(vfx);
					return;
				}

				// When a newer load completes, the effect held so far is unloaded before being
				// replaced; if the same object comes back, it is kept.
				if(mEffect != null && mEffect != vfx)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(mEffect);
				}
				mEffect = vfx;
				Common.UnityUtils.SetLayerRecursively(vfx.transform, 
				                                      (int)(UniScene.LayerUtils.UI), true);
				vfx.transform.parent = arrObj[0] as Transform;
				vfx.transform.localScale = new Vector3(40, 40, 40);
				vfx.transform.localPosition = (Vector3)arrObj[1];
			},
			new object[]{mRoot.GetTransform(), mVec});
		}
	}
}
