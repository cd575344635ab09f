/*
 * Holds the host in the use-item state: entering always succeeds and the transition check always
 * returns its own id.
 */
using UnityEngine;
using UniScene;

namespace PelnoTra
{
	public class UseItem : EntityFState
	{
		public UseItem() : base(EntityState.UseItem)
		{ }

		protected override bool OnEnable()
		{
			return true;
		}
		protected override void OnDisable()
		{
			
		}

		protected override bool OnInit(object param)
		{
			return base.OnInit(param);
		}

		protected override void OnDestroy()
		{
			
		}

		protected override uint CheckTransImp(float _dt)
		{
			return m_id;
		}
	}
}
