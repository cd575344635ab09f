/*
 * Keeps the host using furniture until SetOutState is called, after which the next check returns
 * _Begin; entering the state clears that request.
 */
using UnityEngine;
using UniScene;

namespace PelnoTra
{
	// 使用家具
	public class UseFurniture : EntityFState
	{

		/// <summary>
		/// 构造
		/// </summary>
		public UseFurniture()
			: base(EntityState.UseFurniture)
		{
		}

		private bool m_outState = false;
		public void SetOutState()
		{
			m_outState = true;
		}
		protected override bool OnEnable()
		{
			m_outState = false;
			return base.OnEnable();
		}
		protected override uint CheckTransImp(float _dt)
		{
			if (m_outState)
			{
				return (uint)(EntityState._Begin);
			}
			return m_id;
		}
	}

}
