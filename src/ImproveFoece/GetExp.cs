/*
 * Lists the experience sources from CfgAccessresources_exp that the player can use now, one cloned
 * row per source showing name, description, star count and icon. Awake filters the table with
 * CheckValid and builds the rows with Init. Each row's button stores its config entry in
 * UICustomDataHolder. ClickBtn reads that entry back and opens the linked panel through
 * ImproveForcePanel.OpenOtherPanel, with ralation_ui[0] as the menu type and ralation_ui[1] as the
 * sub-type.
 */
using System.Collections.Generic;
using Common;
using Database;
using UnityEngine;
using Daily;

namespace ImproveFoece
{
	public class GetExp : MonoBehaviour
	{
		#region 
		UIGrid grid;
		GameObject clone;
		GameObject starTmp;
		void Awake()
		{
			grid = transform.Find("List/Grid").GetComponent<UIGrid>();
			clone = transform.Find("Clone").gameObject;
			starTmp = transform.Find ("starTmp").gameObject;
			Init(CheckValid());
		}
		#endregion

		#region 过滤不属于指定范围的数据
		List<Database.CfgAccessresources_exp> CheckValid()
		{
			int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
			var list = new List<Database.CfgAccessresources_exp> ();
            CfgDailyInterface daikyDb=null;
			CfgAccessresources_exp entry=null;
			DailyInfo info=null;
			//遍历, 过滤出不属于当前等级的数据
            for (int i=1;i<=CfgAccessresources_exp.rowCount;i++) {
				entry=CfgAccessresources_exp.Get(i);
				if(entry==null)
					continue;

				if(entry.ralation_ui[0]==(int)TMenuType.DailyPanel)
				{
                    daikyDb= CfgDailyInterface.Get(entry.ralation_ui[1]);
					info=Singleton<DailyManager>.Instance.GetDailyInfo((DailyType)entry.ralation_ui[1]);
				    if(daikyDb!=null && level>=daikyDb.level && info!=null && info.isValid)
						list.Add(entry);
				}
				else if(MainMenuPanel.IsMenuActive((TMenuType)entry.ralation_ui[0])) //是否已开启对应的玩法面板
					list.Add(entry);
			}
			return list;
		}
		#endregion
		
		void Init(List<Database.CfgAccessresources_exp> list)
		{
			Transform page=null;
			Database.CfgAccessresources_exp dbInfo=null;
			for(int i=0;i<list.Count;++i){
				dbInfo=list[i];
				page=NGUITools.AddChild(grid.gameObject,clone).transform;
				page.gameObject.SetActive (true);
				page.name=i.ToString();
				page.Find("name").GetComponent<UILabel>().text=dbInfo.name;
				page.Find("desc").GetComponent<UILabel>().text=dbInfo.desc;
				SetStars(page.Find("stars").GetComponent<UIGrid>(),dbInfo.star);
				UIResourPath.SetAllIcon(ResourceType.Item, page.Find ("Icon").GetComponent<UISprite>(), dbInfo.icon.ToString ());

				var btn = page.Find("Btn").gameObject;
                UICustomDataHolder.Get(btn).data=dbInfo;
				UIEventListener.Get(btn).onClick=ClickBtn;
			}
		}
		
		void ClickBtn(GameObject clickedButton)
		{
            var data=UICustomDataHolder.Get(clickedButton).data as Database.CfgAccessresources_exp;
			if(data==null)
				return;
			ImproveForcePanel.OpenOtherPanel ((TMenuType)(data.ralation_ui [0]), data.ralation_ui [1]);
		}
		void SetStars(UIGrid grid, int stars)
		{
			// A star count of zero or less adds no stars; Reposition then lays out whatever copies
			// were added.
			for (int i = 0; i < stars; ++i) {
				NGUITools.AddChild (grid.gameObject, starTmp).SetActive (true);
			}
			grid.Reposition ();
		}

	}
}
