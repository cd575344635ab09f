/*
 * Runs a collection read bar on a usable object. SetParmas reads the object code and config id
 * from the command, and SetMaxReadTime and SetReadBarStr take the duration and text from the
 * Cfgobject row. When the bar fills, CheckTransImp requests use of the object and returns to
 * _Begin.
 */
using UnityEngine;
using UniScene;
using Locale;
using Database;
using Common;

namespace PelnoTra
{
	// 使用可交互物动作
	public class UseableObj : ReadBar
	{

        private const int timeRatio = 1000;

		private Cfgobject m_objInfo = null; 	// 可交互物对应的表格数据
		private int _id = 0;                    // 可交互物id
		public UseableObj()
			: base(EntityState.UseableObj, EntityState._Begin)
		{
			m_readBarStr = TextManager.GetText_S(TextDef.task_collecting);
		}
		protected override bool OnEnable()
		{
			// Code and id are cleared before the base read bar enables, so nothing from the
			// previous use is kept.
			m_code = 0;
			_id = 0;
			base.OnEnable();
			return true;
		}

		protected override void SetParmas()
		{
			using (DataReader _dataReader = m_cmd.CreateReader())
			{
				if (_dataReader != null)
				{
					m_code = _dataReader.Read<ulong>();
					_id = _dataReader.Read<int>();
				}
			}
		}

		protected override void SetMaxReadTime()
		{
			Cfgobject pCfg = Cfgobject.Get(_id);
			if (pCfg != null)
			{
				m_objInfo = pCfg;
                // collect_time is divided by timeRatio, so 3000 becomes 3. Without a config row
                // the previous maximum is kept.
                m_maxReadTime = pCfg.collect_time / timeRatio;
			}
		}

		protected override void SetReadBarStr()
		{
			if (m_objInfo != null)
			{
				m_readBarStr = m_objInfo.collect_string;
			}
		}

		/// <summary>
		/// 检查状态转移
		/// </summary>
		/// <param name="_dt">距上一帧的时间</param>
		/// <returns>新状态</returns>
		protected override uint CheckTransImp(float _dt)
		{
			if (m_readTime >= m_maxReadTime)//读条完成
			{
				if (m_cmd != null)
				{
					TaskManager.GetInstance().RequestUseableObj(m_code);
					// 采集物采集后立即刷新，改变模型
					ChangeModelIfRefreshTimeIsZero(_id, m_code);
				}
				return (uint)EntityState._Begin;
			}
			return ((uint)EntityState.UseableObj);
		}


		// 采集物为立即刷新时，采集后需要立即改变模型
		private void ChangeModelIfRefreshTimeIsZero(int id, ulong code)
		{
			Cfgobject cfgobject = Cfgobject.Get(id);
			// Only objects with a zero refresh cooldown and a configured animation2 switch to
			// animation status 2 right after collection.
			if (cfgobject != null && cfgobject.freshCD == 0)
			{
				Entity entity = m_host.scene.entities.Find(code) as UseableObject;
				if (entity != null && !string.IsNullOrEmpty(cfgobject.animation2))//采集之后 
				{
                    var obj = entity as UseableObject;
                    obj.SetAnimStatus(2);//采集后
				}

			}
		}
	}
}
